/*
 * UI fill bar tied to an IHintable target. It is placed at the target's progress bar position, and
 * fillAmount is set from the progress, clamped to 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
    public class SimplebarEntity : Entity
    {
        public GartaLin.Interfaces.IHintable target;
        private Image fill;
        public override void Awake()
        {
            base.Awake();
            // Expects a child named "fill" holding an Image.
            this.fill = transform.Find("fill").GetComponent<Image>();
        }
        public void UpdateProgress(float progress)
        {
            this.fill.fillAmount = Mathf.Clamp01(progress);
        }
        public void SetTarget(GartaLin.Interfaces.IHintable target)
        {
            this.target = target;
            // Scale is reset to one before the bar is positioned.
            this.GetComponent<RectTransform>().localScale = Vector3.one;
			this.transform.GetComponent<RectTransform>().position = target.GetProgressBarPosition();
        }
    }
}
