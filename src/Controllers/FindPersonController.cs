/*
 * Looks up one patient record by hospital number or by national card number and returns it as a
 * flat JSON object of strings. Get matches the header token and learns the stored hn width from a
 * sample row. It then runs one of two nearly identical queries that join the patient row with name
 * lookups for marital status, nationality, race, religion, address levels and occupation, and add
 * computed age parts and a death flag. Both branches convert the first result row the same way.
 */
using Microsoft.AspNetCore.Mvc;
using System.Data;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RendaZo.Services;
namespace RendaZo.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class FindPersonController : ControllerBase
    {
        private readonly IAuthenToken _authen;
        private readonly IMySQLDb _condb;

        public FindPersonController(IAuthenToken authen, IMySQLDb condb)
        {
            _authen = authen;
            _condb = condb;
        }

        // GET: api/FindPerson
        [HttpGet]
        public string Get([FromHeader] string token, string hn, string cid)
        {
            if (_authen.CheckToken(token))
            {
                // The character length of one stored hn is taken as the fixed width of every hn.
                // pt.pt must hold at least one row, or Rows[0] throws.
                DataTable dataTable = _condb.GetData("SELECT LENGTH(hn)'hn' FROM pt.pt limit 1");
                int length = int.Parse(dataTable.Rows[0][0].ToString());

                // hn wins when both hn and cid are given; cid is used only when hn is absent.
                if (hn != null)
                {
                    // Left-pads with ten zeros and keeps the last length characters. With length
                    // 7, hn "123" becomes "0000000000123" and then "0000123". An input longer than
                    // the width loses its leading characters, so "12345678" becomes "2345678".
                    string convert = "0000000000" + hn;

                    convert = convert.Substring(convert.Length - length);
                    // Age is split into whole years, the months left over after those years, and
                    // the days since the last month anniversary. Someone 24 years, 2 months and 5
                    // days past birth gives ageY 24, ageM 2 and ageD 5. Address codes are built
                    // from province, amphur and tambon, padded with '00' or '0000' for the higher
                    // levels. deadStatus is 'dead' when any pt.ptdead row exists for the hn,
                    // otherwise null.
                    string sql = "SELECT p.regdate,p.hn,p.cardid,REPLACE(p.cardid,'-','')'cid',p.passport,(SELECT s.typearea FROM pcu.person s WHERE s.hn = p.hn)'typearea',p.pttitle,p.ptfname,p.ptlname,p.ptsex,p.ptdob as 'brithday', timestampdiff(YEAR, p.ptdob, NOW()) 'ageY',timestampdiff(month, p.ptdob, NOW()) - (timestampdiff(year, p.ptdob, NOW()) * 12) 'ageM',timestampdiff(day, date_add(p.ptdob, interval(timestampdiff(month, ptdob, NOW())) month), curdate()) 'ageD',(SELECT c.`name` FROM `hos`.`codeinhos` c WHERE codechk = 'ma' and c.`code` = p.married)'married',(SELECT n.`NAME` FROM hos.`nations` n WHERE n.`code` = p.ptnation)'nation',(SELECT n.`NAME` FROM hos.`nations` n WHERE n.`code` = p.ptrace)'race',(SELECT c.`name` FROM `hos`.`codeinhos` c WHERE c.codechk = 'rl' and c.`code` = p.religion)'religion',p.ptaddress,p.ptvillage,(SELECT a.`NAME` FROM hos.`addresses` a WHERE a.`CODE` = CONCAT(p.ptprovince, p.ptamphur, p.pttambon))'tambon',(SELECT a.`NAME` FROM hos.`addresses` a WHERE a.`CODE` = CONCAT(p.ptprovince, p.ptamphur, '00'))'amphur',(SELECT a.`NAME` FROM hos.`addresses` a WHERE a.`CODE` = CONCAT(p.ptprovince, '0000'))'province',p.ptphone,(SELECT o.`NAME` FROM hos.`occupations` o WHERE o.occupa = p.ptoccupat)'occupat',CONCAT(p.mottitle, p.motfname, ' ', p.motlname)'mother',CONCAT(p.fattitle, p.fatfname, ' ', p.fatlname)'father',p.user_update,(SELECT if (count(*) > 0,'dead',null) FROM pt.`ptdead` d WHERE d.hn = p.hn)'deadStatus' FROM pt.pt p WHERE p.hn = '" + MySqlHelper.EscapeString(convert) + "'";

                    DataTable dataTable1 = _condb.GetData(sql);
                    JObject json = new JObject();

                    if (dataTable1.Rows.Count > 0)
                    {
                        // Only the first row is returned. Each column becomes a string property
                        // named by its select alias, such as cid, ageY or deadStatus, so SQL null
                        // becomes an empty string.
                        for (int i = 0; i < dataTable1.Columns.Count; i++)
                        {
                            json.Add(dataTable1.Columns[i].ColumnName, dataTable1.Rows[0][i].ToString());
                        }
                        return JsonConvert.SerializeObject(json);
                    }
                    else
                    {
                        // When no row is found, the answer is a plain fixed message rather than
                        // JSON.
                        return "ไม่พบข้อมูล";
                    }
                }
                else if (cid != null)
                {
                    // This is the same select as the hn branch, but the match strips hyphens from
                    // the stored cardid, so cid must be sent as digits only.
                    string sql = "SELECT p.regdate,p.hn,p.cardid,REPLACE(p.cardid,'-','')'cid',p.passport,(SELECT s.typearea FROM pcu.person s WHERE s.hn = p.hn)'typearea',p.pttitle,p.ptfname,p.ptlname,p.ptsex,p.ptdob as 'brithday', timestampdiff(YEAR, p.ptdob, NOW()) 'ageY',timestampdiff(month, p.ptdob, NOW()) - (timestampdiff(year, p.ptdob, NOW()) * 12) 'ageM',timestampdiff(day, date_add(p.ptdob, interval(timestampdiff(month, ptdob, NOW())) month), curdate()) 'ageD',(SELECT c.`name` FROM `hos`.`codeinhos` c WHERE codechk = 'ma' and c.`code` = p.married)'married',(SELECT n.`NAME` FROM hos.`nations` n WHERE n.`code` = p.ptnation)'nation',(SELECT n.`NAME` FROM hos.`nations` n WHERE n.`code` = p.ptrace)'race',(SELECT c.`name` FROM `hos`.`codeinhos` c WHERE c.codechk = 'rl' and c.`code` = p.religion)'religion',p.ptaddress,p.ptvillage,(SELECT a.`NAME` FROM hos.`addresses` a WHERE a.`CODE` = CONCAT(p.ptprovince, p.ptamphur, p.pttambon))'tambon',(SELECT a.`NAME` FROM hos.`addresses` a WHERE a.`CODE` = CONCAT(p.ptprovince, p.ptamphur, '00'))'amphur',(SELECT a.`NAME` FROM hos.`addresses` a WHERE a.`CODE` = CONCAT(p.ptprovince, '0000'))'province',p.ptphone,(SELECT o.`NAME` FROM hos.`occupations` o WHERE o.occupa = p.ptoccupat)'occupat',CONCAT(p.mottitle, p.motfname, ' ', p.motlname)'mother',CONCAT(p.fattitle, p.fatfname, ' ', p.fatlname)'father',p.user_update,(SELECT if (count(*) > 0,'dead',null) FROM pt.`ptdead` d WHERE d.hn = p.hn)'deadStatus' FROM pt.pt p where REPLACE(p.cardid,'-','') = '" + MySqlHelper.EscapeString(cid) + "'";
                    DataTable dataTable1 = _condb.GetData(sql);
                    JObject json = new JObject();

                    if (dataTable1.Rows.Count > 0)
                    {
                        for (int i = 0; i < dataTable1.Columns.Count; i++)
                        {
                            json.Add(dataTable1.Columns[i].ColumnName, dataTable1.Rows[0][i].ToString());
                        }
                        return JsonConvert.SerializeObject(json);
                    }
                    else
                    {
                        return "ไม่พบข้อมูล";
                    }
                }
                else
                {
                    // When neither parameter is given, the answer is a plain fixed message.
                    return "กรุณาระบบ hn หรือ cid";
                }
            }
            else
            {
                // A bad token here is wrapped in a JSON object under the key result, unlike the
                // plain strings the other branches and controllers return.
                JObject json = new JObject();
                json.Add("result", "token ไม่ถูกต้อง");
                return JsonConvert.SerializeObject(json);
            }
        }

        // POST: api/FindPerson
        [HttpPost]
        public void Post([FromBody] string value)
        {
        }

        // PUT: api/FindPerson/5
        [HttpPut("{id}")]
        public void Put(int id, [FromBody] string value)
        {
        }

        // DELETE: api/FindPerson/5
        [HttpDelete("{id}")]
        public void Delete(int id)
        {
        }
    }
}
