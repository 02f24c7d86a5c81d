/*
 * Shows a modal spell tutorial with a sprite and localized header and description. While the
 * window is open, it holds the "ui-spell-tutorial" input context.
 */
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using GartaLin.Utils;
using GartaLin.Services;

namespace GartaLin.Components
{
    public class UISpellTutorialWindow : BaseWindow
    {
        InputService inputService;
        public Text header;
        public Text description;
        public Image image;

        public override void Awake()
        {
            base.Awake();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            inputService = uFrameKernel.Container.Resolve<InputService>();
            // Starts hidden once services exist, because Show and Hide need inputService.
            gameObject.SetActive(false);
        }

        public override void Show()
        {
            gameObject.SetActive(true);
            group.alpha = 0.0f;
            // Fades from 0 to 1 over 0.2 seconds. The input push must be matched by the Pop in
            // Hide.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", .2f));
            group.interactable = true;
            group.blocksRaycasts = true;

            inputService.Push("ui-spell-tutorial");
        }

        public void ShowAdvanced(Sprite spellSprite, string header, string description)
        {
            this.image.sprite = spellSprite;
            // header and description are translation keys, not final text.
            this.header.text = TR._(header);
            this.description.text = TR._(description);
            this.Show();
        }

        public override void Hide()
        {
            // Hide only makes the window transparent and non-interactive; the object stays active.
            iTween.Stop(gameObject);
            group.alpha = 0.0f;
            group.interactable = false;
            group.blocksRaycasts = false;

            inputService.Pop();
        }

        public void Close()
        {
            SoundManager.GetInstance().PlaySound("assign");
            this.Hide();
        }

    }
}
