using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    // Something OutlineHintService draws an outline under (OutlineHintEntity); the implementer is a MonoBehaviour.
    public interface IOutlineHintable
    {
        eHintType GetHintType();

        eAvailableStatus IsOutlineAvailable();

        Vector3 GetOutlineHintPosition();

        float GetHintScale();
    }
}
