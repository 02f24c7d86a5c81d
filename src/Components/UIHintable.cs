/*
 * A delayed, fading tooltip. Hovering starts a coroutine that shows the hint group with translated
 * text, waits the delay, and then fades alpha up. Leaving stops every coroutine on the component
 * and hides the group at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GartaLin.Components
{
    public class UIHintable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public CanvasGroup hintGroup;
        public Text hintText;
        public string text;
        public float delay = 0f;
        public float showSpeed = 3f;

        public void Awake()
        {
            // The hint starts hidden.
            HideHint();
        }

        public void HideHint()
        {
            // Stops a fade that is still running so it cannot reveal the hint after the pointer
            // has left.
            StopAllCoroutines();
            hintGroup.alpha = 0;
            hintGroup.gameObject.SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            StartCoroutine(_ShowHint());
        }

        public IEnumerator _ShowHint()
        {
            hintGroup.gameObject.SetActive(true);
            hintText.text = TR._(text);

            yield return new WaitForSeconds(delay);

            float t = 0f;
            while (t < 1f)
            {
                // The fade takes 1/showSpeed seconds; with the default of 3, that is about a third
                // of a second.
                t += Time.deltaTime * showSpeed;
                hintGroup.alpha = t;
                yield return null;
            }

            // Pins alpha to exactly 1, because the last step can overshoot.
            hintGroup.alpha = 1;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            HideHint();
        }
    }
}
