/*
 * Effect that, after the base restart on pool fetch, adds a LightBlinkEffect to the main camera if
 * it has none, then sends the camera Blink.
 */
using UnityEngine;

using GartaLin.Interfaces;
using GartaLin.Services;

using GartaLin.Utils;

using uFrame.Kernel;

using UniRx;


using uFrame.IOC;


public class FXLightblink : GartaLin.Classes.FXEntity
{	
	public override void OnPoolFetch()
	{
	    base.OnPoolFetch();
        
	    // The component is added only once and then reused by later fetches.
	    if (!Camera.main.GetComponent<LightBlinkEffect>())
	    {
	        Camera.main.gameObject.AddComponent<LightBlinkEffect>();
	    }
        
	    Camera.main.SendMessage("Blink", SendMessageOptions.DontRequireReceiver);
	}
}
