namespace GartaLin.Services {

    /**
     * Counts a rule's hits within a time window (achievements.xml: <timer name rule timeout="seconds" count/>):
     * the first hit opens the window, and reaching `count` hits before it closes fires the timer.
     * AchievementService calls Update once a second.
     */
    public class RuleTimer {

        public string name;

        /// <summary>
        /// Timeout and time left are in milliseconds, because Update takes 1000 per one-second
        /// tick.
        /// </summary>
        long m_Timeout;
        int  m_MaxCount;

        long m_Left;
        int  m_Count;

        public RuleTimer(string name, long timeout, int count) {
            this.name  = name;
            m_Timeout  = timeout;
            m_MaxCount = count;
        }

        /** One hit of the rule; true when it completes the count inside the window. */
        public bool Push() {

            if (m_Count == 0) {
                m_Left = m_Timeout;
            }

            m_Count++;

            // A count of 1 or less fires on every hit. The reset closes the window, so the next
            // hit opens a new one.
            if (m_Count >= m_MaxCount) {
                m_Count = 0;
                m_Left  = 0;
                return true;
            }

            return false;
        }

        /** A second went by. */
        public void Update() {

            if (m_Count == 0) {
                return;
            }

            // With a timeout of 5000, the fifth tick brings the time left to 0 and drops the hits
            // counted so far.
            m_Left -= 1000;

            if (m_Left <= 0) {
                m_Count = 0;
                m_Left  = 0;
            }
        }

        /** Seconds left in the open window (0 when none is open). */
        public int GetSeconds() {
            // Integer division truncates, so 2500 ms reads as 2.
            return (int)(m_Left / 1000);
        }

        /** Hits inside the open window. */
        public int GetCount() {
            return m_Count;
        }
    }
}
