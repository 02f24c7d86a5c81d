/*
 * Keeps a sibling AspectRatioFitter's ratio equal to the screen aspect, clamped between min and
 * max. It recalculates only when the screen size changes, and turns itself off when there is no
 * fitter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UIAspectRatioRange : MonoBehaviour
    {
        private AspectRatioFitter fitter;

        public  float             min = 1.25f;
        public  float             max = 1.777f;

        /// <summary>
        /// Both start at zero, which never matches a real screen size, so the first Update always
        /// sets the ratio.
        /// </summary>
        private int               cachedWidth;
        private int               cachedHeight;

        public void Awake()
        {
            this.fitter = GetComponent<AspectRatioFitter>();
            if (this.fitter == null)
            {
                this.enabled = false;
                return;
            }
        }

        public void Update()
        {
            if (cachedWidth != Screen.width || cachedHeight != Screen.height)
            {
                cachedWidth           = Screen.width;
                cachedHeight          = Screen.height;
                // For a 2560x1080 screen, 2.37 is clamped to 1.777; for 1024x768, 1.333 lies
                // inside the range and is used unchanged.
                this.fitter.aspectRatio = Mathf.Clamp((float) cachedWidth/(float) cachedHeight, this.min, this.max);
            }
        }
    }
}
