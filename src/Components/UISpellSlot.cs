/*
 * Provides one clickable spell slot. It shows two images, holds a state and the spell type that
 * the panel assigns, and fades in a localized hint on hover. Clicks are only reported as events;
 * the panel decides whether they start a spell.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using uFrame.Kernel;
using System.Collections;
using GartaLin.Services;
using GartaLin.Utils;
using GartaLin.Classes;

namespace GartaLin.Components
{
    public class UISpellSlot : Entity, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler {
        public Image active;
        public Image inactive;
        public int slotIdx;
        [HideInInspector]
        public eSpellType spellType;
        public enum eState {
            UNAVAILABLE,
            AVAILABLE,
            RUNNING
        }
        public eState state;

        public CanvasGroup hintGroup;
        public Text hintText;
        public Transform hintTransform;

        public void Awake() {
            // Needs a child named "hint" with a Text below it and a CanvasGroup on it; the hint
            // starts invisible.
            hintTransform	= transform.Find("hint");
            hintText	= hintTransform.GetComponentInChildren<Text>();		
            hintGroup	        = hintTransform.GetComponent<CanvasGroup>();

            hintGroup.alpha	= 0f;
        }

        public void OnPointerDown(PointerEventData eventData){
            if(uFrameKernel.IsKernelLoaded){
                uFrameKernel.Instance.Publish(new UISpellSlotClickedEvent() { slotIdx = this.slotIdx });
            }
        }

        public void SetState(eState state){
            // The ready effect plays only on a change into AVAILABLE, not when AVAILABLE is set
            // again.
            if(this.state != state && state == eState.AVAILABLE){
                uFrameKernel.Instance.Publish<PlayFXCmd>(new PlayFXCmd() {fxName = "fx-booster_object", position = active.transform.position});
            }

            this.state = state;
        }
        
        public void HideHint() {
            // Stopping coroutines also cancels a hint that is still in its one-second delay.
            StopAllCoroutines();
            hintGroup.alpha	= 0f;
        }

        public void OnPointerEnter(PointerEventData eventData){
            StartCoroutine(_ShowHint());
        }

        public IEnumerator _ShowHint() {
            hintText.text	= TR._(string.Format("spell.{0}", this.spellType.ToString().ToLower()));
                
            // Waits one second, then raises alpha by 2 * deltaTime per frame, reaching full in
            // about half a second.
            yield return new WaitForSeconds(1);
            float t = 0;
            while(t < 1){
                t += Time.deltaTime * 2;
                hintGroup.alpha = t;
                yield return null;
            }

            hintGroup.alpha	= 1;
        }

        public void OnPointerExit(PointerEventData eventData){
            HideHint();
        }
    }
}
