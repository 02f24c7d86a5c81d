/*
 * Applies the font from the current FontDatabase settings to the Text on this object at Start and
 * whenever FontChanged is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class FontWrapper : MonoBehaviour
    {

        Text text;

        public void Awake() {
            text = GetComponent<Text>();
        }

        public void Start() {
            FontChanged();
        }

        public void FontChanged() {
            // Objects without a Text are left alone.
            if (text != null) {
                text.font = FontDatabase.GetSettings().GetFont();
            }
        }
    }
}
