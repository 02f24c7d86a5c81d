/*
 * Keeps a per-level list of score records, persists it to the current user profile and derives
 * best results from it. A ScoreData event stamps the record with its 1-based position and the
 * current level, appends it, stores the whole array and then recomputes and stores the bests. The
 * LevelSettingsServiceLoadedEvent handler reloads the list and bests for the new level.
 * PushScoreCmd accumulates a running score shown in a UI text found by name in Awake. Storage keys
 * come from the static GetKey helpers, wrapped in the profile's MODE_PREFIX.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public sealed class ScoreService : uFrame.Kernel.SystemServiceMonoBehavior
    {

        private const string kLevelNameBegin = "level_";
        private const string kBestNameStars = "_best_stars";
        private const string kBestNameTime = "_best_time";
        private const string kBestNamePoints = "_best_points";

        /// <summary>
        /// Records for the current level only; cleared and reloaded when level settings load.
        /// </summary>
        private List<ScoreData> scores = new List<ScoreData>();

        [Inject]
        public LevelSettingsService levelSettingsService;

        /// <summary>
        /// Running total from PushScoreCmd; it is separate from the stored records and is not reset
        /// in this class.
        /// </summary>
        private int currentScore = 0;

        public int bestStarsResult { get; private set; }
        public int bestPointsResult { get; private set; }
        public int bestTimeResult { get; private set; }

        public UnityEngine.UI.Text scoreText;

        public void Awake()
        {
            // Looked up by scene object name; if absent, scoreText stays as assigned and
            // UpdateText and the position query do nothing when it is null.
            UnityEngine.GameObject scoreTextObject = UnityEngine.GameObject.Find("ui-score-text");
            if (scoreTextObject != null)
            {
                scoreText = scoreTextObject.GetComponent<UnityEngine.UI.Text>();
            }


            // Subscribe on commands and events
			this.OnEvent<ScoreData>()
                .Subscribe(x =>
                {
                    // Record numbers are 1-based list positions, e.g. the third record of a level
                    // gets 3.
                    x.record = scores.Count + 1;
                    x.levelNum = levelSettingsService.currentLevel;
                    scores.Add(x);

                    var profile = GartaLin.Classes.UserProfileManager.GetInstance().GetCurrentProfile(true);
                    if (profile != null)
                    {
                        // The whole array overwrites the stored one, so storage always mirrors the
                        // in-memory list.
                        profile.storage[profile.MODE_PREFIX(ScoreService.GetKey(levelSettingsService.currentLevel))] = scores.ToArray();
                        GartaLin.Classes.UserProfileManager.GetInstance().Save();
                    }

                    // Runs after the append, so the list has at least one entry when the bests
                    // index [0].
                    SaveBestResult();
                });

			this.OnEvent<PushScoreCmd>()
                .Subscribe(x => {
                    currentScore += x.score;
                    UpdateText();
                });

			this.OnEvent<GartaLin.Classes.GetUIPositionCmd>().Subscribe(x => {
                // Answers only SCORE position queries, leaving the result untouched for other
                // element types.
                if (x.elementType != GartaLin.Classes.GetUIPositionCmd.eElementType.SCORE)
                    return;

                if (scoreText != null)
                {
                    x.result = scoreText.transform.position;
                }

            });

            this.OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(x => {
                this.scores.Clear();

                var profile = GartaLin.Classes.UserProfileManager.GetInstance().GetCurrentProfile(true);
                if (profile != null)
                {
                    // The local array shadows the field, hence the explicit this.scores below.
                    ScoreData[] scores = profile.GetStorageObject<ScoreData[]>(profile.MODE_PREFIX(ScoreService.GetKey(levelSettingsService.currentLevel)));
                    if (scores != null && scores.Length > 0)
                    {
                        this.scores.AddRange(scores);
                    }

                    // Bests are read separately rather than recomputed, so they show even if no
                    // record list was stored.
                    bestTimeResult = profile.GetStorageObject<int>(profile.MODE_PREFIX(ScoreService.GetKeyBestTimeRecord(levelSettingsService.currentLevel)));
                    bestStarsResult = profile.GetStorageObject<int>(profile.MODE_PREFIX(ScoreService.GetKeyBestStarsRecord(levelSettingsService.currentLevel)));
                    bestPointsResult = profile.GetStorageObject<int>(profile.MODE_PREFIX(ScoreService.GetKeyBestPointsRecord(levelSettingsService.currentLevel)));
                }

            });
        }

        public void UpdateText()
        {
            if (scoreText != null)
            {
                scoreText.text = currentScore.ToString();
            }
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();


        }

        /// <summary>
        /// Recomputes all three bests from the full list, writes them to the profile and saves,
        /// e.g. stars {2,3,1} give 3 and times {0,45,30} give 30.
        /// </summary>
        private void SaveBestResult()
        {
            bestStarsResult = scores.OrderByDescending(x => x.starsCount).ToArray()[0].starsCount;
            // Non-positive times are excluded from the fastest-time search.
            var timeBestSortedArray = scores.Where(x => x.time > 0).OrderBy(x => x.time).ToArray();
            if (timeBestSortedArray.Length > 0)
            {
                bestTimeResult = timeBestSortedArray[0].time;
            }
            else
            {
                // With no positive time recorded, the best time falls back to 1000.
                bestTimeResult = 1000;
            }
            bestPointsResult = scores.OrderByDescending(x => x.pointsCount).ToArray()[0].pointsCount;

            var profile = GartaLin.Classes.UserProfileManager.GetInstance().GetCurrentProfile(true);
            if (profile != null)
            {
                profile.storage[profile.MODE_PREFIX(ScoreService.GetKeyBestPointsRecord(levelSettingsService.currentLevel))] = bestPointsResult;
                profile.storage[profile.MODE_PREFIX(ScoreService.GetKeyBestStarsRecord(levelSettingsService.currentLevel))] = bestStarsResult;
                profile.storage[profile.MODE_PREFIX(ScoreService.GetKeyBestTimeRecord(levelSettingsService.currentLevel))] = bestTimeResult;
            }
            GartaLin.Classes.UserProfileManager.GetInstance().Save();
        }

        public static string GetKey(int levelNum)
        {
            // GetKey(3) gives "level_3"; the best-record keys append a suffix, e.g.
            // "level_3_best_time".
            return string.Format("{0}{1}", kLevelNameBegin, levelNum);
        }

        public static string GetKeyBestTimeRecord(int levelNum)
        {
            return string.Format("{0}{1}{2}", kLevelNameBegin, levelNum, kBestNameTime);
        }

        public static string GetKeyBestPointsRecord(int levelNum)
        {
            return string.Format("{0}{1}{2}", kLevelNameBegin, levelNum, kBestNamePoints);
        }

        public static string GetKeyBestStarsRecord(int levelNum)
        {
            return string.Format("{0}{1}{2}", kLevelNameBegin, levelNum, kBestNameStars);
        }
    }
}
