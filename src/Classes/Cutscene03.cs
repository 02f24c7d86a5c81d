/*
 * Plays a scripted scene when the player taps this NPC: two free WORKER-type workers walk to the
 * left and right cups and act there for a while. The cups are then swapped for their thrown
 * versions before the gold appears. A tap starts the scene only if the object is enabled and the
 * task service accepts the task. It then spends the required resources, hides the hint, shows a
 * task marker and disables the object, so later taps take the disabled path. The coroutine keeps
 * input off from start to finish and ends by publishing the goal event with this object's guid.
 */
using System.Collections;
using System.Collections.Generic;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine;
using GartaLin.Services;
using GartaLin.Classes.CharacterActions;
using GartaLin.Interfaces;
using GartaLin.Utils;

namespace GartaLin.Classes
{
	public class Cutscene03 : NPCCharacterEntity
	{
		public GameObject leftCup;
		public GameObject rightCup;
		public GameObject leftCupThrow;
		public GameObject rightCupThrow;
		public GameObject gold;
		
		public Cutscene03()
		{
		}
		
		public override void Awake()
		{
			base.Awake();
		}

		public override void OnInputDown()
		{
			if (isEnabled)
			{
				TaskService taskSvc = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
				if (taskSvc.TryPushTask(this, true))
				{
					Publish(new PopResourcesCmd() { resources = GetRequire() });
					Publish(new HideHintCmd() { target = this });
					Publish(new ShowTaskMarkerCmd() { target = this });
					
					isEnabled = false;
					StartCoroutine(_RunScene());
				}

				return;
			}

			// While disabled, a tap can still be forwarded as an OnInputDownDisabled message to
			// scripts on this object; it is dropped silently if none of them handles it.
			if (eventOnDisabled)
			{
				gameObject.SendMessage("OnInputDownDisabled", SendMessageOptions.DontRequireReceiver);
			}
		}

		public IEnumerator _RunScene()
		{
			uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = false;
			bool isLeftWorkerReachPosition = false;
			bool isRightWorkerReachPosition = false;
			
			// There may be no free worker yet, so the query repeats once per frame until one
			// appears; the scene waits here for as long as that takes.
			WorkerEntity worker = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>().GetFreeWorker(WorkerEntity.eWorkerType.WORKER);
			while (worker == null)
			{
				yield return null;
				worker = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>().GetFreeWorker(WorkerEntity.eWorkerType.WORKER);
			}

			worker.ResetBrain();
			worker.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
			worker.brain.PushTask(new CharacterTaskExitHome());
			worker.brain.PushTask(new CharacterTaskMoveTo(leftCup, 0));
			// The lambda captures the local flag, so the coroutine sees it turn true when the
			// worker's brain reaches this task after arriving.
			worker.brain.PushTask(new CharacterFunctionTask((character) => { isLeftWorkerReachPosition = true; }));
			WorkerEntity leftWorker = worker; 
			
			worker = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>().GetFreeWorker(WorkerEntity.eWorkerType.WORKER);
			while (worker == null)
			{
				yield return null;
				worker = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>().GetFreeWorker(WorkerEntity.eWorkerType.WORKER);
			}

			worker.ResetBrain();
			worker.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
			worker.brain.PushTask(new CharacterTaskExitHome());
			worker.brain.PushTask(new CharacterTaskMoveTo(rightCup, 0));
			worker.brain.PushTask(new CharacterFunctionTask((character) => { isRightWorkerReachPosition = true; }));
			WorkerEntity rightWorker = worker;
			
			// The two workers walk at the same time, and the acting starts only after both have
			// arrived.
			while (!isRightWorkerReachPosition || !isLeftWorkerReachPosition)
			{
				yield return null;
			}
			
			Publish(new HideTaskMarkerCmd() { target = this });

			leftWorker.GetComponent<Animator>().SetFloat("action_idx", 2);
			leftWorker.GetComponent<Animator>().SetBool("action", true);
			leftWorker.mover.LookAt(leftCup.GetComponent<ITaskTarget>().GetPosition());
			rightWorker.GetComponent<Animator>().SetFloat("action_idx", 2);
			rightWorker.GetComponent<Animator>().SetBool("action", true);
			rightWorker.mover.LookAt(rightCup.GetComponent<ITaskTarget>().GetPosition());

			// The wait in seconds equals the interact count; a count of 3 keeps both workers
			// acting for three seconds.
			yield return new WaitForSeconds(GetInteractCount());
			
			leftWorker.GetComponent<Animator>().SetBool("action", false);
			rightWorker.GetComponent<Animator>().SetBool("action", false);
			leftWorker.FreeWorker(); rightWorker.FreeWorker();

			leftCup.gameObject.SetActive(false);
			leftCupThrow.gameObject.SetActive(true);
			rightCup.gameObject.SetActive(false);
			rightCupThrow.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			gold.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(1.5f);
			uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = true;
			Publish(new GoalEventCmd() { ev = "TASK_FINISHED", data = new object[] { guid } });
		}
	}
}
