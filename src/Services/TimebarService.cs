/*
 * Puts a pooled progress-bar entity over task targets in response to bus commands. ShowTimeBarCmd
 * fetches an entity from the pool, places it at the target's progress-bar position and records it
 * in a list. UpdateTimebarProgressCmd and HideTimeBarCmd find an entity in that list by target. A
 * scene unload empties the list. Setup must run before any command arrives, because it registers
 * the prefab with the pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using uFrame.Kernel;
using uFrame.IOC;
using UniRx;
using System;
using GartaLin.Interfaces;
using GartaLin.Classes;
using GartaLin.Services;

namespace GartaLin.Services
{
    public class ShowTimeBarCmd
    {
        public ITaskTarget target;
    }

    public class HideTimeBarCmd
    {
        public ITaskTarget target;
    }

    public class UpdateTimebarProgressCmd
    {
        public ITaskTarget target;
        public float progress;
    }

    public class TimebarService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        /// <summary>
        /// Prefab registered with the pool in Setup. Its name is the key that ShowMarker fetches
        /// by.
        /// </summary>
        public TimebarEntity original;

        /// <summary>
        /// Entities currently shown, each paired with its target. Lookups scan this list in order,
        /// so only the first entry for a target is updated or hidden.
        /// </summary>
        private List<TimebarEntity> objects = new List<TimebarEntity>();

        public override void Setup ()
        {
            base.Setup ();

            // Registration has to come before the subscriptions, since any Show command fetches by
            // original.name.
            poolService.Register (original);

            // #601
            this.OnEvent<ShowTimeBarCmd> ().Subscribe (x => {
                ShowMarker (x.target);
            });

            this.OnEvent<HideTimeBarCmd> ().Subscribe (x => {
                HideMarker (x.target);
            });

            this.OnEvent<UpdateTimebarProgressCmd> ().Subscribe (x => {
                UpdateProgress (x.target, x.progress);
            });

            OnEvent<SceneLoaderEvent> ().Where (x=>x.State == SceneState.Unloaded).Subscribe (x =>
            {
                // The list is only cleared here, and the entities are not passed to Release, so
                // targets from the old scene no longer match any entry.
                objects.Clear();
            });
        }

        /// <summary>
        /// Forwards the progress to the first entity tracking this target. A target with no shown
        /// bar is silently ignored.
        /// </summary>
        void UpdateProgress (ITaskTarget target, float progress)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects [i].target == target)
                {
                    objects [i].UpdateProgress (progress);

                    break;
                }
            }
        }

        /// <summary>
        /// Nothing checks for an existing bar, so two Show commands for one target leave two
        /// entries. Hide then removes only the first of them.
        /// </summary>
        void ShowMarker(ITaskTarget target)
        {
            var o = poolService.Fetch (original.name) as TimebarEntity;

            // The position is read once, here, so the bar does not follow a target that moves
            // afterwards.
            o.transform.position = target.GetProgressBarPosition();
            o.target = target;

            objects.Add (o);
        }

        void HideMarker(ITaskTarget target)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].target == target)
                {
                    // The entity goes back to the pool before it is removed from the list. The
                    // loop breaks right after RemoveAt, so the shifted indices are never read.
                    poolService.Release (objects [i]);
                    objects.RemoveAt (i);

                    break;
                }
            }
        }
    }
}
