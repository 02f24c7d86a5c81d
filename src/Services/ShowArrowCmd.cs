/*
 * Event payload naming a hint target and a position, with timeout and scale defaulting to 1.
 */
using GartaLin.Interfaces;
using UnityEngine;

namespace GartaLin.Services
{
    public class ShowArrowCmd
    {
        public IHintable target;
        public Vector3 position;
        public float timeout = 1;
        public float scale = 1;
    }
}
