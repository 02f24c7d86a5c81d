/*
 * Event payload that flags every effect FXService is tracking for this owner to stop.
 */
using UnityEngine;
namespace GartaLin.Services
{
    public class StopFxCmd
    {
        public Entity owner;
    }
}
