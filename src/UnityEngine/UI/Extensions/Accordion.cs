/*
 * Accordion group component that requires a vertical layout group, content size fitter and toggle
 * group on the same object. It stores a transition mode, either instant or tween, and a duration
 * of 0.3 seconds by default, and exposes both through properties without adding any behaviour of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/Accordion/Accordion Group")]
    [RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter), typeof(ToggleGroup))]
    public class Accordion : MonoBehaviour
    {
        [SerializeField]
        private Transition m_Transition;
        [SerializeField]
        private float m_TransitionDuration = 0.3F;

        public enum Transition
        {
            Instant,
            Tween
        }
        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
        public float transitionDuration { get { return m_TransitionDuration; } set { m_TransitionDuration = value; } }
    }
}
