/*
 * What a hint shows for an object: header and description, labelled lists of required, produced,
 * future and stacked resources, the worker type, and where to place the hint and the progress bar.
 */
using GartaLin.Classes;
using UnityEngine;

namespace GartaLin.Interfaces
{
    public interface IHintable
    {
        string GetHeader();

        string GetDescription();

        string GetRequireString();

        Resource[] GetRequire();

        string GetProduceString();

        Resource[] GetProduce();

        string GetWillProduceString();

        Resource[] GetWillProduce();

        string GetStackString();

        Resource[] GetStack();

        WorkerEntity.eWorkerType GetWorkerType();

        Vector3 GetHintPosition();

        Vector3 GetProgressBarPosition();

        Vector3 GetPosition();
    }
}
