/*
 * Keeps at most one pooled outline marker per IOutlineHintable target. Markers are shown and
 * hidden through ShowOutlineHintCmd and HideOutlineHintCmd. Every live marker redraws its sprite
 * when the path, resources or tasks change. A marker follows its target when EventObjectMoved
 * names that target. The list of markers is dropped when a scene unloads, at the same time
 * PoolService clears its pools.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaLin;
using GartaLin.Classes;
using UnityEngine;
using uFrame.Kernel;
using uFrame.IOC;
using GartaLin.Events;
using UniRx;

namespace GartaLin.Services
{
    public class ShowOutlineHintCmd
    {
        public IOutlineHintable target;
        public bool dynamic;
    }
    public class HideOutlineHintCmd
    {
        public IOutlineHintable target;
    }
    public class OutlineHintService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public OutlineHintEntity original;
        /// <summary>
        /// Live markers, with at most one per target; Show and Hide depend on this when they match
        /// by target.
        /// </summary>
        List<OutlineHintEntity> entities = new List<OutlineHintEntity>();

        public override void Setup()
        {
            base.Setup();
            // The pool is keyed by the original's name, which Show later passes to Fetch. One
            // instance is created in advance.
            poolService.Register(original, 1);
            this.OnEvent<ShowOutlineHintCmd>().Subscribe((x) => Show(x.target, x.dynamic));
            this.OnEvent<HideOutlineHintCmd>().Subscribe((x) => Hide(x.target));
            // Only the list is cleared here; the marker objects belong to the pool, which is
            // emptied on the same unload event.
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe((x) => entities.Clear());
            this.OnEvent<EventPathChanged>().Subscribe((x) =>
            {
                foreach(var outline in entities)
                {
                    outline.UpdateSprite();
                }
            });
            this.OnEvent<EventResourcesChanged>().Subscribe((x) => {
                foreach (var outline in entities)
                {
                    outline.UpdateSprite();
                }
            });
            this.OnEvent<EventTaskCancelled>().Subscribe((x) => {
                foreach (var outline in entities)
                {
                    outline.UpdateSprite();
                }
            });
            this.OnEvent<EventTaskCompleted>().Subscribe((x) => {
                foreach (var outline in entities)
                {
                    outline.UpdateSprite();
                }
            });
            this.OnEvent<EventTaskCreated>().Subscribe((x) => {
                foreach (var outline in entities)
                {
                    outline.UpdateSprite();
                }
            });
            // Moves the marker for the moved target only, using the same z offset that Show
            // applies.
            this.OnEvent<EventObjectMoved>().Subscribe((x) => {
                foreach (var outline in entities)
                {
                    if (outline.target == x.target)
                    {
                        outline.transform.position = x.target.GetOutlineHintPosition() + Vector3.forward * 10;
                    }
                }
            });
            // The template is hidden after registering, so only fetched copies appear in the
            // scene.
            original.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns early for NONE hint types and for targets that already have a marker, so
        /// repeated show commands do not stack markers.
        /// </summary>
        void Show(IOutlineHintable target, bool dynamic = false)
        {
            if (target.GetHintType() == eHintType.NONE) return;
            for (int i = 0; i < entities.Count; ++i)
            {
                if (entities[i].target == target)
                {
                    return;
                }
            }
            var outline = poolService.Fetch(original.name) as OutlineHintEntity;
            outline.transform.localScale = Vector3.one * target.GetHintScale();
            // The marker sits 10 units further along z than the target's hint position.
            outline.transform.position = target.GetOutlineHintPosition() + Vector3.forward * 10;
            outline.SetTarget(target, dynamic);
            entities.Add(outline);
            
        }

        /// <summary>
        /// Releases the first match back to the pool and stops; Show guarantees there is no second
        /// one.
        /// </summary>
        void Hide(IOutlineHintable target)
        {
            for (int i = 0; i < entities.Count; ++i)
            {
                if (entities[i].target == target)
                {
                    poolService.Release(entities[i]);
                    entities.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
