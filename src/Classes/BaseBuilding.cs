/*
 * Resource-driven building that is built and then upgraded level by level, with level 0 meaning
 * unbuilt. Each OnTaskFinished calls LevelUp, which shows the child for the new level, reloads
 * config under the new level key, refreshes the markers and fades the level stars in and out. A
 * click pushes the task, takes the price and remembers it, then starts a 3-second countdown in
 * OnUpdate that ends in SimulateTaskComplete; a later click cancels the upgrade and refunds the
 * price. Resource and path changes refresh the build or upgrade markers and can send
 * BUILDING_AVAILABLE to the state machine once.
 */
namespace GartaLin.Classes {
	using UniRx;

	public class BaseBuilding : ResourceMapEntity {
		
		/// <summary>
		/// Sprite shown on level up; its children are the star sprites, which the animation looks
		/// up by the names star1, star2 and so on.
		/// </summary>
		public UnityEngine.SpriteRenderer levelUpdatepriteRenderer;

		public int level;

		/// <summary>
		/// Star renderers keyed by child name; Add throws if two children share a name.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, UnityEngine.SpriteRenderer> starsSpriteRenderers = new System.Collections.Generic.Dictionary<string, UnityEngine.SpriteRenderer>();

		/// <summary>
		/// Starting value only: LoadConfig replaces it from level settings, falling back to 3 when
		/// the id has no entry.
		/// </summary>
		protected int maxLevel = 4;

		/// <summary>
		/// One child per level, filled by InitializeStates; SetState activates only the child whose
		/// index equals the level.
		/// </summary>
		private UnityEngine.Transform[] stateTransforms;

		private UnityEngine.Transform upgradeMarkerEnabled;

		private UnityEngine.Transform upgradeMarkerDisabled;

		private UnityEngine.Transform buildMarkerEnabled;

		private UnityEngine.Transform buildMarkerDisabled;

		/// <summary>
		/// Alternative price for upgrading a built building: one UPGRADE resource, which GetRequire
		/// uses when the player holds it.
		/// </summary>
		private Resource[] toolboxUpgradePrice = new Resource[] { new Resource(Resource.eType.UPGRADE, 1) };

		public string buildSound;

		public string upSound;

		/// <summary>
		/// Set once BUILDING_AVAILABLE is sent and never cleared here, so that event goes out at
		/// most once per instance.
		/// </summary>
		private bool isEventSended;

		private float checkSendDelay;

		private ResourceManager resourceManager;

		/// <summary>
		/// True during the click-started upgrade countdown; while true, hints are hidden and the
		/// next click acts as a cancel.
		/// </summary>
		private bool _upgradeState;

		private float _upgradeTimeout;

		/// <summary>
		/// The price actually taken when the upgrade started; it is pushed back if the upgrade is
		/// cancelled.
		/// </summary>
		private Resource[] _upgradeCatchedResources;

		public BaseBuilding () {}

		public override void Awake () {
			base.Awake();
			upgradeMarkerEnabled = transform.Find("upgrade-marker-enabled");
			upgradeMarkerDisabled = transform.Find("upgrade-marker-disabled");
			// Marker pairs are touched only when both children exist; SetIsAvailable uses the same
			// check.
			if (upgradeMarkerDisabled != null && upgradeMarkerEnabled != null) {
				upgradeMarkerDisabled.gameObject.SetActive(false);
				upgradeMarkerEnabled.gameObject.SetActive(false);
			}
			buildMarkerEnabled = transform.Find("build-marker-enabled");
			buildMarkerDisabled = transform.Find("build-marker-disabled");
			if (buildMarkerDisabled != null && buildMarkerEnabled != null) {
				buildMarkerDisabled.gameObject.SetActive(false);
				buildMarkerEnabled.gameObject.SetActive(false);
			}
			// Any resource change re-evaluates the markers, the one-time availability event and
			// the hover state.
			this.OnEvent<EventResourcesChanged>().Subscribe(x => {
				CheckIsAvailable();
				SendAvalibleMessage();
				CheckPriceChanged();
			});
			this.OnEvent<EventPathChanged>().Subscribe(OnPathChanged);
			// The level sprite and its stars start fully transparent on the SpriteUI sorting
			// layer, and each star is moved 0.1 units along negative z.
			if (levelUpdatepriteRenderer != null) {
				UnityEngine.Color levelColor = levelUpdatepriteRenderer.color;
				levelColor.a = 0f;
				levelUpdatepriteRenderer.color = levelColor;
				levelUpdatepriteRenderer.sortingLayerID = UnityEngine.SortingLayer.NameToID("SpriteUI");
				for (int i = 0; i < levelUpdatepriteRenderer.transform.childCount; i++) {
					UnityEngine.Transform star = levelUpdatepriteRenderer.transform.GetChild(i);
					starsSpriteRenderers.Add(star.name, star.GetComponent<UnityEngine.SpriteRenderer>());
					UnityEngine.SpriteRenderer starRenderer = star.GetComponent<UnityEngine.SpriteRenderer>();
					starRenderer.sortingLayerID = UnityEngine.SortingLayer.NameToID("SpriteUI");
					star.localPosition += UnityEngine.Vector3.back * 0.1f;
					UnityEngine.Color starColor = starsSpriteRenderers[star.name].color;
					starColor.a = 0f;
					starsSpriteRenderers[star.name].color = starColor;
				}
			}
		}

