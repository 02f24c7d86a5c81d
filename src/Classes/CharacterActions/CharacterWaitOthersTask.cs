/*
 * Brain task that ends once TaskService.IsAllWaitingOrRunning returns true for the target of the
 * worker's current task; the character must be a WorkerEntity with a current task.
 */
using UnityEngine;

namespace GartaLin.Classes.CharacterActions
{
    using GartaLin;

    public class CharacterWaitOthersTask : BrainTask
    {
        TaskService taskService;

        public CharacterWaitOthersTask()
        {
            taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
        }
        override public bool Update()
        {
            return taskService.IsAllWaitingOrRunning((character as WorkerEntity).GetCurrentTask().target);
        }
    }
}
