namespace GartaLin.Classes
{
    // The difficulty a profile plays at; stored in the profile as an int, so a profile that never chose reads UNKNOWN.
    public enum eGameMode
    {
        UNKNOWN = 0,
        RELAX = 1,
        CHALLENGE = 2,
        SUPERHARD = 3,
    }
}
