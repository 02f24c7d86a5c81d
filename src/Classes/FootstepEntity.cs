/*
 * Fades a footstep sprite in and out once per Animate call. It starts transparent and waits the
 * given delay, then fades in at 8 alpha per second, taking about 0.125 s. It holds for 0.6 s, then
 * fades out at 4 per second, taking about 0.25 s.
 */
using System.Collections;
using uFrame.Kernel;
using uFrame.IOC;
using UnityEngine;

namespace GartaLin.Classes
{
	public class FootstepEntity : MapEntity
	{
		private SpriteRenderer renderer;
		
		public FootstepEntity()
		{
		}

		public override void Awake()
		{
			base.Awake();
			renderer = GetComponent<SpriteRenderer>();
		}

		public void Animate(float delay)
		{
			StartCoroutine(_Animate(delay));
		}

		public IEnumerator _Animate(float delay)
		{
			renderer.color = new Color(1, 1, 1, 0);
			while (delay > 0)
			{
				delay -= Time.deltaTime;
				yield return null;
			}

			float alpha = 0;
			while (alpha < 1)
			{
				alpha += Time.deltaTime * 8;
				// Clamping keeps alpha within 0 to 1 when a long frame overshoots.
				if (alpha > 1)
				{
					alpha = 1;					
				}
				renderer.color = new Color(1, 1, 1, alpha);
				yield return null;
			}
			
			yield return new WaitForSeconds(0.6f);
			alpha = 1;
			
			while (alpha > 0)
			{
				alpha -= Time.deltaTime * 4;
				if (alpha < 0)
				{
					alpha = 0;					
				}
				renderer.color = new Color(1, 1, 1, alpha);
				yield return null;
			}
		}
	}
}
