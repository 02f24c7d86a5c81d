/*
 * Whether a task target can take a task, and in which way.
 */
namespace GartaLin.Classes
{
    public enum eAvailableStatus
    {
        UNAVAILABLE,
        PENDING,
        ORDER
    }
}