		public override bool CanOrderTask () {
			return false;
		}

		protected override bool IsNeedShowHint () {
			return !_upgradeState;
		}

		public void CheckPriceChanged () {
			// Runs only while this building is under the mouse and the upgrade price is
			// affordable; it calls CheckInputEnter again so the hover handling sees the new
			// resources.
			if (uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().GetObjectUnderMouse() == gameObject && resourceManager != null && resourceManager.HasResources(toolboxUpgradePrice)) {
				CheckInputEnter();
			}
		}

		protected virtual void OnPathChanged (EventPathChanged ev) {
			SendAvalibleMessage();
		}

		public override void Update () {
			base.Update();
		}

		public override void OnUpdate () {
			base.OnUpdate();
			if (_upgradeState) {
				// When the countdown ends, the bar and the smoke effect are removed before
				// SimulateTaskComplete completes the work.
				if (_upgradeTimeout <= 0f) {
					Publish(new GartaLin.Services.HideUpgradeBarCmd() { target = this });
					_upgradeState = false;
					Publish(new GartaLin.Services.StopFxCmd() { owner = this });
					SimulateTaskComplete();
				} else {
					_upgradeTimeout -= UnityEngine.Time.deltaTime;
					// Progress runs from 0 to 1 over the 3 seconds: with 1.2 s left it is 1 - 1.2
					// / 3 = 0.6.
					Publish(new GartaLin.Services.ProgressUpgradeBarCmd() { target = this, progress = 1f - _upgradeTimeout / 3f });
				}
			}
		}

		private void SendAvalibleMessage () {
			// Does nothing once the event is sent, before the state machine exists, or before the
			// uFrame kernel is loaded. Otherwise it needs both the build price and an open path
			// from the main building.
			if (isEventSended || fsm == null || !uFrame.Kernel.uFrameKernel.IsKernelLoaded) {
				return;
			}
			if (uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>().HasResources(require) && CheckPathForTarget()) {
				fsm.SendEvent("BUILDING_AVAILABLE");
				isEventSended = true;
			}
		}

		public bool CheckPathForTarget () {
			// The main building counts as reachable from itself. Any other building publishes a
			// path request from the main building to itself and reads the answer right after
			// Publish returns.
			UnityEngine.GameObject mainBuilding = UnityEngine.Object.FindObjectOfType<MainBuilding>().gameObject;
			if (mainBuilding == gameObject) {
				return true;
			}
			PathRequestValidAndUnblocked request = new PathRequestValidAndUnblocked() { from = mainBuilding, to = gameObject };
			Publish(request);
			return request.result;
		}

		private void CheckIsAvailable () {
			ResourceManager manager = uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>();
			// && binds tighter than ||, so the building is available if its normal price is
			// affordable, or if it is built and the player holds an UPGRADE resource.
			SetIsAvailable(manager.HasResources(require) || level > 0 && manager.HasResources(toolboxUpgradePrice));
		}

		public virtual void SetIsAvailable (bool flag) {
			// An unbuilt building shows only the build markers and a built one only the upgrade
			// markers. The enabled or disabled marker follows flag, and at maxLevel neither one
			// shows.
			if (level == 0) {
				if (upgradeMarkerDisabled != null && upgradeMarkerEnabled != null) {
					upgradeMarkerDisabled.gameObject.SetActive(false);
					upgradeMarkerEnabled.gameObject.SetActive(false);
				}
				if (buildMarkerDisabled != null && buildMarkerEnabled != null) {
					buildMarkerEnabled.gameObject.SetActive(flag && level < maxLevel);
					buildMarkerDisabled.gameObject.SetActive(!flag && level < maxLevel);
				}
			} else {
				if (buildMarkerDisabled != null && buildMarkerEnabled != null) {
					buildMarkerDisabled.gameObject.SetActive(false);
					buildMarkerEnabled.gameObject.SetActive(false);
				}
				if (upgradeMarkerDisabled != null && upgradeMarkerEnabled != null) {
					upgradeMarkerEnabled.gameObject.SetActive(flag && level < maxLevel);
					upgradeMarkerDisabled.gameObject.SetActive(!flag && level < maxLevel);
				}
			}
		}

