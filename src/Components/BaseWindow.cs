/*
 * Fades a UI window in and out through its CanvasGroup with iTween: Show activates the object and
 * tweens alpha 0 to 1, Hide tweens 1 to 0 and deactivates the object when that tween completes.
 * Input is blocked while hidden or hiding.
 */
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin.Components
{
	public class BaseWindow : uFrameComponent {

		protected CanvasGroup 		group;

		public virtual void Awake () {
			group = GetComponent<CanvasGroup>();
			group.interactable = false;
			group.blocksRaycasts = false;
		}

		public virtual void Show () {
            gameObject.SetActive(true);
            // Stopping earlier tweens keeps a pending Hide from completing and deactivating the
            // window that is being shown.
            iTween.Stop(gameObject);

			group.alpha = 0;
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", 0.1f));
            if (transform.Find("window") != null) {
                iTween.PunchScale(transform.Find("window").gameObject, iTween.Hash("amount", Vector3.up * 0.02f, "time", 0.5f));
            }
			group.interactable = true;
			group.blocksRaycasts = true;

        }

		public virtual void Hide () {

            // Interaction is cut off at once rather than after the 0.1 s fade, so clicks during
            // fade-out are ignored.
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "onupdate", "OnAlphaUpdate", "oncomplete", "OnCloseComplete", "time", 0.1f));
            group.interactable = false;
			group.blocksRaycasts = false;

        }

		public void OnCloseComplete() {
			gameObject.SetActive(false);
		}

		public void OnAlphaUpdate (float value) {
			group.alpha = value;
		}
	}
}
