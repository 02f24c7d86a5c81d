/*
 * Runs the in-game pause menu. Show and Hide are paired through a state flag. Show mutes sound,
 * pushes a "pause" input frame, blurs the main camera and hides objects tagged HideOnPause after
 * saving their active states. Hide reverses each of these steps. Escape and the menu button open
 * the panel. The panel buttons either close it or ask for confirmation before leaving the level.
 * Skip instead records the skip, stores a level flag in the profile and loads the next scene.
 */
using System.Collections.Generic;
using UnityEngine;
using uFrame.Kernel;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;

namespace GartaLin.Services
{
    public class PauseService : SystemServiceMonoBehavior
    {
        [uFrame.IOC.Inject]
        public InputService inputService;

        Transform panelTransform;
        /// <summary>
        /// Guards Show and Hide, so a second Show cannot push a second input frame and a second
        /// Hide cannot pop someone else's.
        /// </summary>
        bool state;

        public UnityEngine.UI.Button btnContinue;
        public UnityEngine.UI.Button btnOptions;
        public UnityEngine.UI.Button btnRestart;
        public UnityEngine.UI.Button btnMap;
        public UnityEngine.UI.Button btnMenu;
        public UnityEngine.UI.Button btnSkip;

        /// <summary>
        /// Found once in Setup, so objects tagged later are not hidden. The parallel bool array
        /// holds each object's active state from before the pause.
        /// </summary>
        GameObject[] hideOnPause;
        bool[] hideOnPausePreviousState;

        /// <summary>
        /// Restores saved states instead of enabling everything, so objects that were inactive
        /// before the pause stay inactive.
        /// </summary>
        public void Hide()
        {
            if (state == true)
            {
                SoundManager.GetInstance().Toggle(true);
                inputService.Pop();
                panelTransform.gameObject.SetActive(false);
                Camera.main.GetComponent<Blur>().enabled = false;
                RestoreObjects();


                state = false;
            }
        }
        public void Show()
        {
            if (state == false)
            {
                SoundManager.GetInstance().Toggle(false);
                inputService.Push("pause");
                panelTransform.gameObject.SetActive(true);
                Camera.main.GetComponent<Blur>().enabled = true;
                HideObjects();

                state = true;
            }

        }

        /// <summary>
        /// Records activeSelf before disabling each object; RestoreObjects depends on this order.
        /// </summary>
        public void HideObjects()
        {
            for (int i = 0; i < hideOnPause.Length; ++i)
            {
                hideOnPausePreviousState[i] = hideOnPause[i].activeSelf;
                hideOnPause[i].gameObject.SetActive(false);
            }
        }
        public void RestoreObjects()
        {
            for (int i = 0; i < hideOnPause.Length; ++i)
            {
                hideOnPause[i].SetActive(hideOnPausePreviousState[i]);
            }
        }

        public override void Setup()
        {
			base.Setup();
			hideOnPause = GameObject.FindGameObjectsWithTag("HideOnPause");
            hideOnPausePreviousState = new bool[hideOnPause.Length];
            for (int i = 0; i < hideOnPausePreviousState.Length; ++i)
                hideOnPausePreviousState[i] = false;
            panelTransform = GameObject.Find("ui-pause-panel").transform;
            btnContinue.onClick.AddListener(OnButtonContinue);
            btnOptions.onClick.AddListener(OnButtonOptions);
            btnRestart.onClick.AddListener(OnButtonRestart);
            btnMap.onClick.AddListener(OnButtonMap);
            if(btnMenu != null)
                btnMenu.onClick.AddListener(OnButtonMenu);

            if(btnSkip != null)
                btnSkip.onClick.AddListener(OnSkipLevel);

            panelTransform.gameObject.SetActive(false);

            // The in-level menu button only opens the panel; closing it is left to Continue or
            // Escape.
            GameObject.Find("ui-menu-button").GetComponent<Button>().onClick.AddListener(()=>Show());
        }

