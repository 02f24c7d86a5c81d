/*
 * Walks a character through Targets one at a time. After reaching each one, it waits until an
 * EventTaskCompleted for one of the Triggers has been counted. Completed triggers increment
 * _currentTriggerCount, and the first step of each leg advances _latestTriggerCount by at most
 * one. Extra triggers therefore carry over to later legs instead of being lost. The steps and the
 * subscription are created when the kernel loads.
 */
using GartaLin;
using GartaLin.Classes.CharacterActions;
using GartaLin.Events;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class CharacterPathFollowerByTrigger : CharacterEntity
    {
        public GameObject[] Targets;
        public GameObject[] Triggers;

        /// <summary>
        /// Number of trigger completions seen so far.
        /// </summary>
        private int _currentTriggerCount;
        /// <summary>
        /// Number of completions already spent on legs. It never passes _currentTriggerCount.
        /// </summary>
        private int _latestTriggerCount;
 
        public override void KernelLoaded()
        {
            base.KernelLoaded();

            // Each gap between consecutive targets needs one trigger. For example, 3 targets
            // require 2 triggers.
            if (Triggers.Length != Targets.Length - 1)
            {
                throw new System.Exception("Triggers count must be equal of targets count - 1");
            }

            for (var i = 0; i < Targets.Length; i++)
            {
                // Spends one pending trigger at the start of each leg. With two triggers done
                // before target 1 is reached, the leg to target 2 spends one and its wait passes
                // immediately.
                brain.PushTask(new CharacterFunctionTask(x =>
                {
                    if (_latestTriggerCount < _currentTriggerCount)
                    {
                        _latestTriggerCount++;
                    }
                }));
                brain.PushTask(new CharacterTaskWaitForPath(Targets[i]));
                brain.PushTask(new CharacterTaskMoveTo(Targets[i]));
                // Passes once more triggers have completed than have been spent.
                brain.PushTask(new CharacterTaskWaitCondition(_ =>
                {
                    return _currentTriggerCount != _latestTriggerCount;
                }));
            }

            this.OnEvent<EventTaskCompleted>().Where(x => System.Array.IndexOf(Triggers, x.target.GetGameObject()) > -1)
                .Subscribe(x =>
                {
                    _currentTriggerCount++;
                });

        }
    }

}
