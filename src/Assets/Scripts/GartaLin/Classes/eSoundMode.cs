namespace GartaLin.Classes
{
    // How a task target's interaction sound plays while a worker works on it.
    public enum eSoundMode
    {
        ONE_SHOT,
        LOOP
    }
}
