/*
 * Shows pooled progress bars over IHintable targets in response to show, hide and progress
 * commands. Setup registers the template with the pool, subscribes the handlers and deactivates
 * the template. The entities list holds at most one bar per target. Level end hides every bar and
 * blocks new ones; a scene unload re-enables showing and empties the list without releasing to the
 * pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;
using GartaLin.Interfaces;
using GartaLin.Classes;

namespace GartaLin.Services
{
    public class ShowSimplebarCmd
    {
        public IHintable target;
    }

    public class HideSimplebarCmd
    {
        public IHintable target;
    }

    public class ProgressSimplebarCmd
    {
        public IHintable target;
        public float progress;
    }

    public class SimplebarService : uFrame.Kernel.SystemServiceMonoBehavior
    {
        public override void Setup()
        {
            base.Setup();

            // Registering before any Fetch lets Show fetch by the template's name.
            poolService.Register(original, 1);

            this.OnEvent<ShowSimplebarCmd>()
                .Subscribe(x =>
                {
                    this.Show(x.target);
                });

            this.OnEvent<HideSimplebarCmd>()
                .Subscribe(x =>
                {
                    this.Hide(x.target);
                });

            this.OnEvent<ProgressSimplebarCmd>()
                .Subscribe(x =>
                {
                    this.UpdateProgress(x.target, x.progress);
                });

            this.OnEvent<uFrame.Kernel.SceneLoaderEvent>()
                .Where(x => x.State == uFrame.Kernel.SceneState.Unloaded)
                .Subscribe(x =>
                {
                    // A scene unload drops tracked bars without releasing them and allows showing
                    // again for the next scene.
                    _isShowing = true;
                    entities.Clear();
                });

            this.OnEvent<LevelEnd>()
                .Subscribe(x =>
                {
                    // After a level ends, Show ignores requests until the next scene unload.
                    _isShowing = false;
                    HideAll();
                });

            original.gameObject.SetActive(false);
        }

        [Inject]
        public PoolService poolService;

        public SimplebarEntity original;

        /// <summary>
        /// Active bars, matched to targets by reference equality.
        /// </summary>
        private List<SimplebarEntity> entities = new List<SimplebarEntity>();

        private bool _isShowing = true;

        /// <summary>
        /// Does nothing while blocked or when the target already has a bar; otherwise fetches one,
        /// places it at the target's progress bar position and binds it.
        /// </summary>
        public void Show(IHintable target)
        {
            if (!_isShowing)
                return;
            for (var i = 0; i < entities.Count; i++)
            {
                if (entities[i].target == target)
                {
                    return;
                }
            }
            
            var entity = poolService.Fetch(original.name) as SimplebarEntity;
            entity.transform.position = target.GetProgressBarPosition();
            entity.SetTarget(target);
            entities.Add(entity);
        }

        /// <summary>
        /// Releases the first bar bound to the target; unknown targets are ignored.
        /// </summary>
        public void Hide(IHintable target)
        {
            for (var i = 0; i < entities.Count; i++)
            {
                if (entities[i].target == target)
                {
                    poolService.Release(entities[i]);
                    entities.RemoveAt(i);
                    break;
                }
            }
        }

        public void HideAll()
        {
            // The index never advances: each pass removes the element at 0 until the list is
            // empty.
            for (var i = 0; i < entities.Count;)
            {
                poolService.Release(entities[i]);
                entities.RemoveAt(i);
            }
        }

        /// <summary>
        /// Updates only the first bar bound to the target; no bar means no effect.
        /// </summary>
        public void UpdateProgress(IHintable target, float progress)
        {
            for (var i = 0; i < entities.Count; i++)
            {
                if (entities[i].target == target)
                {
                    entities[i].UpdateProgress(progress);
                    break;
                }
            }
        }
    }
}
