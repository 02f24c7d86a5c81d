/*
 * A map entity that can switch on two groups of child objects, set through SetAlicia and
 * SetWorker, and then move toward a fixed target object through its Mover3D component.
 */
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;
using UnityEngine;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Components
{
    public class TestVagon : MapEntity
    {
        public   GameObject[] alicia;
        public   GameObject[] worker;
        public   GameObject   target;
        private  bool         isOnRoad;

        public void SetAlicia()
        {
            foreach (GameObject go in alicia)
            {
                go.SetActive(true);
            }
        }

        public void SetWorker()
        {
            foreach (GameObject go in worker)
            {
                go.SetActive(true);
            }
        }

        public void StartRun()
        {
            // Requires a Mover3D on the same object and a target assigned in the inspector.
            GetComponent<Mover3D>().MoveTo(target, 0);
        }

        /// <summary>
        /// Always opts into per-frame updates from the MapEntity update loop.
        /// </summary>
        public override bool IsNeedUpdate()
        {
            return true;
        }
    }
}
