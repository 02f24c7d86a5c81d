/*
 * Runs a level's countdown and a repeating day timer, and turns the remaining time into stars and
 * points. On game-scene load, Run reads the level's time limits from LevelSettingsService, scales
 * them in challenge mode and places the medal markers on the bar. Update then drains
 * timeoutCurrent on each unpaused frame, ticks the day timer and publishes LevelGameLose when the
 * countdown reaches zero. Commands add time to either clock, and freeze spells pause both. Time
 * advances only while InputService has no current frame, and LevelRuleController reads
 * GetStarsCount, GetLevelTime and GetAllPoints after a win.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Components;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Services
{
    public class PushDayTimeCmd
    {
        public float time;
    }
    
    public class PushLevelTimeCmd
    {
        public float time;
    }

    public class DayLeftEvent
    {
        
    }
    
    [WBClassAlias("lts")]
    public class LevelTimeService : SystemServiceMonoBehavior
    {
        public enum eState
        {
            NON_INITIALIZED,
            INITIALIZED,
            RUNNING,
            FINISHED
        }

        public enum eWorkingMode
        {
            STARS,
            CHECK
        }

        /// <summary>
        /// STARS shows silver and gold markers and gives 1 to 3 stars. CHECK uses only the gold
        /// threshold and gives 3 or 2 stars while time remains.
        /// </summary>
        public eWorkingMode workingMode = eWorkingMode.CHECK;
    
        [Inject]
        public InputService inputService;

        [Inject] 
        public LevelSettingsService settingsService;

        [Inject] 
        public SpellService spellService;

        [Inject] 
        public LevelRuleController levelRuleController;
    
        private eState state = eState.INITIALIZED;
        private Transform panelTransform;
        private CanvasGroup group;
        private Image progress;
        private Transform silverMedal;
        private Transform goldMedal;
        private Image dayTimeFill;
        private Image freezeImage;

        /// <summary>
        /// The thresholds are remaining seconds: timeoutGold and timeoutSilver are the limit minus
        /// the configured goldtime and silvertime, and timeoutCurrent counts down from timeoutMax.
        /// realTimeout counts up the elapsed unpaused seconds.
        /// </summary>
        private float timeoutMax;
        private float timeoutGold;
        private float timeoutSilver;
        private float timeoutCurrent;
        private float realTimeout;

        public string GetFullTimePlay()
        {
            // The cast applies before the division, so 125.7 s becomes 125 and yields "02:05".
            // Playtimes of 100 minutes or more keep all their digits.
            int timeMinutes = (int) realTimeout / 60;
            int timeSeconds = (int) realTimeout % 60;
            
            var minutesText = timeMinutes.ToString();
            while (minutesText.Length < 2)
                minutesText = '0' + minutesText;
            
            var secondsText = timeSeconds.ToString();
            while (secondsText.Length < 2)
                secondsText = '0' + secondsText;
            
            return minutesText + ':' + secondsText;
        }
        
        public Timer dayTimer;
    
        public override void Setup()
        {
            base.Setup();
            // The period comes from "balance.daytime" in the global settings, with a default of
            // 10.
            dayTimer = new Timer(ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("balance.daytime", 10f), -1);

            // The "level-time-panel" object and its "freeze" child must exist here. "ui-daytime"
            // is optional, and without it dayTimeFill stays null.
            panelTransform = GameObject.Find("level-time-panel").transform;
            group = panelTransform.GetComponent<CanvasGroup>();
            freezeImage = panelTransform.Find("freeze").GetComponent<Image>();
            
            var uiDayTime = GameObject.Find("ui-daytime");
            if (uiDayTime != null)
            {
                var dayTimeTransform = uiDayTime.transform.Find("fill");
                dayTimeFill = dayTimeTransform.GetComponent<Image>();
            }
            
            InitializeUserInterface();
            
            OnEvent<SceneLoaderEvent>().Where(evt => evt.State == SceneState.Loaded && evt.SceneRoot is GameScene).Subscribe(evt =>
            {
                Run();
            });

            OnEvent<PushLevelTimeCmd>().Subscribe(x =>
            {
                PushTime(x.time);
            });

            OnEvent<PushDayTimeCmd>().Subscribe(x =>
            {
                PushDayTime(x.time);
            });

            OnEvent<OnSpellStartedEvent>().Subscribe(x =>
            {
                if (x.spellType == eSpellType.FREEZE_TIME)
                {
                    FreezeTime();
                }
            });
            
            OnEvent<OnSpellStoppedEvent>().Subscribe(x =>
            {
                if (x.spellType == eSpellType.FREEZE_TIME)
                {
                    UnfreezeTime();
                }
            });

            // Answers UI position queries by writing into the command object. A DAYTIME query
            // without the day bar leaves result unchanged.
            OnEvent<GetUIPositionCmd>().Subscribe(x =>
            {
                if (x.elementType == GetUIPositionCmd.eElementType.DAYTIME)
                {
                    if(dayTimeFill != null)
                        x.result = dayTimeFill.transform.position;
                }
                else if (x.elementType == GetUIPositionCmd.eElementType.LEVELTIME)
                {
                    x.result = progress.transform.position;
                }
            });
        }

        public bool IsNeedFastThrow()
        {
            var fastThrowTimeout = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("balance.daytimefastthrow", 5f);
            
            // True while more than "balance.daytimefastthrow" seconds (default 5) remain until the
            // next day tick, as reported by GetRest.
            if (dayTimer.GetRest() > fastThrowTimeout) return true;

            return false;
        }
        
        public void FreezeTime()
        {
            freezeImage.transform.Find("appear_particles").GetComponent<ParticleSystem>().Play(true);
            freezeImage.GetComponent<Animator>().SetBool("isWorking", true);
        }

        public void UnfreezeTime()
        {
            freezeImage.GetComponent<Animator>().SetBool("isWorking", false);
            freezeImage.transform.Find("disappear_particles").GetComponent<ParticleSystem>().Play(true);
        }

        public void PushDayTime(float time)
        {
            dayTimer.Append(time);
        }

        /// <summary>
        /// Adds seconds to the countdown, which can lift it above timeoutMax. In STARS mode, a
        /// medal lost earlier is shown again once the time climbs back above its threshold.
        /// </summary>
        public void PushTime(float time)
        {
            timeoutCurrent += time;

            if (workingMode == eWorkingMode.STARS)
            {
                if (timeoutCurrent > timeoutGold)
                {
                    goldMedal.GetChild(1).GetComponent<Image>().enabled = true;
                }
                
                if (timeoutCurrent > timeoutSilver)
                {
                    silverMedal.GetChild(1).GetComponent<Image>().enabled = true;
                }
            }
        }

        public void InitializeUserInterface()
        {
            progress = panelTransform.transform.Find("fill").GetComponent<Image>();

            if(workingMode == eWorkingMode.STARS)
                silverMedal = panelTransform.transform.Find("silver");

            goldMedal = panelTransform.transform.Find("gold");
            state = eState.INITIALIZED;
        }

        public void Run()
        {
            // Example: time 100, goldtime 60 and silvertime 80 give timeoutGold 40 and
            // timeoutSilver 20. Challenge mode scales all three by 1.15, to 115, 46 and 23.
            timeoutMax = settingsService.levelConfig.GetFloat("time", 100);
            timeoutGold = timeoutMax - settingsService.levelConfig.GetFloat("goldtime", 90);
            timeoutSilver = timeoutMax - settingsService.levelConfig.GetFloat("silvertime", 90);

            var mode = levelRuleController.GetGameMode();

            if (mode == eGameMode.CHALLENGE)
            {
                timeoutMax *= 1.15f;
                timeoutGold *= 1.15f;
                timeoutSilver *= 1.15f;
            }
            
            timeoutCurrent = timeoutMax;

            var anchoredPosition = progress.rectTransform.anchoredPosition;
            var sizeDelta = progress.rectTransform.sizeDelta;

            // The marker offset is the fraction of time already spent at the threshold. With 40 of
            // 100 seconds left, the gold marker sits 0.6 of the bar height below the bar's
            // anchored position.
            AlignMedal(goldMedal.GetComponent<RectTransform>(), anchoredPosition, sizeDelta, 1.0f - timeoutGold / timeoutMax);

            if(workingMode == eWorkingMode.STARS)
                AlignMedal(silverMedal.GetComponent<RectTransform>(), anchoredPosition, sizeDelta, 1.0f - timeoutSilver / timeoutMax);

            if (workingMode == eWorkingMode.STARS)
            {
                silverMedal.GetChild(1).GetComponent<Image>().enabled = true;
                goldMedal.GetChild(1).GetComponent<Image>().enabled = true;
            }

            progress.fillAmount = 1.0f;

            // A limit of 0 or relax mode hides the whole panel. In relax mode the countdown also
            // stays at timeoutMax, because Update returns before draining it.
            if (timeoutMax == 0 || levelRuleController.GetGameMode() == eGameMode.RELAX)
            {
                panelTransform.gameObject.SetActive(false);
            }
        }
        
        private void AlignMedal(RectTransform medal, Vector2 anchoredPosition, Vector2 sizeDelta, float progress)
        {
            var medalPosition = medal.anchoredPosition;
            medalPosition.y = anchoredPosition.y - sizeDelta.y * progress; 
            medal.anchoredPosition = medalPosition;
        }

        /// <summary>
        /// Worked cases with gold 40 and silver 20: 55 s left gives 3. With 30 s left, STARS gives
        /// 2. With 10 s left, STARS gives 1 but CHECK gives 2. With 0 s left, CHECK gives 1. A
        /// limit of 0 always gives 3.
        /// </summary>
        public int GetStarsCount()
        {
            if (timeoutMax == 0)
            {
                return 3;
            }

            if (timeoutCurrent > timeoutGold)
            {
                return 3;
            }

            if (workingMode == eWorkingMode.STARS)
            {
                if (timeoutCurrent > timeoutSilver)
                {
                    return 2;
                }

                return 1;
            }

            return timeoutCurrent > 0 ? 2 : 1;
        }

        public int GetLevelRealTime()
        {
            return (int)realTimeout;
        }
        
        /// <summary>
        /// Relax mode reports real elapsed seconds; other modes report the countdown used, which
        /// pushed time reduces.
        /// </summary>
        public int GetLevelTime()
        {
            var mode = levelRuleController.GetGameMode();

            if (mode == eGameMode.RELAX)
            {
                return (int) realTimeout;
            }

            return (int) (timeoutMax - timeoutCurrent);
        }

        public int GetAllPoints()
        {
            return GetTimePoints() + GetResourcesPoints();
        }

        /// <summary>
        /// Every resource unit is worth "points.resource.multiplier" points (default 5), so counts
        /// of 12 and 3 give 75.
        /// </summary>
        public int GetResourcesPoints()
        {
            var modifier = ConfigDatabase.instance.GetSection("globalsettings", "global").GetInt("points.resource.multiplier", 5);
            var points = 0;
            var resources = uFrameKernel.Container.Resolve<ResourceManager>().GetResources();

            foreach (KeyValuePair<Resource.eType, int> entry in resources)
            {
                points += entry.Value * modifier;
            }
            
            return points;
        }

        public void HidePanel()
        {
            if (group != null)
            {
                group.alpha = 0;
            }
        }

        public void ShowPanel()
        {
            if (group != null)
            {
                group.alpha = 1;
            }
        }

        /// <summary>
        /// SUPERHARD raises the multiplier by 1.5 and truncates it, so 5 becomes 7. The remaining
        /// time is truncated before multiplying, so 37.8 s times 5 gives 185. In relax mode,
        /// elapsed real time is subtracted from the undrained limit and clamped, so slow play
        /// scores 0 rather than a negative value.
        /// </summary>
        public int GetTimePoints()
        {
            var multiplier = ConfigDatabase.instance.GetSection("globalsettings", "global").GetInt("points.time.multiplier", 5);
            var mode = levelRuleController.GetGameMode();

            if (mode == eGameMode.SUPERHARD)
            {
                multiplier = (int)(multiplier * 1.5f);
            }
            if (mode == eGameMode.RELAX)
            {
                return (int) Mathf.Clamp(timeoutCurrent - realTimeout, 0, int.MaxValue) * multiplier;
            }

            return (int) Mathf.Clamp(timeoutCurrent, 0, int.MaxValue) * multiplier;
        }
        public void Update()
        {
            // A running freeze spell stops all clocks here, including real time and the day timer.
            if (spellService.IsSpellRunning(eSpellType.FREEZE_TIME))
            {
                return;
            }
            
            // Only frames with no current input frame count, so any pushed frame, such as
            // "dialogue" or "pre-win", pauses everything.
            if (uFrameKernel.IsKernelLoaded && inputService.GetCurrentFrame() == null)
            {
                realTimeout += Time.deltaTime;

                float multiplier = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("spell.fast_resources_output.multiplier", 1);
                // Fast resource output speeds up only the day timer, by
                // "spell.fast_resources_output.multiplier".
                var dayTimerUpdate = spellService.IsSpellRunning(eSpellType.FAST_RESOURCES_OUTPUT)
                    ? Time.deltaTime * multiplier
                    : Time.deltaTime;

                if (dayTimeFill != null)
                {
                    // While the bar is flashing, its fill is left alone so the flash is not
                    // overwritten.
                    if (dayTimeFill is UIImageFlash)
                    {
                        if (!(dayTimeFill as UIImageFlash).IsFlashing())
                        {
                            dayTimeFill.fillAmount = dayTimer.Progress();
                        }
                    }
                    else
                    {
                        dayTimeFill.fillAmount = dayTimer.Progress();
                    }
                }
                
                // When Tick reports true, the bar flashes and DayLeftEvent is published.
                if (dayTimer.Tick(dayTimerUpdate))
                {
                    if(dayTimeFill != null)
                        dayTimeFill.SendMessage("Flash");
                    
                    Publish(new DayLeftEvent());
                }
                
                // Relax mode keeps the day timer running but never drains the level countdown.
                if (levelRuleController.GetGameMode() == eGameMode.RELAX)
                {
                    return;
                }

                if (spellService.IsSpellRunning(eSpellType.FREEZE_TIME))
                {
                    return;
                }

                if (timeoutCurrent > 0.0f)
                {
                    var previousTimeout = timeoutCurrent;
                    timeoutCurrent -= Time.deltaTime;

                    if (workingMode == eWorkingMode.STARS)
                    {
                        // Marker images are switched off on the frame where time crosses below a
                        // threshold; comparing the previous and new values makes this happen once
                        // per crossing.
                        if (previousTimeout >= timeoutGold && timeoutCurrent < timeoutGold)
                        {
                            goldMedal.GetChild(1).GetComponent<Image>().enabled = false;
                        }
                    
                        if (previousTimeout >= timeoutSilver && timeoutCurrent < timeoutSilver)
                        {
                            silverMedal.GetChild(1).GetComponent<Image>().enabled = false;
                        }
                    }
                    else
                    {
                        // CHECK mode instead plays a sound and a star effect at the gold marker
                        // when the gold threshold is crossed.
                        if (previousTimeout >= timeoutGold && timeoutCurrent < timeoutGold)
                        {
                            SoundManager.GetInstance()
                                .PlaySound("star_gone");
                            Publish(new PlayFXCmd
                                {
                                    position = goldMedal.transform.position,
                                    fxName = "fx-star"
                                }
                            );
                        }
                    }

                    progress.fillAmount = Mathf.Clamp01(timeoutCurrent / timeoutMax);
            
                    // The loss is published only on the frame that crosses zero; after that, the
                    // outer check stops any further draining.
                    if (previousTimeout > 0.0f && timeoutCurrent <= 0.0f)
                    {
                        Publish(new LevelGameLose());
                    }
                }
            }
        }
    }
}
