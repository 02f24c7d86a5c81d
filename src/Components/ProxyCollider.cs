/*
 * Names the object a collider stands for. If unset, Awake defaults it to the transform's parent; a
 * root object keeps null.
 */
using UnityEngine;

namespace GartaLin.Components
{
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
