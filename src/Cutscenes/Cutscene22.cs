/*
 * Drives a scripted exit. All main heroes and workers walk to the deer sledge and are hidden once
 * none of them has a task left. The sledge then appears and drives 15 units right over 10 seconds.
 * The cutscene input context is held from after a 0.1 second wait until the workers are hidden.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Classes.CharacterActions;
using GartaLin.Components;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Cutscenes
{
/// <summary>
/// Cutscene that moves the heroes to the deer sledge, hides them and drives the sledge away.
/// </summary>
public class Cutscene22 : Cutscene {
    
    public GameObject deerSledge;
    public GameObject deactivateTarget;

    void Awake() {
        // The sledge stays hidden until the drive-off starts.
        deerSledge.gameObject.SetActive(false);
    }

    public override IEnumerator RunSceneFinal() {
        yield return new WaitForSeconds(.1f);

        uFrameKernel.Container.Resolve<InputService>().Push("cutscene");
        
        WorkerManager workerManager = uFrameKernel.Container.Resolve<GartaLin.Services.WorkerManager>();
        List<WorkerEntity> workers = workerManager.GetAllWorkers();
        
        int idx = 0;
        foreach (WorkerEntity we in workers) {
            if (we.workerType == WorkerEntity.eWorkerType.MAINHERO || we.workerType == WorkerEntity.eWorkerType.WORKER) {
                we.ResetBrain();
                we.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
                // Each hero or worker gets its brain reset, is marked BUSY, and is given a running
                // index 0, 1, 2, ... in the move task.
                we.brain.PushTask(new CharacterTaskMoveTo(deerSledge, idx++));
            }
        }

        yield return new WaitForSeconds(1f);

        bool isFinished = false;
        // Checks every 0.2 seconds until no main hero or worker has a current task.
        while (!isFinished) {
            isFinished = true;
            foreach (var we in workers) {
                if (we.workerType == WorkerEntity.eWorkerType.MAINHERO || we.workerType == WorkerEntity.eWorkerType.WORKER) {
                    if (we.brain.GetCurrentTask() != null) {
                        isFinished = false;
                        break;
                    }
                }
            }
            yield return new WaitForSeconds(.2f);
        }

        foreach (var we in workers) {
            if (we.workerType == WorkerEntity.eWorkerType.MAINHERO || we.workerType == WorkerEntity.eWorkerType.WORKER) {
                we.Hide();
            }
        }

        yield return null;

        // The input context is released one frame after the workers are hidden.
        uFrameKernel.Container.Resolve<InputService>().Pop();

        if(deactivateTarget != null){
            deactivateTarget.SetActive(false);
        }

        deerSledge.gameObject.SetActive(true);
        deerSledge.GetComponent<Animator>().Play("Walk");
        // The move lasts 10 seconds, but the coroutine ends after 3, so the sledge keeps moving
        // afterwards.
        iTween.MoveAdd(deerSledge, iTween.Hash("amount", Vector3.right*15.0f, "time", 10.0f, "easetype", "linear"));

        yield return new WaitForSeconds(3f);

    }
}
}
