/*
 * Achievement popup window that hides itself in Awake and stores itself in a static instance for
 * callers. Showing it pushes the "ui-achievements" input context and hiding pops it, so the two
 * calls must stay paired.
 */
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;

namespace GartaLin.Components
{
    public class UIAchievementsPanel : BaseWindow
    {
        public static UIAchievementsPanel instance;
        public        Text                titleText;
        public        Text                descriptionText;

        public override void Awake()
        {
            base.Awake();
            this.gameObject.SetActive(false);
            instance = this;
        }
        
        public void ShowAdvanced(string achievementText)
        {
            // Expects text of the form "Title:Description"; without a colon the title and
            // description keep their previous text, and any segments after a second colon are
            // dropped.
            string[] str = achievementText.Split(':');
            if (str.Length > 1) {
                titleText.text = str[0];
                descriptionText.text = str[1];
            }

            Show();
        }

        public override void Show()
        {
            base.Show();
            // Each Show pushes a context, and the matching Hide pops one, so showing twice without
            // hiding stacks two contexts.
            uFrameKernel.Container.Resolve<InputService>().Push("ui-achievements");
        }

        public override void Hide()
        {
            base.Hide();
            uFrameKernel.Container.Resolve<InputService>().Pop();
        }
    }
}