        public void Update()
        {
            if(uFrameKernel.IsKernelLoaded)
            if ( UnityEngine.Input.GetKeyDown(KeyCode.Escape) )
            {
                // Escape closes the panel only while "pause" is the top input frame, so a window
                // opened on top, such as options or a prompt, keeps the pause panel open.
                if (panelTransform.gameObject.activeSelf == true && inputService.GetCurrentFrame() == "pause")
                {
                    Hide();
                }
                else
                {
                    if (panelTransform.gameObject.activeSelf == false)
                    {
                        Show();
                    }
                }
            }
        }

        public void OnButtonContinue()
        {
            Hide();
        }
        public void OnButtonOptions()
        {
            GartaLin.Components.UIOptionsWindow.instance.ShowInGame();
        }
        /// <summary>
        /// The level is read before the prompt opens, and the confirm callback uses it. Confirming
        /// logs a level failure and reloads the active scene; cancelling does nothing.
        /// </summary>
        public void OnButtonRestart()
        {
            int level = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
            GartaLin.Components.UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.surerestart"), ()=> {
                UnityEngine.Analytics.Experimental.AnalyticsEvent.LevelFail(level);
                if (PreloaderService.instance != null)
                    PreloaderService.instance.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, true);
                },
                ()=> { }
                );
        }
        /// <summary>
        /// Confirming logs a level quit and loads the global map scene.
        /// </summary>
        public void OnButtonMap()
        {
            int level = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
            GartaLin.Components.UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.sureexitmap"), 
                ()=> {
                    UnityEngine.Analytics.Experimental.AnalyticsEvent.LevelQuit(level);
                    if (PreloaderService.instance != null)
                        PreloaderService.instance.LoadScene(GartaLin.Components.UIGlobalMapWindow.GetMapScene(), true);
                },
                ()=>{ }
                );
        }

        /// <summary>
        /// Logs the skip, publishes an all-zero ScoreData, stores true under the prefixed key of
        /// the next level and saves the profile. It then loads the scene that follows the current
        /// level.
        /// </summary>
        public void OnSkipLevel()
        {
            int level = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
            UnityEngine.Analytics.Experimental.AnalyticsEvent.LevelSkip(level);
            LevelRuleController.NextButtonMap(level);

            GartaLin.Classes.UserProfileManager.GetInstance().GetCurrentProfile(true).SetMoveMapForward(true);
            Publish(new SendAnalyticsEvent() { name = "LevelSkipped", parameters = new Dictionary<string, object>() { { "level", level.ToString() } } });
            Publish(new ScoreData() { starsCount = 0, time = 0, pointsCount = 0 });
            var profile = GartaLin.Classes.UserProfileManager.GetInstance().GetCurrentProfile(true);
            // The next level is the current one plus one, with two remaps. For example, 39 gives
            // 40, which becomes 44; 53 gives 54, which becomes 53 again.
            int currentLevelNew = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel+1;
            if (currentLevelNew == 40)
                currentLevelNew = 44;
            if (currentLevelNew == 54)
                currentLevelNew = 53;
            profile.storage[profile.MODE_PREFIX(Assets.Game.Components.UILevelMapAdvancedButton.GetLevelKey(currentLevelNew))] = true;
            GartaLin.Classes.UserProfileManager.GetInstance().Save();
            if (PreloaderService.instance != null)
                PreloaderService.instance.LoadScene(GartaLin.Components.UIGlobalMapWindow.GetNextSceneAfterLevel(level), true);

        }

        /// <summary>
        /// Confirming logs a level quit and loads the "mainmenu" scene.
        /// </summary>
        public void OnButtonMenu()
        {
            int level = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
            GartaLin.Components.UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.sureexitmenu"),
            () => {
                UnityEngine.Analytics.Experimental.AnalyticsEvent.LevelQuit(level);
                if (PreloaderService.instance != null)
                    PreloaderService.instance.LoadScene("mainmenu", true);
            },
            () => { });
        }
    }
}
