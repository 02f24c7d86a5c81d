/*
 * Building site that shows one of several state objects according to progress and can spawn a
 * resource object in its place. Start selects state 0 and turns the ready effect off. Spawn loads
 * a prefab sized by count, places it at this position under the same parent, plays spawn effects
 * and turns the ready effect on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Classes
{
    public class Foundation : MapEntity
    {
        public Transform[] states;
		public FXEntity readyFX;
		
		public Foundation()
		{
		}
		
		public override void Awake()
		{
			base.Awake();
		}

		protected override System.Collections.IEnumerator Start()
		{
			SetState(0);
			toggleFx(false);
			return base.Start();
		}
		
		public void toggleFx(bool flag)
		{
			if (readyFX != null)
			{
				if (flag)
				{
					readyFX.StartEmission();
				}
				else
				{
					readyFX.StopEmission();
				}
			}
		}
		
		public virtual bool isEmpty()
		{
			return true;
		}

		public virtual GameObject Spawn(Resource.eType type, int count)
		{
			string prefix = type.ToString().ToLower();
			// Count 1 keeps the plain lowercased type name, 2 adds _middle, and any other count,
			// including 0 or 3, adds _big.
			if (count == 1)
			{
				// Do nothing
			}
			else if (count == 2)
			{
				prefix += "_middle";
			}
			else
			{
				prefix += "_big";
			}
			
			GameObject result = GameObject.Instantiate(Resources.Load("SimpleResources/" + prefix)) as GameObject;
			// Without SendMessageOptions, a prefab with no OnSceneLoaded receiver makes Unity log
			// an error.
			result.SendMessage("OnSceneLoaded");
			result.transform.parent = transform.parent;
			result.transform.position = transform.position;
            iTween.PunchScale(result, iTween.Hash("amount", Vector3.one * 0.3f));
            result.gameObject.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
			Publish(new GartaLin.Services.PlayFXCmd() { fxName = "fx-barrier-small-fin", position = this.transform.position, });
			
			toggleFx(true);

			return result;
		}

		public void SetState(float progress)
		{
			if (states.Length > 0)
			{
				// The index is progress times the number of states, floored: with four states,
				// progress 0.5 gives 2, while progress 1 gives 4, which matches no state, so all
				// are hidden.
				int state = (int)Mathf.Floor(progress * states.Length);
				for (int i = 0; i < states.Length; i++)
				{
					states[i].gameObject.SetActive(i == state);
				}
			}
		}
    }
}
