/*
 * Runs any SQL statement sent in the form field sql once the header token matches. The statement
 * goes to the same IMySQLDb singleton the other controllers use, so it waits on that connection's
 * lock like any query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using RendaZo.Services;
namespace RendaZo.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ExcuteCommandController : ControllerBase
    {
        private readonly IMySQLDb _iMysqlDb;
        private readonly IAuthenToken _iAuthen;
        public ExcuteCommandController(IMySQLDb Imysql, IAuthenToken iAuthen)
        {
            _iMysqlDb = Imysql;
            _iAuthen = iAuthen;
        }
        // GET: api/ExcuteCommand
        [HttpGet]
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        // GET: api/ExcuteCommand/5
        [HttpGet("{id}")]
        public string Get(int id)
        {
            return "value";
        }

        // POST: api/ExcuteCommand
        [HttpPost]
        public void Post([FromHeader] string token, [FromForm] string sql)
        {
            if (_iAuthen.CheckToken(token))
            {
                // The command runs on a thread-pool task that is not awaited. The request returns
                // empty as soon as the task is queued, so the caller gets no row count or error
                // back. With a bad token nothing runs and the response is just as empty.
                Task.Run(() =>
                {
                    _iMysqlDb.ExcuteCommand(sql);
                });
            }
        }

        // PUT: api/ExcuteCommand/5
        [HttpPut("{id}")]
        public void Put(int id, [FromBody] string value)
        {
        }

        // DELETE: api/ExcuteCommand/5
        [HttpDelete("{id}")]
        public void Delete(int id)
        {
        }
    }
}
