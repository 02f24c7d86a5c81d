/*
 * A goal row in the level UI. It shows the goal's description and plays a completion animation. It
 * publishes a one-time effect when the goal is completed. While the pointer hovers over the row,
 * it forwards highlight start, stop and periodic ticks to the goal. UpdateState must be called
 * from outside whenever the goal may have changed; the component never polls the goal itself.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using GartaLin.Classes.Goals;
using GartaLin.Services;
using UnityEngine.EventSystems;

namespace GartaLin.Components
{
    public class UIGoalEntity : Entity, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {

        /// <summary>
        /// Must be assigned before UpdateState or any pointer event, because all of them call into
        /// it.
        /// </summary>
        public BaseGoal goal;

        private Text header;
        private Image normal;
        private Image check;
        private Image mark;
        private bool isHighlight;
        private RectTransform rectTransform;
        /// <summary>
        /// Ensures the completion effect is published only once, even though UpdateState keeps
        /// setting the animator flag on every call.
        /// </summary>
        private bool isAlreadyCompleted = false;

        /// <summary>
        /// Ticks only while the row is highlighted, and each tick calls OnHighlightTick on the
        /// goal.
        /// </summary>
        Timer cTimer = new Timer(1f, -1);

        public override void Awake()
        {
            base.Awake();

            // These child paths must exist in the prefab; otherwise Awake throws.
            header = transform.Find("Text").GetComponent<Text>();
            normal = transform.Find("Image/normal").GetComponent<Image>();
            check = transform.Find("Image/checked").GetComponent<Image>();
            mark = transform.Find("Text/mark-image").GetComponent<Image>();

            rectTransform = this.GetComponent<RectTransform>();
        }


        public void UpdateState()
        {
            header.text = goal.GetDescription();

            if (goal.IsComplete())
            {
                // Requires an Animator on the same object.
                Animator anim = GetComponent<Animator>();
                anim.SetBool("isComplete", true);

                if (!isAlreadyCompleted)
                {
                    var createFX = new PlayFXCmd()
                    {
                        fxName = "fx-level-target",
                        position = normal.transform.position
                    };
                    Publish(createFX);
                }
                isAlreadyCompleted = true;
            }
        }

        public void Update()
        {
            // Resets the scale every frame, so any scale set by other code does not stay in
            // effect.
            rectTransform.localScale = Vector3.one;

            if (isHighlight == true)
            {
                if (cTimer.Tick() == true)
                {
                    goal.OnHighlightTick();
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isHighlight = true;
            goal.OnHighlightStart();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isHighlight = false;
            goal.OnHighlightStop();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A press only counts while the row is hovered.
            if (isHighlight)
            {
                goal.OnHighlightTick();
            }
        }
    }
}
