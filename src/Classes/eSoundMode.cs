/*
 * Whether an interaction sound plays once or in a loop.
 */
namespace GartaLin.Classes
{
    public enum eSoundMode
    {
        ONE_SHOT,
        LOOP
    }
}
