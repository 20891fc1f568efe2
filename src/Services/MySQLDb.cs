/*
 * Wraps one MySQL connection shared by the whole app, since the class is registered as a
 * singleton. Queries and commands both lock that connection so that one runs at a time, and both
 * reopen it if it is closed. Results come back as nothing, as a DataTable, or as that table turned
 * into a JSON array of string-valued objects.
 */
using System;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System.Data;
using System.IO;
using Newtonsoft.Json.Linq;

using System.Collections.Generic;
namespace RendaZo.Services
{
    public class MySQLDb : IMySQLDb
    {
        MySqlConnection MyConnection;
        public MySQLDb()
        {
            // Connection settings come from DbConfig.txt in the working directory, as JSON with
            // the keys ip, username, password, port and dbname. Without the file, the connection
            // stays null and later calls fail at the lock. Pooling is off, so reopening makes a
            // new physical connection.
            string pathConfig = "DbConfig.txt";
            if (File.Exists(pathConfig))
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(pathConfig));
                string myConnectionString = "server =" + json["ip"] + "; username =" + json["username"] + "; password =" + json["password"] + "; port =" + json["port"] + "; database =" + json["dbname"] + "; Pooling = false; charset = utf8;Convert Zero Datetime=true;Allow User Variables=True;";
                MyConnection = new MySqlConnection(myConnectionString);
                MyConnection.Open();
            }
        }
        public void ExcuteCommand(string sqlCommand)
        {
            // The lock serializes callers from concurrent requests, because a single
            // MySqlConnection cannot run two commands at once.
            lock (MyConnection)
            {
                if (MyConnection.State == ConnectionState.Closed)
                {
                    MyConnection.Open();
                }

                MySqlCommand cmd = new MySqlCommand();
                cmd.CommandText = sqlCommand;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = MyConnection;
                cmd.ExecuteNonQuery();
            }
        }


        public DataTable GetData(string sqlCommand)
        {
            lock (MyConnection)
            {
                if (MyConnection.State == ConnectionState.Closed)
                {
                    MyConnection.Open();
                }

                MySqlCommand cmd = new MySqlCommand(sqlCommand, MyConnection);
                MySqlDataAdapter sda = new MySqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                sda.Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// Turns each row into an object keyed by column name, with every value as its ToString
        /// text. SQL null becomes an empty string, and numbers and dates lose their types.
        /// </summary>
        public List<JObject> toJObject(DataTable data)
        {
            List<JObject> jObjectlist = new List<JObject>();
            for (int i = 0; i < data.Rows.Count; i++)
            {
                JObject json = new JObject();
                for (int j = 0; j < data.Columns.Count; j++)
                {
                    json.Add(data.Columns[j].ColumnName, data.Rows[i][j].ToString());
                }
                jObjectlist.Add(json);
            }
            return jObjectlist;
        }

        public string GetDataToJson(string sqlCommand)
        {
            return JsonConvert.SerializeObject(toJObject(GetData(sqlCommand)));
        }


    }
}
