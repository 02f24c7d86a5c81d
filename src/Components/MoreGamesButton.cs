/*
 * Keeps the more-games button invisible and unclickable until promo content is ready; Start shows
 * it at once if the promo service is already ready, and PromoInit can show it later. Clicking
 * opens the more-games window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GartaLin.Components
{
	public class MoreGamesButton : MonoBehaviour {

		public CanvasGroup group;

		void Awake () {
			Hide();
		}

		// Use this for initialization
		void Start () {
			if (PromoService.instance != null && PromoService.instance.isReady) {
				PromoInit();
			}
			GetComponent<Button>().onClick.AddListener(OnButtonClick);
		}

		void OnButtonClick () {
			UIMoreGamesWindow.instance.Show();
		}

		public void PromoInit () {
			Show();
		}

		void Hide () {
			group.alpha = 0;
			group.blocksRaycasts = false;
			group.interactable = false;
		}

		void Show () {
			group.alpha = 1;
			group.blocksRaycasts = true;
			group.interactable = true;
		}
	}
}
