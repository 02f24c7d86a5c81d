/*
 * A resource whose linked lock entity is disabled on Awake and enabled once this resource's task
 * finishes. lockEntity must be assigned before Awake runs.
 */
using System;
using GartaLin;
using GartaLin.Services;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UnityEngine;

namespace GartaLin.Classes
{
	public class TopResource : ResourceMapEntity 
	{
		public ResourceMapEntity lockEntity;
		
		public override void Awake()
		{
			base.Awake();
			
			this.lockEntity.isEnabled = false;
		}

		public override void OnTaskFinished()
		{
			base.OnTaskFinished();
			
			this.lockEntity.isEnabled = true;
		}
	}
}
