/*
 * After the kernel loads, switches this worker to skin index 1 when the level settings service
 * reports a current level above 10.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Services;

namespace GartaLin.Classes {
    public class WorkerSmallBrotherEntity : WorkerEntity {
        public override void KernelLoaded() {
            base.KernelLoaded();

            var instance = uFrameKernel.Container.Resolve<LevelSettingsService>();
            // A negative current level leaves the default skin untouched.
            if (instance.currentLevel < 0) return;

            if (instance.currentLevel > 10) {
                SetSkinIndex(1);
            }
        }
    }
}
