/*
 * A resource step that, after its task finishes, counts down a restore time read from config while
 * a higher level exists, and shows the remainder in a simple bar. If no unfinished task targets it
 * before the countdown ends, it drops back to level 0, reapplies that state and reloads its
 * config. At the last level it hides the bar instead.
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
	public class TimerEntity : ResourceStepEntity 
	{
		public float timeout = -1f;
		public float maxTimeout = -1f;

		public override void Awake()
		{
			base.Awake();

			// The entity stays active after finishing so that OnUpdate can keep counting down the
			// restore time.
			this.deactivateOnFinished = false;
		}

		public override void OnTaskFinished()
		{
			base.OnTaskFinished();

			if (this.IsHaveNextState())
			{
				this.GetComponent<Animator>().SetTrigger("throw");
				
				// Both values are equal, so the bar starts at progress 1 and falls toward 0, e.g.
				// restoretime 10 shows 0.5 after 5 seconds.
				this.timeout = this.config.GetFloat("restoretime", 0);
				this.maxTimeout = this.config.GetFloat("restoretime", 0);
				
				this.Publish(new ShowSimplebarCmd(){target = this});
				this.Publish(new ProgressSimplebarCmd(){target = this, progress = this.timeout / this.maxTimeout});
			}
			else
			{
				this.GetComponent<Animator>().SetTrigger("throw");
				this.Publish(new HideSimplebarCmd(){target = this});
			}
		}

		protected override bool IsHaveNextState()
		{
			// With three state transforms, levels 0 and 1 have a next state and level 2 does not.
			return this.level < this.stateTransforms.Length - 1;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			// The countdown runs only while a next state exists, no unfinished task targets this
			// entity, and the level is above 0. So an entity that has just been reset does not
			// count down.
			if (this.IsHaveNextState() && this.IsHaveTaskForTarget() == false && this.level > 0)
			{
				this.timeout -= Time.deltaTime;

				if (this.timeout < 0)
				{
					this.level = 0;

					this.SetState(this.level);
					// The config is reset and reloaded after SetState, so the new restore time
					// below comes from the level 0 config.
					this.ResetConfig();
					this.LoadConfig();

					this.timeout = this.config.GetFloat("restoretime", 0);
					this.maxTimeout = this.config.GetFloat("restoretime", 0);
					
					this.Publish(new HideSimplebarCmd(){target = this});
				}
				else
				{
					this.Publish(new ProgressSimplebarCmd(){target = this, progress = this.timeout / this.maxTimeout});
				}
			}
		}

		public bool IsHaveTaskForTarget()
		{
			var request = new RequestTaskCmd();
				
			request.taskTarget = this;
				
			this.Publish(request);

			// Any task status other than FINISHED counts as pending, and a missing result counts
			// as no task.
			return request.result != null && request.result.status != Task.eTaskStatus.FINISHED;
		}
	}	
}
