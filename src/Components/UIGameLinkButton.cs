/*
 * A button that opens its configured URL when clicked. It can also be given a downloaded texture
 * to use as its image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UIGameLinkButton : MonoBehaviour
    {
        public string url;

        void Awake()
        {
            // Requires a Button on the same GameObject.
            GetComponent<Button>().onClick.AddListener(OnButtonClick);            
        }

        void OnButtonClick()
        {
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }

        public void SetupTexture(Texture2D texture)
        {
            // The sprite covers the whole texture, and its pivot is at the bottom-left corner
            // because Vector2.zero is used.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            GetComponent<Image>().sprite = sprite;            
        }
    }
}
