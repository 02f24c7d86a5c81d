/*
 * Gives a map tree a random tint, scale and horizontal flip, in the editor as well as in play. In
 * play mode it also feeds sprite geometry to its shader and sways it over time. The randomisation
 * is tied to the serialized instance id, so a tree keeps its look until it is a new or copied
 * object.
 */
using UnityEngine;

namespace GartaLin.Components
{
    [ExecuteInEditMode]
    public class Tree : MapEntity
    {
        private SpriteRenderer renderer;
        private Material       material;

        public  float          scaleAmount = 1;
        public  float          rndScaleAmount;
        public  float          rndColorAmount;
        public  bool           isRndFlip;
        public  float          skewAmount = 2;
        /// <summary>
        /// Stores the instance id the randomisation was applied for; a mismatch means the object is
        /// new or a copy and gets new random values.
        /// </summary>
        [HideInInspector] public int _instanceId = 0;

        public override void Awake()
        {
            base.Awake();
            renderer = GetComponent<SpriteRenderer>();
            if (_instanceId == 0 || _instanceId != this.GetInstanceID()) {
                // Each RGB channel is drawn separately between 1 - rndColorAmount and 1, so trees
                // only ever get darker or tinted, never brighter than the sprite.
                if (rndColorAmount > 0)
                    renderer.color = new Color(Random.Range(1 - rndColorAmount, 1),
                        Random.Range(1 - rndColorAmount, 1), Random.Range(1 - rndColorAmount, 1));
                if (rndScaleAmount > 0) {
                    // Uniform scale centred on scaleAmount; for scaleAmount 1 and rndScaleAmount
                    // 0.4, the scale lands between 0.8 and 1.2.
                    Vector3 scale = Vector3.one * Random.Range(scaleAmount - rndScaleAmount/2, scaleAmount + rndScaleAmount/2);
                    if (isRndFlip && Random.Range(0f, 1f) < 0.5f) {
                        scale.x *= -1;
                    }
                    transform.localScale = scale;
                }
                _instanceId = this.GetInstanceID();
            }
            if (Application.isPlaying) {
                material = renderer.material;
                // Gives the shader the pivot height as a fraction of the texture height, which
                // works as the point the skew bends around.
                material.SetFloat("_SkewHeight", renderer.sprite.pivot.y / renderer.sprite.texture.height);
                var bound = renderer.sprite.textureRect;
                var width = renderer.sprite.texture.width;
                var height = renderer.sprite.texture.height;
                // The sprite's rect is normalised against the whole texture, so the shader can
                // find the sprite inside a packed atlas.
                renderer.material.SetVector("_SpriteBounds", new Vector4(bound.xMin / width, bound.yMin / height, bound.width / width, bound.height / height));
            }
        }

        public override void Update()
        {
            if (Application.isPlaying) {
                // Sways between -skewAmount and +skewAmount on a sine with a 2π-second period,
                // driven by real time so it ignores the time scale.
                material.SetFloat("_Skew", Mathf.Sin(Time.realtimeSinceStartup) * skewAmount);
            }          
        }
    }
}
