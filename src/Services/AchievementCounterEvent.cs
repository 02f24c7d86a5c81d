namespace GartaLin.Services {

    /** Something that achievements count happened: `ev` names it (e.g. TASK_CREATED), `count` times. */
    public class AchievementCounterEvent {
        public string ev;
        /// <summary>
        /// Passed to ProcessEvent as the only element of its data array.
        /// </summary>
        public int    count;
    }
}
