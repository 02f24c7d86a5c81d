/*
 * Shows one tutorial hint at a time and removes it when the player does what the hint asks.
 * ShowTutorial starts a TutorialTarget, shows the shared window, and records the kind of
 * completion expected: any input, a hit on the target object, or a collected star. The input and
 * star event handlers compare each event with that recorded kind and call StopTutorial.
 * StopTutorial undoes the target's setup and broadcasts ON_TUTORIAL_COMPLETE to PlayMaker. The
 * resource-entity target limits input to its object, points an arrow and a hole at it, and moves
 * the window so it stays inside the screen edges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GartaLin;
using GartaLin.Classes;
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Interfaces;
using UnityEngine.UI;
using GartaLin.Components;
using UniRx;

namespace GartaLin.Services
{
    public class TutorialTargetResourceMapEntity : TutorialTarget
    {
        /// <summary>
        /// Margins in screen pixels from the top, right and left screen edges that FitToScreen
        /// keeps the window inside; the bottom edge has no margin.
        /// </summary>
        public const float top_offset_c = 40;
        public const float right_offset_c = 40;
        public const float left_offset_c = 40;

        public ResourceMapEntity target;

        public TutorialTargetResourceMapEntity(ResourceMapEntity entity, string message) : base(message)
        {
            target = entity;
        } 

        public override GameObject GetTargetGameObject()
        {
            return target.gameObject;
        }

        /// <summary>
        /// Limits input to the target object, shows an arrow keyed by the entity's guid, and asks
        /// for a hole over the object; Stop undoes each of these.
        /// </summary>
        public override void Start()
        {
            base.Start();
            uFrameKernel.Container.Resolve<InputService>().filter = target.gameObject;
            uFrameKernel.Container.Resolve<HelperService>().ShowArrow(target.GetGuid(), target);
            uFrameKernel.Instance.Publish(new ShowHoleCmd() { obj = target.gameObject });
        }

        /// <summary>
        /// Clears the input filter last, after the arrow and hole are removed, so normal input only
        /// comes back once the highlight is gone.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            uFrameKernel.Container.Resolve<HelperService>().HideArrow(target.GetGuid());
            uFrameKernel.Instance.Publish(new HideHoleCmd() { });
            uFrameKernel.Container.Resolve<InputService>().filter = null;
        }

        /// <summary>
        /// Places the window on the target and forces a layout pass, so that FitToScreen measures
        /// corners for the new text and position.
        /// </summary>
        public override void SetupWindow(RectTransform tutorialWindow)
        {
            base.SetupWindow(tutorialWindow);

            tutorialWindow.position = target.transform.position;
            tutorialWindow.GetComponentInChildren<Text>().text = message;
            tutorialWindow.ForceUpdateRectTransforms();
            Canvas.ForceUpdateCanvases();
            uFrameKernel.Container.Resolve<HelperService>().StartCoroutine(FitToScreen(tutorialWindow));
        }

        /// <summary>
        /// Measures the corners once and then moves the window by the largest overshoot past the
        /// top, then the left, then the right margin. For example, a corner at y 5.3 with the top
        /// limit at 5.0 moves the window down by 0.3. All three checks use the corners taken before
        /// any move.
        /// </summary>
        public IEnumerator FitToScreen(RectTransform window)
        {
            Vector3[] worldCorners = new Vector3[4];
            window.GetWorldCorners(worldCorners);
            Vector3 bottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(left_offset_c, 0));
            Vector3 topRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width - right_offset_c, Screen.height - top_offset_c));
            float moveOffset = 0;
            for (int i = 0; i < worldCorners.Length; i++)
            {
                float top = topRight.y;
                if (worldCorners[i].y > top)
                {
                    float diff = (worldCorners[i].y - top);
                    if (diff > moveOffset)
                        moveOffset = diff;
                }
            }
            if (moveOffset > 0)
            {
                window.transform.position += Vector3.down * moveOffset;
            }
            // The offset is reset before each edge so a shift for one side does not carry into the
            // next.
            moveOffset = 0;
            for (int i = 0; i < worldCorners.Length; i++)
            {
                if (worldCorners[i].x < bottomLeft.x)
                {
                    float diff = -worldCorners[i].x + bottomLeft.x;
                    if (diff > moveOffset)
                        moveOffset = diff;
                }
            }
            if (moveOffset > 0)
            {
                window.transform.position += Vector3.right * moveOffset;
            }
            moveOffset = 0;
            for (int i = 0; i < worldCorners.Length; i++)
            {
                if (worldCorners[i].x > topRight.x)
                {
                    float diff = worldCorners[i].x - topRight.x;
                    if (diff > moveOffset)
                        moveOffset = diff;
                }
            }
            if (moveOffset > 0)
            {
                window.transform.position += Vector3.left * moveOffset;
            }

            Debug.Log(window.anchoredPosition);
            window.ForceUpdateRectTransforms();
            // Everything above runs when StartCoroutine starts the method; the single yield only
            // ends the coroutine on the next frame.
            yield return null;
        }
    }

    public class NewTutorialService : SystemServiceMonoBehavior
    {
        public enum eTutorialType
        {
            ANYKEY,
            OBJECT,
            NONE,
            STAR_COLLECTED
        }

        public RectTransform tutorialWindow;

        /// <summary>
        /// currentTarget being non-null marks a running tutorial; currentType is the completion
        /// condition the event handlers test and returns to NONE on stop.
        /// </summary>
        private TutorialTarget currentTarget;
        private eTutorialType currentType;

        public NewTutorialService()
        {

        }

        public override void Setup()
        {
            base.Setup();
            this.OnEvent<InputHitObjectEvent>().Subscribe(OnInputEvent);
            this.OnEvent<InputHitEmptyEvent>().Subscribe(OnInputEmptyEvent);
            this.OnEvent<StarCollectedEvent>().Subscribe(OnStarCollected);
            tutorialWindow.gameObject.SetActive(false);
        }

        /// <summary>
        /// For ANYKEY tutorials, a normal tap on empty space ends the hint.
        /// </summary>
        public void OnInputEmptyEvent(InputHitEmptyEvent x)
        {
            if (currentTarget == null) return;
            if (x.inputType == eInputType.NORMAL)
            {
                if ((currentTarget != null) && (currentType == eTutorialType.ANYKEY))
                {
                    StopTutorial();
                }
            }
        }

        public void OnStarCollected(StarCollectedEvent e)
        {
            if (currentTarget == null) return;
            if (currentType == eTutorialType.STAR_COLLECTED)
            {
                StopTutorial();
            }
        }

        /// <summary>
        /// OBJECT tutorials end only on a normal-type hit on an object the target accepts; ANYKEY
        /// tutorials end on any object hit, whatever its input type.
        /// </summary>
        public void OnInputEvent(InputHitObjectEvent x)
        {
            if (currentTarget == null) return;
            if (x.inputType == eInputType.NORMAL)
            {
                if ((currentTarget != null) && (currentTarget.IsInput(x.gameObject)) && (currentType == eTutorialType.OBJECT))
                {
                    StopTutorial();
                }
                
            }
            if (currentType == eTutorialType.ANYKEY)
            {
                StopTutorial();
            }
        }

        /// <summary>
        /// Does nothing when no tutorial is running, so repeated calls broadcast the completion
        /// event only once.
        /// </summary>
        public void StopTutorial()
        {
            if (currentTarget != null)
            {
                currentTarget.Stop();
                currentTarget = null;
                currentType = eTutorialType.NONE;
                tutorialWindow.gameObject.SetActive(false);

                PlayMakerFSM.BroadcastEvent("ON_TUTORIAL_COMPLETE");
            }
        }

        /// <summary>
        /// When a tutorial is already showing, it is stopped first, which broadcasts its
        /// completion. If the new resource-entity target already has a task, the method then
        /// returns, and no tutorial is left showing.
        /// </summary>
        public void ShowTutorial(TutorialTarget target, eTutorialType type)
        {
            if (!OptionsManager.Tutorial) return;
            if (currentTarget != null)
            {
                StopTutorial();
            }
            if ((target is TutorialTargetResourceMapEntity)
                && (uFrameKernel.Container.Resolve<TaskService>().GetTaskForTarget((target as TutorialTargetResourceMapEntity).target) != null))
            {
                return;
            }
            uFrameKernel.Container.Resolve<FloatResourceVisualizer>().HideAll();
            currentTarget = target;
            target.Start();
            // The window is activated before SetupWindow so its layout and corners can be computed
            // while it is active.
            tutorialWindow.gameObject.SetActive(true);
            target.SetupWindow(tutorialWindow);
            currentType = type;
        }
    }

}
