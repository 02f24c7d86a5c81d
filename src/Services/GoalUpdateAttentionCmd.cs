/*
 * Event payloads with no behaviour. GoalUpdateAttentionCmd and LevelEnd carry nothing, and
 * GoalEventCmd carries an event name and its arguments.
 */
using GartaLin.Classes;
using GartaLin.Classes.Goals;
using GartaLin.Components;
using GartaLin.Interfaces;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Services
{
    public class GoalUpdateAttentionCmd
    {
    }

    public class GoalEventCmd
    {
       public string ev;
       public object[] data;
    }

    public class LevelEnd
    {
        
    }
}
