/*
 * Shows one node of the level map, which can be a regular level, a bonus level, a puzzle or a
 * comics entry, and sets its look from the current profile's saved progress. Awake works out
 * whether the node is available and its star count, then assigns State. Each write to State or
 * Selected calls UpdateState, which tints the images and shows only the one image that matches the
 * state. A click selects the node in UIGlobalMapWindow, and a second click within half a second
 * calls Play there. Hovering shows a translated hint built from GetHeader and GetDescription.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;

namespace Assets.Game.Components
{
    public class UILevelMapAdvancedButton : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
    {


        /// <summary>
        /// Found by name in Awake; while this node is selected, Update moves it onto the button
        /// every frame.
        /// </summary>
        public GameObject fxIcon = null;

        /// <summary>
        /// Stays -1 for puzzle and comics nodes unless set in the inspector; regular levels parse
        /// it from the object name in Awake.
        /// </summary>
        public int levelNum = -1;

        public string puzzleName;
        public bool isBonus;
        public bool isPuzzle = false;
        public bool isComics;
        public int puzzleRequired;
        public Image puzzlePiece;
        public Image puzzleFull;
        public Image puzzleEmpty;
        
        bool _isSelected = false;
        public bool Selected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                UpdateState();
            }
        }

        eLevelState _state = eLevelState.LOCKED;

        public eLevelState State
        {
            get
            {
                return _state;
            }

            set
            {
                _state = value;

                UpdateState();
            }
        }

        /// <summary>
        /// Indexed by the eLevelState value: NORMAL_0..NORMAL_3 are 0..3, BONUS is 4, LOCKED is 5
        /// and UNLOCKED is 6. If the array has fewer entries, that state shows no image.
        /// </summary>
        public Image[] images;

        /// <summary>
        /// Also runs from the Selected and State setters, so puzzleEmpty and puzzleFull must be
        /// assigned before either is first set. Every assignment State gets in Awake therefore
        /// calls it.
        /// </summary>
        public void UpdateState()
        {
            // Full white only for a selected node that is not locked. Otherwise it gets a grey
            // tint, lighter for comics (0.85) than for the rest (0.7).
            bool enabled = (Selected && State != eLevelState.LOCKED);

            foreach (Image image in images)
            {
                if (isComics)
                {
                    image.color = enabled ? Color.white : new Color(0.85f, 0.85f, 0.85f, 1f);
                }
                else
                {
                    image.color = enabled ? Color.white : new Color(0.7f, 0.7f, 0.7f, 1f);
                }
                // Written on every pass of the loop, so both puzzle images end with the colour of
                // the last image.
                puzzleEmpty.color = image.color;
                puzzleFull.color = image.color;
            }

            for (int i = 0; i < images.Length; i++)
            {
                if ((int)State == i)
                {
                    images[i].gameObject.SetActive(true);
                }
                else
                {
                    images[i].gameObject.SetActive(false); 
                }
            }
        }

        public enum eLevelState
        {
            /// <summary>
            /// The declaration order is the index into images, so reordering these values changes
            /// which image UpdateState shows.
            /// </summary>
            NORMAL_0, NORMAL_1, NORMAL_2, NORMAL_3, BONUS, LOCKED, UNLOCKED
        }
        
        public void Awake()
        {
            fxIcon = GameObject.Find("fx-icon-loop");

            if (!isPuzzle && !isComics)
            {
                // Expects names such as "level12", which gives 12; any other name makes int.Parse
                // throw.
                levelNum = int.Parse(this.name.Replace("level", string.Empty));
            }
            
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(true);

            // Progress is read under MODE_PREFIX keys, so stars and availability are kept apart
            // for each game mode.
            int star_score = profile.GetStorageObject<int>(profile.MODE_PREFIX(ScoreService.GetKeyBestStarsRecord(levelNum)));
            // Level 0 is always available, and so is any negative levelNum, which includes
            // unparsed puzzle and comics nodes left at -1.
            bool isAvalible = profile.GetStorageObject<bool>(profile.MODE_PREFIX(GetLevelKey(levelNum))) ||
                levelNum == 0 ||
                DebugService.openmap ||
                levelNum < 0 ;
            
            if (isBonus)
            {
                puzzlePiece.enabled = false;

                // Bonus nodes ignore the stored level flag and open only once their required
                // puzzle is completed.
                isAvalible = DebugService.openmap || profile.IsPuzzleCompleted(puzzleRequired);
                transform.Find("levelnum").GetComponentInChildren<Text>().text = string.Empty;
            }
            else if (isPuzzle)
            {
                puzzlePiece.enabled = false;
                transform.Find("levelnum").GetComponentInChildren<Text>().text = string.Empty;
                
                if (profile.IsPuzzleCompleted(puzzleRequired))
                {
                    puzzleFull.gameObject.SetActive(true);
                }
                else
                {
                    puzzleEmpty.gameObject.SetActive(true);
                }
            }
            else if (isComics)
            {
                puzzlePiece.enabled = false;
                transform.Find("levelnum").GetComponentInChildren<Text>().text = string.Empty;

                // The comics node is switched off entirely until the profile has a storage key
                // made from its object name plus "_open".
                if (!profile.storage.ContainsKey(this.name + "_open"))
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                // The piece icon shows while this level's puzzle part is still uncollected.
                puzzlePiece.enabled = !profile.IsPuzzleCollected(PuzzlePartEntity.GetPartId(levelNum));
                transform.Find("levelnum").GetComponentInChildren<Text>().text = GetTextLevelNum(levelNum);
            }

            if (isAvalible == false)
            {
                puzzlePiece.enabled = false;
                State = eLevelState.LOCKED;


                // A locked bonus node is shown with the BONUS image instead of LOCKED. Because
                // State is set twice here, UpdateState runs twice.
                if (isBonus)
                {
                    State = eLevelState.BONUS;
                }
            }
            else
            {
                // Maps stars to a state: 0 gives UNLOCKED, 1 and 2 give NORMAL_1 and NORMAL_2, and
                // any other value gives NORMAL_3. NORMAL_0 is never assigned here.
                if (star_score == 0)
                {
                    State = eLevelState.UNLOCKED;
                }
                else
                {
                    if (star_score == 1)
                    {
                        State = eLevelState.NORMAL_1;
                    }
                    else if (star_score == 2)
                    {
                        State = eLevelState.NORMAL_2;
                    }
                    else
                    {
                        State = eLevelState.NORMAL_3;
                    }
                }
            }



            Button button = GetComponent<Button>();
            // The listener captures the isAvalible local, so availability stays as it was computed
            // when Awake ran.
            button.onClick.AddListener(() =>
            {
                if (isAvalible)
                {
                    GameObject.FindObjectOfType<UIGlobalMapWindow>().Select(this);

                    // Uses real time, so game time scaling does not affect it. Each click stores
                    // its own time, and two clicks 0.3 s apart select the node and then start
                    // play.
                    if (Time.realtimeSinceStartup - lastClickTime < 0.5f)
                    {
                        GameObject.FindObjectOfType<UIGlobalMapWindow>().Play();
                    }

                    lastClickTime = Time.realtimeSinceStartup;
                }
            });
        }

        float lastClickTime = 0f;

        /// <summary>
        /// Converts the zero-based index into the number shown to the player, removing 4 above
        /// index 40. For example, 12 shows "13" and 45 shows "42".
        /// </summary>
        public static string GetTextLevelNum(int levelNum)
        {
            if (levelNum > 40)
            {
                return (levelNum + 1 - 4).ToString();
            }
            else
            {
                return (levelNum + 1).ToString();
            }
        }
        
        public void Update()
        {
            if (this.Selected)
            {
                fxIcon.transform.position = this.GetComponent<RectTransform>().position;
            }
        }
        
        /// <summary>
        /// Gives the storage key for a level's availability flag, which Awake reads through
        /// MODE_PREFIX; level 7 gives "level_7_avalible".
        /// </summary>
        public static string GetLevelKey(int levelNum)
        {
            return string.Format("level_{0}_avalible", levelNum);
        }

        public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // The header and description are translation keys, and TR._ turns them into text here.
            UIMapHint.instance.ShowHint(this.GetComponent<RectTransform>().position, TR._(GetHeader()), TR._(GetDescription()));
        }

        /// <summary>
        /// Comics is checked first, so a node flagged as both comics and puzzle gets the comics
        /// header.
        /// </summary>
        public string GetHeader()
        {
            if (isComics)
            {
                return "ui.map.comics";
            }

            if (!isPuzzle)
            {
                return string.Format("level_{0}.header", levelNum);
            }
            else
            {
                return puzzleName;
            }
        }

        /// <summary>
        /// Puzzle is checked before comics here, the reverse of GetHeader.
        /// </summary>
        public string GetDescription()
        {

            if (isPuzzle)
            {
                return string.Empty;
            }
            else if (isComics)
            {
                return this.name + "_name";
            }
            else
            {
                UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
                int star_score = profile.GetStorageObject<int>(profile.MODE_PREFIX(ScoreService.GetKeyBestStarsRecord(levelNum)));


                // Depends on the State assigned in Awake, so a locked bonus node reports
                // "lockedbonus".
                if (this.State == eLevelState.LOCKED || this.State == eLevelState.BONUS)
                {
                    if (this.State == eLevelState.BONUS)
                    {
                        return "map.level.lockedbonus";
                    }
                    return "map.level.locked";
                }
                
                // Passing a level with zero stars is reported separately as an easy completion.
                if (profile.IsLevelPassed(levelNum))
                {
                    if (star_score > 0)
                    {
                        return "map.level.completed";
                    }
                    else
                    {
                        return "map.level.easycompleted";
                    }
                }
                else
                {
                    return "map.level.notcompleted";
                }
            }
        }
        
        public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
            UIMapHint.instance.HideHint();
        }
    }
}
