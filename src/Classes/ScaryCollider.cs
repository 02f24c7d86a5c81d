/*
 * Scares workers that come within radius of this object, judged by 2D distance. Checks happen only
 * on frames when a Timer built with 0.1 reports a tick. CUSTOM1 workers are never affected. When
 * SECRET_2 equipment is active, "ScaryMe" is sent to this object instead of scaring anyone.
 * Otherwise the object fires its achievement, message, sound and FSM reactions, then scares either
 * that one worker or every non-CUSTOM1 worker. A LevelGameWin event disables the component, which
 * stops Update.
 */
using System.Collections.Generic;
using GartaLin.Services;
using UnityEngine;
using UniRx;
using uFrame.Kernel;

namespace GartaLin.Classes
{
    public class ScaryCollider : uFrameComponent
    {
        private readonly Timer timer = new Timer(0.1f);
        public float radius = 1f;
        private PlayMakerFSM fsm;
        public bool isGlobalScary;
        public bool sendFSMEvent;

        private WorkerManager workerManager;

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            this.workerManager = uFrameKernel.Container.Resolve<WorkerManager>();
            this.fsm = this.GetComponent<PlayMakerFSM>();
            this.OnEvent<LevelGameWin>().Subscribe(x =>
            {
                this.enabled = false;
            });
        }

        private void Update()
        {
            if (this.workerManager != null && timer.Tick())
            {
                List<WorkerEntity> allWorkers = this.workerManager.GetAllWorkers();
                for (int index = 0; index < allWorkers.Count; ++index)
                {
                    // Vector2.Distance ignores z, so workers at other depths still count.
                    if (Vector2.Distance(allWorkers[index].transform.position, this.transform.position) <= this.radius && allWorkers[index].workerType != WorkerEntity.eWorkerType.CUSTOM1)
                    {
                        if (uFrameKernel.Container.Resolve<EquipmentService>().GetCurrentEquipment() == EquipmentService.eEquipmentType.SECRET_2)
                        {
                            // The loop goes on, so ScaryMe is sent once for each worker in range.
                            gameObject.SendMessage("ScaryMe", SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            if (GetComponent<CharacterPatrolRunaway>() != null)
                            {
                                // The achievement counter goes up only when this object also has a
                                // CharacterPatrolRunaway component.
                                Publish(new AchievementCounterEvent() { count = 1, ev = "SCARY_WORKER" });
                            }

                            // Sent with the scared worker's position; no receiver is required.
                            this.SendMessage("OnScaryWorker", allWorkers[index].transform.position, SendMessageOptions.DontRequireReceiver);
                            SoundManager.GetInstance().PlaySound("fear_worker");
                            if (this.sendFSMEvent && this.fsm != null)
                                this.fsm.SendEvent("ON_SCARY");
                            // In global mode the first worker in range scares every non-CUSTOM1
                            // worker, and the break stops further checks on that tick. Otherwise
                            // each worker in range repeats the message, sound and FSM event.
                            if (this.isGlobalScary)
                            {
                                for (int j = 0; j < allWorkers.Count; ++j)
                                {
                                    if (allWorkers[j].workerType != WorkerEntity.eWorkerType.CUSTOM1)
                                        allWorkers[j].StartScary();
                                }
                                break;
                            }
                            else
                                allWorkers[index].StartScary();
                        }
                    }
                }
            }
        }
    }
}
