namespace GartaLin.Services {

    /** AchievementService's counters changed. */
    public class AchievementUpdateEvent {
    }
}
