/*
 * Component that only holds a reference to a GuideAsset for a scene object.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class GuideReference : MonoBehaviour
    {
        public GuideAsset asset;
    }
}
