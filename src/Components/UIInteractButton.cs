using GartaLin.Classes;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GartaLin.Components
{
    /// <summary>
    /// Passes a button's clicks and hover events on to a map entity held in target, and swaps the
    /// button sprite by state index.
    /// </summary>
    public class UIInteractButton: uFrameComponent, IPointerEnterHandler, IPointerExitHandler
    {
        public ResourceMapEntity target = null;
        public Sprite[] states;
        Button button;
        Image image;

        void Awake()
        {
            button = GetComponent<Button>();
            image = GetComponent<Image>();

            button.onClick.AddListener(() =>
            {
                // Uses SendMessage with a method name, so target needs a component with an
                // OnInteractButtonClick method.
                target.SendMessage("OnInteractButtonClick");
            });
        }

        /// <summary>
        /// idx must be a valid index into states.
        /// </summary>
        public void SetState(int idx, bool isEnabled)
        {
            button.interactable = isEnabled;
            image.sprite = states[idx];
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            target.OnInputEnter();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            target.OnInputExit();
        }
    }
}
