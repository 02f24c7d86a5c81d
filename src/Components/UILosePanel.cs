/*
 * Runs the lose panel, which starts hidden, fades in on Show and takes over input until it is
 * closed. KernelLoaded resolves InputService, and Show pushes the "ui-start-panel" input context.
 * Hide pops that context, and pressing the matching input in Update calls Hide.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UILosePanel : BaseWindow
    {
        InputService inputService;
        public override void Awake()
        {
            base.Awake();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            inputService = uFrameKernel.Container.Resolve<InputService>();

            // Hidden only after the service is resolved, so the panel exists long enough to get
            // the kernel callback.
            gameObject.SetActive(false);
        }

        public override void Show()
        {
            gameObject.SetActive(true);

            // Starts transparent, and iTween raises alpha to 1 over 0.2 s through the
            // OnAlphaUpdate message.
            group.alpha = 0;

            iTween.ValueTo(gameObject, iTween.Hash("from", 0,
                                    "to", 1,
                                    "onupdate", "OnAlphaUpdate",
                                    "time", 0.2f));

            group.interactable = true;
            group.blocksRaycasts = true;

            // Matched by the Pop in Hide, so each Show needs exactly one Hide to keep the input
            // stack balanced.
            inputService.Push("ui-start-panel");
        }

        public override void Hide()
        {
            base.Hide();
            inputService.Pop();
        }

        public void Update()
        {
            // Checked every frame, and only after the kernel has loaded and the service has been
            // resolved.
            if (uFrameKernel.IsKernelLoaded && inputService != null && inputService.GetInputDown("ui-start-panel", eInputType.NORMAL))
            {
                Hide();
            }
        }
    }
}
