/*
 * Names four hint levels, from NONE up to BIG, with default values.
 */
namespace GartaLin.Services
{
    public enum eHintType
    {
        NONE,
        SMALL,
        MEDIUM,
        BIG
    }
}
