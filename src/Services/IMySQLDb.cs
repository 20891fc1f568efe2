/*
 * Contract for running SQL text: rows as a DataTable or JSON, or no result.
 */
using System.Data;

namespace RendaZo.Services
{
    public interface IMySQLDb
    {
        DataTable GetData(string sqlCommand);
        string GetDataToJson(string sqlCommand);
        void ExcuteCommand(string sqlCommand);
    }
}
