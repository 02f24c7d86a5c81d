/*
 * Describes one tutorial step's target. The base class holds a translated message and hooks that
 * do nothing. TutorialTargetPosition points at a fixed world position: Start limits input, shows
 * an arrow and a hole, and Stop undoes all three.
 */
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Components;
using uFrame.IOC;
using uFrame.Kernel;

namespace GartaLin.Services
{
    public class TutorialTarget
    {
        protected string message;

        public TutorialTarget(string message)
        {
            this.message = TR._(message);
        }

        public virtual GameObject GetTargetGameObject()
        {
            return null;
        }

        public virtual void Start()
        {

        }

        public virtual void Stop()
        {

        }

        /// <summary>
        /// By default the target object is null, so only a null object counts as the expected
        /// input.
        /// </summary>
        public virtual bool IsInput(GameObject obj)
        {
            return obj == GetTargetGameObject();
        }

        public virtual void SetupWindow(RectTransform tutorialWindow)
        {

        }
    }

    public class TutorialTargetPosition : TutorialTarget
    {
        private Vector3 position;
        private Vector3 rotation;

        public TutorialTargetPosition(Vector3 position, Vector3 rotation, string message) : base(message)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public override void Start()
        {
            base.Start();
            // While the step runs, input is filtered to the kernel's own object; Stop resets the
            // filter to null.
            uFrameKernel.Container.Resolve<InputService>().filter = uFrameKernel.Instance.gameObject;
            uFrameKernel.Container.Resolve<HelperService>().ShowArrow(
                "tutorial",
                position,
                rotation
            );
            uFrameKernel.Instance.Publish(new ShowHoleCmd()
            {
                position = position
            });
        }

        public override void Stop()
        {
            base.Stop();
            uFrameKernel.Container.Resolve<HelperService>().HideArrow("tutorial");
            uFrameKernel.Instance.Publish(new HideHoleCmd());
            uFrameKernel.Container.Resolve<InputService>().filter = null;
        }

        public override void SetupWindow(RectTransform tutorialWindow)
        {
            base.SetupWindow(tutorialWindow);

            // The window moves to the world origin, and its first Text child shows the message.
            tutorialWindow.position = Vector3.zero;
            tutorialWindow.GetComponentInChildren<UnityEngine.UI.Text>().text = message;
        }
    }
}
