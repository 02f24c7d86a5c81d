/*
 * A pooled progress bar whose image fill shows a 0..1 value. Fetching it from the pool resets it
 * to half scale and an empty fill, and releasing it drops its target.
 */
using System;
using GartaLin;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace GartaLin.Classes
{
	public class TimebarEntity : Entity 
	{
		public ITaskTarget target;
		public Image fill;
		
		public override void OnPoolRelease()
		{
			base.OnPoolRelease();
			
			target = null;
		}
		
		public void UpdateProgress(float val)
		{
			// Out-of-range input is clamped, e.g. 1.3 shows a full bar and -0.2 an empty one.
			val = Mathf.Clamp01(val);
			
			fill.fillAmount = val;
		}

		public override void OnPoolFetch()
		{
			base.OnPoolFetch();
			
			this.GetComponent<RectTransform>().localScale = Vector3.one * 0.5f;
			
			this.UpdateProgress(0);
		}
	}	
}
