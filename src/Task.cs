/*
 * Holds one unit of work on an ITaskTarget and tracks its status. Each transition method sets the
 * status and, for slot 0 only, notifies the target through OnTaskStatus, so a target with several
 * tasks hears only from its first slot. Complete also publishes EventTaskCompleted through the
 * kernel for every slot. The constructor enters PENDING or ORDERED right away, so the target must
 * be non-null for slot 0.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace GartaLin
{
    public class Task
    {
        public enum eTaskStatus
        {
            ORDERED,
            /// <summary>
            /// An alias that shares ORDERED's value 0, so PENDING follows as 1; converting 0 to a
            /// string may give either name.
            /// </summary>
            PENDING_OR_ORDERED = ORDERED,
            PENDING,
            PREPARING,
            WAITING_OTHERS,
            RUNNING,
            FINISHED,
            CANCELLED
        }

        public eTaskStatus status;
        public ITaskTarget target;

        public int slotIndex;

        /// <summary>
        /// Null unless passed in; this class only stores it.
        /// </summary>
        public Resource[] lockedResources;

        public Task(ITaskTarget target, int slotIndex = 0, Resource[] lockedResources = null, bool isPending = true)
        {
            this.lockedResources = lockedResources;
            this.target = target;
            this.slotIndex = slotIndex;

            if (isPending)
            {
                Pending();
            } else
            {
                Ordered();
            }
        }

        public void Pending ()
        {
            status = eTaskStatus.PENDING;

            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }

        public void Ordered()
        {
            status = eTaskStatus.ORDERED;

            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }
       
        public void Running()
        {
            status = eTaskStatus.RUNNING;

            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }

        public void Complete()
        {
            status = eTaskStatus.FINISHED;

            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }

            // Published regardless of slotIndex, unlike the status notification.
            uFrame.Kernel.uFrameKernel.Instance.Publish(new EventTaskCompleted()
            {
                target = target
            });
        }

        public void Preparing()
        {
            status = eTaskStatus.PREPARING;

            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }

        public void Cancelled()
        {
            status = eTaskStatus.CANCELLED;

            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }

        public void WaitingOthers()
        {
            status = eTaskStatus.WAITING_OTHERS;

            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }
    }
}
