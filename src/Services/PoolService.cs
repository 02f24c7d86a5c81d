/*
 * Wraps a PoolManager of Entity objects for the other services. Prefabs are registered with an
 * optional warm-up count and then fetched and released by name. New instances are cloned from the
 * registered original. On scene unload, the pools are cleared and every holder object created by
 * Register is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaLin;
using GartaLin.Classes.Pool;
using UnityEngine;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class PoolService : SystemServiceMonoBehavior {   
        public PoolManager<Entity> poolManager;
        /// <summary>
        /// Holder objects made by Register, destroyed and forgotten in Unload.
        /// </summary>
        public List<GameObject> createdGameObjects;

        public override void Setup()
        {
			base.Setup();
			// The populate and destroy callbacks tell the manager how to clone an Entity and how
			// to dispose of one.
			poolManager = new PoolManager<Entity>(x => PopulateFunction(x), x => DestroyFunction(x));
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe((x)=>Unload());
        }

        public void Unload()
        {
            poolManager.Clear();
            foreach (var go in createdGameObjects)
            {
                GameObject.Destroy(go);
            }
            createdGameObjects.Clear();
        }

		void DestroyFunction(Entity entity)
		{
			GameObject.Destroy(entity.gameObject);
		}

        Entity PopulateFunction(Entity original)
        {
            var go = GameObject.Instantiate(original.gameObject);
            go.name = original.name;
            // Clones keep the original's name without Unity's clone suffix, so name lookups still
            // match. A clone whose original has no parent goes under this service's child of the
            // same name. When no such child exists, Find returns null and the clone stays at the
            // scene root.
            go.transform.SetParent(original.transform.parent == null?transform.Find(go.name) : original.transform.parent);
            return go.GetComponent<Entity>();
        }

		public void Register(Entity entity, int warmUpCount = 0)
		{
            // Makes a holder named after the entity's pool name under this service, then creates
            // the pool and optionally fills it in advance.
            var poolGo = new GameObject(entity.GetPoolName());
            poolGo.transform.parent = this.transform;
            var pooler = poolManager.Create(entity);
            if (warmUpCount > 0)
            {
                pooler.Warmup(warmUpCount);
            }
            createdGameObjects.Add(poolGo);
        }


        public Entity Fetch(string name)
        {
            return poolManager.Fetch(name);
        }
        public void Release(Entity entity)
        {
            poolManager.Release(entity);
        }
    	public bool Contains(string name)
		{
			return poolManager.Contains(name);
		}
    }

}
