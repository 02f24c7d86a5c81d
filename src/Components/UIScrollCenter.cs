/*
 * Scrolls a horizontal ScrollRect so the given item sits in the middle of the view, clamped at
 * either end.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UIScrollCenter : MonoBehaviour
    {
        public void CenterOnItem(RectTransform item)
        {
            ScrollRect scrollRect = GetComponent<ScrollRect>();
            float view = GetComponent<RectTransform>().rect.width;
            float range = scrollRect.content.rect.width - view;
            float x = scrollRect.content.InverseTransformPoint(item.position).x - scrollRect.content.rect.xMin;

            if (range > 0)
            {
                // With content 1000 wide and a view of 400, range is 600, and an item at x 500
                // gives (500 - 200) / 600 = 0.5. Content no wider than the view is left alone.
                scrollRect.horizontalNormalizedPosition = Mathf.Clamp01((x - view / 2) / range);
            }
        }
    }
}
