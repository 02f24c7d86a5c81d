/*
 * Keeps the registry of workers, filled and emptied through RegisterWorkerCmd and
 * UnRegisterWorkerCmd. Other code asks it for workers by type, by free state, by distance or by
 * current task. The list may keep references that Unity later reports as null, such as destroyed
 * workers. Every query skips those entries, and the list order decides which worker is returned
 * first.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin.Services
{
    public class WorkerManager : SystemServiceMonoBehavior
    {
        private List<WorkerEntity> workers = new List<WorkerEntity>();

        public override void Setup()
        {
            base.Setup();

            this.OnEvent<RegisterWorkerCmd>()
                .Subscribe(x =>
                {
                    // Null workers and repeats are ignored, so each worker appears at most once.
                    if (x.worker != null && !workers.Contains(x.worker))
                        workers.Add(x.worker);
                });

            this.OnEvent<UnRegisterWorkerCmd>()
                .Subscribe(x => workers.Remove(x.worker));
        }

        public List<WorkerEntity> GetAllWorkers()
        {
            // Returns a new list without null entries, so callers cannot change the registry
            // through it.
            var result = new List<WorkerEntity>();
            for (int i = 0; i < workers.Count; i++)
            {
                if (workers[i] != null)
                    result.Add(workers[i]);
            }

            return result;
        }

        public WorkerEntity GetWorker(WorkerEntity.eWorkerType workerType)
        {
            for (int i = 0; i < workers.Count; i++)
            {
                if (workers[i] != null && workers[i].workerType == workerType)
                    return workers[i];
            }

            return null;
        }

        public bool IsHaveWorker(WorkerEntity.eWorkerType workerType)
        {
            return GetWorker(workerType) != null;
        }

        public bool IsHaveWorkers(WorkerEntity.eWorkerType workerType, int count)
        {
            // Counts registered workers of the type whether they are free or not. A count of zero
            // or less is always met.
            int result = 0;
            for (int i = 0; i < workers.Count; i++)
            {
                if (workers[i] != null && workers[i].workerType == workerType)
                    result++;
            }

            return result >= count;
        }

        public WorkerEntity GetFreeWorker(WorkerEntity.eWorkerType workerType)
        {
            // Returns the first free worker in registration order, or null.
            for (int i = 0; i < workers.Count; i++)
            {
                if (IsFreeWorker(workers[i], workerType))
                    return workers[i];
            }

            return null;
        }

        public int GetFreeWorkerCount(WorkerEntity.eWorkerType workerType)
        {
            int result = 0;
            for (int i = 0; i < workers.Count; i++)
            {
                if (IsFreeWorker(workers[i], workerType))
                    result++;
            }

            return result;
        }

        public bool IsHaveFreeWorker(WorkerEntity.eWorkerType workerType)
        {
            return GetFreeWorker(workerType) != null;
        }

        /// <summary>
        /// Distance is measured in the XY plane. A strict &lt; keeps the earlier of equally near
        /// workers, and the result is null when none is free.
        /// </summary>
        public WorkerEntity GetNearestFreeWorker(WorkerEntity.eWorkerType workerType, Vector3 position)
        {
            WorkerEntity result = null;
            float best = float.MaxValue;
            for (int i = 0; i < workers.Count; i++)
            {
                if (!IsFreeWorker(workers[i], workerType))
                    continue;

                float distance = Vector2.Distance(workers[i].transform.position, position);
                if (distance < best)
                {
                    best = distance;
                    result = workers[i];
                }
            }

            return result;
        }

        public List<WorkerEntity> GetWorkersForTask(Task task)
        {
            var result = new List<WorkerEntity>();
            for (int i = 0; i < workers.Count; i++)
            {
                // A null task gives an empty list.
                if (workers[i] != null && task != null && workers[i].GetCurrentTask() == task)
                    result.Add(workers[i]);
            }

            return result;
        }

        private static bool IsFreeWorker(WorkerEntity worker, WorkerEntity.eWorkerType workerType)
        {
            // A worker is free only if it is not null, has the given type and its IsFree returns
            // true.
            return worker != null && worker.workerType == workerType && worker.IsFree();
        }
    }
}
