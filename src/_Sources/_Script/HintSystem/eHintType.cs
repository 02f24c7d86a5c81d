namespace GartaLin.Services
{
    // Size of the outline hint under a map object; NONE shows no outline.
    public enum eHintType
    {
        NONE,
        SMALL,
        MEDIUM,
        BIG
    }
}
