/*
 * Randomizes a tree image's tint, scale and flip once per object, in the editor too. In play mode
 * it gives the tree its own material and sways it by animating a skew value.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Services;

namespace GartaLin.Components
{
[ExecuteInEditMode]
public class UITree : MonoBehaviour {

    [HideInInspector]
    public int _instanceId;

    public float scaleAmount = 1f;
    public float rndScaleAmount = 0f;
    public float rndColorAmount = 0f;
    public float skewAmount = 2.0f;
    public bool isRndFlip = false;
    
    UnityEngine.UI.Image renderer;
    Material material;

    float randomOffset;

	public void Awake () {
        randomOffset = Random.Range(0f, 10f);
		
        renderer = GetComponent<Image>();

        // The randomization runs when no id is stored or the stored id belongs to another object,
        // such as a copy. It is then stored.
        if(_instanceId == 0 || _instanceId != GetInstanceID()){   
            // Each channel is random in [1 - rndColorAmount, 1]; 0.2 gives 0.8 to 1.
            renderer.color = new Color(Random.Range(1f - rndColorAmount, 1f), Random.Range(1f - rndColorAmount, 1f), Random.Range(1f - rndColorAmount, 1f));

            if(System.Math.Abs(scaleAmount - 1f) > Mathf.Epsilon){
                // With scaleAmount 1.2 and rndScaleAmount 0.4, the scale is random in 1.0 to 1.4.
                // A scaleAmount of exactly 1 skips scaling and flipping.
                var lScale = Vector3.one * Random.Range(scaleAmount - rndScaleAmount/2f, scaleAmount + rndScaleAmount/2f);
                if(isRndFlip && Random.Range(0f, 1f) < 0.5f){
                    lScale.x *= -1f;
                }
                transform.localScale = lScale;
            }     

            _instanceId = GetInstanceID();   
        }   
        
        if (Application.isPlaying) {
            // The material copy keeps each tree's skew separate. _SpriteBounds is the sprite's
            // rect as fractions of its texture.
            material = renderer.material = Instantiate(renderer.material);

            var rect = renderer.sprite.textureRect;
            var width = renderer.sprite.texture.width;
            var height = renderer.sprite.texture.height;
            renderer.material.SetVector("_SpriteBounds", new Vector4(rect.xMin/width, rect.yMin/height, rect.width/width, rect.height/height));
        }
	}

    public void Update(){
        if (Application.isPlaying) {
            // The random offset of 0 to 10 puts trees out of phase; real time ignores timeScale.
            material.SetFloat("_Skew", Mathf.Sin(Time.realtimeSinceStartup + randomOffset) * skewAmount);
        }
    }
}
}
