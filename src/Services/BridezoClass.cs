/*
 * Answers small hospital lookups from the shared MySQL service: the next visit number, the hn for
 * a card number, the hospital code, the database server's date and time, and one user's record
 * with its permission columns as JSON. Methods that take input escape it, treating null as empty
 * text, and every method reads only the first result row.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace RendaZo.Services
{
    public class BridezoClass : IBridezoClass
    {
        private readonly IMySQLDb _condb;

        public BridezoClass(IMySQLDb condb)
        {
            _condb = condb;
        }
        /// <summary>
        /// Returns the next visit number for a patient on a date, which is the highest stored
        /// frequency plus one. Existing 1, 2 and 3 give "4", and no visit yet gives "1". A
        /// non-numeric stored value makes int.Parse throw.
        /// </summary>
        public string GetFrequency(string regdate, string hn)
        {
            string sql = "SELECT frequency FROM opd.`opd` WHERE regdate = '" + MySqlHelper.EscapeString(regdate ?? "") + "' and hn = '" + MySqlHelper.EscapeString(hn ?? "") + "' ORDER BY frequency DESC LIMIT 1;";
            DataTable dataTable = _condb.GetData(sql);
            if (dataTable.Rows.Count > 0)
            {
                return (int.Parse(dataTable.Rows[0][0].ToString()) + 1).ToString();
            }
            else
            {
                return "1";
            }
        }

        /// <summary>
        /// Stored card numbers are compared with hyphens removed, so Cid must be digits only. No
        /// match returns an empty string.
        /// </summary>
        public string GetHN(string Cid)
        {
            DataTable dataTable = _condb.GetData("SELECT hn FROM pt.`pt` WHERE REPLACE(cardid,'-','') = '" + MySqlHelper.EscapeString(Cid ?? "") + "'");
            if (dataTable.Rows.Count > 0)
            {
                return dataTable.Rows[0][0].ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Only codehos of the first confighos row is used; an empty table throws at Rows[0].
        /// </summary>
        public string GetHospcode()
        {
            DataTable dtHospCode = _condb.GetData("SELECT codehos,nameHos,address,tambon,amphur,province,zipcode,phone FROM hosdata.`confighos`");
            return dtHospCode.Rows[0]["codehos"].ToString();
        }


        public string GetServerDate()
        {
            DateTime datenow;
            // Under th-TH the current culture uses the Thai Buddhist calendar, which adds 543 to
            // the year both when the server date is turned into text and parsed back and when yyyy
            // is formatted. Subtracting 543 years before formatting makes the output show the
            // Gregorian year, so a server year Y prints as Y rather than Y + 543. Other cultures
            // format the date directly, and both paths give yyyy-MM-dd.
            if (System.Globalization.CultureInfo.CurrentCulture.Name == "th-TH")
            {
                datenow = DateTime.Parse(_condb.GetData("select curdate() as hosdate;").Rows[0][0].ToString());
                datenow = datenow.AddYears(-543);
                return datenow.ToString("yyyy-MM-dd");
            }
            else
            {
                datenow = DateTime.Parse(_condb.GetData("select curdate() as hosdate;").Rows[0][0].ToString());
                return datenow.ToString("yyyy-MM-dd");
            }
        }

        public string GetServerTime()
        {
            // The time comes from the database server, not the web host, as a 24-hour HH:MM:SS
            // string.
            return _condb.GetData("select cast(time_format(now(),'%H:%i:%s') as char) as timenow;").Rows[0][0].ToString();
        }

        public string GetUser(string UserId)
        {
            string sql = "SELECT userid,userlogin,username,sex,dob,cid,u.groupcode,g.groupname,p.posCode,p.posname,u.`master`,u.card,u.scr,u.inv,u.er,u.ward,u.adm,u.lab,u.xray,u.dent,u.drug,u.stat,u.oroom,u.lr,u.bill,u.wel,u.pcu,u.hph,u.pt,u.data_del_up,u.data_secret,u.counsellor,u.hid_data,u.histpt,u.tdrug,u.rm,u.radio,u.food,u.stat,u.stock,u.health,u.plan,u.repmenu,u.toolmenu,u.rep_indiv,u.sendtoso,u.setptclass,u.saveorder,u.saveorder_ipd,u.print_hist,u.new_order_opd,u.movein,u.moveout,u.doc_dep FROM hosdata.`user` u LEFT JOIN hos.groupuser g on u.groupcode = g.groupcode LEFT JOIN hos.userposition p on u.position = p.posCode WHERE userid = '" + MySqlHelper.EscapeString(UserId ?? "") + "';";

            DataTable dataTableUser = _condb.GetData(sql);
            JObject json = new JObject();
            // Because the loop condition tests the row count, an unknown userid gives "{}" instead
            // of throwing. Otherwise each selected column becomes a string property.
            for (int i = 0; dataTableUser.Rows.Count > 0 && i < dataTableUser.Columns.Count; i++)
            {
                json.Add(dataTableUser.Columns[i].ColumnName, dataTableUser.Rows[0][i].ToString());
            }
            return JsonConvert.SerializeObject(json);
        }

        public string GetUserByUserlogin(string UserLogin)
        {
            string sql = "SELECT userid,userlogin,username,sex,dob,cid,u.groupcode,g.groupname,p.posCode,p.posname,u.`master`,u.card,u.scr,u.inv,u.er,u.ward,u.adm,u.lab,u.xray,u.dent,u.drug,u.stat,u.oroom,u.lr,u.bill,u.wel,u.pcu,u.hph,u.pt,u.data_del_up,u.data_secret,u.counsellor,u.hid_data,u.histpt,u.tdrug,u.rm,u.radio,u.food,u.stat,u.stock,u.health,u.plan,u.repmenu,u.toolmenu,u.rep_indiv,u.sendtoso,u.setptclass,u.saveorder,u.saveorder_ipd,u.print_hist,u.new_order_opd,u.movein,u.moveout,u.doc_dep FROM hosdata.`user` u LEFT JOIN hos.groupuser g on u.groupcode = g.groupcode LEFT JOIN hos.userposition p on u.position = p.posCode WHERE userlogin = '" + MySqlHelper.EscapeString(UserLogin ?? "") + "';";

            DataTable dataTableUser = _condb.GetData(sql);
            JObject json = new JObject();
            // Same query and result shape as GetUser, matched on the login name instead of the id.
            for (int i = 0; dataTableUser.Rows.Count > 0 && i < dataTableUser.Columns.Count; i++)
            {
                json.Add(dataTableUser.Columns[i].ColumnName, dataTableUser.Rows[0][i].ToString());
            }
            return JsonConvert.SerializeObject(json);
        }
    }
}
