/*
 * Enemy map entity that plays random idle animations, and while its task runs, plays action sounds
 * and fades out its sprites. The idle interval is drawn between the config values
 * enemy.idletimeoutmin and enemy.idletimeoutmax (defaults 5 and 15 seconds) on each LoadConfig and
 * after every idle. OnTaskStatus records the status that Update checks for the sounds.
 */
namespace GartaLin.Classes {
	public class BaseEnemy : ResourceMapEntity {
		
		private float idleTimeout;

		private float idleTimeoutMin;

		private float idleTimeoutMax;

		public int idleCount = 2;

		private float time;

		protected UnityEngine.Animator animator;

		public string[] onActionSounds;

		public bool isNeedSword;

		private Task.eTaskStatus currentStatus;

		public bool FadeOut = true;

		public BaseEnemy () {}

		public override void Awake () {
			base.Awake();
			animator = GetComponent<UnityEngine.Animator>();
		}

		public override void LoadConfig () {
			base.LoadConfig();
			idleTimeoutMin = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("enemy.idletimeoutmin", 5f);
			idleTimeoutMax = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("enemy.idletimeoutmax", 15f);
			ResetIdleTimeout();
		}

		public void ResetIdleTimeout () {
			idleTimeout = UnityEngine.Random.Range(idleTimeoutMin, idleTimeoutMax);
		}

		public override void Update () {
			base.Update();
			// The countdown runs only while positive; if the drawn timeout is zero or less, idles
			// stop until the next LoadConfig.
			if (idleTimeout > 0f) {
				idleTimeout -= UnityEngine.Time.deltaTime;
				if (idleTimeout <= 0f) {
					ResetIdleTimeout();
					RunIdle();
				}
			}
			if (currentStatus == Task.eTaskStatus.RUNNING) {
				// time starts at zero, so the first sound plays on the first running frame; after
				// that, sounds play at least 0.6 s apart.
				time -= UnityEngine.Time.deltaTime;
				if (time < 0f) {
					time = 0.6f;
					if (onActionSounds != null && onActionSounds.Length != 0) {
						GartaLin.Services.SoundManager.GetInstance().PlaySound(transform.position, onActionSounds[UnityEngine.Random.Range(0, onActionSounds.Length)], false, -1f);
					}
				}
			}
		}

		public override void OnTaskStatus (Task.eTaskStatus taskStatus) {
			base.OnTaskStatus(taskStatus);
			if (taskStatus == Task.eTaskStatus.RUNNING && FadeOut) {
				StartCoroutine(FadeOutSprites(spriteRenderers));
			}
			currentStatus = taskStatus;
		}

		private System.Collections.IEnumerator FadeOutSprites (UnityEngine.SpriteRenderer[] renderers) {
			// Sets every renderer to white with alpha falling from 1 to 0 over about one second,
			// skipping null entries.
			float t = 1f;
			while (t > 0f) {
				t -= UnityEngine.Time.deltaTime;
				t = UnityEngine.Mathf.Clamp01(t);
				for (int i = 0; i < renderers.Length; i++) {
					if (renderers[i] != null) {
						renderers[i].color = new UnityEngine.Color(1f, 1f, 1f, t);
					}
				}
				yield return null;
			}
		}

		public void RunIdle () {
			if (idleCount > 0 && animator != null) {
				// The integer Range excludes its upper bound, so idle_idx is 0 or 1 when idleCount
				// is 2.
				animator.SetFloat("idle_idx", UnityEngine.Random.Range(0, idleCount));
				animator.SetTrigger("idle");
			}
		}
	}
}
