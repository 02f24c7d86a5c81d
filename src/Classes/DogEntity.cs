/*
 * Dog worker that ignores scares and runs its own idle routine. From Idle, each tick picks one of
 * four outcomes: the base idle behaviour, sitting, sleeping, or walking to a random dog point.
 * Sitting and sleeping end on the next tick, and a walk ends once the mover has no target. If the
 * dog is sent out while resting, its exit-home setup first clears those poses and then waits for
 * the animation.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Services;
using GartaLin.Classes.CharacterActions;
using GartaLin.Utils;

namespace GartaLin.Classes
{
	public class DogEntity : WorkerEntity
	{
		private bool isSleeping = false;
		private bool isSitting = false;
		private bool isMoving = false;
		
		private enum eIdleState
		{
			Idle, Sleeping, Sitting, MovingToPath
		}

		private eIdleState currentIdleState;
		
		public DogEntity()
		{
		}
		
		public override void StartScary()
		{
			// Do nothing, dog is very courageous.
		}

		public override void SetupExitHomeTask(Task task)
		{
			base.SetupExitHomeTask(task);
			
			if (isSitting || isSleeping)
			{
				animator.SetBool("sleeping", false);
				animator.SetBool("sitting", false);
				isSitting = false;
				isSleeping = false;
				// The condition becomes true once layer 0's current state no longer carries the
				// active_idle tag.
				brain.PushTask(new CharacterTaskWaitCondition((x) => {
					return animator.GetCurrentAnimatorStateInfo(0).IsTag("active_idle") == false;
				}));
			}
		}

		public override void ProcessIdleTick()
		{
			if (currentIdleState == eIdleState.Idle)
			{
				// The four values map in order to the branches 0 to 3 below, and result selects
				// which idle action runs this tick.
				int result = ResourceManager.SelectIndexByPriorities(25f, 25f, 25f, 50f);
				
				if (result == 0)
				{
					base.ProcessIdleTick();
				}
				else if (result == 1)
				{
					// Rest
					isSitting = true;
					animator.SetBool("sitting", true);
					currentIdleState = eIdleState.Sitting;
				}
				else if (result == 2)
				{
					// Overnight rest
					isSleeping = true;
					animator.SetBool("sleeping", true);
					currentIdleState = eIdleState.Sleeping;
				}
				else if (result == 3)
				{
					// Go somewhere
					GameObject point = uFrame.Kernel.uFrameKernel.Container.Resolve<PathService>().GetRandomDogPoint(transform.position);
					if (point != null)
					{
						isMoving = true;
						mover.MoveTo(point);
					}

					// The state becomes MovingToPath even when no point is found; from there it
					// returns to Idle on a later tick once the mover reports no target.
					currentIdleState = eIdleState.MovingToPath;
					animator.SetBool("sleeping", false);
					animator.SetBool("sitting", false);
				}
			}
			else if (currentIdleState == eIdleState.Sitting || currentIdleState == eIdleState.Sleeping)
			{
				animator.SetBool("sleeping", false);
				animator.SetBool("sitting", false);
				isSleeping = false;
				isSitting = false;
				currentIdleState = eIdleState.Idle;
			}
			else if (currentIdleState == eIdleState.MovingToPath)
			{
				if (mover.IsHaveTarget() == false)
				{
					animator.SetBool("sleeping", false);
					animator.SetBool("sitting", false);
					currentIdleState = eIdleState.Idle;
				}
			}
		}
	}
}
