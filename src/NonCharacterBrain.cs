/*
 * Runs queued tasks for a game object one at a time, in first-in, first-out order. PushTask gives
 * each task the brain's owner. Update starts the head task the first time it sees it and then
 * steps it. SendEvent reaches only the head task, and Reset clears the queue, stopping any task
 * that had started.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin
{
    /// <summary>
    /// Base task: Start and Stop only track the started flag, and the default Update reports itself
    /// done at once.
    /// </summary>
    public class NonCharacterBrainTask
    {
        private bool isStarted = false;

        protected GameObject owner;

        public void SetOwner(GameObject entity)
        {
            this.owner = entity;
        }

        public virtual void Start()
        {
            this.isStarted = true;
        }

        public virtual void Stop()
        {
            this.isStarted = false;
        }

        /// <summary>
        /// Returning true tells NonCharacterBrain.Update that the task is complete and should be
        /// removed.
        /// </summary>
        public virtual bool Update()
        {

            return true;
        }

        public bool IsStarted()
        {
            return this.isStarted;
        }

        public virtual void SendEvent(string ev)
        {

        }
    }

    public class NonCharacterBrain
    {
        protected GameObject owner;

        protected Queue<NonCharacterBrainTask> queue = new Queue<NonCharacterBrainTask>();

        public NonCharacterBrain(GameObject owner)
        {
            this.owner = owner;
        }

        public NonCharacterBrainTask GetCurrentTask()
        {
            return queue.Count > 0 ? queue.Peek() : null;
        }

        public void Update()
        {
            bool needUpdate = true;
            // Loops so that when a task finishes, the next one is started and stepped in the same
            // call. Tasks that finish immediately can all run out in one frame; the loop ends when
            // the head returns false or the queue is empty.
            while (needUpdate)
            {
                needUpdate = false;

                if (queue.Count > 0)
                {
                    var task = queue.Peek();
                    if (task.IsStarted() == false)
                    {
                        task.Start();
                    }

                    if (task.Update() == true)
                    {
                        // The task is dequeued before Stop, so during Stop GetCurrentTask already
                        // returns the next task.
                        queue.Dequeue();
                        task.Stop();
                        needUpdate = true;
                    }
                }
            }
        }

        public void Reset()
        {
            while (queue.Count > 0)
            {
                var task = queue.Dequeue();
                // Stop is called only on tasks that were started; queued tasks that never ran are
                // simply dropped.
                if (task.IsStarted() == true)
                {
                    task.Stop();
                }
            }
        }

        public void PushTask(NonCharacterBrainTask task)
        {
            task.SetOwner(owner);
            queue.Enqueue(task);
        }

        public void SendEvent(string ev)
        {
            var task = this.GetCurrentTask();
            if (task != null)
            {
                task.SendEvent(ev);
            }
        }

        public int GetTaskCount()
        {
            return this.queue.Count;
        }
    }
}
