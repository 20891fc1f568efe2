/*
 * Contract for checking whether a given token string is accepted.
 */
namespace RendaZo.Services
{
    public interface IAuthenToken
    {
        bool CheckToken(string token);
    }
}
