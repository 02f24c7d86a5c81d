/*
 * Repairable resource that also calls SetState(1) whenever its task status becomes RUNNING, after
 * the base handling.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class SwordResource : ResourceRepairable
    {
        public override void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            base.OnTaskStatus(taskStatus);
            if (taskStatus == Task.eTaskStatus.RUNNING)
                this.SetState(1);
        }

        public override void OnTaskFinished()
        {
            uFrame.Kernel.uFrameKernel.Container.Resolve<GartaLin.Services.WorkerManager>().GetAllWorkers();
            base.OnTaskFinished();
        }
    }
}
