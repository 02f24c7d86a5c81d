/*
 * Base for map objects. In play mode, Awake removes any "hint" child and caches the child
 * renderers. While autoalign is on, LateUpdate sets z from y and a virtual sorting layer. It also
 * holds empty input hooks for subclasses and entry points stored as offsets from the object's
 * position.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin
{
    public class MapEntity : Entity
    {
        private IEnumerator hintEnumerator;
        /// <summary>
        /// Depth step between neighbouring virtual sorting layers.
        /// </summary>
        private const float c_layer_size = 20f;

        protected SpriteRenderer[] spriteRenderers;
        protected ParticleSystemRenderer[] particleSystemRenderers;

        [SerializeField]
        [HideInInspector]
        public Vector3[] enterPoints = new Vector3[3];

        protected bool isNeedAutoalign = true;

        public eVirtualSortingLayer sortingLayer = eVirtualSortingLayer.DEFAULT;

        public override void Awake()
        {
            // Outside play mode none of this runs, base.Awake included.
            if (Application.isPlaying)
            {
                if (transform.Find("hint") != null)
                {
                    Destroy(transform.Find("hint").gameObject);
                }
                base.Awake();
                spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
                particleSystemRenderers = GetComponentsInChildren<ParticleSystemRenderer>();
            }
        }

        public void ToggleAutoalign(bool flag)
        {
            isNeedAutoalign = flag;
        }

        public void LateUpdate()
        {
            if (isNeedAutoalign && Application.isPlaying)
            {
                SetupZ();
            }
        }

        public void SetMapLayer(int layer)
        {
            sortingLayer = (eVirtualSortingLayer)layer;
        }

        public void SetupZ()
        {
            var pos = transform.position;
            // For y = 5 on DEFAULT (3): z = −100 + 5 − 60 = −155. Each layer higher subtracts 20
            // more, and a larger y gives a larger z.
            pos.z = -100f + pos.y - ((int)sortingLayer) * c_layer_size;
            transform.position = pos;
        }

        public virtual void OnInputEnter()
        {
        }

        public virtual void OnInputExit()
        {
        }

        public virtual void OnInputDown()
        {
        }

        public virtual void OnInputDownAlternate()
        {

        }

        public virtual Vector3 GetPosition()
        {
            return transform.position;
        }

        public virtual GameObject GetGameObject()
        {
            return gameObject;
        }


        public virtual void OnAnimatorEvent(string ev)
        {
        }

        public enum eVirtualSortingLayer : int
        {
            DEFAULT_MINUS_3 = 0,
            DEFAULT_MINUS_2 = 1,
            DEFAULT_MINUS_1 = 2,
            DEFAULT = 3,
            DEFAULT_PLUS_1 = 4,
            DEFAULT_PLUS_2 = 5,
            DEFAULT_PLUS_3 = 6,
        }

        public Vector3 GetEntryPoint(int idx)
        {
            // Offsets are added to the position; an index out of range falls back to point 0, then
            // to the object's own position when the array is empty.
            if (idx < enterPoints.Length)
            {
                return enterPoints[idx] + transform.position;
            }

            if (enterPoints.Length > 0)
            {
                return enterPoints[0] + transform.position;
            }
            return transform.position;
        }

        public bool HaveEntryPoint(int idx)
        {
            // A negative or out-of-range index returns false, and a zero offset counts as no entry
            // point.
            if (idx > -1 && idx < enterPoints.Length)
            {
                return enterPoints[idx] != Vector3.zero;
            }

            return false;
        }
    }
}
