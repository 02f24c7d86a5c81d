/*
 * A base UI component whose Update calls an overridable OnUpdate each frame, with empty virtual
 * Awake and Start for subclasses to extend.
 */
using GartaLin;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin
{
	public class UIEntity : uFrame.Kernel.uFrameComponent
	{
		public virtual void Awake()
		{
			
		}

		public virtual void Start()
		{
			
		}

		public virtual void Update()
		{
			this.OnUpdate();
		}

		public virtual void OnUpdate()
		{
			
		}
	}
}
