/*
 * Event payload for FXService.Play. A timeout of zero or less skips the countdown.
 */
using UnityEngine;
namespace GartaLin.Services
{
    public class PlayFXCmd
    {
        public Vector3 position;
        public float timeout;
        public string fxName;
        public Entity owner;
    }

}
