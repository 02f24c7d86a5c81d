/*
 * Shows floating resource labels for each ShowFloatResources event. It fetches pooled
 * FloatResourceEntity copies, places each at the given position, plays a resource FX there, and
 * tweens it upward with a stagger. When its tween finishes, iTween calls OnCompleteAnimation,
 * which returns the entity to the pool. The entities list holds the labels still in flight, so
 * HideAll can stop and release them. The list is cleared when a scene unloads.
 */
using System.Collections.Generic;
using System.Linq;
using GartaLin;
using GartaLin.Classes;
using UnityEngine;
using UnityEngine.UI;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;
namespace GartaLin.Services
{
    public class ShowFloatResources
    {
        public Resource[] resources;
        public Vector3 position;
        /// <summary>
        /// Default label colour, overridable per event; prefix defaults to empty.
        /// </summary>
        public Color color = new Color(1, 1, 0.4862745f, 1);
        public string prefix = string.Empty;
    }

    public class FloatResourceVisualizer : SystemServiceMonoBehavior
    {
        [Inject] public PoolService poolService;
        public FloatResourceEntity original;

        List<FloatResourceEntity> entities = new List<FloatResourceEntity>();

        public FloatResourceVisualizer()
        {

        }

        public override void Setup()
        {
            base.Setup();
            // Registers the template with the pool; ShowResources later fetches copies by
            // original.name.
            poolService.Register(original, 5);
            OnEvent<ShowFloatResources>().Subscribe(x =>
            {
                ShowResources(x.resources, x.position, x.color, x.prefix);
            });

            OnEvent<SceneLoaderEvent>().Where(x=>x.State == SceneState.Unloaded).Subscribe(x =>
            {
                entities.Clear();
            });
        }

        public void ShowResources(Resource[] resources, Vector3 position, Color color, string prefix)
        {
            for (int i = 0; i < resources.Length; i++)
            {
                var entity = poolService.Fetch(original.name) as FloatResourceEntity;
                entity.Setup(resources[i], color, prefix);
                entity.GetComponent<RectTransform>().localScale = Vector3.one;
                entity.GetComponent<RectTransform>().position = position;
                
                // Published once per resource, all at the same position.
                Publish(new PlayFXCmd()
                {
                    position = position,
                    fxName = "fx-resource-development"
                });
                

                // Staggers the labels: with 3 resources, i=0 starts at once and rises 2 units, i=1
                // starts after 0.3 s and rises 1.5, and i=2 starts after 0.6 s and rises 1.0.
                var rev = resources.Length - i - 1;

                // "oncomplete" calls OnCompleteAnimation by name on this gameObject with the
                // entity as its argument, so that method must stay public and keep its name.
                iTween.MoveAdd(entity.gameObject, iTween.Hash(
                    "delay", i * 0.3f,
                    "y", 1f + rev * 0.5f,
                    "time", 2f,
                    "oncompletetarget", gameObject,
                    "oncomplete", "OnCompleteAnimation",
                    "oncompleteparams", entity
                    ));

                entities.Add(entity);
            }
        }

        public void HideAll()
        {
            // Iterates backwards because OnCompleteAnimation removes each entity from this list.
            for (int i = entities.Count - 1; i >= 0; i--)
            {
                iTween.Stop(entities[i].gameObject);
                OnCompleteAnimation(entities[i]);
            }
        }

        public void OnCompleteAnimation(object entity)
        {
            entities.Remove(entity as FloatResourceEntity);
            poolService.Release(entity as FloatResourceEntity);
        }
    }
}
