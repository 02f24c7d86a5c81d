/*
 * Fades a sprite's alpha toward a settable target at a fixed rate. The fade uses unscaled time, so
 * it keeps running while game time is paused. The sprite starts fully transparent and only changes
 * after the kernel has loaded.
 */
using UnityEngine;

namespace Assets.Game.Classes
{
    public class TutorialBlackScreen : MonoBehaviour
    {
         SpriteRenderer spriteRenderer;
        
        float targetAlpha;
        public float TargetAlpha { private get { return targetAlpha; } set { targetAlpha = value; } }

         /// <summary>
         /// Alpha changes by 3 per second, so a full fade from 0 to 1 takes about a third of a
         /// second.
         /// </summary>
         const float show_speed_c = 3f;

        Color mColor;

        public void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            mColor = spriteRenderer.color;
            

            targetAlpha = 0;

            mColor.a = targetAlpha;
            spriteRenderer.color = mColor;
        }

        public void Update()
        {
            if (uFrame.Kernel.uFrameKernel.IsKernelLoaded && mColor.a != TargetAlpha)
            {
                if (mColor.a > TargetAlpha)
                {
                    mColor.a -= Time.unscaledDeltaTime * show_speed_c;
                }
                else
                {
                    mColor.a += Time.unscaledDeltaTime * show_speed_c;
                }

                // A step can pass the end of the range, e.g. alpha 0.95 rising toward 1 by 0.1
                // becomes 1.05, which is clamped back to 1.
                mColor.a = Mathf.Clamp01(mColor.a);               

                spriteRenderer.color = mColor;
            }
        }

    }
}
