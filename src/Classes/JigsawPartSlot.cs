/*
 * Child of a piece marking where slotObject, a neighbouring piece, must sit for the two to join.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class JigsawPartSlot : MonoBehaviour
    {
        public JigsawPart slotObject;
    }
}
