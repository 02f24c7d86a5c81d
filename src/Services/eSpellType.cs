/*
 * Eleven spell kinds, numbered 0 to 10; the last four repeat earlier names with a _CE suffix.
 */
namespace GartaLin.Services
{
    public enum eSpellType
    {
        FREEZE_TIME,
        RUN_FAST,
        WORK_FAST,
        BAG_BONUS,
        BONUS_WORKER,
        INSTANT_RESTORE,
        FAST_RESOURCES_OUTPUT,
        RUN_FAST_CE,
        WORK_FAST_CE,
        BAG_BONUS_CE,
        BONUS_WORKER_CE,
    }
}
