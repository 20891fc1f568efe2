/*
 * Contract for HIS database lookups: visit frequency, HN by cid, hospital code, server date and
 * time, and users.
 */
namespace RendaZo.Services
{
    public interface IBridezoClass
    {
        string GetFrequency(string regdate, string hn);
        string GetHN(string Cid);
        string GetHospcode();
        string GetServerDate();
        string GetServerTime();
        string GetUser(string UserId);
        string GetUserByUserlogin(string UserLogin);
    }
}
