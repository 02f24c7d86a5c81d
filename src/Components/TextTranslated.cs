/*
 * Captures the Text component's authored string in Awake and replaces it with its translation on
 * Start; Translate can be called again later.
 */
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;

namespace GartaLin.Components
{
    public class TextTranslated : uFrameComponent
    {
        private string _original;
        private Text   text;

        public void Awake()
        {
            text = GetComponent<Text>();
            if (text != null) {
                // Keeping the untranslated source as the key means a repeated Translate starts
                // again from the original, not from already translated text.
                _original = text.text;
            }

        }

        public void Start()
        {
            Translate();
        }

        public void Translate()
        {
            if (text != null) {
                text.text = TR._(_original);
            }
        }
    }
}
