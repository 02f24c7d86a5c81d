/*
 * Drives a level's lifecycle from scene events. When a game scene loads, it chains the briefing,
 * the spell tutorial and the start panel, and records the level number in the current profile.
 * When the scene unloads, it resets per-level state. A loss shows the lose panel. A win runs
 * WinCoroutine, which waits out cutscenes, dialogue and the hero's finish animation, publishes
 * achievement counters from LevelTimeService results, replays the achievements collected during
 * the level and finally opens the win panel. The game mode is cached in a field that
 * LevelTimeService reads through GetGameMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GartaLin.Components;
using GartaLin.Classes;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine;
using UniRx;

namespace GartaLin.Services
{
    public class LevelRuleController : SystemServiceMonoBehavior
    {
        public UIBriefingPanel uiBriefingPanel;
        public UIStartPanel uiStartPanel;
        public UIWinPanel uiWinPanel;
        public UILosePanel uiLosePanel;
    
        [Inject] public InputService inputService;
    
        /// <summary>
        /// Set by HeroAnimationWinFinish and cleared on scene unload; it lets WinCoroutine stop
        /// waiting before its finish-animation timeout runs out.
        /// </summary>
        private bool isFinishAnimationComplete;
        private eGameMode gameMode;

        /// <summary>
        /// Names from AchievementUnlockedEvent gathered during the current level. WinCoroutine
        /// shows them in order, and the unload handler clears them, so each level starts with an
        /// empty list.
        /// </summary>
        private List<string> unlockedAchievements = new List<string>();

        public override void Setup()
        {
            base.Setup();

            // Options are loaded here only if nothing has loaded them yet.
            if (!OptionsManager.isLoaded)
            {
                OptionsManager.LoadOptions();
            }

            OnEvent<SceneLoaderEvent>()
                .Where(x => x.State == SceneState.Loaded && x.SceneRoot is GameScene)
                .Subscribe(x =>
                {
                    // The mode is read again on every game-scene load, so a profile change between
                    // levels is picked up.
                    gameMode = UserProfileManager.instance.GetCurrentProfile().GetGameMode();

                    // The callbacks chain the intro: closing the briefing starts the spell
                    // tutorial, and the tutorial's completion opens the start panel. Nothing is
                    // shown while the kernel is not loaded, but the level number below is still
                    // saved.
                    if (uFrameKernel.IsKernelLoaded)
                        ShowBriefing(() =>
                            {
                                var service = uFrameKernel.Container.Resolve<SpellService>();
                                service.ShowTutorial(() => { ShowStartPanel(); });
                            },
                            (x.SceneRoot as GameScene).Settings.levelNumber);

                    var profile = UserProfileManager.GetInstance().GetCurrentProfile();
                    // Kept in the field so the win handler can pass it to NextButtonMap later.
                    level = (x.SceneRoot as GameScene).Settings.levelNumber;
                    // The key goes through MODE_PREFIX, so each game mode keeps its own latest
                    // level.
                    profile.storage[profile.MODE_PREFIX("latest_level")] = level;
                    UserProfileManager.GetInstance().Save();
                });

            OnEvent<SceneLoaderEvent>()
                .Where(x => x.State == SceneState.Unloaded && x.SceneRoot is GameScene)
                .Subscribe(x =>
                {
                    isFinishAnimationComplete = false;
                    unlockedAchievements.Clear();
                });

            OnEvent<HeroAnimationWinFinish>()
                .Subscribe(e =>
                {
                    isFinishAnimationComplete = true;
                });
            
            OnEvent<LevelGameLose>()
                .Subscribe(e =>
                {
                    // OnLose
                    uiLosePanel.Show();
                });
        
            OnEvent<LevelGameWin>()
                .Subscribe(e =>
                {
                    // Wins are ignored while this component is disabled.
                    if (this.enabled)
                    {
                        SoundManager.GetInstance().PlayMusic("track_win");
                        StartCoroutine(WinCoroutine());
                        // Called right after the coroutine starts, so the map button is saved
                        // before the win sequence plays out.
                        NextButtonMap(level);
                    }
                });

            OnEvent<AchievementUnlockedEvent>()
                .Subscribe(e =>
                {
                    unlockedAchievements.Add(e.name);
                });
        }

        /// <summary>
        /// Level number of the last loaded game scene; it stays 0 until a game scene loads, in
        /// which case NextButtonMap stores 1.
        /// </summary>
        private int level;

        /// <summary>
        /// Stores in the current profile which map button to select next, then saves the profile.
        /// Levels 39 to 43, 53 and 54 take fixed values from the switch; any other level points to
        /// the following one, so level 12 stores 13.
        /// </summary>
        public static void NextButtonMap(int level)
        {
            switch (level)
            {
                case 39:
                    UserProfileManager.GetInstance().GetCurrentProfile().storage["latest_map_button"] = 39;
                    break;
                case 40:
                    UserProfileManager.GetInstance().GetCurrentProfile().storage["latest_map_button"] = 10;
                    break;
                case 41:
                    UserProfileManager.GetInstance().GetCurrentProfile().storage["latest_map_button"] = 20;
                    break;
                case 42:
                    UserProfileManager.GetInstance().GetCurrentProfile().storage["latest_map_button"] = 30;
                    break;
                case 43:
                    UserProfileManager.GetInstance().GetCurrentProfile().storage["latest_map_button"] = 39;
                    break;
                case 53:
                    UserProfileManager.GetInstance().GetCurrentProfile().storage["latest_map_button"] = 53;
                    break;
                case 54:
                    UserProfileManager.GetInstance().GetCurrentProfile().storage["latest_map_button"] = 54;
                    break;
                default:
                    UserProfileManager.instance.GetCurrentProfile().storage["latest_map_button"] = (level + 1);
                    break;
            }
		
            UserProfileManager.instance.Save();
        }

        public eGameMode GetGameMode()
        {
            // A known mode is reused. While the mode is UNKNOWN, the profile is asked again on
            // each call, and if GetCurrentProfile(false) returns null the result stays UNKNOWN.
            if (gameMode == eGameMode.UNKNOWN)
            {
                var profile = UserProfileManager.GetInstance().GetCurrentProfile(false);
                if (profile != null)
                {
                    gameMode = profile.GetGameMode();
                }
            }

            return gameMode;
        }

        /// <summary>
        /// Console command registered as "win". It publishes LevelGameWin, so it takes the same
        /// path as a real win.
        /// </summary>
        [WBCommand("win", "Win level", false)]
        public static void Win(object[] args)
        {
            uFrameKernel.Instance.Publish(new LevelGameWin());
        }

        internal void RemoveRoof(GameObject roof, SpriteRenderer renderer, float waitTimeout, float timeout)
        {
            StartCoroutine(_RemoveRoof(roof, renderer, waitTimeout, timeout));
        }

        /// <summary>
        /// Waits waitTimeout seconds, then drives the material's _CutOff from 1 toward 0 over
        /// timeout seconds and deactivates the object. With timeout 2, after 0.5 s the value is 1.5
        /// / 2 = 0.75. A timeout of 0 or less skips the fade and hides the object at once.
        /// </summary>
        private IEnumerator _RemoveRoof(GameObject go, SpriteRenderer renderer, float waitTimeout, float timeout)
        {
            var maxTimeout = timeout;

            while (waitTimeout > 0)
            {
                waitTimeout -= Time.deltaTime;
                yield return null;
            }

            while (timeout > 0)
            {
                timeout -= Time.deltaTime;
                var progress = Mathf.Clamp01(timeout / maxTimeout);
                
                renderer.material.SetFloat("_CutOff", progress);
                yield return null;
            }
            
            go.SetActive(false);
        }
    
        public IEnumerator WinCoroutine()
        {
            // Upper bound in seconds for waiting on the hero's finish animation: 8 normally, 2
            // after a cutscene.
            float finishAnimationLength = 8;
            Cutscene scene = FindObjectOfType<Cutscene>();
            if (scene != null)
            {
                finishAnimationLength = 2;
                yield return StartCoroutine(scene.RunSceneFinal());
            }
            else
            {
                yield return new WaitForSeconds(1);
            }
            // Polls every half second while the dialogue input frame is current, so results are
            // not shown over a dialogue.
            while (inputService.GetCurrentFrame() == "dialogue")
            {
                yield return new WaitForSeconds(0.5f);
            }
            gameMode = UserProfileManager.instance.GetCurrentProfile().GetGameMode();
            // This first count only picks the fireworks; relax mode always gets the winning
            // effect.
            var starsCount = uFrameKernel.Container.Resolve<LevelTimeService>().GetStarsCount();
            if (starsCount == 3 || gameMode == eGameMode.RELAX)
            {
                var fw = GameObject.Find("fx-fireworks-win");
                if (fw != null)
                    fw.GetComponent<ParticleSystem>().Play();
            }
            else
            {
                var fw = GameObject.Find("fx-fireworks-lose");
                if (fw != null)
                    fw.GetComponent<ParticleSystem>().Play();
            }
        
            // From this push on the level clock stops, because LevelTimeService advances time only
            // while no input frame is current.
            inputService.Push("pre-win");
            yield return new WaitForSeconds(1f);
            // Waits up to finishAnimationLength seconds; the flag forces t negative, which ends
            // the wait after the current frame.
            var t = finishAnimationLength;
            while (t > 0)
            {
                t -= Time.deltaTime;
                if (isFinishAnimationComplete)
                {
                    t = -1;
                }
            
                yield return null;
            }

            var currentLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
            // Stars are read again after the waits. Relax mode then forces 0 stars, which also
            // suppresses every gold counter below.
            starsCount = uFrameKernel.Container.Resolve<LevelTimeService>().GetStarsCount();
            var time = uFrameKernel.Container.Resolve<LevelTimeService>().GetLevelTime();
            var realTime = uFrameKernel.Container.Resolve<LevelTimeService>().GetLevelRealTime();
            var points = uFrameKernel.Container.Resolve<LevelTimeService>().GetAllPoints();
            var spellService = uFrameKernel.Container.Resolve<SpellService>();
        
            if (gameMode == eGameMode.RELAX) starsCount = 0;
            if (starsCount == 3) Publish(new LevelGameWin3Stars());

            if (!spellService.isSpellUsed)
            {
                Publish(new AchievementCounterEvent() {ev = "LEVEL_COMPLETE_NO_SPELL", count = 1});
                if (starsCount == 3 && gameMode != eGameMode.RELAX)
                    Publish(new AchievementCounterEvent() {ev = "LEVEL_COMPLETE_NO_SPELL_GOLD", count = 1});
            }

            Publish(new AchievementCounterEvent() {ev = $"LEVEL_{currentLevel}_COMPLETE", count = 1});

            // The gold counter is published only when the profile's stored stars for this level
            // are below 3, so replaying a level that already has 3 stars does not count it again.
            if (starsCount == 3 && gameMode != eGameMode.RELAX &&
                UserProfileManager.instance.GetCurrentProfile().GetStars(currentLevel) < 3)
            {
                Publish(new AchievementCounterEvent() {ev = "LEVEL_GOLD_COMPLETE", count = 1});
            }

            // Achievements are shown one at a time: each panel is awaited until it deactivates,
            // then a 0.4 s pause follows. This is skipped in test mode or when there is no panel.
            if (unlockedAchievements.Count > 0 && UIAchievementsPanel.instance != null && !OptionsManager.isTestMode)
            {
                for (int index = 0; index < unlockedAchievements.Count; index++)
                {
                    UIAchievementsPanel.instance.ShowAdvanced(TR._(unlockedAchievements[index]));
                
                    while (UIAchievementsPanel.instance.gameObject.activeSelf)
                    {
                        yield return null;
                    }
                    yield return new WaitForSeconds(0.4f);
                }
            }
            
            Debug.Log("Current game mode is: " + gameMode + " stars count: " + starsCount);
        
            uiWinPanel.ShowAdvanced(starsCount, time, points, realTime);
        }

        /// <summary>
        /// Header and description come from the translation keys "level_N.header" and
        /// "level_N.description", so level 5 uses "level_5.header". Goals come from GoalService.
        /// </summary>
        public void ShowBriefing(Action closeCallback, int level)
        {
            uiBriefingPanel.ShowWithCallback(
                closeCallback,
                TR._("level_" + level + ".header"),
                TR._("level_" + level + ".description"),
                uFrameKernel.Container.Resolve<GoalService>().GetStringGoals()
            );
        }

        public void ShowStartPanel()
        {
            uiStartPanel.Show();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
        }

        public void Update()
        {
        }
    }
}
