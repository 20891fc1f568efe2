/*
 * Returns the result of any query sent in the form field sqlCommand as JSON, gated by the header
 * token. The query text goes unchanged to the shared IMySQLDb, which fills a table and turns each
 * row into an object of string values.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using RendaZo.Services;
namespace RendaZo.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class GetDataController : ControllerBase
    {
        private readonly IMySQLDb _mysql;
        private readonly IAuthenToken _authenToken;
        public GetDataController(IMySQLDb mysql, IAuthenToken authenToken)
        {
            _mysql = mysql;
            _authenToken = authenToken;
        }
        // GET: api/GetData
        [HttpGet]
        public string Get()
        {
            return "test";
        }

        // GET: api/GetData/5
        [HttpGet("{id}")]
        public string Get(int id)
        {
            return "value";
        }

        // POST: api/GetData
        [HttpPost]
        public async Task<string> Post([FromHeader] string token, [FromForm] string sqlCommand)
        {
            if (_authenToken.CheckToken(token))
            {
                // The result is an array of row objects; a one-row, one-column result gives
                // [{"hn":"0000123"}], and no rows give "[]".
                return _mysql.GetDataToJson(sqlCommand);
            }
            else
            {
                // A token mismatch returns this fixed plain message instead of JSON.
                return "token ไม่ถูกต้อง";
            }
        }

        // PUT: api/GetData/5
        [HttpPut("{id}")]
        public void Put(int id, [FromBody] string value)
        {
        }

        // DELETE: api/GetData/5
        [HttpDelete("{id}")]
        public void Delete(int id)
        {
        }
    }
}
