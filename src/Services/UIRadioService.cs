/*
 * Shows a pooled UIRadioEntity at a RadioTower's hint position when ShowUIRadioCmd arrives, and
 * releases it when HideUIRadioCmd arrives. The shown entities are tracked in objects so Hide can
 * find them by target. On scene unload the list is cleared without releasing the entities.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class UIRadioService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public UIRadioEntity original;

        private List<UIRadioEntity> objects = new List<UIRadioEntity>();

        public override void Setup()
        {
            base.Setup();

            poolService.Register(original);

            this.OnEvent<ShowUIRadioCmd>().Subscribe(x => ShowUIRadio(x.target));
            this.OnEvent<HideUIRadioCmd>().Subscribe(x => HideUIRadio(x.target));

            OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x => objects.Clear());
        }

        void ShowUIRadio(RadioTower target)
        {
            // Fetches by the name of the prefab registered in Setup. Showing the same tower twice
            // adds two entries, and each Hide releases only the first match.
            var o = poolService.Fetch(original.name) as UIRadioEntity;

            o.transform.position = target.GetHintPosition();
            o.target = target;

            objects.Add(o);
        }

        void HideUIRadio(RadioTower target)
        {
            // Hiding a tower that has no hint does nothing.
            var i = objects.FindIndex(x => x.target == target);
            if (i < 0)
                return;

            poolService.Release(objects[i]);
            objects.RemoveAt(i);
        }
    }
}
