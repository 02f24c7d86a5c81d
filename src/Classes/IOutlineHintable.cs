/*
 * Lets an object report its outline hint's type, availability, position and scale.
 */
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public interface IOutlineHintable
    {
        eHintType GetHintType();

        eAvailableStatus IsOutlineAvailable();

        Vector3 GetOutlineHintPosition();

        float GetHintScale();
    }
}
