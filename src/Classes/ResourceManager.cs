/*
 * Holds the player's resource count for each type and keeps it in step with the event stream.
 * Level settings reset the counts to the level's start amounts and set the cap. Push and pop
 * commands add and remove, and each change publishes EventResourcesChanged. The cap is the level's
 * maxresources plus AddMaxResourcesCmd amounts, which reset on scene unload. A level without a cap
 * lets counts grow freely. Other code reads counts, checks prices and picks a secret type through
 * the public methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Services;
using GartaLin.Utils;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class ResourceManager : SystemServiceMonoBehavior
    {
        /// <summary>
        /// The types GetSecretResourceType chooses from, in the index order of its weights.
        /// </summary>
        private static readonly Resource.eType[] c_secret_types = { Resource.eType.FOOD, Resource.eType.MATERIALS, Resource.eType.GOLD };

        /// <summary>
        /// The count SetMax gives every type when the level has no cap.
        /// </summary>
        private const int c_max_without_cap = 99;

        [Inject]
        public LevelSettingsService levelSettingsService;

        private Dictionary<Resource.eType, int> resources = new Dictionary<Resource.eType, int>();

        /// <summary>
        /// The level's maxresources; zero or less means no cap, and then addedMax is ignored too.
        /// </summary>
        private int levelMax;

        /// <summary>
        /// The sum of AddMaxResourcesCmd amounts since the last scene unload.
        /// </summary>
        private int addedMax;

        public override void Setup()
        {
            base.Setup();

            OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(x => OnLevelSettingsLoaded());
            OnEvent<PushResourcesCmd>().Subscribe(x => Push(x.resources));
            OnEvent<PopResourcesCmd>().Subscribe(x => Pop(x.resources));
            OnEvent<AddMaxResourcesCmd>().Subscribe(x => addedMax += x.maxResources);
            OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x => addedMax = 0);
            // By the start the level's objects have their costs and paths: announce the counts again for their markers and buttons
            OnEvent<LevelGameStart>().Subscribe(x => { foreach (Resource.eType type in Enum.GetValues(typeof(Resource.eType))) Publish(new EventResourcesChanged() { Type = type, Count = GetCount(type) }); });
        }

        private void OnLevelSettingsLoaded()
        {
            var levelConfig = levelSettingsService != null ? levelSettingsService.levelConfig : null;

            resources.Clear();
            levelMax = levelConfig != null ? levelConfig.GetInt("maxresources", 0) : 0;
            var start = levelConfig != null ? levelConfig.GetResources("resources") : null;
            if (start != null)
            {
                foreach (var resource in start)
                {
                    // A type listed twice in the start list gets the sum of both entries.
                    resources[resource.Type] = GetCount(resource.Type) + resource.Count;
                }
            }

            // Every type is announced, zero counts included, so displays reset for the new level.
            foreach (Resource.eType type in Enum.GetValues(typeof(Resource.eType)))
            {
                Publish(new EventResourcesChanged() { Type = type, Count = GetCount(type) });
            }
        }

        private int GetMax()
        {
            return levelMax > 0 ? levelMax + addedMax : 0;
        }

        private void SetCount(Resource.eType type, int count)
        {
            resources[type] = count;
            Publish(new EventResourcesChanged() { Type = type, Count = count });
        }

        private void Push(Resource[] list)
        {
            if (list == null)
                return;

            foreach (var resource in list)
            {
                var current = GetCount(resource.Type);
                var count = current + resource.Count;
                var max = GetMax();
                if (max > 0 && count > max)
                {
                    // Example: with cap 50, a current count of 45 and a push of 10, the count
                    // becomes 50 and EventMaxResourcesReached is published. A count already above
                    // the cap, such as a larger start amount, is kept rather than cut.
                    count = Math.Max(max, current);
                    Publish(new EventMaxResourcesReached() { type = resource.Type });
                }
                SetCount(resource.Type, count);
            }
        }

        private void Pop(Resource[] list)
        {
            if (list == null)
                return;

            foreach (var resource in list)
            {
                // Counts stop at zero: popping 5 from 3 leaves 0. AlchemyBuilding checks
                // HasResources before it pops.
                SetCount(resource.Type, Math.Max(0, GetCount(resource.Type) - resource.Count));
            }
        }

        public int GetCount(Resource.eType type)
        {
            int count;
            return resources.TryGetValue(type, out count) ? count : 0;
        }

        public Dictionary<Resource.eType, int> GetResources()
        {
            // A copy, so callers cannot change the stored counts through it.
            return new Dictionary<Resource.eType, int>(resources);
        }

        public bool HasResources(Resource[] list)
        {
            if (list == null)
                return true;

            // Entries of one type are summed first: two entries of 3 gold need 6 gold.
            return list.GroupBy(x => x.Type).All(x => GetCount(x.Key) >= x.Sum(r => r.Count));
        }

        public Resource[] GetNotEnoughResources(Resource[] list)
        {
            if (list == null)
                return new Resource[0];

            // Checks each entry on its own, not summed by type as HasResources does.
            return list.Where(x => GetCount(x.Type) < x.Count).Select(x => x.Clone()).ToArray();
        }

        public float GetResourceAmount(Resource.eType type)
        {
            var max = GetMax();
            // The fill ratio against the cap, or 0 without a cap: 30 of 60 gives 0.5.
            return max > 0 ? (float)GetCount(type) / max : 0f;
        }

        public bool IsMaxResource(Resource.eType type)
        {
            var max = GetMax();
            return max > 0 && GetCount(type) >= max;
        }

        public void SetMax()
        {
            // With a cap every type is filled to it; without one, every type gets 99.
            var max = GetMax() > 0 ? GetMax() : c_max_without_cap;
            foreach (Resource.eType type in Enum.GetValues(typeof(Resource.eType)))
            {
                SetCount(type, max);
            }
        }

        public Resource.eType GetSecretResourceType()
        {
            // The weight 1/(1+count) favours scarce types: counts 0, 1 and 3 give 1, 0.5 and 0.25.
            var priorities = c_secret_types.Select(x => 1f / (1 + GetCount(x))).ToArray();
            return c_secret_types[SelectIndexByPriorities(priorities)];
        }

        public static int SelectIndexByPriorities(params float[] priorities)
        {
            return MathfHelper.SelectIndexByPriorities(priorities);
        }
    }
}
