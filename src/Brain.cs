/*
 * Runs a character's tasks one at a time in first-in, first-out order. PushTask ties each
 * BrainTask to the brain's character and queues it. Each Brain.Update starts the task at the head
 * the first time it sees it, then calls its Update. Events go only to the head task, and Reset
 * stops only the tasks that were started.
 */
namespace GartaLin {
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class BrainTask {

		private bool isStarted;

		protected CharacterEntity character;

		public BrainTask () {}

		public void SetOwner (CharacterEntity entity) {
			character = entity;
		}

		public virtual void Start () {
			isStarted = true;
		}

		public virtual void Stop () {
			isStarted = false;
		}

		/// <summary>
		/// The default returns true, so a base task is started, stopped and removed in the same
		/// Brain.Update call.
		/// </summary>
		public virtual bool Update () {
			return true;
		}

		public bool IsStarted () {
			return isStarted;
		}
		
		public virtual void SendEvent (string ev) {}
	}

	public class Brain {
		
		protected CharacterEntity character;

		protected Queue<BrainTask> queue = new Queue<BrainTask>();

		public Brain (CharacterEntity entity) {
			character = entity;
		}

		public BrainTask GetCurrentTask () {
			return queue.Count > 0 ? queue.Peek() : null;
		}

		public void Update () {
			// Finished tasks are removed and the next head is processed in the same call, so
			// several quick tasks can clear in one frame; the loop stops at the first task whose
			// Update returns false, or when the queue is empty.
			bool processNext = true;
			while (processNext) {
				processNext = false;
				if (queue.Count > 0) {
					BrainTask task = queue.Peek();
					if (!task.IsStarted()) {
						task.Start();
					}
					if (task.Update()) {
						queue.Dequeue();
						task.Stop();
						processNext = true;
					}
				}
			}
		}

		public void Reset () {
			while (queue.Count > 0) {
				BrainTask task = queue.Dequeue();
				if (task.IsStarted()) {
					task.Stop();
				}
			}
		}

		public void PushTask (BrainTask task) {
			task.SetOwner(character);
			queue.Enqueue(task);
		}

		public void SendEvent (string ev) {
			BrainTask task = GetCurrentTask();
			if (task != null) {
				task.SendEvent(ev);
			}
		}

		public int GetTaskCount () {
			return queue.Count;
		}
	}
}
