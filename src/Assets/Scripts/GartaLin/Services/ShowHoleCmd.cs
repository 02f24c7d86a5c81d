using UnityEngine;

namespace GartaLin.Services
{
    // Opens the tutorial's dark overlay around obj, or around position when obj is null.
    public class ShowHoleCmd
    {
        public GameObject obj;
        public Vector3 position;
    }
}
