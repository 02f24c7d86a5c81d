/*
 * Shows a pooled alchemy UI entity beside an AlchemyBuilding when ShowUIAlchemyCmd arrives and
 * returns it to the pool on HideUIAlchemyCmd. Shown entities are kept in a list and matched to
 * their building by reference. Setup registers the prefab with the pool before subscribing, and a
 * scene unload empties the list.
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
    public class ShowUIAlchemyCmd
    {
        public AlchemyBuilding target;
    }

    public class HideUIAlchemyCmd
    {
        public AlchemyBuilding target;
    }


    public class UIAlchemyService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public UIAlchemyEntity original;

        /// <summary>
        /// Entities currently open. Hide releases only the first entry whose target matches.
        /// </summary>
        private List<UIAlchemyEntity> objects = new List<UIAlchemyEntity>();

        public override void Setup()
        {
            base.Setup();

            poolService.Register(original);

            // #601
            this.OnEvent<ShowUIAlchemyCmd>().Subscribe(x =>
            {
                ShowUIAlchemy(x.target);
            });

            this.OnEvent<HideUIAlchemyCmd>().Subscribe(x =>
            {
                HideUIAlchemy(x.target);
            });

            OnEvent<SceneLoaderEvent>().Where(x=>x.State == SceneState.Unloaded).Subscribe(x =>
            {
                // Clears tracking on scene unload without calling Release on the entries.
                objects.Clear();
            });
        }

        void ShowUIAlchemy(AlchemyBuilding target)
        {
            var o = poolService.Fetch(original.name) as UIAlchemyEntity;

            // Placement and target are set before UpdateButtonsAviability, so the refresh sees the
            // building it belongs to.
            o.transform.position = target.GetHintPosition();
            o.target = target;
            o.UpdateButtonsAviability();

            objects.Add(o);
        }

        /// <summary>
        /// Does nothing if the building has no open UI. Breaking after RemoveAt avoids reading the
        /// shifted list.
        /// </summary>
        void HideUIAlchemy(AlchemyBuilding target)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].target == target)
                {
                    poolService.Release(objects[i]);
                    objects.RemoveAt(i);

                    break;
                }
            }
        }
    }
}
