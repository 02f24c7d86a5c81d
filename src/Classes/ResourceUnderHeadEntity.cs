/*
 * Pooled label showing a resource's count and type icon, which follows a target object at a small
 * height above it.
 */
using UnityEngine;
using GartaLin.Utils;

namespace GartaLin.Classes
{
    public class ResourceUnderHeadEntity : Entity
    {
        public float heightOffset = 0.1f;
        public GameObject target;
        public Resource resource;
        private TextMesh textMesh;
        private SpriteRenderer sprite;

        public override void Awake()
        {
            base.Awake();
            // Setup writes to textMesh and sprite, so it must be called after Awake has looked
            // them up.
            textMesh = GetComponentInChildren<TextMesh>();
            sprite = GetComponentInChildren<SpriteRenderer>();
        }

        public void Setup(GameObject target, Resource resource) {
            this.target = target;
            this.resource = resource;
            textMesh.text = resource.Count.ToString();

            // The icon path uses the resource type name in lower case.
            sprite.sprite = SpriteDatabase.GetSprite("Icons/SimpleResources/" + resource.Type.ToString().ToLower());

            UpdatePosition();
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();

        }
        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            // Clearing target makes UpdatePosition stop moving the released label.
            target = null;
            resource = null;
        }
        public void UpdatePosition() {
            if (target != null) {
                transform.position = target.transform.position + Vector3.up * heightOffset;
            }
        }

        /// <summary>
        /// Runs after Update, so the label follows the target's position for that frame.
        /// </summary>
        public void LateUpdate() {
            UpdatePosition();
        }



    }
}
