/*
 * Keeps an enemy hidden and unhittable until something triggers it, then plays its optional sound
 * and effect, announces the appearance and reveals it after showDelay seconds. Once the path is
 * loaded it looks up the waypoint attached to this object. The first non-null linked object other
 * than itself becomes the trigger, and that object's task completion starts the reveal. With no
 * such link it reveals at level game start instead, and with no attached waypoint it is never
 * revealed.
 */
namespace GartaLin.Classes {
	using UniRx;

	public class AppearEnemy : ResourceMapEntity {
		
		private UnityEngine.Collider2D _collider;

		private UnityEngine.SpriteRenderer _renderer;

		public string AppearFX;

		public string AppearSound;

		public float showDelay;

		public AppearEnemy () {}

		public override void Awake () {
			base.Awake();
			_renderer = GetComponent<UnityEngine.SpriteRenderer>();
			_renderer.enabled = false;
			_collider = GetComponent<UnityEngine.Collider2D>();
			_collider.enabled = false;
			this.OnEvent<EventPathLoaded>().Subscribe(x => {
				PathPoint wayPoint = uFrame.Kernel.uFrameKernel.Container.Resolve<PathService>().GetAttachedWayPoint(gameObject);
				if (wayPoint != null) {
					bool hasTrigger = false;
					foreach (UnityEngine.GameObject link in wayPoint.objectLinks) {
						if (link != null && link != gameObject) {
							InitializeTrigger(link);
							hasTrigger = true;
							break;
						}
					}
					if (!hasTrigger) {
						this.OnEvent<GartaLin.Services.LevelGameStart>().Subscribe(_ => {
							StartCoroutine(_Show());
						});
					}
				}
			});
		}

		private void InitializeTrigger (UnityEngine.GameObject go) {
			this.OnEvent<EventTaskCompleted>().Subscribe(x => {
				if (x.target.GetGameObject() == go) {
					StartCoroutine(_Show());
				}
			});
		}

		private System.Collections.IEnumerator _Show () {
			if (!string.IsNullOrEmpty(AppearSound)) {
				GartaLin.Services.SoundManager.GetInstance().PlaySound(AppearSound, false, -1f);
			}
			if (!string.IsNullOrEmpty(AppearFX)) {
				Publish(new GartaLin.Services.PlayFXCmd() { fxName = AppearFX, position = transform.position });
			}
			Publish(new AppearEnemyShowEvent() { delay = showDelay });
			// The renderer and collider turn on only after the delay, so the enemy can't be seen
			// or hit while the appear effect plays.
			yield return new UnityEngine.WaitForSeconds(showDelay);
			_renderer.enabled = true;
			_collider.enabled = true;
		}
	}
}
