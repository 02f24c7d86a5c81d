using UnityEngine;
using Invert.Data;
using uFrame.IOC;
using uFrame.Kernel;
using uFrame.MVVM;
using UniRx;

namespace GartaLin.Services
{
    public class PushPointsEvent
    {

        public float points;
    }
}
