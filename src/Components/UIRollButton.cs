/*
 * Button that tracks whether it is being held down.
 */
namespace GartaLin.Components
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    public class UIRollButton : Button
    {
        /// <summary>
        /// True from pointer down until pointer up, so other code can poll whether the button is
        /// held.
        /// </summary>
        public bool isPressed;

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            isPressed = true;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            isPressed = false;                        
        }

    }
}
