/*
 * A popup announcing a newly unlocked piece of equipment. ShowAdvanced fills in its image, header
 * and description before running the shared Show logic. Like the selection window, it starts
 * deactivated after kernel load. It fades in over 0.2 seconds with iTween and pushes an input
 * context on Show. Hide pops that context and makes the window transparent and non-blocking rather
 * than inactive.
 */
using UnityEngine;
using GartaLin.Services;
using UnityEngine.UI;
using uFrame.Kernel;

namespace GartaLin.Components
{
    public class UIEquipmentUnlockedWindow : BaseWindow
    {
        private InputService inputService;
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
            this.gameObject.SetActive(false);
        }

        public override void Show()
        {
            gameObject.SetActive(true);

            group.alpha = 0.0f;
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", 0.2f));

            group.interactable = true;
            group.blocksRaycasts = true;

            inputService.Push("ui-equipment-unlocked");
        }

        /// <summary>
        /// header and description are translation keys that are passed through TR._, not display
        /// text. Show is called last, so the content is already in place when the fade starts.
        /// </summary>
        public void ShowAdvanced(Sprite equipmentSprite, string header, string description)
        {
            image.sprite = equipmentSprite;
            this.header.text = TR._(header);
            this.description.text = TR._(description);
            this.Show();
        }

        public override void Hide()
        {
            // Halts any running fade before alpha is forced to zero.
            iTween.Stop(gameObject);
            group.alpha = 0.0f;
            group.interactable = false;
            group.blocksRaycasts = false;

            inputService.Pop();
        }

        public void Close()
        {
            // The sound plays before Hide pops the input context.
            SoundManager.GetInstance().PlaySound("assign");
            Hide();
        }
    }
}
