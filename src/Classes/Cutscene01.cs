/*
 * Runs a scripted cutscene in which every non-WORKER worker walks to this entity and vanishes, and
 * then the task is reported as finished. The coroutine hides input, waits until those workers are
 * FREE, and resets their brains with a queued walk. It waits again until all are FREE, then plays
 * effects and hides each one. Player input stays disabled from the start until a second after the
 * cutscene is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class Cutscene01 : ResourceMapEntity
    {

        public Cutscene01()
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

            // Input is turned back on near the end of the coroutine.
            uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = false;

            // The worker list is taken once. Destroyed entries become null, and every loop skips
            // them.
            var workers = FindObjectsOfType<WorkerEntity>().Where(x => x.workerType != WorkerEntity.eWorkerType.WORKER).ToArray();

            var isAllFree = false;
            // Polls once per frame; any busy worker restarts the check on the next frame.
            while (!isAllFree)
            {
                isAllFree = true;
                foreach (WorkerEntity worker in workers)
                {
                    if (worker != null && worker.workerStatus != WorkerEntity.eWorkerStatus.FREE)
                    {
                        isAllFree = false;
                        break;
                    }
                }
                yield return null;
            }


            var i = 0;
            foreach (WorkerEntity worker in workers)
            {
                if (worker != null)
                {
                    // The worker is marked BUSY here, and its queued last step sets it FREE again
                    // on arrival.
                    worker.ResetBrain();

                    worker.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
                    worker.brain.PushTask(new CharacterTaskExitHome());
                    // i gives each worker its own index at the target; it only advances for
                    // workers that still exist.
                    worker.brain.PushTask(new CharacterTaskMoveTo(gameObject, i));
                    worker.brain.PushTask(new CharacterFunctionTask(character =>
                    {
                        (character as WorkerEntity).workerStatus = WorkerEntity.eWorkerStatus.FREE;
                    }));
                    i++;
                }
            }

            isAllFree = false;
            // Waits for every worker's queued FREE step, meaning all have arrived.
            while (!isAllFree)
            {
                isAllFree = true;
                foreach (WorkerEntity worker in workers)
                {
                    if (worker != null && worker.workerStatus != WorkerEntity.eWorkerStatus.FREE)
                    {
                        isAllFree = false;
                        break;
                    }
                }
                yield return null;
            }

            Publish(new PlayFXCmd() { fxName = "fx-flash-big", position = GetFXPosition() });
            yield return new WaitForSeconds(0.5f);
            foreach(WorkerEntity worker in workers)
            {
                if (worker != null)
                {
                    if(!string.IsNullOrEmpty(fxFinished))
                    {
                        Publish(new PlayFXCmd() { fxName = fxFinished, position = worker.GetPosition(), owner = this });
                    }
                    // Half a second per worker, so workers vanish one after another.
                    yield return new WaitForSeconds(0.5f);
                    worker.spriteRenderer.enabled = false;
                    // Zero alpha as well as a disabled renderer keeps the worker invisible if the
                    // renderer is re-enabled.
                    worker.spriteRenderer.color = new Color(1, 1, 1, 0);
                }
            }

            Publish(new HideCutsceneCmd());

            yield return new WaitForSeconds(1f);
            uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = true;

            // Reports completion with this entity's guid once input is back on.
            Publish(new GoalEventCmd() { ev = "TASK_FINISHED", data = new object[] { guid } });

            yield return null;
        }
    }

}
