/*
 * Builds leaderboards from every stored profile plus five extra rows whose scores and times come
 * from the level balance table. The board shows either the total over all 60 levels (currentLevel
 * -1) or one level, and NextLevel/PreviousLevel step through -1..59 with wraparound. Rows are
 * sorted by score, and the top five fill the text columns, with the current profile in italics.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using GartaLin.Services;
using System.Linq;

namespace GartaLin.Components
{
    public class UILeaderboardWindow: MonoBehaviour
    {
        public struct sScoreRecord
        {
            public string profile;
            public int time;
            public int score;
            public bool current;
        }

        public static int GetOverallScore(UserProfile profile)
        {
            int score = 0;
            for (int i = 0; i < 60; i++)
            {
                score += profile.GetScore(i);
            }
            return score;
        }

        public static int GetScore(UserProfile profile, int level)
        {
            return profile.GetScore(level);
        }

        public static int GetBestTime(UserProfile profile, int level)
        {
            return profile.GetTime(level);
        }

        /// <summary>
        /// Pads minutes and seconds to two digits, so 125 gives "02:05". Minutes are not capped, so
        /// 6000 gives "100:00".
        /// </summary>
        public static string FormatTime(int time)
        {
            string minute = (time / 60).ToString();
            string second = (time % 60).ToString();

            while (minute.Length < 2)
                minute = "0" + minute;

            while (second.Length < 2)
                second = "0" + second;

            return string.Format("{0}:{1}", minute, second);
        }

        public static sScoreRecord GetScoreRecord(UserProfile profile, int level)
        {
            sScoreRecord record = new sScoreRecord();

            record.profile = profile.name;
            record.score = profile.GetScore(level);
            record.time = profile.GetTime(level);

            // Compares references, so only the manager's current profile object is marked as
            // current.
            record.current = (profile == UserProfileManager.GetInstance().GetCurrentProfile(true));

            return record;
        }

        public static sScoreRecord GetScoreRecord(UserProfile profile)
        {
            sScoreRecord record = new sScoreRecord();

            record.profile = profile.name;
            record.score = GetOverallScore(profile);
            // Overall records have no single time, so -1 stands in for it, and the time column is
            // hidden in that view.
            record.time = -1;

            record.current = (profile == UserProfileManager.GetInstance().GetCurrentProfile(true));

            return record;
        }

        public static sScoreRecord[] GetScoreBoard(int level)
        {
            System.Collections.Generic.List<sScoreRecord> records = new System.Collections.Generic.List<sScoreRecord>();
            UserProfileManager manager = UserProfileManager.GetInstance();

            foreach (UserProfile profile in manager.profiles)
            {
                records.Add(GetScoreRecord(profile, level));
            }

            // Extra rows scale from the level's balance data. With time 120 and goldtime 90, the
            // top row scores 150 at 90 s. The next rows score 135, 75, 37 and 22, taking 99, 108,
            // 117 and 180 s, as the float results are truncated.
            int timeLeft = GetTimeLeftOnGold(level);
            int goldTime = GetTimeOnGold(level);

            records.Add(new sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser0"), time = goldTime, score = timeLeft * 5, current = false });
            records.Add(new sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser1"), time = (int)(goldTime*1.1f), score = (int)(timeLeft *5* 0.9f), current = false });
            records.Add(new sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser2"), time = (int)(goldTime*1.2f), score = (int)(timeLeft *5* 0.5f), current = false });
            records.Add(new sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser3"), time = (int)(goldTime*1.3f), score = (int)(timeLeft *5* 0.25f), current = false });
            records.Add(new sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser4"), time = (int)(goldTime*2.0f), score = (int)(timeLeft *5* 0.15f), current = false });

            // LINQ OrderByDescending is a stable sort, so on equal scores profiles keep their
            // place before the extra rows.
            return records.OrderByDescending(x => x.score).ToArray();
        }

        public static sScoreRecord[] GetScoreBoard()
        {
            System.Collections.Generic.List<sScoreRecord> records = new System.Collections.Generic.List<sScoreRecord>();
            UserProfileManager manager = UserProfileManager.GetInstance();

            foreach (UserProfile profile in manager.profiles)
            {
                records.Add(GetScoreRecord(profile));
            }

            int timeLeft = GetTimeLeftOnGold();
            records.Add(new sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser0"), time = -1, score = timeLeft * 5, current = false });
            records.Add(new sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser1"), time = -1, score = (int)(timeLeft*5*0.9f), current = false });
            records.Add(new sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser2"), time = -1, score = (int)(timeLeft*5*0.5f), current = false });
            records.Add(new sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser3"), time = -1, score = (int)(timeLeft*5*0.25f), current = false });
            records.Add(new sScoreRecord() { profile = TR._("ui.leaderboard.fakeuser4"), time = -1, score = (int)(timeLeft*5*0.15f), current = false });

            return records.OrderByDescending(x => x.score).ToArray();
        }

        /// <summary>
        /// Missing sections or keys default to 0, so an unconfigured level gives 0 and all five
        /// extra rows score 0.
        /// </summary>
        public static int GetTimeLeftOnGold(int level)
        {
            IniDataAcessor table = ConfigDatabase.GetProjectInstance().GetTable("levelbalance");
            int time = table.GetInt(string.Format("level_{0}", level), "time", 0);
            int gold = table.GetInt(string.Format("level_{0}", level), "goldtime", 0);
            return time - gold;
        }

        public static int GetTimeOnGold(int level)
        {
            IniDataAcessor table = ConfigDatabase.GetProjectInstance().GetTable("levelbalance");
            int gold = table.GetInt(string.Format("level_{0}", level), "goldtime", 0);
            return gold;
        }

        /// <summary>
        /// Adds up time minus goldtime over levels 0..59. The overall extra rows scale from this
        /// total in the same way as the per-level ones.
        /// </summary>
        public static int GetTimeLeftOnGold()
        {
            IniDataAcessor table = ConfigDatabase.GetProjectInstance().GetTable("levelbalance");
            int summ = 0;

            for (int i = 0; i < 60; i++)
            {
                int time = table.GetInt(string.Format("level_{0}", i), "time", 0);
                int gold = table.GetInt(string.Format("level_{0}", i), "goldtime", 0);
                summ += time - gold;
            }
            return summ;
        }

        public int currentLevel = -1;

        public Text[] profileColumn;
        public Text[] timeColumn;
        public Text[] scoreColumn;
        public Text boardHeader;
        public GameObject timeColumnFull;
        
        public void Map()
        {
            PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene(), true);
        }

        /// <summary>
        /// Reads indexes 0..4. The GetScoreBoard methods always add five extra rows, so their
        /// results are long enough even with no profiles.
        /// </summary>
        public void FillTable(sScoreRecord[] records)
        {
            for (int i = 0; i < 5; i++)
            {
                profileColumn[i].text = records[i].profile;
                profileColumn[i].fontStyle = (records[i].current) ? FontStyle.Italic : FontStyle.Normal;

                timeColumn[i].text = FormatTime(records[i].time);
                timeColumn[i].fontStyle = (records[i].current) ? FontStyle.Italic : FontStyle.Normal;

                scoreColumn[i].text = records[i].score.ToString();
                scoreColumn[i].fontStyle = (records[i].current) ? FontStyle.Italic : FontStyle.Normal;
            }
        }

        /// <summary>
        /// Steps from 59 around to -1, the overall board.
        /// </summary>
        public void NextLevel()
        {
            currentLevel++;
            if (currentLevel >= 60)
            {
                currentLevel = -1;
            }
            UpdateBoard();
        }

        public void PreviousLevel()
        {
            currentLevel--;
            if (currentLevel < -1)
            {
                currentLevel = 59;
            }
            UpdateBoard();
        }

        public void UpdateBoard()
        {
            if (currentLevel == -1)
            {
                timeColumnFull.gameObject.SetActive(false);
                boardHeader.text = string.Format(TR._("ui.leaderboard.overallheader"), currentLevel + 1);
                FillTable(GetScoreBoard());
            }
            else
            {
                string level = (currentLevel + 1).ToString();
                // Indexes 40..43 are labelled as bonus 1..4, and index 54 as bonus 5; the other
                // indexes from 44 up shift down by 3. For example, 50 shows "47".
                if (currentLevel >= 40 && currentLevel < 44)
                {
                    level = TR._("ui.bonuslevel.header") + (currentLevel - 39).ToString();
                }
                else if (currentLevel == 54)
                {
                    level = TR._("ui.bonuslevel.header") + 5.ToString();
                }
                else if (currentLevel >= 44)
                {
                    level = (currentLevel - 4 + 1).ToString();
                }
                timeColumnFull.gameObject.SetActive(true);
                boardHeader.text = string.Format(TR._("ui.leaderboard.levelheader"), level);
                FillTable(GetScoreBoard(currentLevel));
            }
        }

        public void Awake()
        {
            UpdateBoard();
        }
    }
}
