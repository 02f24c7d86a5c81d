/*
 * Sets the CanvasScaler's reference resolution whenever the screen size changes: a screen smaller
 * than minWidth by minHeight in either dimension scales against that minimum, others against 1920
 * by 1080. Both cases scale with screen size and match height fully.
 */
using UnityEngine;

namespace GartaLin.Components
{
    using UnityEngine.UI;
    using UnityEngine.Events;

    public class LowResolutionFitter : MonoBehaviour {

        CanvasScaler 	canvasScaler;

        int 			cachedWidth;
        int 			cachedHeight;

        public int 		minWidth = 1024;
        public int 		minHeight = 768;

        public void Awake () {
            canvasScaler = GetComponent<CanvasScaler>();
            // Without a CanvasScaler the component disables itself, so Update does not run.
            if (canvasScaler == null) {
                enabled = false;
            }
        }
        
        public void Update () {
            // Cached sizes start at 0, so the first Update applies a mode.
            if (cachedWidth != Screen.width || cachedHeight != Screen.height) {
                cachedWidth = Screen.width;
                cachedHeight = Screen.height;
                UpdateScaleMode();
            }
        }

        public void UpdateScaleMode () {
            // Example: 1280 by 720 is under the default 768 height, so the reference becomes 1024
            // by 768 and UI scales by 720 / 768; at 1920 by 1080 the scale is 1.
            if (cachedWidth < minWidth || cachedHeight < minHeight) {
                canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                canvasScaler.referenceResolution = new Vector2 (minWidth, minHeight);
                canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
                canvasScaler.matchWidthOrHeight = 1;
            } else {
                canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                canvasScaler.referenceResolution = new Vector2 (1920, 1080);
                canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
                canvasScaler.matchWidthOrHeight = 1;
            }
        }
    }
}
