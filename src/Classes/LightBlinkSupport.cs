/*
 * On Awake, adds a LightBlinkEffect component to the main camera's GameObject.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class LightBlinkSupport : Entity {
        public override void Awake()
        {
            base.Awake();
            Camera.main.gameObject.AddComponent<LightBlinkEffect>();
        }
    }
}
