/*
 * Command data naming one of four UI element kinds, with a Vector3 result field for a position.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class GetUIPositionCmd
    {
        public eElementType elementType;
        public Vector3 result;

        public enum eElementType
        {
            DAYTIME,
            SPELL,
            LEVELTIME,
            SCORE
        }
    }
}