		public override void KernelLoaded () {
			// States must exist before OnLevelInitialize calls SetState; resourceManager is
			// assigned last, so until then GetRequire returns the base price.
			base.KernelLoaded();
			InitializeStates();
			OnLevelInitialize();
			CheckIsAvailable();
			resourceManager = uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>();
		}

		public virtual void InitializeStates () {
			// Every direct child is treated as a state and hidden; SetState later turns on one of
			// them.
			stateTransforms = new UnityEngine.Transform[transform.childCount];
			for (int i = 0; i < stateTransforms.Length; i++) {
				stateTransforms[i] = transform.GetChild(i);
				stateTransforms[i].gameObject.SetActive(false);
			}
		}

		public virtual void SetState (int idx) {
			for (int i = 0; i < stateTransforms.Length; i++) {
				stateTransforms[i].gameObject.SetActive(i == idx);
			}
		}

		public virtual void OnLevelInitialize () {
			SetState(level);
		}

		public virtual void OnLevelIncrease () {
			SetState(level);
		}

		public virtual void LevelUp () {
			// The sound depends on the level before the increment: the build sound for a first
			// build, the upgrade sound otherwise, each with a default name.
			if (level == 0) {
				string completeSound = string.IsNullOrEmpty(buildSound) ? "build_complete" : buildSound;
				GartaLin.Services.SoundManager.GetInstance().PlaySound(transform.position, completeSound, false, -1f);
			} else {
				string levelSound = string.IsNullOrEmpty(upSound) ? "build_up" : upSound;
				GartaLin.Services.SoundManager.GetInstance().PlaySound(transform.position, levelSound, false, -1f);
			}
			level++;
			OnLevelIncrease();
			// Clearing the cached config makes LoadConfig read the section for the new level key.
			ResetConfig();
			LoadConfig();
			CheckIsAvailable();
			if (levelUpdatepriteRenderer != null && level != 0) {
				levelUpdatepriteRenderer.gameObject.SetActive(true);
				StartCoroutine(LevelUpdradeAnimation());
			}
		}

		public override string GetConfigKey (int overrideLevel = -1) {
			// The key is the id, two underscores and the level: id mill at level 2 gives mill__2,
			// and overrideLevel 3 gives mill__3.
			return id + "__" + (overrideLevel > -1 ? overrideLevel : level);
		}

		public void ResetConfig () {
			_config = null;
		}

		public override void OnTaskStatus (Task.eTaskStatus taskStatus) {
			base.OnTaskStatus(taskStatus);
		}

		public override void OnTaskFinished () {
			// Runs with the level from before LevelUp, so the achievement counts only first
			// builds, and finishing a build sends TASK_FINISHED_0.
			if (level == 0) {
				Publish(new GartaLin.Services.AchievementCounterEvent() { ev = "BUILDING_COMPLETE" });
			}
			Publish(new GartaLin.Services.PushScoreCmd() { score = score });
			Publish(new GartaLin.Services.GoalEventCmd() { ev = "TASK_FINISHED_" + level.ToString(), data = new object[] { guid } });
			LevelUp();
			CheckInputEnter();
			if (level >= maxLevel) {
				hintType = GartaLin.Services.eHintType.NONE;
			}
		}

		public override void LoadConfig () {
			base.LoadConfig();
			// At the top level nothing more is produced; otherwise willProduce comes from the next
			// level's section, so level 1 reads id__2.
			maxLevel = uFrame.Kernel.uFrameKernel.Container.Resolve<GartaLin.Services.LevelSettingsService>().maxLevelConfig.GetInt(id, 3);
			if (level == maxLevel) {
				willProduce = new Resource[0];
				hintType = GartaLin.Services.eHintType.NONE;
			} else {
				willProduce = ConfigDatabase.instance.GetSection(GetTableKey(), GetConfigKey(level + 1)).GetResources("produce");
			}
		}

		public override Resource[] GetRequire () {
			// Example: level 1 of 3 with an UPGRADE resource in stock costs just that one
			// resource; without it the configured price applies; at maxLevel the price is empty.
			if (level < maxLevel) {
				if (level > 0 && resourceManager != null) {
					if (resourceManager.HasResources(toolboxUpgradePrice)) {
						return toolboxUpgradePrice;
					}
					return base.GetRequire();
				}
				return base.GetRequire();
			}
			return new Resource[0];
		}

		public override bool IsWorkAvailable () {
			return level < maxLevel && base.IsWorkAvailable();
		}

		public override void OnInputDownAlternate () {
			base.OnInputDownAlternate();
			// Cancelling returns exactly the resources taken when the upgrade began, then
			// refreshes the hover state.
			if (_upgradeState) {
				_upgradeState = false;
				Publish(new GartaLin.Services.StopFxCmd() { owner = this });
				Publish(new GartaLin.Services.HideUpgradeBarCmd() { target = this });
				Publish(new PushResourcesCmd() { resources = _upgradeCatchedResources });
				CheckInputEnter();
			}
		}

