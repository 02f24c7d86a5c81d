/*
 * Empty command message; its type alone signals that the hole should be hidden.
 */
namespace GartaLin.Services
{
    public class HideHoleCmd
    {
    }
}
