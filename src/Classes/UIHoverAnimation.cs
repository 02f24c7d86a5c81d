/*
 * Sets the Animator's "show" flag when the pointer enters this UI element and clears it when the
 * pointer leaves, through event system callbacks. An Animator must be on the same object.
 */
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GartaLin.Classes
{
    public class UIHoverAnimation : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {

        Animator animator;
        
        void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            animator.SetBool("show", true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            animator.SetBool("show", false);
        }
    }
}
