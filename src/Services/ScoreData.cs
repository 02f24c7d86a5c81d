/*
 * Serializable record of one level's result: stars, time, points, record and level number.
 */
using System;

namespace GartaLin.Services
{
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
