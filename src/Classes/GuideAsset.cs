/*
 * Editor-assigned asset holding an array of sprites.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class GuideAsset : ScriptableObject
    {
        public Sprite[] sprites;
    }
}
