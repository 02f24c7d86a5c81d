/*
 * Houses workers of one type and shows them in UI clip slots. OnLevelInitialize spawns enough
 * workers to match the level. It also subscribes to bonus-worker spells, which add one extra
 * worker while the spell runs and remove it once that worker is idle. Workers report arrivals and
 * departures through EnterWorker and ExitWorker, which keep the list of workers inside and redraw
 * the slots. workers holds only those inside, allworkers every worker known to the building, and
 * maxSlotValue keeps the peak occupancy so slots stay visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Components;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class LivingBuilding : BaseBuilding
    {
        /// <summary>
        /// Highest number of workers inside at once; raised in EnterWorker and brought back down to
        /// level after a worker is removed.
        /// </summary>
        protected int maxSlotValue;

        public GameObject workerPrefab;
        protected List<WorkerEntity> workers = new List<WorkerEntity>();
        protected List<WorkerEntity> allworkers = new List<WorkerEntity>();

        protected UIClipSlot[] slots;

        protected bool isAdditionalWorkerActive;
        public int skinIdx = 0;

        public override void Awake()
        {
            base.Awake();

            // Slots must be collected before RebuildIcons, which indexes them.
            slots = GetComponentsInChildren<UIClipSlot>();
            RebuildIcons();
        }

        public override void OnLevelInitialize()
        {
            base.OnLevelInitialize();

            // Counts scene workers of the prefab's type that have no home or belong here, then
            // creates level minus that count. For level 3 with two matching workers, one is
            // created.
            for (int existing = UnityEngine.Object.FindObjectsOfType<WorkerEntity>().Where(x => x.workerType == workerPrefab.GetComponent<WorkerEntity>().workerType && (x.home == null || x.home ==this)).Count(), i = 0; i < level - existing; i ++)
            {
                CreateWorker(i);
            }

            // Falls back to WORKER when there is no prefab or it has no WorkerEntity.
            WorkerEntity.eWorkerType provideWorkerType = WorkerEntity.eWorkerType.WORKER;
            if (workerPrefab != null && workerPrefab.GetComponent<WorkerEntity>() != null)
            {
                provideWorkerType = workerPrefab.GetComponent<WorkerEntity>().workerType;
            }

            this.OnEvent<OnSpellStartedEvent>().Subscribe(x => {
                if (x.spellType == eSpellType.BONUS_WORKER || x.spellType == eSpellType.BONUS_WORKER_CE)
                {
                    if (provideWorkerType == WorkerEntity.eWorkerType.WORKER)
                    {
                        // The bonus worker is added after the regular ones; the flag makes
                        // RebuildIcons show one extra slot.
                        CreateWorker(allworkers.Count);
                        isAdditionalWorkerActive = true;
                    }
                }
            });

            this.OnEvent<OnSpellStoppedEvent>().Subscribe(x => {
                if (x.spellType == eSpellType.BONUS_WORKER || x.spellType == eSpellType.BONUS_WORKER_CE)
                {
                    if (provideWorkerType == WorkerEntity.eWorkerType.WORKER)
                    {
                        // Stopping the spell removes the last entry of allworkers, taken to be the
                        // bonus worker; the coroutine waits until it is free.
                        StartCoroutine(RemoveWorker(allworkers[allworkers.Count - 1]));
                        isAdditionalWorkerActive = false;
                    }
                }
            });
        }

        protected IEnumerator RemoveWorker(WorkerEntity entity)
        {
            var workerNotRemoved = true;
            while (workerNotRemoved)
            {
                // Polls once per frame until the worker is idle and carries nothing, so a busy
                // worker finishes its job first.
                if (entity.IsFree() && !entity.IsCarryingAnything())
                {
                    if (workers.Contains(entity))
                    {
                        workers.Remove(entity);
                    }

                    DestroyWorker(entity);

                    workerNotRemoved = false;
                    RebuildIcons();
                }

                yield return new WaitForEndOfFrame();
            }

            // After removal, peak occupancy is capped back to level so the extra slot can hide.
            if (maxSlotValue > level)
            {
                maxSlotValue = level;
            }
            RebuildIcons();
        }

        protected virtual void CreateWorker(int i)
        {
            // Each worker spawns at entry point 0 under the GameObject named "root", with homeSlot
            // 0.
            var worker = Instantiate(workerPrefab, GetEntryPoint(0), Quaternion.identity);
            worker.transform.parent = GameObject.Find("root").transform;
            worker.GetComponent<WorkerEntity>().home = this;
            worker.GetComponent<WorkerEntity>().homeSlot = 0;
            // Registration is published before EnterHome, LoadConfig and the skin are applied.
            Publish(new RegisterWorkerCmd { worker = worker.GetComponent<WorkerEntity>() });

            if (worker.GetComponent<WorkerEntity>().isNeedHideHome)
            {
                worker.GetComponent<WorkerEntity>().EnterHome();
            }
            worker.GetComponent<WorkerEntity>().LoadConfig();
            worker.GetComponent<WorkerEntity>().SetSkinIndex(skinIdx);
            allworkers.Add(worker.GetComponent<WorkerEntity>());
        }

        /// <summary>
        /// Unregisters the worker and deactivates it rather than destroying it. It does not touch
        /// workers, so RemoveWorker takes the worker out of that list first.
        /// </summary>
        public void DestroyWorker(WorkerEntity worker)
        {
            Publish(new UnRegisterWorkerCmd { worker = worker });
            RebuildIcons();
            allworkers.Remove(worker);
            worker.gameObject.SetActive(false);
        }

        public override void OnLevelIncrease()
        {
            base.OnLevelIncrease();
            // Each level-up adds one worker.
            CreateWorker(level - 1);
        }

        public virtual void EnterWorker(WorkerEntity worker)
        {
            workers.Add(worker);
            // allworkers gets no duplicates, but workers is not checked, so a repeated enter adds
            // the worker twice.
            if (allworkers.IndexOf(worker) < 0)
            {
                allworkers.Add(worker);
            }

            // Keeps the peak occupancy.
            maxSlotValue = maxSlotValue < workers.Count ? workers.Count : maxSlotValue;
            RebuildIcons();
        }

        public virtual bool ExitWorker(WorkerEntity worker)
        {
            // Returns false when the worker was not inside.
            var output = workers.Remove(worker);
            RebuildIcons();
            return output;
        }

        public virtual void RebuildIcons()
        {
            for (var i = 0; i < slots.Length; i++)
            {
                // With level 2 and a bonus worker, 3 slots show, or more if maxSlotValue is
                // higher; only the first workers.Count of them are enabled.
                var _level = isAdditionalWorkerActive ? level+1 : level;
                if (i < Mathf.Max(maxSlotValue, _level))
                {
                    slots[i].ToggleVisible(true);
                    slots[i].ToggleEnabled(i < workers.Count);
                }
                else
                {
                    slots[i].ToggleVisible(false);
                }
            }
        }

        public bool CanProvideWorker(WorkerEntity.eWorkerType workerType)
        {
            if (workerPrefab != null && workerPrefab.GetComponent<WorkerEntity>().workerType == workerType)
            {
                return true;
            }

            return false;
        }

        public void SetSkin(int i)
        {
            // Reskins every known worker but leaves skinIdx alone, so workers created later use
            // skinIdx.
            foreach (WorkerEntity entity in allworkers)
            {
                entity.SetSkinIndex(i);
            }
        }
    }
}
