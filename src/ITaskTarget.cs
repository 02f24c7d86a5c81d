/*
 * Lists what a task target offers the task and worker code. It gives where to show its marker and
 * progress bar, and which and how many workers it needs. It also gives the resources it takes and
 * yields, and checks on whether work can be ordered or started. It receives status and progress
 * callbacks and supplies interaction parameters.
 */
using GartaLin.Classes;
using UnityEngine;

namespace GartaLin
{
    public interface ITaskTarget
    {
        GameObject GetGameObject();

        Vector3 GetPosition();

        Vector3 GetTaskMarkerPosition();

        Vector3 GetProgressBarPosition();

        WorkerEntity.eWorkerType GetWorkerType();

        int GetWorkerCount();

        Resource[] GetRequire();

        Resource[] GetProduce();

        bool CanOrderTask();

        bool CanTransiteToPending();

        bool IsWorkAvailable();

        bool IsWorkAvailableForBot();

        eAvailableStatus OnTryPushTask();

        void OnTaskStatus(Task.eTaskStatus taskStatus);

        void OnTaskProgress(float progress);

        void SetupTask(Brain brain);

        float GetInteractCount();

        float GetInteractAction();

        string GetInteractSoundKey();

        eSoundMode GetInteractSoundMode();

        void OnWorkerAnimatorEvent(string ev);
    }
}
