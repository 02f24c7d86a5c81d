namespace GartaLin.Components
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    // A volume slider that also tells when the player lets go of it (the options window plays a test sound then).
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
