/*
 * Displays a fill bar for an IHintable target: Awake caches the Image on the child named "fill",
 * SetTarget places the bar at the target's progress-bar position with a short scale punch, and
 * UpdateProgress drives the fill.
 */
using GartaLin;
using GartaLin.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
    public class UpgradeBarEntity : Entity
    {
        public IHintable target;

        Image fill;
        public override void Awake()
        {
            base.Awake();
            fill = transform.Find("fill").GetComponent<Image>();
        }
        public void UpdateProgress(float progress)
        {
            // Out-of-range input is clamped, so 1.4 shows a full bar and -0.2 an empty one.
            fill.fillAmount = Mathf.Clamp01(progress);

        }

        public void SetTarget(IHintable target)
        {
            this.target = target;
            GetComponent<RectTransform>().localScale = Vector3.one;
            GetComponent<RectTransform>().position = target.GetProgressBarPosition();
            iTween.PunchScale(gameObject, Vector3.one * 0.1f, 0.5f);
        }
    }
}
