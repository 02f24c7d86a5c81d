using UnityEngine;
using GartaLin.Classes;

namespace GartaLin.Components {
    public class CustomCursorComponent : MonoBehaviour {
        Texture2D cursorTexture;
        Texture2D cursorSmallTexture;
        Vector2 offset = new Vector2(8, 3);

        public void Start() {
            cursorTexture = Resources.Load("Cursor/mouse_cursor") as Texture2D;
            cursorSmallTexture = Resources.Load("Cursor/mouse_cursor_small") as Texture2D;
            DontDestroyOnLoad(gameObject);
        }

        public void Update() {
#if UNITY_EDITOR || UNITY_STANDALONE
            if (!OptionsManager.SystemCursor) {
                if (Input.GetMouseButtonDown(0)) {
                    Cursor.SetCursor(cursorSmallTexture, offset, CursorMode.ForceSoftware);
                }

                if (Input.GetMouseButtonUp(0)) {
                    Cursor.SetCursor(cursorTexture, offset, CursorMode.ForceSoftware);
                }
            }
#endif
        }
    }
}
