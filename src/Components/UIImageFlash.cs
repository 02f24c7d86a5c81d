/*
 * Makes a UI image briefly glow by animating the "_Flash" float on its own copy of the material.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UIImageFlash : Image
    {
        bool isFlashing = false;

        protected override void Awake()
        {
            base.Awake();

            if (Application.isPlaying)
            {
                // Copied only in play mode, so each image animates its own material and edit-mode
                // assets stay untouched.
                this.material = Instantiate<Material>(this.material);
            }
        }

        public void Flash()
        {
            StartCoroutine(_Flash());
        }

        public bool IsFlashing()
        {
            return isFlashing;
        }
         
        /// <summary>
        /// Rises at 2 per second until it reaches 0.5, about 0.25 s, then jumps to 1 and falls back
        /// to 0 over about 0.5 s. Calling Flash again while a flash is running starts a second
        /// coroutine alongside it.
        /// </summary>
        public IEnumerator _Flash()
        {
            isFlashing = true;

            float flash = 0f;
            while (flash < 0.5f)
            {
                flash += Time.deltaTime*2;

                this.material.SetFloat("_Flash", flash);

                yield return null;
            }

            flash = 1f;
            this.material.SetFloat("_Flash", flash);
             
            while (flash > 0)
            {
                flash -= Time.deltaTime*2;

                this.material.SetFloat("_Flash", flash);

                yield return null;
            }

            this.material.SetFloat("_Flash", 0f);

            isFlashing = false;
        }
    }
}
