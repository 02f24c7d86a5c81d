/*
 * Runs a cutscene that gathers the active workers of any type other than WORKER at this resource
 * entity. It shows the cutscene UI and turns input off, then waits until all those workers are
 * free. It then queues for each one a leave-home task, a walk to this object and a task that marks
 * it free again, and waits for all of them to be free a second time. Finally it plays an effect on
 * each worker and hides its sprite, tells the FSM the task finished, and hides the cutscene. After
 * one second it restores input and publishes the goal event.
 */
using System.Collections;
using System.Linq;
using GartaLin.Services;
using GartaLin.Classes.CharacterActions;
using UnityEngine;

namespace GartaLin.Classes
{
	public class Cutscene02 : ResourceMapEntity
	{
		public Cutscene02()
		{
		}
		
		public override void Awake()
		{
			base.Awake();
		}

		public void StartScene()
		{
			StartCoroutine(_SceneCoroutine());	
		}

		public IEnumerator _SceneCoroutine()
		{
			Publish(new ShowCutsceneCmd());
			uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = false;
			
			// The worker list is fixed here, so workers spawned later take no part in the scene.
			WorkerEntity[] workers = FindObjectsOfType<WorkerEntity>().Where(x => x.workerType != WorkerEntity.eWorkerType.WORKER).ToArray();
			
			bool isAllFree = false;
			while (!isAllFree)
			{
				isAllFree = true;
				
				foreach (WorkerEntity worker in workers)
				{
					// Destroyed Unity objects compare equal to null, so workers removed while
					// waiting are skipped instead of blocking the loop.
					if (worker == null)
						continue;
					
					if (worker.workerStatus != WorkerEntity.eWorkerStatus.FREE)
					{
						isAllFree = false;
						break;
					}
				}

				yield return null;
			}

			// i counts only non-null workers, giving each its own MoveTo slot; three live workers
			// get slots 0, 1 and 2.
			int i = 0;
			foreach (WorkerEntity worker in workers)
			{
				if (worker != null)
				{
					worker.ResetBrain();
					worker.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
					worker.brain.PushTask(new CharacterTaskExitHome());
					worker.brain.PushTask(new CharacterTaskMoveTo(this.gameObject, i));
					worker.brain.PushTask(new CharacterFunctionTask((character) => {
						(character as WorkerEntity).workerStatus = WorkerEntity.eWorkerStatus.FREE;
					}));
					i++;
				}
			}
			
			isAllFree = false;
			while (!isAllFree)
			{
				isAllFree = true;
				
				foreach (WorkerEntity worker in workers)
				{
					if (worker == null)
						continue;
					
					if (worker.workerStatus != WorkerEntity.eWorkerStatus.FREE)
					{
						isAllFree = false;
						break;
					}
				}

				yield return null;
			}

			foreach (WorkerEntity worker in workers)
			{
				if (worker != null)
				{
					if (!string.IsNullOrEmpty(fxFinished))
					{
						Publish(new PlayFXCmd() {fxName = fxFinished, position = worker.GetPosition(), owner = this});
					}
					
					worker.spriteRenderer.enabled = false;
					worker.spriteRenderer.color = new Color(1, 1, 1, 0);
				}
			}
				
			// Do not use OnTaskFinished because we stay here
			fsm.SendEvent("ON_RESOURCE_TASK_FINISHED");
			
			Publish(new HideCutsceneCmd());
			yield return new WaitForSeconds(1f);
			uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = true;
			
			Publish(new GoalEventCmd() { ev = "TASK_FINISHED", data = new object[] { guid } });
			yield return null;
		}
	}
}
