/*
 * Manages one pooled UpgradeBarEntity per IHintable target. Show, Hide and UpdateProgress are
 * driven by their command events or can be called directly. Each works on the entities list,
 * looked up by target. On scene unload the list is cleared without releasing the bars.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Interfaces;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class UpgradeBarService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public UpgradeBarEntity original;

        private List<UpgradeBarEntity> entities = new List<UpgradeBarEntity>();

        public override void Setup()
        {
            base.Setup();

            poolService.Register(original, 1);

            this.OnEvent<ShowUpgradeBarCmd>().Subscribe(x => Show(x.target));
            this.OnEvent<HideUpgradeBarCmd>().Subscribe(x => Hide(x.target));
            this.OnEvent<ProgressUpgradeBarCmd>().Subscribe(x => UpdateProgress(x.target, x.progress));

            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x => entities.Clear());

            // The original is only a template for the pool, so it is kept inactive after being
            // registered.
            original.gameObject.SetActive(false);
        }

        public void Show(IHintable target)
        {
            // A target that already has a bar is ignored, so repeated Show commands never stack
            // bars.
            if (entities.Exists(x => x.target == target))
                return;

            var entity = poolService.Fetch(original.name) as UpgradeBarEntity;
            entity.SetTarget(target);
            // A newly fetched bar starts at zero progress.
            entity.UpdateProgress(0f);
            entities.Add(entity);
        }

        public void Hide(IHintable target)
        {
            var i = entities.FindIndex(x => x.target == target);
            if (i < 0)
                return;

            poolService.Release(entities[i]);
            entities.RemoveAt(i);
        }

        public void UpdateProgress(IHintable target, float progress)
        {
            // Progress for a target without a bar is ignored.
            var entity = entities.Find(x => x.target == target);
            if (entity != null)
                entity.UpdateProgress(progress);
        }
    }
}
