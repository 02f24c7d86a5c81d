/*
 * Event data holding a world position and the text of a floating label.
 */
using GartaLin.Classes;
using UnityEngine;
using UnityEngine.UI;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class ShowFloatText
    {
        public Vector3 position;
        public string text;
    }
}
