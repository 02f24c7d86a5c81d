/*
 * Drives the level-select map. It builds an ordered list of level buttons, restores and centers
 * the last played button, and shows the total score. It also scrolls the map using the roll
 * buttons or by hovering near the screen edges. Play stores the selected index and loads either
 * the level scene or a comic that has not been seen yet. The static helpers compute star totals
 * and choose the scene to show after a level ends. Awake must run before Start, Select, Play or
 * GetButtonForLevel, because all of them read the buttons array.
 */
using UnityEngine;
using System.Collections;
using GartaLin.Services;
using UnityEngine.UI;
using System.Linq;
using GartaLin.Classes;
using Assets.Game.Components;
using UnityEngine.Analytics;

namespace GartaLin.Components
{
    public class UIGlobalMapWindow : MonoBehaviour
    {

        public float scrollSpeed = 20.0f;
        public Text scoreText;
        /// <summary>
        /// Width of each edge hover zone, as a fraction of the viewport (10%).
        /// </summary>
        public const float border_c = 0.1f;
        public Image arrowLeft, arrowRight;
        public ScrollRect scrollRect;
        /// <summary>
        /// Arrow strengths from the previous frame, used to smooth the edge-scroll values between
        /// frames.
        /// </summary>
        private float oldLeftValue = 0;
        private float oldRightValue = 0;
        /// <summary>
        /// Sorted by levelNum. Play and Start store and read positions in this array, not level
        /// numbers.
        /// </summary>
        private UILevelMapAdvancedButton[] buttons;
        public UIRollButton rollRightButton;
        public UIRollButton rollLeftButton;



        public void Awake()
        {
            //init levels
            GetComponentsInChildren<UILevelMapAdvancedButton>().ToList().ForEach(x =>
            {
                // Regular level buttons take their number from the GameObject name, so "level12"
                // becomes 12; puzzle and comic buttons keep their own levelNum.
                if (x.isPuzzle == false && x.isComics == false)
                    x.levelNum = int.Parse(x.name.Replace("level", string.Empty));
            });

            // Negative levelNums sort as int.MaxValue, which moves non-level buttons to the end.
            // OrderBy is stable, so ties keep their hierarchy order.
            buttons = GetComponentsInChildren<UILevelMapAdvancedButton>().OrderBy(x =>
            {
                if (x.levelNum >= 0)
                {
                    return x.levelNum;
                }
                return int.MaxValue;
            }).ToArray();

        }

        public static bool IsBonusLevel(int level)
        {
            // Returns true for exactly these five level numbers and false for every other value.
            return level == 40 || level == 41 || level == 42 || level == 43 || level == 54;
        }

        /// <summary>
        /// Clears every button before selecting one, so at most one button is selected afterwards.
        /// </summary>
        public void Select(UILevelMapAdvancedButton button)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Selected = false;
            }

