/*
 * Pooled marker that follows a hintable target: fetching it from the pool activates its object,
 * releasing it deactivates it, and SetTarget moves it to the target's progress bar position.
 */
namespace GartaLin.Classes {
	public class AttentionEntity : Entity {
		
		public GartaLin.Interfaces.IHintable target;

		public AttentionEntity () {}

		public override void Awake () {
			base.Awake();
		}

		public override void OnPoolRelease () {
			base.OnPoolRelease();
			gameObject.SetActive(false);
		}

		public override void OnPoolFetch () {
			base.OnPoolFetch();
			gameObject.SetActive(true);
		}

		public void SetTarget (GartaLin.Interfaces.IHintable target) {
			this.target = target;
			transform.position = target.GetProgressBarPosition();
		}
	}
}
