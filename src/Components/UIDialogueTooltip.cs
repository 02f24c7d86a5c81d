/*
 * Tooltip that fills a child icon image and a child text label, taking the sprite from
 * SpriteDatabase by key and passing the text through translation.
 */
using GartaLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UIDialogueTooltip : MonoBehaviour
    {
        private Image icon;
        private Text  text;

        public void Awake()
        {
            // Depends on the children "icon/Image" and "back/Text"; Setup fails if Awake could not
            // find them.
            icon = transform.Find("icon/Image").GetComponent<Image>();
            text = transform.Find("back/Text").GetComponent<Text>();
        }

        public void Setup(string icon, string text)
        {
            this.icon.sprite = SpriteDatabase.GetSprite(icon);
            this.text.text   = TR._(text);
        }
    }
}
