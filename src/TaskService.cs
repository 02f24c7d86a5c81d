/*
 * Keeps the queue of worker tasks for task targets and advances it every frame. Commands on the
 * event bus push, cancel or look up tasks. TryPushTask checks resources, path, workers and the
 * target itself, and publishes hints, sounds and highlights when a check fails. On success it adds
 * one Task per required worker and pops the required resources once. Update rechecks tasks waiting
 * on a blocked path whenever isNeedCheckOrders is set, hands pending tasks to the nearest free
 * worker of the right type, refreshes marker indices and drops one finished or cancelled task per
 * frame. Target-based path queries start from the worker type's home or from the main building
 * found when the game scene loads. Until that building is found they return UNAVAILABLE, false or
 * null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using uFrame.Kernel;
using uFrame.IOC;
using GartaLin.Classes;
using GartaLin.Services;
using UniRx;
using GartaLin.Interfaces;
using Object = UnityEngine.Object;
using GartaLin.Classes.Path;

namespace GartaLin
{
    public class TaskService : SystemServiceMonoBehavior
    {       
        /// <summary>
        /// Holds one entry per worker slot of each target. Finished and cancelled tasks stay here
        /// until Update removes them, and until then GetTaskForTarget still finds them.
        /// </summary>
        public List<Task> taskList = new List<Task>();

        /// <summary>
        /// Set only when a GameScene finishes loading. The target-based path helpers and
        /// GetSourceHomeForTarget's fallback depend on it.
        /// </summary>
        private MainBuilding mainBuilding;

        /// <summary>
        /// Set when a task completes or is cancelled. Update then re-evaluates every
        /// PENDING_OR_ORDERED task once and clears the flag.
        /// </summary>
        private bool isNeedCheckOrders = false;

        [Inject]
        public ResourceManager resourceManager;

        [Inject]
        public Services.WorkerManager workerManager;

        [Inject]
        public Services.LevelRuleController levelRuleController;

        [Inject]
        public PathService pathService;

        [Inject]
        public Services.TaskMarkerService taskMarkerService;

        public override void Setup()
        {            
            // Добавить таск в список.
            OnEvent<PushTaskCmd>()
                    .Subscribe(x =>
                    {
                        // The command's result is only ever set to true here, so a failed push
                        // leaves whatever value the sender put in.
                        if (TryPushTask(x.taskTarget))
                            x.result = true;
                    });

            OnEvent<CancelTaskCmd>()
                    .Subscribe(x => TryCancelTask(x.taskTarget));

            OnEvent<RequestTaskCmd>()
                    .Subscribe(x => x.result = GetTaskForTarget(x.taskTarget));

            OnEvent<EventTaskCompleted>()
                    .Subscribe(x => isNeedCheckOrders = true);

            // Only a GameScene load updates the main building reference.
            OnEvent<SceneLoaderEvent>().Where(x => x.SceneRoot is GameScene && x.State == SceneState.Loaded).Subscribe(x =>
            {
                mainBuilding = Object.FindObjectOfType<MainBuilding> ();
            });
        }

        /// <summary>
        /// Returns the 1-based queue position of the task among PENDING and PENDING_OR_ORDERED
        /// tasks, or 0 if the task is in another status or absent. Example: with [RUNNING a,
        /// PENDING b, PENDING_OR_ORDERED c], c gives 2, b gives 1 and a gives 0.
        /// </summary>
        public int GetTaskIndex(Task task)
        {
            var count = 0;

            for (int i = 0; i < taskList.Count; i++ )
            {
                if (taskList[i].status == Task.eTaskStatus.PENDING_OR_ORDERED ||
                    taskList[i].status == Task.eTaskStatus.PENDING)
                {
                    if (taskList[i] == task)
                        return count + 1;
                    
                    count += 1;
                }
            }

            return 0;
        }

        public void Update()
        {
            if (uFrameKernel.IsKernelLoaded)
            {

            // Path re-evaluation runs only after a completion or cancellation, not every frame.
            if (isNeedCheckOrders)//проверка приказов
            {
                isNeedCheckOrders = false;

                for (int i = 0; i < taskList.Count; i++)
                {
                    var task = taskList[i];
                    
                    if (task.status == Task.eTaskStatus.PENDING_OR_ORDERED)
                    {
                        // Recomputes the path from the worker's home. An ORDER result leaves the
                        // task waiting as it is.
                        eAvailableStatus avalible = GetPathAvailableStatus(task.target);
                        
                        if (avalible == eAvailableStatus.PENDING)
                        {
                            // Even with a free path, the target can keep the task waiting by
                            // refusing the transition.
                            if (task.target.CanTransiteToPending())
                                task.Pending();
                        }
                        else
                        {
                            if (avalible == eAvailableStatus.UNAVAILABLE)
                            {
                                // Passes false so the automatic cancel earns no TASK_CANCEL
                                // achievement. TryCancelTask sets isNeedCheckOrders again, so the
                                // tasks after this one are rechecked next frame.
                                TryCancelTask(task.target, false);
                                
                                break;
                            }
                        }
                    }
                }
            }

            // Runs every loaded frame. The marker index is refreshed before any removal, so a task
            // that is about to be dropped still gets its index set this frame.
            for (int i = 0; i < taskList.Count; i++) // Проверка тасков
            {
                var task = taskList[i];

                taskMarkerService.SetMarkerIndex(task, GetTaskIndex(task));

                if (task.status == Task.eTaskStatus.PENDING)
                {
                    var workerType = task.target.GetWorkerType();
                    // A pending task with no free worker of its type simply waits for a later
                    // frame.
                    if (workerManager.IsHaveFreeWorker(workerType))
                    {
                        var worker = workerManager.GetNearestFreeWorker(workerType, task.target.GetPosition());
                        worker.StartTask(task);
                    }
                }

                if (task.status == Task.eTaskStatus.FINISHED ||
                    task.status == Task.eTaskStatus.CANCELLED)
                {
                    // Only one finished or cancelled task is removed per frame. Breaking here also
                    // skips the remaining tasks until the next Update.
                    taskList.RemoveAt (i);
                    break;
                }
            }
            }
        }

        /// <summary>
        /// Попробовать поставить задачу
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        /// <remarks>Новая логика, задачу надо запланировать и затем выполнить. Поэтому отличия от старой сделаем по комментарию "Новая логика"</remarks>
        public bool TryPushTask(ITaskTarget taskTarget, bool simulate = false)
        {
            // Becomes false when either the path or the target answers ORDER. It is then passed to
            // each new Task.
            bool isAvailableOrder = true;

            // A target that already has any task, even a finished one not yet removed, is rejected
            // without feedback.
            if (GetTaskForTarget(taskTarget) != null) // related #690
                return false;
            
            if (!CheckRequireResources(taskTarget)) // не достаточно ресурсов
            {
                // Only the missing resources are listed in the hint and used to pick which
                // producers to highlight.
                var resources = GetNotEnoughResources(taskTarget);

                Publish(new ShowHintCmd()
                {
                    target = taskTarget.GetGameObject().GetComponent<IHintable>(),

                    overrideHeader = TR._("game.message.noresources"),
                    overrideRequire = resources,
                    workerType = taskTarget.GetWorkerType(),

                    showDescription = false,
                    click = true,
                    showProduce = false,
                    showWillProduce = false,

                    headerColor = new Color(0.7372549f, 0.0431372560f, 0.0431372560f)
                });

                SoundManager.GetInstance().PlaySound("impossible_task");
                HighlightResourceProviders(resources);

                return false;
            }

            var pathAvailable = GetPathAvailableStatus(taskTarget);

            // ORDER is acceptable only for targets that allow ordering. Otherwise it is handled
            // like a missing path.
            if (pathAvailable == eAvailableStatus.UNAVAILABLE ||
                pathAvailable == eAvailableStatus.ORDER && !taskTarget.CanOrderTask())
            {
                var path = GetPathToTarget (taskTarget);

                Publish(new ShowHintCmd()
                {
                    target = taskTarget.GetGameObject().GetComponent<IHintable>(),

                    overrideHeader = TR._("game.message.nopath"),
                    workerType = taskTarget.GetWorkerType(),

                    showRequire = false,
                    click = true,
                    showDescription = false,
                    showProduce = false,
                    showWillProduce = false,

                    headerColor = new Color(0.7372549f, 0.0431372560f, 0.0431372560f)
                });

                SoundManager.GetInstance().PlaySound("impossible_task");

                // The path can be null when no main building is known. In that case only the hint
                // and the sound appear, with no barrier feedback.
                var pathBarrier = path != null ? path.GetBlockerObject () : null; 

                if (pathBarrier != null)
                {
                    iTween.PunchScale (pathBarrier, 
                        iTween.Hash (
                            "amount", Vector3.one*0.3f));

                    Publish (new ShowErrorPathCmd ()
                    {
                        path = path
                    });

                    Publish(new ShowArrowCmd()
                    {
                        target = pathBarrier.GetComponent<IHintable>()
                    });
                }

                return false;
            }

            if (pathAvailable == eAvailableStatus.ORDER)
                isAvailableOrder = false;

            if (!CheckRequireWorkers(taskTarget)) // нет доступного рабочего
            {
                // If at least one worker of the type exists, or the type is WORKER, the header
                // says more workers are needed. Otherwise the default header is kept and the
                // requirements are shown.
                if (workerManager.IsHaveWorkers(taskTarget.GetWorkerType(), 1) ||
                    taskTarget.GetWorkerType() == WorkerEntity.eWorkerType.WORKER)
                {
                    Publish(new ShowHintCmd()
                        {
                            target = taskTarget.GetGameObject().GetComponent<IHintable>(),

                            overrideHeader = TR._("game.message.needmoreworkers"),

                            workerType = taskTarget.GetWorkerType(),
                            showRequire = false,
                            click = true,
                            showDescription = false,
                            showProduce = false,
                            showWillProduce = false,

                            headerColor = new Color(0.7372549f, 0.0431372560f, 0.0431372560f)
                        });
                    
                    SoundManager.GetInstance().PlaySound("impossible_task");
                    HighlightWorkerProviders(taskTarget.GetWorkerType());
                }
                else
                {
                    Publish (new ShowHintCmd ()
                    {
                        target = taskTarget.GetGameObject ().GetComponent<IHintable> (),

                        workerType = taskTarget.GetWorkerType (),
                        showRequire = true,
                        showDescription = false,
                        showProduce = false,
                        click = true,
                        showWillProduce = false,

                        headerColor = new Color (0.7372549f, 0.0431372560f, 0.0431372560f)
                    });

                    SoundManager.GetInstance ().PlaySound ("impossible_task");
                    HighlightWorkerProviders (taskTarget.GetWorkerType ());
                }

                // With no worker of this type counted by the manager, an arrow points at every
                // WorkerEntity of that type found in the scene.
                if (!workerManager.IsHaveWorkers (taskTarget.GetWorkerType (), 1))
                {
                    WorkerEntity[] entities = GameObject.FindObjectsOfType<WorkerEntity> ();
                    foreach (var ent in entities)
                        if (ent.workerType == taskTarget.GetWorkerType ())
                        {
                            Publish(new ShowArrowCmd ()
                                {
                                    position = ent.GetHintPosition()
                                });
                        }
                }

                return false;
            }

            // The target is consulted last. It can veto the push (UNAVAILABLE) or force ordering
            // (ORDER). Any other answer keeps the current ordering flag.
            var targetType = taskTarget.OnTryPushTask(); // Новая логика: planTask task
            if (targetType == eAvailableStatus.UNAVAILABLE)
                return false;

            if (targetType == eAvailableStatus.ORDER)
                isAvailableOrder = false;

            // simulate only skips task creation and its effects. The failure branches above still
            // publish hints and play sounds.
            if (!simulate) // if not simulate
            {
                Publish(new AchievementCounterEvent() { ev = "TASK_CREATED", count = 1 });
                Publish(new ShowFloatResources() { resources = taskTarget.GetRequire(), position = taskTarget.GetPosition(), color = new Color(1.0f, 0.2509804f, 0.2509804f, 1.0f), prefix = "-" });

                // Example: a target needing 3 workers gets tasks with indices 0, 1 and 2. Only
                // task 0 locks the required resources; the others hold empty arrays, so cancelling
                // every task pushes the resources back exactly once.
                for (var i = 0; i < taskTarget.GetWorkerCount(); i++)
                {
                    SoundManager.GetInstance().PlaySound("assign");

                    taskList.Add(new Task(taskTarget, i, i == 0 ? taskTarget.GetRequire() : new Resource[0], isAvailableOrder)); // popped once below: refunded once
                }

                // Resources are popped after the tasks are added, and only once per push, matching
                // the single locked copy.
                Publish (new PopResourcesCmd ()
                    {
                        resources = taskTarget.GetRequire()
                    });

                Publish(new EventTaskCreated() { target = taskTarget });
            }

            return true;
        }

        /// <summary>
        /// True if any task still waiting on a blocked path needs a worker of this type.
        /// </summary>
        public bool IsHaveOrderedTask(WorkerEntity.eWorkerType workerType)
        {
            for (int i = 0; i < taskList.Count; i++)
            {
                if (taskList[i].status == Task.eTaskStatus.PENDING_OR_ORDERED)
                {
                    if (taskList[i].target.GetWorkerType() == workerType)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Cancels every task of the target that has not started running. Tasks in other statuses
        /// are left alone. Each cancelled task refunds its locked resources and publishes its own
        /// EventTaskCancelled, so a three-worker target can raise three events.
        /// </summary>
        public void TryCancelTask (ITaskTarget taskTarget, bool isPlayerCancel = true)
        {
            var tasks = GetTasksForTarget (taskTarget);
            var isCancelled = false;

            // Отменить только если PENDING || PENDING_OR_ORDERED
            foreach (var task in tasks)
            {
                if (task.status == Task.eTaskStatus.PENDING ||
                   task.status == Task.eTaskStatus.PENDING_OR_ORDERED)
                {
                    Publish(new PushResourcesCmd() { resources = task.lockedResources });
                    task.Cancelled();
                    Publish(new EventTaskCancelled() { target = taskTarget });
                    isNeedCheckOrders = true;
                    isCancelled = true;
                }
                else
                    if (task.status == Task.eTaskStatus.PREPARING || 
                        task.status == Task.eTaskStatus.WAITING_OTHERS)
                    {
                        Publish(new PushResourcesCmd() { resources = task.lockedResources });
                    task.Cancelled();
                    Publish(new EventTaskCancelled() { target = taskTarget });


                    // related #724
                    var workers = workerManager.GetWorkersForTask (task);

                    foreach (var worker in workers)
                        worker.CancelTask ();

                    isNeedCheckOrders = true;
                    isCancelled = true;
                }
            }

            // The achievement counts one per player action, however many tasks were cancelled.
            if (isPlayerCancel && isCancelled)
            {
                Publish(new AchievementCounterEvent() { ev = "TASK_CANCEL", count = 1 });    
            }
        }

        /// <summary>
        /// Returns the first task for the target in any status, or null if there is none.
        /// TryPushTask and the availability checks use this to allow only one active job per
        /// target.
        /// </summary>
        public Task GetTaskForTarget(ITaskTarget taskTarget)
        {
            for (int i = 0; i < taskList.Count; i++)
                if (taskList[i].target == taskTarget )
                    return taskList[i];

            return null;
        }

        /// <summary>
        /// Returns every worker slot for the target, including finished or cancelled ones that
        /// Update has not removed yet.
        /// </summary>
        public Task[] GetTasksForTarget (ITaskTarget taskTarget)
        {
            return taskList.Where (x => x.target == taskTarget).ToArray ();
        }

        public bool CheckRequireResources(ITaskTarget target)
        {
            return resourceManager.HasResources(target.GetRequire());
        }

        public bool CheckRequireWorkers(ITaskTarget target)
        {
            return workerManager.IsHaveWorkers(target.GetWorkerType(), target.GetWorkerCount());
        }

        /// <summary>
        /// Needs enough workers of the type, and the worker returned by GetWorker must have skin
        /// index 1.
        /// </summary>
        public bool CheckRequireSword(ITaskTarget target)
        {
            return workerManager.IsHaveWorkers(target.GetWorkerType(), target.GetWorkerCount()) && workerManager.GetWorker(target.GetWorkerType()).GetSkinIndex() == 1;
        }

        /// <summary>
        /// Checks only for a free worker of the type, not for the full count the target needs.
        /// </summary>
        public bool CheckAvalibleWorkers(ITaskTarget target)
        {
            return workerManager.IsHaveFreeWorker(target.GetWorkerType());
        }

        /// <summary>
        /// Path queries start from the home of the type's worker, or from the main building if that
        /// worker or its home is missing.
        /// </summary>
        public GameObject GetSourceHomeForTarget(ITaskTarget target)
        {
            var worker = workerManager.GetWorker(target.GetWorkerType());

            if (worker != null && worker.home != null)
                return worker.home.gameObject;
            else
                return mainBuilding.gameObject;
        }

        /// <summary>
        /// Classifies a path: invalid or null gives UNAVAILABLE and an unblocked path gives
        /// PENDING. A blocked path gives ORDER only when it has at most two blockers and each is a
        /// task target with a task that is not cancelled. Example: two blockers that each have a
        /// queued task give ORDER; a third blocker, or one blocker with no task, gives UNAVAILABLE.
        /// </summary>
        public eAvailableStatus GetPathAvailableStatus(Path path)
        {
            if (path == null || !path.IsValid()) // passability == 0                                   
                return eAvailableStatus.UNAVAILABLE;

            if (!path.IsBlocked()) // Если путь есть и путь свободен
                return eAvailableStatus.PENDING;

            var objects = path.GetAllBlockerObjects();
            var isAvailable = objects.Count < 3;
            if (isAvailable)
            {
                foreach (var o in objects)
                {
                    var e = o.GetComponent<ITaskTarget>();
                    if (e != null)
                    {
                        var t = GetTaskForTarget(e);
                        if (t == null || t.status == Task.eTaskStatus.CANCELLED)
                        {
                            isAvailable = false;
                            break;
                        }
                    }
                    else
                    {
                        isAvailable = false;
                        break;
                    }
                }
            }

            return isAvailable ? eAvailableStatus.ORDER : eAvailableStatus.UNAVAILABLE;
        }

        /// <summary>
        /// Works like the Path overload, but gets the path by publishing a PathRequestEvent and
        /// reading its result afterwards. A blocker that is the destination itself is ignored, so a
        /// target blocking its own path does not need a task.
        /// </summary>
        public eAvailableStatus GetPathAvailableStatus(GameObject from, GameObject to)
        {
            var request = new PathRequestEvent()
            {
                from = from,
                to = to
            };

            Publish(request);

            if (request.result == null || !request.result.IsValid()) // passability == 0                                   
                return eAvailableStatus.UNAVAILABLE;

            if (!request.result.IsBlocked()) // Если путь есть и путь свободен
                return eAvailableStatus.PENDING;

            var objects = request.result.GetAllBlockerObjects();
            var isAvailable = objects.Count < 3;
            if (isAvailable)
            {
                foreach (var o in objects)
                {
                    var e = o.GetComponent<ITaskTarget>();
                    if (e != null)
                    {
                        var t = GetTaskForTarget(e);

                        if (e.GetGameObject() != to)
                        {
                            if (t == null || t.status == Task.eTaskStatus.CANCELLED)
                            {
                                isAvailable = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        isAvailable = false;
                        break;
                    }
                }
            }

            return isAvailable ? eAvailableStatus.ORDER : eAvailableStatus.UNAVAILABLE;
        }

        /// <summary>
        /// This overload is the one used by Update and TryPushTask. It asks PathService for a path
        /// from the source home to the target, and it also ignores the target when that target
        /// appears among its own blockers.
        /// </summary>
        public eAvailableStatus GetPathAvailableStatus (ITaskTarget target)
        {
            if (mainBuilding == null)
                return eAvailableStatus.UNAVAILABLE;

            // The main building counts as always reachable, so its tasks can go straight to
            // PENDING.
            if (mainBuilding.gameObject == target.GetGameObject ()) // Для главного здания нет путей
                return eAvailableStatus.PENDING;

            var path = pathService.PathRequest (GetSourceHomeForTarget (target), target.GetGameObject ());

            if (path == null || !path.IsValid ()) // passability == 0                                   
                return eAvailableStatus.UNAVAILABLE;

            if (!path.IsBlocked ()) // Если путь есть и путь свободен
                return eAvailableStatus.PENDING;

            var objects = path.GetAllBlockerObjects();
            var isAvailable = objects.Count < 3;
            if (isAvailable)
            {
                foreach (var o in objects)
                {
                    var e = o.GetComponent<ITaskTarget> ();
                    if (e != null)
                    {
                        var t = GetTaskForTarget(e);
                        
                        if (e != target)
                        {
                            if (t == null || t.status == Task.eTaskStatus.CANCELLED)
                            {
                                isAvailable = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        isAvailable = false;
                        break;
                    }
                }
            }

            return isAvailable ? eAvailableStatus.ORDER : eAvailableStatus.UNAVAILABLE;
        }

        /// <summary>
        /// A stricter yes or no than GetPathAvailableStatus: a path that is merely orderable counts
        /// as false here.
        /// </summary>
        public bool CheckPathForTarget(ITaskTarget target)
        {
            if (mainBuilding == null)
            {
                Debug.LogError("[taskservice] MainBuilding not found");
                return false;
            }

            if (mainBuilding.gameObject == target.GetGameObject()) // Для главного здания нет путей
                return true;

            return pathService.PathIsValidAndUnblocked(GetSourceHomeForTarget(target), target.GetGameObject());
        }

        /// <summary>
        /// Returns the blocker reported by the path's GetBlockerObject, or null if there is no main
        /// building or no path result.
        /// </summary>
        public GameObject GetPathBarrier(ITaskTarget target)
        {
            if (mainBuilding == null)
                return null;

            var req = new PathRequestEvent ();
            req.from = GetSourceHomeForTarget (target);
            req.to = target.GetGameObject ();

            Publish (req);

            return req.result != null ? req.result.GetBlockerObject() : null;
        }

        /// <summary>
        /// TryPushTask uses this path for barrier feedback. It is fetched through the event bus
        /// rather than from PathService directly.
        /// </summary>
        public Path GetPathToTarget (ITaskTarget target)
        {
            if (mainBuilding == null)
            {
                return null;
            }

            var req = new PathRequestEvent ();
            req.from = GetSourceHomeForTarget (target);
            req.to = target.GetGameObject ();

            Publish (req);

            return req.result;
        }

        /// <summary>
        /// True when every task of the target is WAITING_OTHERS. It is also true when the target
        /// has no tasks at all.
        /// </summary>
        public bool IsAllWaiting(ITaskTarget target)
        {
            for(int i = 0; i < taskList.Count; i++)
            {
                if (taskList[i].target == target &&  taskList[i].status != Task.eTaskStatus.WAITING_OTHERS)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Same as IsAllWaiting, except that RUNNING tasks also count. True for a target with no
        /// tasks.
        /// </summary>
        public bool IsAllWaitingOrRunning(ITaskTarget target)
        {
            for (int i = 0; i < taskList.Count; i++)
            {
                if (taskList[i].target == target && taskList[i].status != Task.eTaskStatus.WAITING_OTHERS && taskList[i].status != Task.eTaskStatus.RUNNING)
                    return false;
            }

            return true;
        }

        private Resource[] GetNotEnoughResources(ITaskTarget target)
        {
            return resourceManager.GetNotEnoughResources(target.GetRequire());
        }

        /// <summary>
        /// Every producer able to make the resources gets the highlight message. Only those that
        /// could take a task right now, by IsAvailable, also get PunchUp.
        /// </summary>
        public void HighlightResourceProviders(Resource[] resources)
        {
            var producers = GameObject.FindObjectsOfType<ResourceMapEntity>();

            for (var i = 0; i < producers.Length; i++)
                if (producers[i].CanProduce(resources))
                {
                    producers[i].SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);

                    if (IsAvailable(producers[i]))
                    {
                        producers[i].PunchUp();
                    }
                }
        }

        /// <summary>
        /// The target counts as clickable if InputService reports it as the object under any of its
        /// collider centres, its position or its task marker position. These are tried in that
        /// order.
        /// </summary>
        public bool IsClickable(ITaskTarget target)
        {
            var obj = target.GetGameObject();

            Collider2D[] coliders = obj.GetComponentsInChildren<Collider2D> ();
            for (int i = 0; i < coliders.Length; i++)
                if (uFrameKernel.Container.Resolve<InputService> ().GetObjectUnder (coliders[i].bounds.center) == obj)
                    return true;

            if (uFrameKernel.Container.Resolve<InputService> ().GetObjectUnder (target.GetPosition ()) == obj)
                return true;

            if (uFrameKernel.Container.Resolve<InputService> ().GetObjectUnder (target.GetTaskMarkerPosition ()) == obj)
                return true;

            return false;
        }

        /// <summary>
        /// Reports PENDING, ORDER or UNAVAILABLE without any hints. Unlike TryPushTask, it also
        /// checks IsWorkAvailable and never asks OnTryPushTask.
        /// </summary>
        public virtual eAvailableStatus GetAvailableStatus(ITaskTarget target)
        {
            bool isAvailable =
                GetTaskForTarget(target) == null &&
                    target.IsWorkAvailable() &&
                    CheckRequireResources(target) && CheckRequireWorkers(target);

            if (!isAvailable)
                return eAvailableStatus.UNAVAILABLE;

            var pathAvailable = GetPathAvailableStatus(target);

            if (pathAvailable == eAvailableStatus.ORDER &&
                !target.CanOrderTask())
                return eAvailableStatus.UNAVAILABLE;

            return pathAvailable;
        }

        /// <summary>
        /// Requires a fully free path, so a target that could only be ordered reports false.
        /// </summary>
        public virtual bool IsAvailable(ITaskTarget target)
        {
            return
                GetTaskForTarget(target) == null &&
                    target.IsWorkAvailable() &&
                    CheckRequireResources(target) &&
                    CheckRequireWorkers(target) &&
                    CheckPathForTarget(target);
        }

        /// <summary>
        /// The same test as IsAvailable, plus the target's IsWorkAvailableForBot.
        /// </summary>
        public virtual bool IsAvailableForBot(ITaskTarget target)
        {
            return
                GetTaskForTarget(target) == null &&
                    target.IsWorkAvailable() && target.IsWorkAvailableForBot() &&
                    CheckRequireResources(target) &&
                    CheckRequireWorkers(target) &&
                    CheckPathForTarget(target);
        }

        /// <summary>
        /// Sends the highlight to every LivingBuilding that can provide this worker type.
        /// SendMessage with DontRequireReceiver ignores objects that have no handler.
        /// </summary>
        public void HighlightWorkerProviders(WorkerEntity.eWorkerType workerType)
        {
            var providers = GameObject.FindObjectsOfType<LivingBuilding>();

            for (var i = 0; i < providers.Length; i++)
                if (providers[i].CanProvideWorker(workerType))
                    providers[i].SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
        }

        public void HighlightSword()
        {
            // Looks the object up by name each call and does nothing if no object named sword
            // exists.
            var go = GameObject.Find("sword");
            if (go)
                go.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
        }
    }

}
