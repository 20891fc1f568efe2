/*
 * Holds a Smart Health token that GetToken fetches and callers can overwrite.
 */
namespace RendaZo.Services
{
    public interface ISmartHealthID
    {
        string Token { get; set; }
        string GetToken();
    }
}
