/*
 * Contract for looking up a person's rights by their pid.
 */
namespace RendaZo.Services
{
    public interface INhsoClass
    {
        string UCSearch(string pid);
    }
}
