/*
 * Main building: its visual state follows its level, it keeps one starting worker and gains spell
 * points each time its timer ticks. OnLevelInitialize and OnLevelIncrease do not call the base
 * methods. So no workers are spawned per level; it creates a single worker and subscribes to the
 * bonus-worker spells itself. Entering and leaving workers shift the slot icons so each slot shows
 * its occupant's icons. The WORKER_5 achievement is published when the known worker count reaches
 * five.
 */
using System;
using System.Linq;
using GartaLin.Services;
using UniRx;
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin.Classes
{
    public class MainBuilding : LivingBuilding
    {
        private SpellService _spellService;
        public float spellIncrease = 1f;
        private Timer _timer = new Timer(1f, -1);

        public override void Awake()
        {
            base.Awake();

            // Subscribed in Awake so the building's effect plays when the level game starts.
            this.OnEvent<LevelGameStart>().Subscribe(x =>
            {
                Publish(new PlayFXCmd() { fxName = "fx-main-building", position = GetFXPosition() });
            });
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            // The spell service is resolved here; OnUpdate checks for null so ticks before this do
            // not fail.
            _spellService = uFrameKernel.Container.Resolve<SpellService>();
        }

        public override void OnLevelInitialize()
        {
            // The base method is not called: no per-level workers and no second set of spell
            // subscriptions.
            SetState(level);

            WorkerEntity.eWorkerType provideWorkerType = WorkerEntity.eWorkerType.WORKER;
            if (workerPrefab != null && workerPrefab.GetComponent<WorkerEntity>() != null)
            {
                provideWorkerType = workerPrefab.GetComponent<WorkerEntity>().workerType;
            }

            this.OnEvent<OnSpellStartedEvent>().Subscribe(x =>
            {
                if (x.spellType == eSpellType.BONUS_WORKER || x.spellType == eSpellType.BONUS_WORKER_CE)
                {
                    if (provideWorkerType == WorkerEntity.eWorkerType.WORKER)
                    {
                        CreateWorker(allworkers.Count);
                        isAdditionalWorkerActive = true;
                    }
                }
            });

            this.OnEvent<OnSpellStoppedEvent>().Subscribe(x =>
            {
                if (x.spellType == eSpellType.BONUS_WORKER || x.spellType == eSpellType.BONUS_WORKER_CE)
                {
                    if (provideWorkerType == WorkerEntity.eWorkerType.WORKER)
                    {
                        StartCoroutine(RemoveWorker(allworkers[allworkers.Count - 1]));
                        isAdditionalWorkerActive = false;
                    }
                }
            });

            // Exactly one starting worker, created after the subscriptions.
            CreateWorker(0);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Each tick adds level × spellIncrease − 1 points: level 2 with spellIncrease 1 adds
            // 1, and level 1 adds 0.
            if (_timer.Tick() && _spellService != null)
            {
                _spellService.Points += level * spellIncrease - 1;
            }
        }

        public override void OnLevelIncrease()
        {
            // Level-up changes only the visual state and icons; no worker is created.
            SetState(level);
            RebuildIcons();
        }

        public override void EnterWorker(WorkerEntity worker)
        {
            // Searches the slots from the next free one upward for one already showing this
            // worker's icon pair. Such a slot is swapped with slot workers.Count, so the matching
            // icons land where the worker will sit.
            for (var i = workers.Count; i < slots.Length; i++)
            {
                var sprite = slots[i].GetSlotIcons();
                if (sprite[0] == worker.enableSlotIcon && sprite[1] == worker.disableSlotIcon && i != workers.Count)
                {
                    slots[i].SwitchIcons(slots[workers.Count]);
                }
            }

            base.EnterWorker(worker);

            // Also checked in CreateWorker, so the event can be published from either path.
            if (allworkers.Count == 5)
            {
                Publish(new AchievementCounterEvent { count = 1, ev = "WORKER_5" });
            }
        }

        public override bool ExitWorker(WorkerEntity worker)
        {
            if (workers.Count > 0)
            {
                // Before the count drops, the leaving worker's icons are written into the last
                // occupied slot, which becomes the first free one. With 3 inside, slot 2 gets
                // them.
                slots[workers.Count - 1].UpdateClipSlot(worker.enableSlotIcon, worker.disableSlotIcon);
            }
            return base.ExitWorker(worker);
        }

        protected override void CreateWorker(int i)
        {
            base.CreateWorker(i);
            if (allworkers.Count == 5)
            {
                Publish(new AchievementCounterEvent { count = 1, ev = "WORKER_5" });
            }
        }

        public override void RebuildIcons()
        {
            for (var i = 0; i < slots.Length; i++)
            {
                // Visible slots do not depend on level: one, two while the bonus is active, or
                // maxSlotValue if that is larger.
                var _level = isAdditionalWorkerActive ? 2 : 1;
                if (i < Mathf.Max(maxSlotValue, _level))
                {
                    slots[i].ToggleVisible(true);
                    slots[i].ToggleEnabled(i < workers.Count);
                    if (i < workers.Count)
                    {
                        // Occupied slots show their occupant's icons.
                        slots[i].UpdateClipSlot(workers[i].enableSlotIcon, workers[i].disableSlotIcon);
                    }
                }
                else
                {
                    slots[i].ToggleVisible(false);
                }
            }
        }
    }
}
