/*
 * A UI slider that invokes an extra event after the usual pointer-up handling, so listeners act
 * once the handle is released.
 */
namespace GartaLin.Components
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class SoundSlider : Slider
    {
        public UnityEvent OnPointerUpCallback = new UnityEvent();

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            OnPointerUpCallback.Invoke();
        }
    }
}
