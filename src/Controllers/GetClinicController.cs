/*
 * Lists every clinic in hos.clinic, sorted by name, as a JSON array. Get takes no token, and it
 * maps each row's code, name, depart and stdcode to keys prefixed with clinic_.
 */
using Microsoft.AspNetCore.Mvc;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RendaZo.Services;
namespace RendaZo.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class GetClinicController : ControllerBase
    {
        private readonly IMySQLDb _iMysqlDb;
        private readonly IAuthenToken _iAuthen;
        public GetClinicController(IMySQLDb iMysqldb, IAuthenToken iauthen)
        {
            _iMysqlDb = iMysqldb;
            _iAuthen = iauthen;
        }
        // GET: api/GetClinic
        [HttpGet]
        public string Get()
        {
            string sql = "SELECT `code`,`NAME`,depart,stdcode FROM hos.clinic ORDER BY `NAME`";
            DataTable dataTable = _iMysqlDb.GetData(sql);
            JArray jArray = new JArray();
            foreach (DataRow row in dataTable.Rows)
            {
                JObject jObject = new JObject();
                jObject.Add("clinic_code", row["code"].ToString());
                // The query returns this column as NAME. DataRow's string indexer falls back to a
                // case-insensitive column match, so "name" still finds it.
                jObject.Add("clinic_name", row["name"].ToString());
                jObject.Add("clinic_depart", row["depart"].ToString());
                jObject.Add("clinic_stdcode", row["stdcode"].ToString());
                jArray.Add(jObject);
            }
            // An empty clinic table yields "[]". Every value is a string, and SQL null becomes an
            // empty string.
            return JsonConvert.SerializeObject(jArray);
        }

        // POST: api/GetClinic
        [HttpPost]
        public void Post([FromBody] string value)
        {
        }

        // PUT: api/GetClinic/5
        [HttpPut("{id}")]
        public void Put(int id, [FromBody] string value)
        {
        }

        // DELETE: api/GetClinic/5
        [HttpDelete("{id}")]
        public void Delete(int id)
        {
        }
    }
}