            button.Selected = true;
        }

        public void MainMenu()
        {
            if (PreloaderService.instance != null)
            {
                PreloaderService.instance.LoadScene("mainmenu");
            }
        }

        /// <summary>
        /// Sums the best-star records for indexes 0 through 99 under the current mode prefix.
        /// </summary>
        public static int GetStarsCount(Classes.UserProfile profile)
        {
            int starsCount = 0;

            for (int i = 0; i < 100; i++)
            {
                starsCount = starsCount + profile.GetStorageObject<int>(profile.MODE_PREFIX(ScoreService.GetKeyBestStarsRecord(i)));
            }
            return starsCount;
        }

        /// <summary>
        /// level is one lower than the button numbering: level 4 returns the button whose levelNum
        /// is 5. Returns null when no button matches.
        /// </summary>
        public UILevelMapAdvancedButton GetButtonForLevel(int level)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].levelNum == level + 1)
                {
                    return buttons[i];
                }
            }

            return null;
        }

        public void Start()
        {
            Analytics.CustomEvent("GlobalMapEnter");

            Classes.UserProfile profile = Classes.UserProfileManager.GetInstance().GetCurrentProfile(true);
            // Array index saved by Play. If it is outside the array, the loop below finds no match
            // and nothing is selected.
            int latestMapButton = profile.GetStorageInt("latest_map_button");
            Vector3 globalMapPosition = Vector3.zero;

            RectTransform rect = null;
            bool hasButton = false;

            for (int i = 0; i < buttons.Length; i++)
            {
                if (i == latestMapButton)
                {
                    if (i >= buttons.Length - 1)
                    {
                        Select(buttons[buttons.Length - 1]);
                    }
                    else
                        Select(buttons[i]);

                    rect = buttons[i].GetComponent<RectTransform>();
                    globalMapPosition = buttons[i].GetComponent<RectTransform>().localPosition;
                    hasButton = true;
                    break;
                }
            }

            // Centers the view on whichever button ended up selected, if any.
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Selected)
                {
                    StartCoroutine(Scroll(buttons[i].GetComponent<RectTransform>()));
                    break;
                }
            }

            scoreText.text = string.Format(TR._("ui.map.score"), GetScore());
        }

        /// <summary>
        /// Waits one frame so the centering happens after this Start has finished. SendMessage then
        /// calls CenterOnItem on the scroll rect's GameObject.
        /// </summary>
        public IEnumerator Scroll(RectTransform transform)
        {
            yield return null;
            scrollRect.SendMessage("CenterOnItem", transform);

        }

        /// <summary>
        /// Adds up the current profile's scores for levels 0 through 59.
        /// </summary>
        public int GetScore()
        {
            int max = 0;
            for (int i = 0; i < 60; i++)
            {
                max = max + GartaLin.Classes.UserProfileManager.instance.GetCurrentProfile(true).GetScore(i);
            }

            return max;
        }

        public void Play()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Selected)
                {
                    Classes.UserProfile profile = Classes.UserProfileManager.GetInstance().GetCurrentProfile(true);
                    // The saved value is the index in buttons, which Start uses to restore the
                    // selection next time.
                    profile.storage[("latest_map_button")] = i;
                    // The profile is saved even when no PreloaderService exists and no scene gets
                    // loaded.
                    profile.SetMoveMapForward(false);
                    Classes.UserProfileManager.GetInstance().Save();
                    

                    if (PreloaderService.instance != null)
                    {
                        GartaLin.Services.SoundManager.GetInstance().PlaySound("assign");

                        // Level 0 goes through "comics1" until the profile has a "comics1_open"
                        // key, and level 44 does the same with "comics6". After that, both load
                        // their level scene directly.
                        if (buttons[i].levelNum == 0)
                        {
                            if (profile.storage.ContainsKey("comics1_open") == false)
                            {
                                PreloaderService.instance.LoadScene("comics1");
                            }
                            else
                            {
                                PreloaderService.instance.LoadScene(string.Format("level{0}", buttons[i].levelNum ));
                            }
                        }
                        else if (buttons[i].levelNum == 44)
                        {
                            if (profile.storage.ContainsKey("comics6_open") == false)
                            {
                                PreloaderService.instance.LoadScene("comics6");
                            }
                            else
                            {
                                PreloaderService.instance.LoadScene(string.Format("level{0}", buttons[i].levelNum));
                            }
                        }
                        else 
                        if (buttons[i].levelNum > -1)
                        {
                            PreloaderService.instance.LoadScene(string.Format("level{0}", buttons[i].levelNum ));
                        }
                        else
                        {
                            // Buttons with a negative levelNum, such as puzzles and comics, load a
                            // scene named after the button's GameObject.
                            PreloaderService.instance.LoadScene(buttons[i].name);
                        }
                    }

                    break;
                }

            }
        }

        public void Leaderboard()
        {
            if (PreloaderService.instance != null)
            {
                PreloaderService.instance.LoadScene("leaderboards");
            }
        }

        public void Update()
        {
            // Editor-only shortcut: the A key recenters the map on the selected button.
            if (Application.isEditor && Input.GetKeyDown(KeyCode.A))
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    if (buttons[i].Selected == true)
                    {
                        scrollRect.SendMessage("CenterOnItem", buttons[i].GetComponent<RectTransform>());
                    }
                }
            }

            // обработка скрола шкалы
            if (rollLeftButton && rollLeftButton.isPressed)
            {
                // Roll buttons scroll at scrollSpeed normalized units per second while held,
                // clamped to the 0–1 range.
                scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition - Time.deltaTime * scrollSpeed);
            }
            if (rollRightButton && rollRightButton.isPressed)
            {
                scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition + Time.deltaTime * scrollSpeed);
            }

            float y = Camera.main.ScreenToViewportPoint(Input.mousePosition).y;
            float x = Camera.main.ScreenToViewportPoint(Input.mousePosition).x;
            // Each value maps to 0–1 inside a 10% edge band. For example, a mouse at x = 0.05
            // gives (0.1 − 0.05) × 10 = 0.5 on the left, and x = 0.95 gives (0.95 − 0.9) × 10 =
            // 0.5 on the right.
            float leftValue = Mathf.Clamp(border_c - x, 0, border_c) * 10f;
            float rightValue = Mathf.Clamp((x - 0.9f), 0, border_c) * 10f;
            // Rising values ease in at a rate of 2 per second, while falling values use 100 per
            // second and snap down within a frame or two. The arrow fades in slowly and vanishes
            // almost at once.
            leftValue = Mathf.Lerp(oldLeftValue, leftValue, Time.deltaTime * (leftValue < oldLeftValue ? 100.0f : 2.0f));
            rightValue = Mathf.Lerp(oldRightValue, rightValue, Time.deltaTime * (rightValue < oldRightValue ? 100.0f : 2.0f));
            // Edge scrolling only works in the middle vertical band of the viewport (0.3–0.7), and
            // never while the left mouse button is held.
            if (y < 0.3f || y > 0.7f)
            {
                leftValue = rightValue = 0;
            }

            if (Input.GetMouseButton(0))
            {
                leftValue = 0;
                rightValue = 0;
            }

            // The arrow alpha equals the scroll strength, so the arrows are visible exactly while
            // edge scrolling is active.
            arrowLeft.color = new Color(1.0f, 1.0f, 1.0f, leftValue);
            arrowRight.color = new Color(1.0f, 1.0f, 1.0f, rightValue);
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition + Time.deltaTime * scrollSpeed * rightValue);
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition - Time.deltaTime * scrollSpeed * leftValue);
            // When the values were zeroed above, the next frame eases in again from zero.
            oldLeftValue = leftValue;
            oldRightValue = rightValue;
        }

        public void Castle()
        {
            if (PreloaderService.instance != null)
            {
                PreloaderService.instance.LoadScene("castle");
            }
        }

        /// <summary>
        /// Returns the map scene by default. After levels 9, 19, 29, 39 and 53 it returns a comic
        /// scene instead, but only if that comic has no "_open" key in the profile yet. For
        /// example, 19 gives "comics3" the first time and "map" afterwards. If the result is still
        /// the map and the profile needs the castle opened, "castle" is returned instead.
        /// </summary>
        public static string GetNextSceneAfterLevel(int levelNum)
        {
            string sceneName = GetMapScene();

            if (levelNum == 9)
            {
                sceneName = "comics2";
            }
            else if (levelNum == 19)
            {
                sceneName = "comics3";
            }
            else if (levelNum == 29)
            {
                sceneName = "comics4";
            }
            else if (levelNum == 39)
            {
                sceneName = "comics5";
            }
            else if (levelNum == 53)
            {
                sceneName = "comics7";
            }

            if (sceneName != GetMapScene())
            {
                UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
                if (profile.storage.ContainsKey(sceneName + "_open"))
                {
                    sceneName = GetMapScene();
                }
            }
            //for castle
            if (sceneName == GetMapScene() && UserProfileManager.GetInstance().GetCurrentProfile(true).IsNeedOpenCastle())
                sceneName = "castle";

            return sceneName;
        }

        public static string GetMapScene()
        {
            return "map";
        }

    }
}
