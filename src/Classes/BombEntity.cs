/*
 * Timed bomb that counts down restoretime seconds from its level config while it is running,
 * unpaused and at level 0. During the countdown it shows progress on a simple bar and loops a
 * timer sound. When the countdown reaches zero it levels up to the next state child, plays an
 * explosion and reloads config for the new level. A bomb that starts out not running waits for its
 * trigger object's task to complete. Ordering or working its task pauses the timer and sound, and
 * cancelling the task resumes them.
 */
namespace GartaLin.Classes {
	using UniRx;

	public class BombEntity : ResourceMapEntity {
		
		public UnityEngine.Animator animator;

		public string sound = "bomb_timer_1";

		public bool isRunning = true;

		public int level;

		public string fxRestore;

		public UnityEngine.GameObject trigger;

		private float timeout;

		private float maxTimeout;

		private bool isPaused;

		private GartaLin.Components.AudioPoolable bombSound;

		protected UnityEngine.Transform[] stateTransforms;

		private EquipmentService equipmentService;

		public BombEntity () {}

		public override void Awake () {
			base.Awake();
			deactivateOnFinished = true;
			// The looping sound starts here only if isRunning was set beforehand; otherwise
			// StartRun starts it.
			if (isRunning) {
				bombSound = GartaLin.Services.SoundManager.GetInstance().PlaySound(sound, true, -1f);
			}
		}

		public override void KernelLoaded () {
			base.KernelLoaded();
			InitializeStates();
			OnLevelInitialize();
			if (isRunning) {
				Publish(new GartaLin.Services.ShowSimplebarCmd() { target = this });
			}
			UpdateSimpleBar();
			this.OnEvent<EventTaskCompleted>().Subscribe(x => {
				if (x.target.GetGameObject() == trigger) {
					UnityEngine.Debug.Log("Start bomb running");
					StartRun();
				}
			});
			equipmentService = uFrame.Kernel.uFrameKernel.Container.Resolve<EquipmentService>();
		}

		public void StartRun () {
			// Repeated calls do nothing once the bomb runs, so a second trigger completion does
			// not restart the sound.
			if (!isRunning) {
				if (animator != null) {
					animator.SetTrigger("start");
					animator.speed = 1f;
				}
				isRunning = true;
				bombSound = GartaLin.Services.SoundManager.GetInstance().PlaySound(sound, true, -1f);
				Publish(new GartaLin.Services.ShowSimplebarCmd() { target = this });
			}
		}

		public virtual void OnLevelInitialize () {
			SetState(level);
		}

		public virtual void SetState (int idx) {
			for (int i = 0; i < stateTransforms.Length; i++) {
				stateTransforms[i].gameObject.SetActive(i == idx);
			}
		}

		public virtual void InitializeStates () {
			System.Collections.Generic.List<UnityEngine.Transform> states = new System.Collections.Generic.List<UnityEngine.Transform>();
			// Every direct child is treated as a state and hidden; SetState turns on the one
			// matching the level.
			for (int i = 0; i < transform.childCount; i++) {
				UnityEngine.Transform child = transform.GetChild(i);
				states.Add(child);
				states[i].gameObject.SetActive(false);
			}
			stateTransforms = states.ToArray();
		}

		public void ResetConfig () {
			_config = null;
		}

		public virtual void OnLevelIncrease () {
			SetState(level);
		}

		public virtual void LevelUp () {
			level++;
			OnLevelIncrease();
			ResetConfig();
			// Loading the new level's config resets timeout, but the countdown only runs at level
			// 0, so it does not start again.
			LoadConfig();
		}

		public override void LoadConfig () {
			base.LoadConfig();
			timeout = config.GetInt("restoretime", 0);
			maxTimeout = timeout;
		}

		public override void OnUpdate () {
			base.OnUpdate();
			if (!isPaused && isRunning && level == 0 && timeout > 0f) {
				// With SLOW_BOMBS equipped time runs at half speed, so a restoretime of 10 s lasts
				// 20 s.
				timeout -= equipmentService != null && equipmentService.GetCurrentEquipment() == EquipmentService.eEquipmentType.SLOW_BOMBS ? UnityEngine.Time.deltaTime / 2f : UnityEngine.Time.deltaTime;
				if (timeout <= 0f) {
					if (bombSound != null) {
						bombSound.Stop();
					}
					Publish(new GartaLin.Services.HideSimplebarCmd() { target = this });
					LevelUp();
					GartaLin.Services.SoundManager.GetInstance().PlaySound("explosion_3", false, -1f);
					if (!string.IsNullOrEmpty(fxRestore)) {
						Publish(new GartaLin.Services.PlayFXCmd() { fxName = fxRestore, position = GetFXPosition(), owner = this });
					}
					CheckInputEnter();
				} else {
					UpdateSimpleBar();
				}
			}
		}

		public override string GetConfigKey (int overrideLevel = -1) {
			// Same key scheme as the buildings: id, two underscores, level, unless overrideLevel
			// is zero or more.
			return id + "__" + (overrideLevel < 0 ? level : overrideLevel);
		}

		private void UpdateSimpleBar () {
			// Remaining fraction of the countdown: 30 s left of 60 gives 0.5.
			Publish(new GartaLin.Services.ProgressSimplebarCmd() { target = this, progress = timeout / maxTimeout });
		}

		public override void OnTaskStatus (Task.eTaskStatus taskStatus) {
			base.OnTaskStatus(taskStatus);
			if (level == 0) {
				// PENDING and ORDERED hide the bar and CANCELLED shows and refreshes it. Any
				// status other than CANCELLED pauses the timer and sound, and only CANCELLED
				// resumes them.
				if (taskStatus == Task.eTaskStatus.PENDING || taskStatus == Task.eTaskStatus.ORDERED) {
					Publish(new GartaLin.Services.HideSimplebarCmd() { target = this });
				} else if (taskStatus == Task.eTaskStatus.CANCELLED) {
					Publish(new GartaLin.Services.ShowSimplebarCmd() { target = this });
					UpdateSimpleBar();
				}
				if (taskStatus != Task.eTaskStatus.CANCELLED) {
					if (bombSound != null) {
						bombSound.Pause();
					}
					Pause(true);
				} else {
					if (bombSound != null) {
						bombSound.Continue();
					}
					Pause(false);
				}
			}
		}

		public void Pause (bool toggle) {
			if (animator != null) {
				// Speed 0 freezes the animation alongside the paused countdown.
				animator.speed = toggle ? 0f : 1f;
			}
			isPaused = toggle;
		}

		public override void OnTaskFinished () {
			base.OnTaskFinished();
			if (bombSound != null) {
				bombSound.Stop();
			}
		}

		protected override void OnDestroy () {
			base.OnDestroy();
			// Stops the looping timer sound along with the object.
			if (bombSound != null) {
				bombSound.Stop();
			}
		}
	}
}
