using UnityEngine;

namespace GartaLin.Components
{
[ExecuteInEditMode]
public class CastleCamera : MonoBehaviour {

	Camera camera;

	public float widthToBeSeen = 1920;

	// Use this for initialization
	public void Awake() {
		camera = Camera.main;
		
	}
	
	// Update is called once per frame
	public void Update() {
		// Keeps widthToBeSeen units visible across; 1920 at 16:9 gives size 540.
		camera.orthographicSize = widthToBeSeen * Screen.height / Screen.width * 0.5f;
	}
}
}
