/*
 * Fades a sprite's alpha toward the value given to Fade, one step per frame in Update, and stops
 * once it arrives; without a SpriteRenderer nothing happens.
 */
using UnityEngine;

namespace GartaLin.Components
{
    public class SpriteFader : MonoBehaviour
    {
        public float duration = 0.3f;

        private SpriteRenderer spriteRenderer;
        private float targetAlpha;
        private bool isFading;

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public void Fade(float alpha)
        {
            targetAlpha = alpha;
            isFading = true;
        }

        void Update()
        {
            if (!isFading || spriteRenderer == null) return;

            Color c = spriteRenderer.color;
            // Alpha moves by 1/duration per second, so a full 0-to-1 fade takes duration seconds,
            // 0.3 by default; a zero or negative duration jumps at once.
            c.a = duration > 0f ? Mathf.MoveTowards(c.a, targetAlpha, Time.deltaTime / duration) : targetAlpha;
            spriteRenderer.color = c;

            if (Mathf.Approximately(c.a, targetAlpha)) isFading = false;
        }
    }
}
