/*
 * Drives a _Flash material value on child sprites, except those named hint, for hover and flash
 * effects. Input enter and exit set a target, PunchHighlight jumps the shown value, and Update
 * eases the shown value toward the target; an extra offset is added before clamping to 0..1.
 */
using System.Linq;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Components
{
	public class Highlighter : BaseComponent {

		SpriteRenderer[]	renderers;

        private float currentValue;
		private float realValue;

        private float additionalValue;

	    private bool isEnabled = true;

        private ResourceMapEntity resourceMapEntity;

		public void Awake () {
			renderers = GetComponentsInChildren<SpriteRenderer>().Where(x => x.name != "hint").ToArray();
		    resourceMapEntity = GetComponent<ResourceMapEntity>();
		}

		/// <summary>
		/// realValue keeps the value without the offset, so changing the offset re-applies it
		/// without stacking; material gives each renderer its own instance.
		/// </summary>
		public void SetHighlight (float val) {
			for (int i = 0; i < renderers.Length; ++i) {
				renderers[i].material.SetFloat("_Flash", Mathf.Clamp01(val + additionalValue));
			}
			realValue = val;
		}

        /// <summary>
        /// Zeroing the target lets Update fade any glow out, and later input and punches are
        /// ignored.
        /// </summary>
        public void DisableHighlighting() {
            currentValue = 0;
            isEnabled = false;
        }

        public void SetHighlightAdditionalValue(float val) {
            additionalValue = val;
            SetHighlight(realValue);
        }

        public void OnInputEnter() {
            if (!isEnabled) return;
            // Hover glows when there is no ResourceMapEntity, or it is enabled, or it is disabled
            // but flagged to react anyway.
            if (resourceMapEntity == null || resourceMapEntity.isEnabled || (!resourceMapEntity.isEnabled && resourceMapEntity.eventOnDisabled)) {
                currentValue = 0.2f;
            }
        }

        public void OnInputExit() {
            if (!isEnabled) return;
            currentValue = 0f;
        }

        public void PunchHighlight() {
            if (!isEnabled) return;
            SetHighlight(0.2f);
        }

		public void Update () {
			if (!Mathf.Approximately(currentValue, realValue)) {
				// Example: at 60 fps each frame closes 5% of the gap, so a punch to 0.2 with
				// target 0 decays smoothly.
				realValue = Mathf.Lerp(realValue, currentValue, Time.deltaTime * 3f);
				SetHighlight(realValue);
			}
		}
	}
}
