using System.Data;

namespace RendaZo.Services
{
    public interface IMySQLDb
    {
        DataTable GetData(string sqlCommnad);
        string GetDataToJson(string sqlCommand);
        void ExcuteCommand(string sqlCommand);
    }
}
