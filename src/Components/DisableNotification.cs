/*
 * Responds to a press on a disabled object: punches the target's highlight and scale, shows a
 * pointing arrow at most once per two seconds, and publishes a hint command with a red header from
 * hintText. The arrow cooldown counts down in OnUpdate, which BaseComponent runs only on frames
 * where the entity needs updating.
 */
using UnityEngine;
using GartaLin.Interfaces;
using GartaLin.Services;
using uFrame.Kernel;

namespace GartaLin.Components {
    public class DisableNotification : BaseComponent {
        public GameObject target;

        public string hintText;

        public float arrowTimeout;

        public void OnInputDownDisabled() {
            // Target effects run only when the target is assigned and active; the hint is
            // published either way.
            if (target != null && target.activeSelf) {
                target.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
                iTween.PunchScale(target, iTween.Hash("amount", Vector3.one * 0.1f));

                if (arrowTimeout <= 0f) {
                    uFrameKernel.Container.Resolve<HelperService>().ShowArrow(target.GetComponent<IHintable>(), 1f, 1f);
                    arrowTimeout = 2f;
                }

            }


            // This object needs IHintable and ITaskTarget components; the hint shows only the
            // header and a click marker.
            Publish(new ShowHintCmd() {
                target = GetComponent<IHintable>(),
                overrideHeader = TR._(hintText),
                workerType = GetComponent<ITaskTarget>().GetWorkerType(),
                showRequire = false,
                showDescription = false,
                showProduce = false,
                click = true,
                showWillProduce = false,
                headerColor = new Color(0.7372549f, 0.043137256f, 0.043137256f)
            });

        }

        public override void OnUpdate() {
            base.OnUpdate();

            if (arrowTimeout > 0f) {
                arrowTimeout -= Time.deltaTime;
            }
        }
    }
}
