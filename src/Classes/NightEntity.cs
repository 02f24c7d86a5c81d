/*
 * Darkens the main camera through a NightEffect component, adding one with this object's shader if
 * the camera lacks it. KernelLoaded applies Brightness directly. Setup1 and Setup2 each fade
 * brightness over one second through the _Setup coroutine.
 */
using System.Collections.Generic;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class NightEntity : Entity
    {
        public Shader shader;
        public float Brightness = 1.0f;

        public NightEntity() : base()
        {
            
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            var ne = Camera.main.gameObject.GetComponent<NightEffect>();
            if (ne == null)
            {
                ne = Camera.main.gameObject.AddComponent<NightEffect>();
                ne.shader = shader;
                ne.enabled = true;
            }

            ne.brightness = this.Brightness;
        }

        public void Setup1()
        {
            // Stops any fade this component is already running so it does not compete with the new
            // one.
            StopAllCoroutines();
            StartCoroutine(_Setup(1.0f, 0.8f));
        }

        public void Setup2()
        {
            StopAllCoroutines();
            StartCoroutine(_Setup(0.8f, 0.6f));
        }

        private System.Collections.IEnumerator _Setup(float start, float end)
        {
            var ne = Camera.main.gameObject.GetComponent<NightEffect>();
            if (ne == null)
            {
                ne = Camera.main.gameObject.AddComponent<NightEffect>();
                ne.shader = shader;
                ne.enabled = true;
            }
            ne.brightness = start;

            float t = 1.0f;


            while (t > 0)
            {
                t -= Time.deltaTime;
                // t runs from 1 down to 0, so the blend factor runs from 0 to 1; halfway through
                // Setup1, brightness is 0.9.
                ne.brightness = Mathf.Lerp(start, end, 1 - t);
                yield return null;
            }

            // Sets the exact end value once the loop finishes.
            ne.brightness = end;
        }
    }
}
