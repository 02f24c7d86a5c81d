/*
 * Mission briefing window. ShowWithCallback fills the header and goal lines, then fades the panel
 * in and pushes the "ui-briefing" input context. Close publishes a BriefingEndEvent, plays a
 * sound, hides the panel and runs the stored callback once. The panel is hidden at kernel load,
 * and both showing and hiding use the InputService resolved there.
 */
using System;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using uFrame.Kernel;

namespace GartaLin.Components
{
    /// <summary>
    /// Carries no data; it only signals that a briefing was closed.
    /// </summary>
    public class BriefingEndEvent
    {
        
    }
    public class UIBriefingPanel : BaseWindow
    {
        private InputService inputService;
        private Action       closeCallback;

        public override void Awake()
        {
            base.Awake();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            // Show and Hide use this reference, so the panel should only be shown after
            // KernelLoaded has run.
            inputService = uFrameKernel.Container.Resolve<InputService>();
            this.gameObject.SetActive(false);
        }

        public override void Show()
        {
            this.gameObject.SetActive(true);
            this.group.alpha = 0;
            // iTween sends the value from 0 to 1 over 0.2 seconds to a method named OnAlphaUpdate
            // on this object by message.
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", 0.2f));
            this.group.interactable   = true;
            this.group.blocksRaycasts = true;
            inputService.Push("ui-briefing");
        }

        public void ShowWithCallback(Action callback, string header, string description, string[] goals)
        {
            closeCallback = callback;

            transform.Find("main_container/header_text").GetComponentInChildren<Text>(true).text = header;
            Transform goalHolder = transform.Find("main_container/container/goals");
            // The number of goal slots is the number of children under "goals"; with 3 goals and 5
            // slots, the last 2 are hidden, and goals beyond the slot count are not shown.
            for (int i = 0; i < goalHolder.childCount; i++) {
                if (i < goals.Length) {
                    goalHolder.GetChild(i).GetComponentInChildren<Text>(true).text = goals[i];
                    goalHolder.GetChild(i).gameObject.SetActive(true);
                } else {
                    goalHolder.GetChild(i).gameObject.SetActive(false);
                }
            }

            Show();
        }

        public override void Hide()
        {
            // Stops the fade tween so it cannot raise the alpha again after the panel is hidden.
            iTween.Stop(this.gameObject);
            this.group.alpha          = 0;
            this.group.interactable   = false;
            this.group.blocksRaycasts = false;
            // Hiding only makes the group transparent and non-blocking; the GameObject stays
            // active.
            inputService.Pop();
        }

        public void Close()
        {
            this.Publish(new BriefingEndEvent());
            SoundManager.GetInstance().PlaySound("assign");
            Hide();

            // Runs after the end event and Hide, and is cleared so a second Close cannot run it
            // again.
            if (closeCallback != null) {
                closeCallback();
                closeCallback = null;
            }
        }
    }
}
