/*
 * A guide window that shows a picture and a description for each page of the current level's
 * guide, with one button per page. When the level settings service reports loaded, it fetches the
 * level's guide asset and enables and wires the page buttons. If no guide exists, it hides the
 * help button instead. In bonus levels each sprite gets its own button; otherwise the last button
 * always opens the final sprite and the earlier buttons open the rest. Showing pushes a "guide"
 * input context and reopens the last selected page, and hiding pops it.
 */
#pragma warning disable 0168
#pragma warning disable 0219

using System.Linq;
using GartaLin;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Services;
using System;
using u = uFrame.Kernel;
namespace GartaLin.Classes 
{
    
    
    public class UIGuideWindow : GartaLin.Components.BaseWindow
    {
        
        private GuideAsset guideAsset;
        
        public Image guideImage;
        
        public Text description;

        public Text header;

        public Button[] buttons;
        
        bool isBonusMode = false;

        int lastSelected = 0;

        public override void Awake()
        {
            base.Awake();
            
           // Found by name, so an object named guide-help must exist when Awake runs.
           GameObject.Find("guide-help").GetComponentInChildren<Button>().onClick.AddListener(this.OnHelpClick);
            
            OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(x=>
            {
                int currentLevel =  uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
                // Bonus mode decides the button layout below and the highlight rule in Select.
                this.isBonusMode = GartaLin.Components.UIGlobalMapWindow.IsBonusLevel(currentLevel);
                                                       
                GuideAsset guideAsset = null;

                if (PreloaderService.instance != null)
                {
                    guideAsset = PreloaderService.instance.GetGuide(currentLevel);
                }
           
                if (guideAsset != null)
                {
                    this.guideAsset = guideAsset;

                    if (isBonusMode)
                    {
                        // All buttons are hidden, then one is shown per sprite. With 3 sprites and
                        // 5 buttons, buttons 0 to 2 open pages 0 to 2, and the sprite count must
                        // not exceed the button count.
                        for (int i = 0; i < buttons.Length; i++)
                        {
                            buttons[i].gameObject.SetActive(false);
                        }

                        for (int i = 0; i < this.guideAsset.sprites.Length; i++)
                        {
                            buttons[i].gameObject.SetActive(true);

                            // The for loop's i is one variable shared by all iterations, so each
                            // listener gets its own copy of the page index.
                            int idx = i;
                            buttons[i].onClick.AddListener(()=>
                            {
                                this.Select(idx);
                            });
                        }
                    }
                    else
                    {
                        // The last button is left untouched and bound to the final sprite. With 4
                        // sprites and 5 buttons, buttons 0 to 2 open pages 0 to 2 and button 4
                        // opens page 3.
                        for (int i = 0; i < buttons.Length - 1; i++)
                        {
                            buttons[i].gameObject.SetActive(false);
                        }

                        for (int i = 0; i < this.guideAsset.sprites.Length - 1; i++)
                        {
                            buttons[i].gameObject.SetActive(true);

                            int idx = i;
                            buttons[i].onClick.AddListener(()=>
                            {
                                this.Select(idx);
                            });
                        }

                        buttons[buttons.Length - 1].onClick.AddListener(()=>
                        {
                            this.Select(this.guideAsset.sprites.Length - 1);
                        });
                    }
                }
                else
                {
                    GameObject.Find("guide-help").SetActive(false);
                }
            });

            // The window starts hidden, and OnHelpClick opens it only after a guide asset has been
            // found.
            gameObject.SetActive(false);
        }

        void OnHelpClick()
        {
            if (guideAsset != null)
            {
                this.Show();
            }

        }

        public override void Show()
        {
            var inputService = uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>();
            // Pushed here and popped in Hide, so every Show must be matched by one Hide to keep
            // the input stack balanced.
            inputService.Push("guide");
            
            base.Show();

            // Reopens the page last viewed, which is page 0 on the first open.
            this.Select(this.lastSelected);
        }

        public void Select(int idx)
        {
            // The selected page's button is made non-interactable to mark it. In normal mode the
            // final page marks the last button rather than buttons[idx].
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].interactable = true;
            }

            if (this.isBonusMode)
            {
                buttons[idx].interactable = false;
            }
            else
            {
                if (idx == guideAsset.sprites.Length - 1)
                {
                    buttons[buttons.Length - 1].interactable = false;
                }
                else
                {
                    buttons[idx].interactable = false;
                }
            }

            int currentLevel =  uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

            header.text = TR._("level_" + currentLevel + ".header");
            // The key combines level and page, e.g. level 7 page 2 gives guide_7_2.
            description.text = this.GetDescription(string.Format("guide_{0}_{1}", currentLevel, idx));
            guideImage.sprite = this.guideAsset.sprites[idx];

            this.lastSelected = idx;
        }

        string GetDescription(string key)
        {
            string hintText = TR._(key);
            // The translated text is a list of keys separated by "#@". Each piece is translated
            // again and the results are joined with ". " plus a final period, e.g. "a#@b" gives
            // the translations of a and b as two sentences. Empty pieces are dropped.
            return string.Join(". ", hintText.Split(new string[]{"#@"}, StringSplitOptions.RemoveEmptyEntries).Select(TR._).ToArray()) + ".";
        }

        public override void Hide()
        {
            var inputService = uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>();
            inputService.Pop();

            base.Hide();
        }

        public void Close()
        {
            Hide();
        }
    }
}
