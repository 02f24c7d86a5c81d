/*
 * Command message with the object and position at which to show a hole.
 */
using UnityEngine;

namespace GartaLin.Services
{
    public class ShowHoleCmd
    {
        public GameObject obj;
        public Vector3 position;
    }
}
