/*
 * Shows short text labels that float upward, using pooled copies of one prefab. For each
 * ShowFloatText event an entity is fetched by the prefab's name, given its text, a unit scale and
 * a position, and moved up by iTween. When the tween finishes, iTween calls
 * OnCompleteAnimationText by name, which unlists the entity and releases it. HideAll stops the
 * tweens and releases every entity at once. On scene unload the list is only cleared and no entity
 * is released.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using uFrame.IOC;
using System;
using UniRx;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Services
{
    public class FloatTextVisualizer : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public FloatTextEntity original;

        private List<FloatTextEntity> entities = new List<FloatTextEntity>();

        public override void Setup()
        {
            base.Setup();
            poolService.Register(original, 1);

            this.OnEvent<ShowFloatText>().Subscribe(x =>
            {
                ShowResources(x.text, x.position);
            });
            
            this.OnEvent<SceneLoaderEvent>()
                .Where(x=>x.State == SceneState.Unloaded)
                .Subscribe(x =>
                {
                    entities.Clear();
                });
        }

        public void ShowResources(string text, Vector3 position)
        {
            FloatTextEntity entity = poolService.Fetch(original.name) as FloatTextEntity;
            // i stays 0, so the tween has no delay and moves the label up by 0.5 over 2 seconds.
            int i = 0;
    
            entity.Setup(text);

            entity.GetComponent<RectTransform>().localScale = Vector3.one;

            entity.GetComponent<RectTransform>().position = position;

            iTween.MoveAdd(entity.gameObject, iTween.Hash(
                "delay", i * 0.2f,
                "y", 0.5f + i * 0.2f,
                "time", 2f,
                "oncompletetarget", this.gameObject,
                "oncomplete", "OnCompleteAnimationText",
                "oncompleteparams", entity
            ));

            entities.Add(entity);
        }

        public void HideAll()
        {
            // The loop runs backwards because OnCompleteAnimationText removes the current entry
            // from entities.
            for (int i = entities.Count - 1; i >= 0; i--)
            {
                iTween.Stop(entities[i].gameObject);
                OnCompleteAnimationText(entities[i]);
            }
        }

        /// <summary>
        /// iTween finds this method by its name through the "oncomplete" string, so it has to stay
        /// public and keep this name.
        /// </summary>
        public void OnCompleteAnimationText(object entity)
        {
            entities.Remove(entity as FloatTextEntity);
            poolService.Release(entity as FloatTextEntity);
        }
    }
}
