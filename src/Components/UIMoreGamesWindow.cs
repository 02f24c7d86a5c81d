/*
 * Fills a fixed set of link buttons from the promo service's game list, then shows the window.
 */
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Components
{
    public class UIMoreGamesWindow : BaseWindow
    {
        public static UIMoreGamesWindow instance;
        public UIGameLinkButton[] buttons;
        public override void Awake()
        {
            base.Awake();
            instance = this;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// If the promo service is missing or not ready, the window stays hidden. With 4 buttons
        /// and 2 definitions, buttons 0 and 1 get a texture and link, and 2 and 3 are hidden.
        /// </summary>
        public override void Show()
        {
            if (PromoService.instance != null && PromoService.instance.isReady)
            {
                var definitions = PromoService.instance.gameDefinitions;
                for (int b = 0; b < buttons.Length; b++)
                {
                    if (b < definitions.Length)
                    {
                        buttons[b].gameObject.SetActive(true);
                        buttons[b].SetupTexture(definitions[b].loadedTexture);
                        buttons[b].url = definitions[b].link;

                    }
                    else
                    {
                        buttons[b].gameObject.SetActive(false);
                    }

                }
                base.Show();
            }
        }




    }
}
