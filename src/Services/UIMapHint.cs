/*
 * Tooltip panel reached through a static instance that the last Awake sets. ShowHint moves the
 * panel and fills its texts. Hiding sets the CanvasGroup alpha to 0 and leaves the object active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Services
{
    public class UIMapHint : MonoBehaviour
    {
        public static UIMapHint instance;

        public CanvasGroup group;
        public Text header;
        public Text description;

        public void Awake()
        {
            instance = this;
            HideHint();
        }

        public void ShowHint(Vector3 position, string header, string description)
        {
            transform.position = position;
            this.header.text = header;
            this.description.text = description;
            // The description line is hidden when the text is null or empty, so a header-only hint
            // shows no blank line.
            this.description.gameObject.SetActive(!string.IsNullOrEmpty(description));
            group.alpha = 1;
        }

        public void HideHint()
        {
            group.alpha = 0;
        }
    }
}
