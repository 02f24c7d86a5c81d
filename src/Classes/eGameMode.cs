/*
 * Game modes with fixed numbers; UNKNOWN is zero, the default.
 */
namespace GartaLin.Classes
{
    public enum eGameMode
    {
        UNKNOWN = 0,
        RELAX = 1,
        CHALLENGE = 2,
        SUPERHARD = 3,
    }
}
