using System;

namespace GartaLin.Services
{
    // One finished (or skipped) run of a level, published to ScoreService and kept in the profile.
    [Serializable]
    public class ScoreData
    {
        public int starsCount;
        public int time;
        public int pointsCount;
        public int record;
        public int levelNum;
    }
}
