/*
 * Makes a map object a clickable work site for characters. LoadConfig fills its requirements,
 * output, reward and worker settings from the config section. Hovering publishes hint commands, a
 * click asks for a task with PushTaskCmd, and an alternate click cancels it. The task side reports
 * back through OnTaskStatus and OnTaskProgress, which swap the task marker and the time bar. A
 * FINISHED status runs OnTaskFinished, which hands out the reward and, by default, drops the
 * object from the path and deactivates it. Subclasses change this flow through the virtual checks
 * and getters.
 */
using System;
using System.Linq;
using GartaLin.Classes.CharacterActions;
using GartaLin.Interfaces;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Classes
{
    public class ResourceMapEntity : MapEntity, ITaskTarget, IHintable, IOutlineHintable
    {
        /// <summary>
        /// Cleared by Disable; while it is false, IsWorkAvailable is false and clicks start no
        /// task.
        /// </summary>
        public bool isEnabled = true;

        /// <summary>
        /// Lets a disabled object still show its hint on hover and pass clicks on as the
        /// OnInputDownDisabled message.
        /// </summary>
        public bool eventOnDisabled;

        public bool deactivateOnFinished = true;

        public bool removeFromPathOnFinished = true;

        public bool punchScaleOnClick = true;

        public string fxFinished;

        public eHintType hintType = eHintType.SMALL;

        [HideInInspector]
        public Vector3 hintPoint = Vector3.up;

        [HideInInspector]
        public Vector3 fxPoint;

        protected PlayMakerFSM fsm;

        /// <summary>
        /// These arrays start empty and LoadConfig turns null results into empty arrays, so readers
        /// can iterate them without null checks.
        /// </summary>
        protected Resource[] require = new Resource[0];

        protected Resource[] produce = new Resource[0];

        protected Resource[] willProduce = new Resource[0];

        protected int score;

        protected float restoreTime;

        protected float latestClickTime;

        private string header;

        private string description;

        private int stars;

        private int workerCount = 1;

        private WorkerEntity.eWorkerType workerType = WorkerEntity.eWorkerType.WORKER;

        private float interactCount = 1f;

        private float interactAction;

        private string interactSound;

        private eSoundMode interactSoundMode = eSoundMode.ONE_SHOT;

        private float hintScale = 1f;

        private TaskService taskService;

        public override void Awake()
        {
            base.Awake();
            fsm = GetComponent<PlayMakerFSM>();
        }

        public override void LoadConfig()
        {
            base.LoadConfig();

            // The section depends on the level in subclasses: always read the current one
            _config = null;
            if (ConfigDatabase.instance == null || config == null)
                return;

            // A missing header falls back to a key built from the id, so id "tree" gives
            // "tree.header"; GetHeader passes it through TR.emptydefault.
            header = config.GetString("header", id + ".header");
            description = config.GetString("description", id + ".description");
            require = config.GetResources("require") ?? new Resource[0];
            produce = config.GetResources("produce") ?? new Resource[0];
            score = config.GetInt("score", 0);
            stars = config.GetInt("stars", 0);
            restoreTime = config.GetFloat("restoretime", 0f);
            workerCount = config.GetInt("workers", 1);
            // An empty string always takes the fallback, so a missing key keeps the default worker
            // type.
            workerType = ParseEnum(config.GetString("workertype", string.Empty), WorkerEntity.eWorkerType.WORKER);
            interactCount = config.GetFloat("interactcount", 1f);
            interactAction = config.GetFloat("interactaction", 0f);
            interactSound = config.GetString("interactsound", string.Empty);
            interactSoundMode = ParseEnum(config.GetString("interactsoundmode", string.Empty), eSoundMode.ONE_SHOT);
            // The fallback here is the current hintType, so the inspector value stays unless the
            // config names a valid type.
            hintType = ParseEnum(config.GetString("hinttype", string.Empty), hintType);
            hintScale = config.GetFloat("hintscale", 1f);
        }

        /// <summary>
        /// Trims the text and matches the enum name ignoring case, so " small " gives SMALL; null,
        /// empty or unmatched text returns the fallback.
        /// </summary>
        private static T ParseEnum<T>(string value, T fallback) where T : struct
        {
            T result;
            if (!string.IsNullOrEmpty(value) && Enum.TryParse(value.Trim(), true, out result))
                return result;
            return fallback;
        }

        /// <summary>
        /// Resolves the service from the uFrame container on first use and keeps it; the kernel
        /// must be loaded by then, which IsOutlineAvailable checks before calling.
        /// </summary>
        private TaskService GetTaskService()
        {
            if (taskService == null)
                taskService = uFrameKernel.Container.Resolve<TaskService>();
            return taskService;
        }

        public override void OnInputEnter()
        {
            base.OnInputEnter();
            // Showing needs the subclass's IsNeedShowHint and either isEnabled or eventOnDisabled.
            // Hiding on exit is unconditional, so it also runs when nothing was shown.
            if (IsNeedShowHint() && (isEnabled || eventOnDisabled))
            {
                Publish(new ShowHintCmd() { target = this });
                Publish(new ShowOutlineHintCmd() { target = this });
            }
        }

        public override void OnInputExit()
        {
            base.OnInputExit();
            Publish(new HideHintCmd() { target = this });
            Publish(new HideOutlineHintCmd() { target = this });
        }

        public override void OnInputDown()
        {
            base.OnInputDown();
            // IsWorkAvailable decides here, so a subclass that reports no work while still enabled
            // gets neither a task nor the disabled message.
            if (IsWorkAvailable())
            {
                if (punchScaleOnClick)
                    iTween.PunchScale(gameObject, iTween.Hash("amount", Vector3.one * 0.1f));

                var cmd = new PushTaskCmd() { taskTarget = this };
                Publish(cmd);
                // result is read right after Publish, so the PushTaskCmd handler has to set it
                // during that call; true hides the hints, false shows an error marker on the
                // object.
                if (cmd.result)
                {
                    Publish(new HideHintCmd() { target = this });
                    Publish(new HideOutlineHintCmd() { target = this });
                }
                else
                    Publish(new ShowTaskMarkerErrorCmd() { target = this });
            }
            else if (!isEnabled && eventOnDisabled)
            {
                // Reaches components on this GameObject only; if nothing receives it, nothing
                // happens.
                gameObject.SendMessage("OnInputDownDisabled", SendMessageOptions.DontRequireReceiver);
            }
        }

        public override void OnInputDownAlternate()
        {
            base.OnInputDownAlternate();
            Publish(new CancelTaskCmd() { taskTarget = this });
        }

        /// <summary>
        /// Replays exit and enter when the pointer is over this object and no UI frame is open, so
        /// an open hint is rebuilt from current values, for example after ResourceRepairable
        /// reloads its config.
        /// </summary>
        public void CheckInputEnter()
        {
            if (!uFrameKernel.IsKernelLoaded)
                return;

            var inputService = uFrameKernel.Container.Resolve<InputService>();
            if (inputService != null && inputService.GetCurrentFrame() == null && inputService.GetObjectUnderMouse() == gameObject)
            {
                OnInputExit();
                OnInputEnter();
            }
        }

        protected virtual bool IsNeedShowHint()
        {
            return true;
        }

        public virtual bool IsWorkAvailable()
        {
            return isEnabled;
        }

        public virtual bool IsWorkAvailableForBot()
        {
            return true;
        }

        public virtual bool CanOrderTask()
        {
            return true;
        }

        public virtual bool CanTransiteToPending()
        {
            return true;
        }

        public virtual eAvailableStatus OnTryPushTask()
        {
            return eAvailableStatus.PENDING;
        }

        public bool IsTaskPending()
        {
            return GetTaskService().GetTaskForTarget(this) != null;
        }

        /// <summary>
        /// The default task is a single CharacterInteractionTask pushed on the worker's brain.
        /// </summary>
        public virtual void SetupTask(Brain brain)
        {
            brain.PushTask(new CharacterInteractionTask());
        }

        public virtual void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            // Each branch hides the current task marker first, so at most one marker remains.
            // ORDERED and PENDING both show a marker, with isNormal true only for PENDING. RUNNING
            // replaces the marker with the time bar. FINISHED and CANCELLED remove both, and
            // FINISHED then gives the reward; other statuses change nothing.
            switch (taskStatus)
            {
                case Task.eTaskStatus.ORDERED:
                case Task.eTaskStatus.PENDING:
                    Publish(new HideTaskMarkerCmd() { target = this });
                    Publish(new ShowTaskMarkerCmd() { target = this, isNormal = taskStatus == Task.eTaskStatus.PENDING });
                    break;
                case Task.eTaskStatus.RUNNING:
                    Publish(new HideTaskMarkerCmd() { target = this });
                    Publish(new ShowTimeBarCmd() { target = this });
                    break;
                case Task.eTaskStatus.FINISHED:
                    Publish(new HideTaskMarkerCmd() { target = this });
                    Publish(new HideTimeBarCmd() { target = this });
                    OnTaskFinished();
                    break;
                case Task.eTaskStatus.CANCELLED:
                    Publish(new HideTaskMarkerCmd() { target = this });
                    Publish(new HideTimeBarCmd() { target = this });
                    break;
            }
        }

        public void OnTaskProgress(float progress)
        {
            Publish(new UpdateTimebarProgressCmd() { target = this, progress = progress });
        }

        public void OnWorkerAnimatorEvent(string ev)
        {
            // The event name is ignored; every worker animation event gives the same small pulse.
            iTween.PunchScale(gameObject, iTween.Hash("amount", Vector3.one * 0.05f));
        }

        public virtual void OnTaskFinished()
        {
            // Score is pushed even when zero, but the floating text only appears for a positive
            // score: score 15 shows "+15" at the FX point.
            Publish(new PushScoreCmd() { score = score });
            Publish(new GoalEventCmd() { ev = "TASK_FINISHED", data = new object[] { guid } });

            if (score > 0)
                Publish(new ShowFloatText() { text = "+" + score, position = GetFXPosition() });

            if (stars > 0)
                Publish(new ThrowStarsCmd() { position = GetFXPosition(), count = stars });

            if (!string.IsNullOrEmpty(fxFinished))
                Publish(new PlayFXCmd() { fxName = fxFinished, position = GetFXPosition() });

            if (fsm != null)
                fsm.SendEvent("ON_RESOURCE_TASK_FINISHED");

            if (removeFromPathOnFinished)
                Publish(new PathRemoveObjectLinkCmd() { target = gameObject });

            // Runs last, so every command above is published while the object is still active;
            // Disable hides the hints before the object goes inactive.
            if (deactivateOnFinished)
            {
                Disable();
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs the full FINISHED handling and announces completion as if a worker had finished,
        /// with no task running.
        /// </summary>
        public void SimulateTaskComplete()
        {
            OnTaskStatus(Task.eTaskStatus.FINISHED);
            Publish(new EventTaskCompleted() { target = this });
        }

        /// <summary>
        /// Only stops new work and hides the hints; the object stays active.
        /// </summary>
        public void Disable()
        {
            isEnabled = false;
            Publish(new HideHintCmd() { target = this });
            Publish(new HideOutlineHintCmd() { target = this });
        }

        public bool CanProduce(Resource[] resources)
        {
            var produced = GetProduce();
            // True when any produced type appears among the given resources; counts are ignored,
            // and a null argument returns false.
            return resources != null && produced != null && produced.Any(p => resources.Any(r => r.Type == p.Type));
        }

        public void PunchUp()
        {
            iTween.PunchScale(gameObject, iTween.Hash("amount", Vector3.one * 0.2f));
        }

        public string GetGuid()
        {
            return guid;
        }

        public int GetWorkerCount()
        {
            return workerCount;
        }

        public WorkerEntity.eWorkerType GetWorkerType()
        {
            return workerType;
        }

        public float GetInteractCount()
        {
            return interactCount;
        }

        public float GetInteractAction()
        {
            return interactAction;
        }

        public string GetInteractSoundKey()
        {
            return interactSound;
        }

        public eSoundMode GetInteractSoundMode()
        {
            return interactSoundMode;
        }

        public virtual string GetHeader()
        {
            return TR.emptydefault(header);
        }

        public virtual string GetDescription()
        {
            return TR.emptydefault(description);
        }

        public virtual Resource[] GetRequire()
        {
            return require ?? new Resource[0];
        }

        public virtual Resource[] GetProduce()
        {
            return produce ?? new Resource[0];
        }

        public virtual Resource[] GetWillProduce()
        {
            return willProduce ?? new Resource[0];
        }

        public virtual Resource[] GetStack()
        {
            return new Resource[0];
        }

        /// <summary>
        /// These labels are fixed keys, the same for every entity.
        /// </summary>
        public string GetRequireString()
        {
            return TR.emptydefault("hint.default.require");
        }

        public string GetProduceString()
        {
            return TR.emptydefault("hint.default.produce");
        }

        public string GetWillProduceString()
        {
            return TR.emptydefault("hint.default.willproduce");
        }

        public string GetStackString()
        {
            return TR.emptydefault("hint.default.stack");
        }

        public eHintType GetHintType()
        {
            return hintType;
        }

        public float GetHintScale()
        {
            return hintScale;
        }

        /// <summary>
        /// Before the kernel is loaded the outline is always unavailable; after that, the task
        /// service decides.
        /// </summary>
        public virtual eAvailableStatus IsOutlineAvailable()
        {
            if (!uFrameKernel.IsKernelLoaded)
                return eAvailableStatus.UNAVAILABLE;
            return GetTaskService().GetAvailableStatus(this);
        }

        public Vector3 GetHintPosition()
        {
            return transform.position + hintPoint;
        }

        public Vector3 GetTaskMarkerPosition()
        {
            return transform.position + hintPoint;
        }

        public Vector3 GetProgressBarPosition()
        {
            return transform.position + hintPoint;
        }

        /// <summary>
        /// The outline hint uses the pivot itself, without the hintPoint offset.
        /// </summary>
        public Vector3 GetOutlineHintPosition()
        {
            return transform.position;
        }

        public Vector3 GetFXPosition()
        {
            return transform.position + fxPoint;
        }
    }
}
