/*
 * Shows the start prompt before a level. The panel fades in and then pulses its alpha. On the
 * "ui-start-panel" input it closes, publishes LevelGameStart, and reports the level start to Unity
 * Analytics and through SendAnalyticsEvent.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine.Analytics.Experimental;
using System.Collections.Generic;

namespace GartaLin.Components
{
    public class UIStartPanel : BaseWindow
    {
        InputService inputService;

        bool isShowing = false;
        float showTime = 0;

        public UIStartPanel()
        {
        }

        public override void Awake()
        {
            base.Awake();            
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            inputService = uFrameKernel.Container.Resolve<InputService>();
            gameObject.SetActive(false);
        }

        public override void Show()
        {
            // Pulsing is off during the fade-in so it does not fight the tween.
            isShowing = false;
            gameObject.SetActive(true);
            group.alpha = 0.0f;
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", .2f, "oncomplete", "OnShowComplete"));
            group.interactable = true;
            group.blocksRaycasts = true;

            inputService.Push("ui-start-panel");
        }

        public void OnShowComplete(){
            isShowing = true;
            // Starting at PI/2 makes |sin| begin at 1, so the pulse continues from full alpha. One
            // pulse then lasts PI, about 3.14 seconds.
            showTime = Mathf.PI/2f;
        }

        public override void Hide()
        {
            iTween.Stop(gameObject);
            group.alpha = 0.0f;
            group.interactable = false;
            group.blocksRaycasts = false;
            inputService.Pop();
            gameObject.SetActive(false);
        }

        public void Update()
        {
            if (uFrameKernel.IsKernelLoaded)
            {
                // Hide clears interactable, which stops both the pulse and a second trigger.
                if (isShowing && group.interactable) {
                    showTime += Time.deltaTime;
                    group.alpha = Mathf.Abs(Mathf.Sin(showTime));
                }

                if(group.interactable && inputService.GetInputDown("ui-start-panel")){
                    // Hide pops the input context before the level start is published and
                    // reported.
                    Hide();
                    Publish(new LevelGameStart());
                    
                    int levelId = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
                    
                    eGameMode gamemode = uFrameKernel.Container.Resolve<LevelRuleController>().GetGameMode();

                    AnalyticsEvent.LevelStart(
                        levelId,
                        levelId.ToString(),
                        new Dictionary<string, object>{
                            {"gamemode", gamemode.ToString() },
                        });

                    Publish(new SendAnalyticsEvent {
                        name = "LevelStarted",
                        parameters = new Dictionary<string, object>{
                                {"level", levelId.ToString() },
                                {"gamemode", gamemode.ToString() },
                            }
                        });
                }
            }
        }
    }
}
