/*
 * Sets the main camera's orthographic size every frame, also in edit mode, from the screen height
 * and size.
 */
using UnityEngine;

namespace GartaLin.Components
{
    [ExecuteInEditMode]
    public class CameraAutoSize : MonoBehaviour
    {
        Camera camera;

        public float size = 100f;

        public void Awake()
        {
            camera = Camera.main;
        }

        public void Update()
        {
            float w = Screen.width;
            float h = Screen.height;

            float s = size;

            // Simplifies to h / (2 * s): at 1080 px tall and size 100, orthographicSize is 5.4.
            camera.orthographicSize = w / ((w / h) * 2f * s);
        }
    }
}
