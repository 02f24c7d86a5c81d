// Stand-in for the camera image effect that darkens the level at night (no rendering here: it keeps the values the game sets).
using UnityEngine;

namespace GartaLin.Classes
{
    public class NightEffect : MonoBehaviour
    {
        public Shader shader;

        /// <summary>
        /// Defaults to 1; this class only holds the value, and nothing here reads it.
        /// </summary>
        public float brightness = 1.0f;
    }
}