		public override void OnInputDown () {
			if (IsWorkAvailable()) {
				bool callBase = true;
				// Time since the previous click, measured before latestClickTime is overwritten.
				float sinceLastClick = UnityEngine.Time.realtimeSinceStartup - latestClickTime;
				latestClickTime = UnityEngine.Time.realtimeSinceStartup;
				TaskService taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
				// Starting an upgrade needs no running countdown, a level below maxLevel and a
				// task the TaskService accepts. The price is stored before it is popped, so a
				// cancel refunds the same amounts.
				if (!_upgradeState && level >= 0 && level < maxLevel && taskService.TryPushTask(this, true)) {
					Publish(new GartaLin.Services.HideHintCmd() { target = this });
					Publish(new GartaLin.Services.HideOutlineHintCmd() { target = this });
					_upgradeCatchedResources = GetRequire();
					Publish(new PopResourcesCmd() { resources = GetRequire() });
					Publish(new GartaLin.Services.ShowFloatResources() { resources = _upgradeCatchedResources, position = GetPosition(), color = new UnityEngine.Color(1f, 0.2509804f, 0.2509804f, 1f), prefix = "-" });
					_upgradeState = true;
					_upgradeTimeout = 3f;
					Publish(new GartaLin.Services.ShowUpgradeBarCmd() { target = this });
					GartaLin.Services.SoundManager.GetInstance().PlaySound(transform.position, "building_upgrade", false, -1f);
					Publish(new GartaLin.Services.PlayFXCmd() { fxName = "fx-build-smoke-small", owner = this, position = GetFXPosition() });
					callBase = false;
				} else if (_upgradeState) {
					// A click during the countdown cancels it only if more than 0.4 s passed since
					// the previous click, so a fast double click does not undo the upgrade it just
					// started.
					if (sinceLastClick > 0.4f) {
						OnInputDownAlternate();
					}
					callBase = false;
				}
				if (callBase) {
					base.OnInputDown();
				}
			} else if (!isEnabled && eventOnDisabled) {
				gameObject.SendMessage("OnInputDownDisabled", UnityEngine.SendMessageOptions.DontRequireReceiver);
			}
		}

		public override string GetHeader () {
			string header = base.GetHeader();
			System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>();
			values.Add("level", level.ToString());
			string result = GartaLin.Utils.Template._(header, values);
			if (string.IsNullOrEmpty(result)) {
				return string.Empty;
			}
			// A '#' in the header marks a suffix shown only from level 2 on: a header of Mill#+
			// gives Mill at levels 0 and 1 and Mill+ after that.
			if (level == 0 || level == 1) {
				return result.Split(new char[] { '#' })[0];
			}
			return result.Replace("#", string.Empty);
		}

		public override string GetDescription () {
			string description = base.GetDescription();
			System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>();
			values.Add("level", level.ToString());
			return GartaLin.Utils.Template._(description, values);
		}

		private System.Collections.IEnumerator LevelUpdradeAnimation () {
			Publish(new GartaLin.Services.PlayFXCmd() { position = levelUpdatepriteRenderer.transform.position, fxName = "fx-build-up" });
			UnityEngine.Color color = levelUpdatepriteRenderer.color;
			float time = 0f;
			// Fades in at twice the frame time per second (about half a second), holds for one
			// second, then fades out the same way. The stars star1 up to the current level follow
			// the same alpha, and missing names are skipped.
			while (time <= 1f) {
				time += UnityEngine.Time.deltaTime * 2f;
				color.a = UnityEngine.Mathf.Clamp01(time);
				levelUpdatepriteRenderer.color = color;
				for (int i = 1; i <= level; i++) {
					string starName = "star" + i;
					if (starsSpriteRenderers.ContainsKey(starName)) {
						UnityEngine.Color starColor = starsSpriteRenderers[starName].color;
						starColor.a = time;
						starsSpriteRenderers[starName].color = starColor;
					}
				}
				yield return new UnityEngine.WaitForEndOfFrame();
			}
			yield return new UnityEngine.WaitForSeconds(1f);
			time = 0f;
			while (time <= 1f) {
				time += UnityEngine.Time.deltaTime * 2f;
				color.a = UnityEngine.Mathf.Clamp01(1f - time);
				levelUpdatepriteRenderer.color = color;
				for (int i = 1; i <= level; i++) {
					string starName = "star" + i;
					if (starsSpriteRenderers.ContainsKey(starName)) {
						UnityEngine.Color starColor = starsSpriteRenderers[starName].color;
						starColor.a = 1f - time;
						starsSpriteRenderers[starName].color = starColor;
					}
				}
				yield return new UnityEngine.WaitForEndOfFrame();
			}
		}
	}
}
