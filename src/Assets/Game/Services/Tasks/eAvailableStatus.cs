namespace GartaLin.Classes
{
    // Whether a task can be ordered on a target: not at all, at once (PENDING), or queued until the path is cleared (ORDER).
    public enum eAvailableStatus
    {
        UNAVAILABLE,
        PENDING,
        ORDER
    }
}
