/*
 * Runs a worker or hero character by queueing small tasks into the inherited brain and letting it
 * work through them. On kernel load it either adopts the MainBuilding as its home or uses an
 * assigned one. It publishes RegisterWorkerCmd and walks home, then later builds a chain for each
 * task it is given: exit home, move to the target, wait for the other workers, run the target's
 * own steps, complete, then return resources or go home. Speeds and animator speed come from
 * config values, running spells, equipment and a slowdown factor, and the mover reads them through
 * UpdateSpeed. Each update drives animator parameters, idle animations and movement effects, and a
 * level win replaces the plan with a dance and a walk to the exit marker. currentTask, resourceBag
 * and workerStatus are the state shared across all of this.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using GartaLin.Services;
using uFrame.Kernel;
using UniRx;
using GartaLin.Classes.CharacterActions;
using GartaLin.Components;
using Random = UnityEngine.Random;

namespace GartaLin.Classes
{
    public class WorkerEntity : CharacterEntity
    {
        /// <summary>
        /// When false, a level win leaves the worker dancing in place instead of walking to the
        /// exit marker.
        /// </summary>
        public bool isNeedMoveToExit = true;

        public float walkSpeed = 1f;
        public float runSpeed = 2f;

        /// <summary>
        /// True keeps the worker inside its home between jobs. False plays the "hello" trigger at
        /// game start and is required for idle animations to play.
        /// </summary>
        public bool isNeedHideHome = true;

        public EquipmentService equipmentService;

        public GartaLin.Services.SpellService spellService;

        /// <summary>
        /// A negative value lets GetMovingState pick walk or run from workerStatus. Zero or more is
        /// cast straight to eMovingState, so 2 gives PANDA, which moves at run speed.
        /// </summary>
        public int overrideMovingState = -1;

        public SpriteRenderer miscShadow;

        public LivingBuilding home;

        public int homeSlot;

        public bool isOnLadder;

        public SpriteRenderer scaryIndicator;

        public Animator animator;

        /// <summary>
        /// The three multipliers below are overwritten in LoadConfig, where each has its own
        /// fallback when the config key is absent.
        /// </summary>
        private float spellRunFastMultiplier = 1.5f;

        private float spellWorkFastMultiplier = 2f;

        private float equipmentSpeedMultiplier = 1.2f;

        /// <summary>
        /// Multiplies every walk, run and animator speed: 1 normally, 0.5 while a slowdown effect
        /// is active.
        /// </summary>
        private float slowDownFactor = 1f;

        /// <summary>
        /// Blocks StartScary from running again until the last step it queued clears the flag.
        /// </summary>
        private bool isScaried = false;

        /// <summary>
        /// Static, so one timestamp throttles the footsteps sound across every worker.
        /// </summary>
        private static float footstepSoundTimeout = 0;

        private const float footstepSoundTimeoutMax = 8f;

        public WorkerEntity.eWorkerType workerType;

        public WorkerEntity.eWorkerStatus workerStatus;

        /// <summary>
        /// Set in StartTask. Cleared by CompleteTask, by _WaitForCancel, and in OnUpdate when a
        /// restoreable target runs out of work.
        /// </summary>
        protected Task currentTask;
        /// <summary>
        /// Resources being carried. Null or empty both count as carrying nothing.
        /// </summary>
        private Resource[] resourceBag;

        public SpriteRenderer spriteRenderer;

        public FXEntity fx_Walk;

        public FXEntity fx_Run;

        public FXEntity fx_Aura;

        /// <summary>
        /// Set during the level-win walk. It doubles the plain run speed and the base animator
        /// speed.
        /// </summary>
        public bool isLevelWinMode;

        /// <summary>
        /// Only read when a home is already assigned. With it set, the worker dances, registers and
        /// walks home. Without it, nothing is queued at load.
        /// </summary>
        public bool delayedRegister;

        /// <summary>
        /// Halving the factor only reaches movement after mover.UpdateSpeed recomputes the speed,
        /// e.g. walkSpeed 1 becomes 0.5.
        /// </summary>
        private void OnSlowdownEffectStart()
        {
            slowDownFactor = 0.5f;

            if (mover != null) mover.UpdateSpeed();
        }

        private void OnSlowdownEffectStop()
        {
            slowDownFactor = 1f;

            if (mover != null) mover.UpdateSpeed();
        }

        public override void Awake()
        {
            base.Awake();

            // The first idle animation fires after a random delay between idleTimerMin and
            // idleTimerMax.
            idleTimer = new Timer(Random.Range(idleTimerMin, idleTimerMax), 1);

            Transform shadow = transform.Find("Misc_Shadow");

            if (shadow != null) miscShadow = shadow.GetComponent<SpriteRenderer>();

            spriteRenderer = GetComponent<SpriteRenderer>();

            // Pausing freezes the animator by setting its speed to 0, and unpausing sets it back
            // to 1.
            OnEvent<PauseEvent>().Subscribe(x =>
            {
                if(animator != null)
                {
                    if (x.flag) animator.speed = 0;
                    else animator.speed = 1;
                }
                
            });
        }

        /// <summary>
        /// Affects only the main renderer and the shadow, whereas EnterHome and ExitHome toggle
        /// every SpriteRenderer on the object.
        /// </summary>
        public void Hide()
        {
            spriteRenderer.enabled = false;

            if (miscShadow != null) miscShadow.enabled = false;
        }

        public void Show()
        {
            spriteRenderer.enabled = true;

            if (miscShadow != null) miscShadow.enabled = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Changes only the alpha of each renderer in spriteRenderers and keeps their RGB values.
        /// </summary>
        public void SetAlpha(float v)
        {
            for(int i = 0; i < spriteRenderers.Length; ++i)
            {
                Color c = spriteRenderers[i].color;
                c.a = v;
                spriteRenderers[i].color = c;
            }
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            // spellService and equipmentService are only set here, which is why the speed getters
            // check them for null before use.
            animator = GetComponent<Animator>();

            spellService = uFrame.Kernel.uFrameKernel.Container.Resolve<GartaLin.Services.SpellService>();

            equipmentService = uFrame.Kernel.uFrameKernel.Container.Resolve<EquipmentService>();

            // Any exception from the trigger is swallowed, so a missing animator does nothing
            // here.
            OnEvent<LevelGameStart>().Subscribe(x =>
            {
                try
                {
                    if (!isNeedHideHome) animator.SetTrigger("hello");
                }
                catch (System.Exception)
                {

                }
            });

            // Equipment changes and RUN_FAST spells starting or stopping alter GetRunSpeed, so the
            // mover recomputes its speed.
            OnEvent<ChangeEquipmentEvent>().Subscribe(x =>
            {
                mover.UpdateSpeed();
            });

            OnEvent<OnSpellStartedEvent>().Subscribe(x =>
            {
                if(x.spellType == GartaLin.Services.eSpellType.RUN_FAST || x.spellType == eSpellType.RUN_FAST_CE)
                {
                    mover.UpdateSpeed();
                }
            });

            OnEvent<OnSpellStoppedEvent>().Subscribe(x =>
            {
                if (x.spellType == GartaLin.Services.eSpellType.RUN_FAST || x.spellType == eSpellType.RUN_FAST_CE)
                {
                    mover.UpdateSpeed();
                }
            });

            OnEvent<LevelGameWin>().Subscribe(x =>
            {
                // StartCoroutine is skipped for an inactive object, since Unity cannot start
                // coroutines on one.
                if (this.gameObject.activeSelf) StartCoroutine(OnLevelWin());
            });

            // With no assigned home, the worker adopts the MainBuilding at slot 0 and is BUSY
            // until the queued steps run in order: wait for a path, register, become FREE, walk to
            // the slot, and enter if isNeedHideHome. Here FREE is set before the walk home, unlike
            // the delayed branch below.
            if(home == null)
            {
                workerStatus = WorkerEntity.eWorkerStatus.BUSY;

                MainBuilding home = FindObjectOfType<MainBuilding>();

                this.home = home;
                this.homeSlot = 0;

                brain.PushTask(new CharacterTaskWaitForPath(home.gameObject));

                brain.PushTask(new CharacterActions.CharacterFunctionTask(new CharacterActions.CharacterFunctionTask.FunctionTask(delegate (CharacterEntity character)
                {
                    Publish(new RegisterWorkerCmd() { worker = character.GetComponent<WorkerEntity>() });
                })));

                brain.PushTask(new CharacterActions.CharacterFunctionTask(new CharacterActions.CharacterFunctionTask.FunctionTask(delegate (CharacterEntity character)
                {
                    (character as WorkerEntity).workerStatus = WorkerEntity.eWorkerStatus.FREE;
                })));

                brain.PushTask(new CharacterActions.CharacterTaskMoveTo(home.GetGameObject(), homeSlot));

                if(isNeedHideHome) brain.PushTask(new CharacterActions.CharacterTaskEnterHome());
            }
            else
            {
                // Same sequence as above, but with a 1.7 second dance before registering. FREE is
                // set only after reaching the home slot.
                if (delayedRegister)
                {
                    workerStatus = WorkerEntity.eWorkerStatus.BUSY;

                    brain.PushTask(new CharacterTaskWaitForPath(home.gameObject));

                    brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity character)
                    {
                        Animator animator = character.GetComponent<Animator>();

                        animator.SetBool("dancing", true);
                    }));

                    brain.PushTask(new CharacterTaskTimeout(1.7f));


                    brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity character)
                    {
                        Animator animator = character.GetComponent<Animator>();

                        animator.SetBool("dancing", false);
                    }));

                    brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity character)
                    {
                        Publish(new RegisterWorkerCmd() { worker = character.GetComponent<WorkerEntity>() });
                    }));

                    brain.PushTask(new CharacterActions.CharacterTaskMoveTo(home.GetGameObject(), homeSlot));

                    brain.PushTask(new CharacterActions.CharacterFunctionTask(new CharacterActions.CharacterFunctionTask.FunctionTask(delegate (CharacterEntity character)
                    {
                        (character as WorkerEntity).workerStatus = WorkerEntity.eWorkerStatus.FREE;
                    })));

                    if (isNeedHideHome) brain.PushTask(new CharacterActions.CharacterTaskEnterHome());
                }

                
            }

            // Cached for IsHaveOrderedTaskForMe and StartScary. IsHaveOrderedTaskForMe resolves
            // the service itself if this is still null.
            taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
        }

        /// <summary>
        /// Waits one frame and does nothing if any Cutscene exists. Otherwise it discards the bag
        /// without pushing it, wipes the plan, and dances for 1 to 2.5 seconds before trying to
        /// reach the exit marker. The main hero always ends by publishing HeroAnimationWinFinish,
        /// whichever branch is taken.
        /// </summary>
        public virtual IEnumerator OnLevelWin()
        {
            yield return null;

            Cutscene cutscene = FindObjectOfType<Cutscene>();

            if (cutscene == null)
            {
                SetCarrying(null);

                brain.Reset();
                mover.Clear();

                // Only non-WORKER types get an explicit exit-home step before dancing.
                if (workerType != eWorkerType.WORKER)
                {
                    brain.PushTask(new CharacterTaskExitHome());
                }


                brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity character)
                {
                    (character as WorkerEntity).workerStatus = WorkerEntity.eWorkerStatus.BUSY;

                    Animator animator = character.GetComponent<Animator>();

                    animator.SetBool("action", false);
                    animator.SetBool("dancing", true);
                }));

                brain.PushTask(new CharacterTaskTimeout(Random.Range(1f, 2.5f)));

                // The exit is found by scanning every MapEntity for the guid "exitmarker".
                MapEntity exitObject = FindObjectsOfType<MapEntity>().Where(x => x.guid == "exitmarker").FirstOrDefault();

                if (exitObject == null || !isNeedMoveToExit)
                {
                    if (workerType == eWorkerType.MAINHERO)
                    {
                        brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity x)
                        {
                            Publish(new HeroAnimationWinFinish());
                        }));
                    }
                }
                else
                {
                    // The path is checked from the MainBuilding to the exit rather than from the
                    // worker. result is read right after Publish, and if it is null, invalid or
                    // blocked the worker keeps dancing.
                    PathRequestEvent pathRequest = new PathRequestEvent() { from = FindObjectOfType<MainBuilding>().gameObject, to = exitObject.gameObject };

                    Publish(pathRequest);

                    if (pathRequest.result != null && pathRequest.result.IsValid() && !pathRequest.result.IsBlocked())
                    {
                        brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity character)
                        {
                            Animator animator = character.GetComponent<Animator>();

                            animator.SetBool("dancing", false);
                        }));

                        brain.PushTask(new CharacterTaskExitHome());

                        brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity c)
                        {
                            this.isLevelWinMode = true;
                        }));

                        // A hero whose home has its own Mover walks to slot 0 and goes inside. The
                        // home then drives to the exit, and the wait ends once the home has no
                        // target or no Mover, after which the finish event is published.
                        if (workerType == eWorkerType.MAINHERO && home != null && home.gameObject.GetComponent<Mover>() != null)
                        {
                            brain.PushTask(new CharacterTaskMoveTo(home.gameObject, 0));
                            brain.PushTask(new CharacterTaskEnterHome());


                            brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity x)
                            {
                                Mover mover = home.GetComponent<Mover>();

                                if (mover != null)
                                {
                                    mover.MoveTo(exitObject.gameObject, 0);
                                }
                            }));

                            brain.PushTask(new CharacterTaskWaitCondition(delegate (CharacterEntity x)
                            {
                                Mover mover = home.GetComponent<Mover>();

                                if (mover == null) return true;

                                if (!mover.IsHaveTarget()) return true;

                                return false;
                            }));

                            brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity x)
                            {
                                Publish(new HeroAnimationWinFinish());
                            }));
                        }
                        else
                        {
                            // Workers without a mobile home walk to the exit themselves at the
                            // doubled level-win run speed.
                            brain.PushTask(new CharacterTaskMoveTo(exitObject.gameObject, 0));

                            if (workerType == eWorkerType.MAINHERO)
                            {
                                brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity x)
                                {
                                    Publish(new HeroAnimationWinFinish());
                                }));
                            }
                        }
                    }
                    else
                    {
                        if (workerType == eWorkerType.MAINHERO)
                        {
                            brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity x)
                            {
                                Publish(new HeroAnimationWinFinish());
                            }));
                        }
                    }

                    
                }
            }

            
        }

        /// <summary>
        /// Walk and run speeds use keys built from id, "&lt;id&gt;.walkspeed" and
        /// "&lt;id&gt;.runspeed", falling back to 1 and 2.
        /// </summary>
        public override void LoadConfig()
        {
            base.LoadConfig();

            walkSpeed = ConfigDatabase.instance.GetSection("globalsettings").GetFloat(string.Format("{0}.walkspeed", id), 1f);
            runSpeed = ConfigDatabase.instance.GetSection("globalsettings").GetFloat(string.Format("{0}.runspeed", id), 2f);

            spellRunFastMultiplier = ConfigDatabase.instance.GetSection("globalsettings").GetFloat("spell.run_fast.multiplier", 1.5f);
            spellWorkFastMultiplier = ConfigDatabase.instance.GetSection("globalsettings").GetFloat("spell.work_fast.multiplier", 2f);

            equipmentSpeedMultiplier = ConfigDatabase.instance.GetSection("globalsettings").GetFloat("equipment.run_fast.multiplier", 1.1f);
        }

        /// <summary>
        /// If the current task is waiting for others, running, finished or cancelled, the scare is
        /// ignored. Any other task state is cancelled through taskService. The worker then drops
        /// its plan, returns carried resources, goes home, and a final step makes it FREE and
        /// clears the scared flag and indicator.
        /// </summary>
        public virtual void StartScary()
        {
            if (!isScaried)
            {
                if (currentTask != null)
                {
                    if (currentTask.status != Task.eTaskStatus.WAITING_OTHERS && currentTask.status != Task.eTaskStatus.RUNNING && currentTask.status != Task.eTaskStatus.FINISHED && currentTask.status != Task.eTaskStatus.CANCELLED)
                    {
                        taskService.TryCancelTask(currentTask.target);
                    }
                    else
                    {
                        return;
                    }
                }

                isScaried = true;

                if (scaryIndicator != null) scaryIndicator.enabled = true;

                ResetBrain();

                workerStatus = eWorkerStatus.BUSY;

                if (IsCarryingAnything())
                {
                    brain.PushTask(new CharacterReturnResourcesTask());
                }

                brain.PushTask(new CharacterTaskReturnHome());
                brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity character)
                {
                    WorkerEntity worker = character as WorkerEntity;

                    worker.workerStatus = WorkerEntity.eWorkerStatus.FREE;
                    worker.isScaried = false;

                    if (worker.scaryIndicator != null) worker.scaryIndicator.enabled = false;
                }));
            }
        }

        /// <summary>
        /// Staggers exits by slot so workers leave one after another, e.g. slot 3 waits 1.5
        /// seconds. A null task exits immediately.
        /// </summary>
        public virtual void SetupExitHomeTask(Task task)
        {
            if(task != null) brain.PushTask(new CharacterTaskTimeout(task.slotIndex * 0.5f));

            brain.PushTask(new CharacterTaskExitHome());
        }

        /// <summary>
        /// Replaces the current plan with the full task chain. The Task's status is advanced at
        /// each stage: Preparing now, WaitingOthers on arrival, Running after everyone has
        /// gathered, then Complete.
        /// </summary>
        public virtual void StartTask(Task task)
        {
            ResetBrain();

            workerStatus = WorkerEntity.eWorkerStatus.BUSY;

            currentTask = task;

            task.Preparing();

            SetupExitHomeTask(task);

            // A target that takes a single worker gets slot -1, otherwise the task's own slotIndex
            // is used.
            brain.PushTask(new CharacterTaskMoveTo(task.target.GetGameObject(), task.target.GetWorkerCount() == 1 ? -1 : task.slotIndex));

            brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity character)
            {
                (character as WorkerEntity).GetCurrentTask().WaitingOthers();
            }));

            brain.PushTask(new CharacterWaitOthersTask());

            brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity character)
            {
                (character as WorkerEntity).GetCurrentTask().Running();
            }));

            // The target pushes its own work steps into the brain between Running and
            // CompleteTask.
            task.target.SetupTask(brain);

            brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity character)
            {
                (character as WorkerEntity).CompleteTask();
            }));

            // Only the slot 0 worker on a non-building target that produces something carries the
            // resources back. Every other worker is freed and sent home after 2 seconds.
            if (!(task.target is BaseBuilding) && task.target.GetProduce() != null && task.target.GetProduce().Length > 0 && task.slotIndex == 0)
            {
                brain.PushTask(new CharacterReturnResourcesTask());
                
                brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity character)
                {
                    (character as WorkerEntity).workerStatus = WorkerEntity.eWorkerStatus.FREE;
                }));
                brain.PushTask(new CharacterTaskReturnHome());
            }
            else
            {
                FreeWorker();
            }
        }

        /// <summary>
        /// A free main hero must stay put while an ordered task exists for its worker type. Every
        /// other case may move.
        /// </summary>
        public virtual bool CanMove()
        {
            if (workerType == eWorkerType.MAINHERO && workerStatus == eWorkerStatus.FREE)
            {
                if (IsHaveOrderedTaskForMe())
                {
                    return false;
                }
            }

            return true;
        }

        public bool IsHaveOrderedTaskForMe()
        {
            if (taskService != null) return taskService.IsHaveOrderedTask(workerType);

            return uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>().IsHaveOrderedTask(workerType);
        }

        /// <summary>
        /// Marks the worker FREE at once, then waits 2 seconds before heading home, so it can be
        /// reassigned during that pause.
        /// </summary>
        public void FreeWorker()
        {
            brain.PushTask(new CharacterFunctionTask(delegate (CharacterEntity character)
            {
                WorkerEntity worker = character as WorkerEntity;

                worker.workerStatus = WorkerEntity.eWorkerStatus.FREE;
            }));

            brain.PushTask(new CharacterTaskTimeout(2f));

            brain.PushTask(new CharacterTaskReturnHome());
        }

        /// <summary>
        /// Clears both the queued brain tasks and the mover's route. Used before any new plan so
        /// the old steps cannot run afterwards.
        /// </summary>
        public void ResetBrain()
        {
            brain.Reset();
            mover.Clear();
        }

        public enum eMovingState
        {
            WALK,
            RUN,
            PANDA
        }

        public enum eWorkerStatus
        {
            FREE,
            BUSY
        }

        public enum eWorkerType
        {
            WORKER,
            MAINHERO,
            CUSTOM1,
            CUSTOM2,
            CUSTOM3,
            CUSTOM4,
            CUSTOM5,
            CUSTOM6,
            CUSTOM7,
            CUSTOM8,
            CUSTOM9
        }

        public int idleCount = 0;
        private Timer idleTimer;

        public Sprite enableSlotIcon;
        public Sprite disableSlotIcon;

        public float idleTimerMin = 5f;
        public float idleTimerMax = 15f;

        private TaskService taskService;

        /// <summary>
        /// Random.Range with int arguments excludes the maximum, so idleCount 3 picks variant 0, 1
        /// or 2. Animator errors are swallowed.
        /// </summary>
        public virtual void ProcessIdleTick()
        {
            try
            {
                animator.SetFloat("idle_type", Random.Range(0, idleCount));
                animator.SetTrigger("idle");
            }
            catch (System.Exception)
            {

            }
            
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Idle animations need a visible, free worker with idle variants and an empty brain.
            // Each time one plays, the timer restarts with a fresh random span.
            if (!isNeedHideHome && workerStatus == eWorkerStatus.FREE && idleCount > 0 && brain.GetCurrentTask() == null && idleTimer.Tick())
            {
                idleTimer.Restart(Random.Range(idleTimerMin, idleTimerMax));
                ProcessIdleTick();
            }

            // When a restoreable resource target has no work left, the cancel command is published
            // while currentTask is still set, because it needs the target. The worker is then
            // reset, freed and its task cleared.
            if(currentTask != null && currentTask.target is ResourceRestoreable && !(currentTask.target as ResourceRestoreable).IsWorkAvailable())
            {
                Publish(new CancelTaskCmd() { taskTarget = currentTask.target });
                ResetBrain();
                FreeWorker();
                currentTask = null;
            }

            ProcessAnimatorParameters();
            ProcessMovingFX();
        }

        /// <summary>
        /// Walk and run effects show only while a RUN_FAST spell is active and the worker is
        /// moving: free workers get the walk effect, busy ones the run effect. The aura shows while
        /// a BAG_BONUS spell is active and a non-free worker carries something. Each effect is
        /// started or stopped only when its state changes.
        /// </summary>
        public void ProcessMovingFX()
        {
            bool showWalk = false;
            bool showRun = false;
            bool showAura = false;

            // Both effects must exist before either flag can become true, so the later start calls
            // need no null check.
            if (fx_Walk != null && fx_Run != null)
            {
                if(spellService.IsSpellRunning(eSpellType.RUN_FAST) || spellService.IsSpellRunning(eSpellType.RUN_FAST_CE))
                {
                    if (mover.IsMoving())
                    {
                        if (workerStatus == eWorkerStatus.FREE)
                        {
                            showWalk = true;
                        }
                        else
                        {
                            showRun = true;
                        }
                    }
                }
            }
            
            if(fx_Aura != null)
            {
                if(spellService.IsSpellRunning(eSpellType.BAG_BONUS) || spellService.IsSpellRunning(eSpellType.BAG_BONUS_CE))
                {
                    if (!IsFree() && resourceBag != null && resourceBag.Length > 0)
                    {
                        showAura = true;
                    }
                }
            }

            if (showAura)
            {
                if (!fx_Aura.IsEmissionEnabled())
                {
                    fx_Aura.StartEmission();

                }
            }
            else
            {
                if(fx_Aura != null)
                {
                    if (fx_Aura.IsEmissionEnabled())
                    {
                        fx_Aura.StopEmission();
                    }
                }
            }

            if (showWalk)
            {
                if (!fx_Walk.IsEmissionEnabled())
                {
                    fx_Walk.StartEmission();

                }
            }
            else
            {
                if (fx_Walk != null)
                {
                    if (fx_Walk.IsEmissionEnabled())
                    {
                        fx_Walk.StopEmission();
                    }
                }
            }

            if(showRun)
            {
                if (!fx_Run.IsEmissionEnabled())
                {
                    fx_Run.StartEmission();
                }
            }
            else
            {
                if (fx_Run != null)
                {
                    if (fx_Run.IsEmissionEnabled())
                    {
                        fx_Run.StopEmission();
                    }
                }
            }
        }

        /// <summary>
        /// Runs every update, so these parameters always reflect the current status and bag.
        /// </summary>
        protected virtual void ProcessAnimatorParameters()
        {
            animator.SetBool("free_mode", workerStatus == WorkerEntity.eWorkerStatus.FREE);
            animator.SetFloat("have_bag", (this.IsCarryingAnything() ? 1f : 0f));
        }

        public override Task GetCurrentTask()
        {
            return currentTask;
        }

        /// <summary>
        /// Cancellation is deferred until the mover is unpaused.
        /// </summary>
        public virtual void CancelTask()
        {
            StartCoroutine(_WaitForCancel());   
        }

        /// <summary>
        /// A paused mover makes the worker count as busy even when its status is FREE.
        /// </summary>
        public bool IsFree()
        {
            return workerStatus == eWorkerStatus.FREE && !mover.IsPaused();
        }

        public IEnumerator _WaitForCancel()
        {
           
            while (this.mover.IsPaused())
            {
                yield return null;
            }


            this.ResetBrain();
            this.currentTask = null;
           
            this.workerStatus = eWorkerStatus.FREE;
            this.brain.PushTask(new CharacterTaskReturnHome());
        }

        /// <summary>
        /// Reached through the step queued in StartTask. It expects currentTask to still be set.
        /// </summary>
        public virtual void CompleteTask()
        {
            currentTask.Complete();
            currentTask = null;
        }

        public void SetCarrying(Resource[] resources)
        {
            resourceBag = resources;
        }

        public bool IsCarryingAnything()
        {
            return resourceBag != null && resourceBag.Length > 0;
        }

        /// <summary>
        /// Any SECRET resource is turned into the type ResourceManager returns before being shown
        /// floating at the home's hint position and pushed as a player achievement. The bag is
        /// emptied whether or not anything was carried.
        /// </summary>
        public void DropBag()
        {
            if (IsCarryingAnything())
            {
                for (int i = 0; i < resourceBag.Length;i++)
                {
                    if (resourceBag[i].Type == Resource.eType.SECRET) resourceBag[i].Type = uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>().GetSecretResourceType();
                }

                Publish(new ShowFloatResources() { resources = resourceBag, position = home.GetHintPosition() });

                Publish(new PushResourcesCmd() { resources = resourceBag, isPlayerAchievement = true });

                GartaLin.Services.SoundManager.GetInstance().PlaySound(transform.position, "put_resource");
            }

            resourceBag = null;
        }

        public bool HaveTask()
        {
            return currentTask != null;
        }

        /// <summary>
        /// With no override, FREE workers walk and BUSY workers run.
        /// </summary>
        public virtual eMovingState GetMovingState()
        {
            if (overrideMovingState < 0)
            {
                return workerStatus == eWorkerStatus.FREE ? eMovingState.WALK : eMovingState.RUN;
            }
            else return (eMovingState)overrideMovingState;
        }

        /// <summary>
        /// PANDA shares run speed. The final return covers any other cast value of
        /// overrideMovingState.
        /// </summary>
        public override float GetCurrentSpeed()
        {
            switch (GetMovingState())
            {
                case eMovingState.WALK:
                    return GetWalkSpeed();
                case eMovingState.RUN:
                    return GetRunSpeed();
                case eMovingState.PANDA:
                    return GetRunSpeed();
            }

            return GetWalkSpeed();
        }

        public virtual float GetWalkSpeed()
        {
            return walkSpeed * slowDownFactor;
        }

        /// <summary>
        /// Only one bonus applies, in this order: the run-fast spell, then the hero's speed
        /// equipment, then the level-win doubling. For example, runSpeed 2 with a 1.5 spell
        /// multiplier under slowdown 0.5 gives 1.5.
        /// </summary>
        public virtual float GetRunSpeed()
        {
            if (spellService != null) // оно не сразу загружается
            {
                if (spellService.IsSpellRunning(eSpellType.RUN_FAST) || spellService.IsSpellRunning(eSpellType.RUN_FAST_CE))
                {
                    return runSpeed * spellRunFastMultiplier * slowDownFactor;
                }
            }

            if(equipmentService != null)
            {
                if(equipmentService.current == EquipmentService.eEquipmentType.SPEED_UP && workerType == eWorkerType.MAINHERO)
                {
                    return runSpeed * equipmentSpeedMultiplier * slowDownFactor;
                }
            }

            return runSpeed * (isLevelWinMode ? 2f : 1f) * slowDownFactor;
        }

        /// <summary>
        /// For busy workers, moving or climbing under RUN_FAST uses the spell multiplier, while an
        /// interaction task uses the interaction speed without the slowdown. Everything else gets
        /// the base speed, doubled in win mode and slowed.
        /// </summary>
        public override float GetAnimatorSpeed()
        {
            if (workerStatus != eWorkerStatus.FREE)
            {
                if ((mover.IsMoving() || isOnLadder) && spellService != null && (spellService.IsSpellRunning(eSpellType.RUN_FAST) || spellService.IsSpellRunning(eSpellType.RUN_FAST_CE)))
                {
                    return spellRunFastMultiplier * slowDownFactor;
                }
            }
            
            if(workerStatus != eWorkerStatus.FREE &&  brain.GetCurrentTask() is CharacterInteractionTask)
            {
                return GetInteractionSpeed();
            }

            return base.GetAnimatorSpeed() * (isLevelWinMode ? 2f : 1f) * slowDownFactor;
        }

        /// <summary>
        /// Under WORK_FAST this returns the multiplier itself rather than scaling the base
        /// interaction speed.
        /// </summary>
        public override float GetInteractionSpeed()
        {
            if (spellService != null && (spellService.IsSpellRunning(eSpellType.WORK_FAST) || spellService.IsSpellRunning(eSpellType.WORK_FAST_CE)))
            {
                return spellWorkFastMultiplier;
            }
            return base.GetInteractionSpeed();
        }

        /// <summary>
        /// Hides every SpriteRenderer on the object once the home has taken the worker in. Nothing
        /// happens without a home.
        /// </summary>
        public void EnterHome()
        {
            if(home != null)
            {
                home.EnterWorker(this);
                gameObject.ToggleComponents<SpriteRenderer>(false);
            }
        }

        public void ExitHome()
        {
            if (home != null)
            {
                // The footsteps sound plays only when ExitWorker returns true, but the renderers
                // are re-enabled either way.
                if(home.ExitWorker(this))
                {
                    // The sound needs more than 8 seconds since the last one: a sound at 10
                    // seconds blocks another at 15 but allows one at 19. Because the timestamp
                    // starts at 0, nothing plays in the first 8 seconds after startup.
                    if(Time.realtimeSinceStartup - footstepSoundTimeout > footstepSoundTimeoutMax)
                    {
                        footstepSoundTimeout = Time.realtimeSinceStartup;
                        GartaLin.Services.SoundManager.GetInstance().PlaySound("footsteps");
                    }
                }
                gameObject.ToggleComponents<SpriteRenderer>(true);

                if (scaryIndicator != null) scaryIndicator.enabled = false;
            }
        }

        /// <summary>
        /// Animator layers act as skins, and only one should carry weight. The heaviest layer is
        /// zeroed before idx is set to 1.
        /// </summary>
        public virtual void SetSkinIndex(int idx)
        {
            if(animator == null)
            {
                animator = GetComponent<Animator>();
            }
            animator.SetLayerWeight(GetSkinIndex(), 0);
            animator.SetLayerWeight(idx, 1);
        }

        /// <summary>
        /// Returns the heaviest layer. Because the comparison uses &lt;=, ties go to the higher
        /// index: weights 1, 0, 1 give 2.
        /// </summary>
        public virtual int GetSkinIndex()
        {
            float maxWeight = float.MinValue;
            int result = 0;
            for(int i = 0; i < animator.layerCount; ++i)
            {
                if(maxWeight <= animator.GetLayerWeight(i))
                {
                    result = i;
                    maxWeight = animator.GetLayerWeight(i);
                }
            }
            return result;
        }
    }


}
