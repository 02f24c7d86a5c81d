/*
 * Foundation that delivers a tower's output by parachute. Spawn sets DROPPING, hides the new
 * resource and starts a coroutine that waits a frame, shows and animates the parachute, and
 * reveals the resource after one second as FULL. Update treats the resource's deactivation as it
 * being taken, switches to EMPTY and fades the parachute out. isEmpty is true only in EMPTY, so
 * before the first spawn, while the state is still the default FULL, it reports not empty.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class RadioTowerFoundation : Foundation
    {
        public GameObject parachute;
        private SpriteRenderer parachuteRenderer;
        private Animator parachuteAnimator;
        enum eState
        {
            FULL,
            EMPTY,
            DROPPING
        }

        private eState state;

        private GameObject producedResource;
        
        public override void Awake()
        {
            base.Awake();
            parachuteAnimator = parachute.GetComponent<Animator>();
            parachuteRenderer = parachute.GetComponent<SpriteRenderer>();
            // The parachute starts fully transparent and only becomes visible during Drop.
            parachuteRenderer.color = new Color(1, 1, 1, 0);
        }

        public override bool isEmpty()
        {
            return state == eState.EMPTY;
        }

        public override GameObject Spawn(Resource.eType type, int count)
        {
            state = eState.DROPPING;
            producedResource = base.Spawn(type, count);
            producedResource.SetActive(false);
            this.StartCoroutine(Drop());
            return producedResource;
        }

        
        IEnumerator Drop()
        {
            // Waiting one frame lets the caller finish its own work with the returned, still
            // hidden resource before the drop starts.
            yield return null;
            SoundManager.GetInstance().PlaySound("parachute");
            parachuteRenderer.sortingLayerName = "Default+1";
            parachuteRenderer.color = Color.white;
            parachuteAnimator.SetTrigger("drop");
            yield return new WaitForSeconds(1);
            parachuteRenderer.sortingLayerName = "Default";
            producedResource.SetActive(true);
            state = eState.FULL;
        }

        public void Update()
        {
            if (state == eState.FULL)
            {
                // The null check covers the resource being destroyed rather than deactivated; in
                // that case the state stays FULL.
                if (producedResource != null && !producedResource.activeSelf)
                {
                    state = eState.EMPTY;
                    this.StartCoroutine(FadeParachute(0));
                }
            }
            
        }

        /// <summary>
        /// Lerps alpha from its current value toward the target over about a second, then sets the
        /// exact target, because the loop can stop short of t equal to 1.
        /// </summary>
        IEnumerator FadeParachute(float alpha)
        {
            var start = parachuteRenderer.color.a;
            float t = 0;
            while (t < 1)
            {
                parachuteRenderer.color = new Color(1,1,1, Mathf.Lerp(start, alpha, t));
                t += Time.deltaTime;
                yield return null;
            }
            parachuteRenderer.color = new Color(1,1,1, alpha);
        }
    }
}
