using UnityEngine;

namespace GartaLin.Components
{
    // A collider that stands in for another object: input that hits it goes to parent (InputService).
    public class ProxyCollider : MonoBehaviour
    {
        public GameObject parent;

        void Awake()
        {
            if (parent == null && transform.parent != null)
            {
                parent = transform.parent.gameObject;
            }
        }
    }
}
