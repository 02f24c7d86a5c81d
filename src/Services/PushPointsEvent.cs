/*
 * Plain data message carrying a float points amount.
 */
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class PushPointsEvent
    {

        public float points;
    }
}
