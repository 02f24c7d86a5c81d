namespace GartaLin.Services {

    /** An achievement was unlocked; `name` is its id (a translation key). */
    public class AchievementUnlockedEvent {
        /// <summary>
        /// Published once per unlock, right after the profile is saved.
        /// </summary>
        public string name;
    }
}
