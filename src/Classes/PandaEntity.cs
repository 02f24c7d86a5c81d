/*
 * Map resource that a worker escorts to the scene's PandaHome. Availability checks request a path
 * from this object to the home and pass the outcome on, and SetupTask queues the steps of the
 * walk. The home is looked up once in Awake; IsOutlineAvailable, IsWorkAvailableForBot and
 * CanTransiteToPending read home.gameObject and so need one in the scene. An idle animation fires
 * at random intervals between idleMin and idleMax.
 */
using System.Linq;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Interfaces;
using UnityEngine;
using UniRx;
using GartaLin.Services;
using System;
using uFrame.Kernel;
using GartaLin.Classes.CharacterActions;
using GartaLin.Classes.Path;

namespace GartaLin.Classes
{
public class PandaEntity : ResourceMapEntity
{
    PandaHome home;
    Timer timer;
    public float idleMin = 10;
    public float idleMax = 25;

    public override void Awake()
    {
        base.Awake();
        home = FindObjectOfType<PandaHome>();
        timer = new Timer(UnityEngine.Random.Range(idleMin, idleMax), -1);
    }

    public override bool IsWorkAvailable()
    {
        TaskService taskService = uFrameKernel.Container.Resolve<TaskService>();
        return base.IsWorkAvailable() && home != null;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Each time the timer reports done, it restarts with a fresh random length in [idleMin,
        // idleMax] and fires the Animator's idle trigger once.
        if (timer.Tick(-1))
        {
            timer.Restart(UnityEngine.Random.Range(idleMin, idleMax));
            GetComponent<Animator>().SetTrigger("idle");
        }
    }

    public override eAvailableStatus IsOutlineAvailable()
    {
        eAvailableStatus available = base.IsOutlineAvailable();
        // The base status is replaced by the status of the path to the home only when the base
        // reports some availability, so a path problem can downgrade an otherwise available panda.
        if (available != eAvailableStatus.UNAVAILABLE)
        {
            TaskService taskService = uFrameKernel.Container.Resolve<TaskService>();
            var pathStatus = taskService.GetPathAvailableStatus(gameObject, home.gameObject);
            return pathStatus;
        }

        return available;
    }

    public override bool IsWorkAvailableForBot()
    {
        var pathRequest = new PathRequestEvent()
        {
            from = gameObject,
            to = home.gameObject
        };
        // Publish is expected to fill result synchronously, since result is read right after; the
        // bot may take the job only when a path exists, is valid and has no blocker.
        Publish(pathRequest);
        return base.IsWorkAvailableForBot() && pathRequest.result != null && pathRequest.result.IsValid() && !pathRequest.result.IsBlocked();
    }

    public override bool CanTransiteToPending()
    {
        TaskService taskService = uFrameKernel.Container.Resolve<TaskService>();
        var pathRequest = new PathRequestEvent()
        {
            from = gameObject,
            to = home.gameObject
        };
        Publish(pathRequest);
        var path = pathRequest.result;
        var availableStatus = taskService.GetPathAvailableStatus(path);
        Debug.Log(availableStatus);
        // Only PENDING allows the transition; ORDER and UNAVAILABLE both refuse it.
        return availableStatus == eAvailableStatus.PENDING;
    }
	
	public override eAvailableStatus OnTryPushTask()
	{
        // With no home in the scene the task is refused at once, before any path request.
        if (home == null)
            return eAvailableStatus.UNAVAILABLE;
        TaskService taskService = uFrameKernel.Container.Resolve<TaskService>();
        var pathRequest = new PathRequestEvent()
        {
            from = gameObject,
            to = home.gameObject
        };
        Publish(pathRequest);
        var path = pathRequest.result;
        var isPathValid = pathRequest.result != null && pathRequest.result.IsValid() && !pathRequest.result.IsBlocked();
        var availableStatus = taskService.GetPathAvailableStatus(path);
		// An unreachable home shows a red no-path hint and plays a sound; when a blocker is found,
		// it is punched in scale and its error path and an arrow are shown.
		if (availableStatus == eAvailableStatus.UNAVAILABLE)
		{
			Publish(new ShowHintCmd { target = GetComponent<IHintable>(), overrideHeader = TR._("game.message.nopath"), workerType = GetWorkerType(), showRequire = false, click = true, showDescription = false, showProduce = false, showWillProduce = false, headerColor = new Color(188.0f / 255.0f, 11.0f / 255.0f, 11.0f / 255.0f) });
			SoundManager.GetInstance().PlaySound("impossible_task");

			var blockerObject = path.GetBlockerObject();
			if (blockerObject != null)
			{
				iTween.PunchScale(blockerObject, iTween.Hash("amount", Vector3.one * 0.3f));
				Publish(new ShowErrorPathCmd { path = path });
                Publish(new ShowArrowCmd { target = blockerObject.GetComponent<IHintable>() });
			}
		}
		return availableStatus;
	}
	
	public override void SetupTask(GartaLin.Brain brain)
    {
        var pandaHome = GameObject.FindObjectOfType<PandaHome>();
        // Pushed in this order: publish a command removing this object's path links; switch the
        // worker into its panda moving state and hide this entity's sprites; walk to the home;
        // then let the home reveal its next child and restore the worker's normal state. The
        // lambdas cast x to WorkerEntity, so only a worker's brain should run them.
        brain.PushTask(new CharacterFunctionTask((x) =>
        {
            Publish(new PathRemoveObjectLinkCmd() { target = gameObject });
        }));
        brain.PushTask(new CharacterFunctionTask(x =>
        {
            (x as WorkerEntity).overrideMovingState = (int)WorkerEntity.eMovingState.PANDA;
            foreach (var item in spriteRenderers)
            {
                item.enabled = false;
            }
            (x as WorkerEntity).animator.SetFloat("is_panda", 1);
        }));
        brain.PushTask(new CharacterTaskMoveTo(pandaHome.gameObject));
        brain.PushTask(new CharacterFunctionTask(x =>
        {
            pandaHome.Receive();
            (x as WorkerEntity).overrideMovingState = -1;
            (x as WorkerEntity).animator.SetFloat("is_panda", 0);
        }));
    }

    public override void OnTaskStatus(Task.eTaskStatus taskStatus)
    {
        base.OnTaskStatus(taskStatus);
        if (taskStatus == Task.eTaskStatus.RUNNING)
        {
        }
    }
}
}
