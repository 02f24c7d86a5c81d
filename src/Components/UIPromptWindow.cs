/*
 * Yes/no confirmation dialog. ShowPrompt sets the message text and stores the two callbacks. The
 * shop and in-game variants first push a "prompt" input context, and only when an input service
 * resolves. Ok and Cancel play a click, run their callback, then hide. Hide pops an input context
 * when the kernel container and service are available.
 */
namespace GartaLin.Components
{
    using System;
    using GartaLin.Classes;
    using GartaLin.Services;
    using UnityEngine;
    using UnityEngine.UI;

    public class UIPromptWindow : BaseWindow
    {
        public static UIPromptWindow instance;
        private Action okCallback;
        private Action cancelCallback;

        public override void Awake()
        {
            instance = this;
            base.Awake();
            gameObject.SetActive(false);
        }

        public void ShowPrompt(string text, Action okCallback, Action cancelCallback)
        {
            Show();
            // The message label is found by its path in the hierarchy, so renaming that child
            // breaks the lookup.
            transform.Find("window/list/Text").GetComponent<Text>().text = text;            
            // Callbacks are replaced on each call, so only the most recent prompt's actions run.
            this.okCallback = okCallback;
            this.cancelCallback = cancelCallback;
        }

        public void ShowPromptInShop(string text, string price, Action okCallback, Action cancelCallback)
        {
            if (uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>() != null){
                uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().Push("prompt");
                ShowPrompt(text, okCallback, cancelCallback);
                // The price is written after ShowPrompt, into a separate label under
                // "window/StarsRest".
                transform.Find("window/StarsRest/Text").GetComponent<Text>().text = price;
            }
        }

        public void ShowPromptInGame(string text, Action okCallback, Action cancelCallback)
        {
            if (uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>() != null){
                uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().Push("prompt");
                ShowPrompt(text, okCallback, cancelCallback);
            }
        }

        public override void Hide()
        {
            base.Hide();
            if (uFrame.Kernel.uFrameKernel.Container != null && uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>() != null){
                uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().Pop();
            }
        }

        public void Ok()
        {
			SoundManager.GetInstance().PlaySound("assign");
            // The callback runs while the window is still shown, and Hide follows. Both callbacks
            // must be non-null, since they are called without a check.
            okCallback();
            this.Hide();
        }

        public void Cancel()
        {
			SoundManager.GetInstance().PlaySound("assign");
            cancelCallback();
            this.Hide();
        }
    }
}
