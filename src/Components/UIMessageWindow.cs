/*
 * Shows a single instance of a message dialog with one OK button and an optional callback.
 */
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UIMessageWindow : BaseWindow
    {
        public static UIMessageWindow instance;
        private System.Action okCallback;

        public override void Awake()
        {
            base.Awake();
            instance = this;
            this.gameObject.SetActive(false);
        }

        public void Ok()
        {
            SoundManager.GetInstance().PlaySound("assign");
            // The window is hidden before the callback runs, so the callback can open another
            // dialog.
            Hide();
            if (okCallback != null)
                okCallback();
        }

        /// <summary>
        /// Show runs before the text lookup, so the child at "window/list/Text" is active when it
        /// is found. A new call replaces any stored callback.
        /// </summary>
        public void ShowDialog(string text, System.Action okCallback)
        {
            Show();
            transform.Find("window/list/Text").GetComponent<Text>().text = text;
            this.okCallback = okCallback;
        }

    }
}
