/*
 * Checks a username and password against the user table and answers with a plain string rather
 * than JSON. Post first matches the header token through the shared token service, then reduces
 * the password to a number, lets MySQL hash that number, and compares the hash with the stored
 * netpass column of the user row.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using MySql.Data.MySqlClient;
using RendaZo.Services;
namespace RendaZo.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class CheckLoginController : ControllerBase
    {
        private readonly IMySQLDb _mysql;
        private readonly IAuthenToken _authenToken;
        public CheckLoginController(IMySQLDb mysql, IAuthenToken authenToken)
        {
            _mysql = mysql;
            _authenToken = authenToken;
        }
        // GET: api/CheckLogin
        [HttpGet]
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        // GET: api/CheckLogin/5
        [HttpGet("{id}")]
        public string Get(int id)
        {
            return "value";
        }

        // POST: api/CheckLogin
        [HttpPost]
        public async Task<string> Post([FromHeader] string token, [FromForm] string username, [FromForm] string password)
        {
            if (_authenToken.CheckToken(token))
            {
                // The password becomes the sum of its UTF-16 character codes, so "ab" gives 97 +
                // 98 = 195 and an empty password gives 0; different passwords with equal sums give
                // the same value.
                int netPass = 0;
                foreach (char s in password)
                {
                    netPass = netPass + s;
                }
                // Only the integer sum enters the SQL text, where MySQL turns it into md5('195')
                // as a character string aliased new_pass. Only rows with status 'pass1' are found,
                // and the username is escaped, with null treated as empty.
                DataTable dtUser = _mysql.GetData(string.Format("SELECT userlogin,userid,`password`,npass,netpass,cast(md5('{0}') as char) 'new_pass' FROM hosdata.`user` WHERE userlogin  = '{1}' and status = 'pass1'", netPass, MySqlHelper.EscapeString(username ?? "")));
                if (dtUser.Rows.Count > 0)
                {
                    DataRow dataRow = dtUser.Rows[0];
                    // Only the first matching row is compared; equal hashes return "true", and a
                    // mismatch or a missing user returns the failure string.
                    if (dataRow["new_pass"].ToString() == dataRow["netpass"].ToString())
                    {
                        return "true";
                    }
                    else
                    {
                        return "flase";
                    }
                }
                else
                {
                    return "flase";
                }
            }
            else
            {
                // A wrong or missing token gets this fixed message instead of the failure string.
                return "token ไม่ถูกต้อง";
            }
        }


        // PUT: api/CheckLogin/5
        [HttpPut("{id}")]
        public void Put(int id, [FromBody] string value)
        {
        }

        // DELETE: api/CheckLogin/5
        [HttpDelete("{id}")]
        public void Delete(int id)
        {
        }
    }
}
