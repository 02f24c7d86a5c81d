/*
 * A thief character that, while free and enabled, waits a random time and then raids the first
 * resource target with work available and an open path. On a raid it walks to the target, steals
 * there if no task has started running, and runs home carrying a bag. All of its behaviour is
 * queued as brain tasks. Tapping it, disabling it by event or winning the level sends it home
 * instead. State FREE allows new raids, and WORKING lasts until the final home task sets FREE
 * again.
 */
using System;
using System.Linq;
using GartaLin;
using GartaLin.Services;
using UniRx;
using URandom = UnityEngine.Random;

namespace GartaLin.Classes
{
	public class Thief : CharacterEntity
	{
		public enum eState { WORKING, FREE }
		public ResourceMapEntity[] targets;
		public eState state = eState.FREE;
		public float minCheckTimeout = 15f;
		public float maxCheckTimeout = 30f;

		private float walkSpeed = 1f;
		private float runSpeed = 2f;

		private UnityEngine.Vector3 homePosition;
		private UnityEngine.GameObject homeObject;

		private Timer cTimer;
		private UnityEngine.Animator animator;
		private bool isHaveBag;
		private bool isRunning;
		private bool isThiefActivated = true;

		public override void Awake()
		{
			base.Awake();

			// Disabling also calls OnInputDown, so a thief that is mid-raid is sent home instead
			// of finishing.
			this.OnEvent<EnableThiefCmd>().Subscribe(x => {
				this.isThiefActivated = x.state;
				
				if (x.state == false) 
				{
					this.OnInputDown();
				}
			});

			this.homePosition = this.transform.position;

			// A separate scene object marks the start position, because the move task takes a
			// GameObject as its target.
			this.homeObject = new UnityEngine.GameObject("home_for_thief");
			this.homeObject.transform.position = homePosition;

			this.animator = this.GetComponent<UnityEngine.Animator>();

			this.OnEvent<LevelGameWin>().Subscribe(x=>{
				// Reset and Clear drop any queued raid steps and the current movement before the
				// walk home is queued. State returns to FREE only when that walk ends.
				this.brain.Reset();
				this.mover.Clear();

				this.brain.PushTask(new Classes.CharacterActions.CharacterTaskMoveTo(this.homeObject, 0));

				this.brain.PushTask(new Classes.CharacterActions.CharacterFunctionTask((c)=>{
						this.state = eState.FREE;
					}));
			});
		}

		public override void OnInputDown()
		{
			base.OnInputDown();

			// Only StartTarget clears isRunning. So a tap during the approach sends the thief
			// home, but a tap while it is already running home is ignored.
			if (this.isRunning == false) 
			{
				this.brain.Reset();
				this.mover.Clear();

				this.isRunning = true;
				this.brain.PushTask(new Classes.CharacterActions.CharacterTaskMoveTo(this.homeObject, 0));
				this.brain.PushTask(new Classes.CharacterActions.CharacterFunctionTask((c)=>{
					this.state = eState.FREE; 
				}));
			}
		}

		public override void Update()
		{
			if (this.state == eState.FREE && this.isThiefActivated == true)
			{
				if (this.cTimer == null)
				{
					// The timer is created lazily on the first free frame, with a random period
					// between minCheckTimeout and maxCheckTimeout, e.g. 15 to 30 seconds by
					// default.
					this.cTimer = new Timer(URandom.Range(this.minCheckTimeout, this.maxCheckTimeout), 1);
				}

				if (this.cTimer.Tick())
				{
					// Each firing draws a new random period, even when no target qualifies, so
					// checks are unevenly spaced.
					this.cTimer.Restart(URandom.Range(this.minCheckTimeout, this.maxCheckTimeout));

					// Targets are scanned in array order, and the first one with work available
					// and a valid, unblocked path wins.
					for (int i = 0, max = targets.Length; i < max; ++i) 
					{
						if (targets[i] != null && targets[i].IsWorkAvailable() && this.CheckPathForTarget(targets[i]))
						{
							this.StartTarget(targets[i]);
							break;
						}
					}
				}
			}

			this.ProcessAnimatorParameters();

			base.Update();
		}

		public bool CheckPathForTarget(ResourceMapEntity target)
		{
			var request = new PathRequestEvent();
			
			request.from = this.gameObject;
			request.to = target.GetGameObject();
			
			this.Publish(request);
			// The path result is expected to be filled during Publish. A missing result counts as
			// unreachable.
			return request.result != null ? (request.result.IsValid() && request.result.IsBlocked() == false) : false;
		}

		protected virtual void ProcessAnimatorParameters()
		{
			// free_mode is true whenever the thief is not running, including during the approach
			// to a target.
			animator.SetBool("free_mode", !this.isRunning);
			animator.SetFloat("have_bag", this.isHaveBag ? 1f : 0f);
		}
		
		public void StartTarget(ResourceMapEntity target)
		{
			// Queues four brain tasks in order: walk to the target, try the theft, walk home, then
			// mark FREE. The state stays WORKING throughout, so Update starts no second raid.
			this.state = eState.WORKING;

			this.isHaveBag = false;
			this.isRunning = false;

			this.brain.PushTask(new Classes.CharacterActions.CharacterTaskMoveTo(target.gameObject, 0));
			this.brain.PushTask(new Classes.CharacterActions.CharacterFunctionTask((c)=>{
				// Work availability is checked again on arrival, because it may have changed
				// during the walk.
				if (target.IsWorkAvailable())
				{
					var request = new RequestTaskCmd();
					request.taskTarget = target;
					
					this.Publish(request);
					
					// The theft happens only when no task exists for the target or its task is
					// still ordered, pending, preparing or waiting. Then the task is cancelled,
					// the target is told it finished, and the bag switches speed to running.
					if (request.result == null || request.result.status == Task.eTaskStatus.ORDERED || 
					    request.result.status == Task.eTaskStatus.PENDING || 
					    request.result.status == Task.eTaskStatus.PREPARING ||
					    request.result.status == Task.eTaskStatus.WAITING_OTHERS)
					{
						this.Publish(new CancelTaskCmd(){taskTarget = target});
						target.OnTaskFinished();
					
						this.isHaveBag = true;
					}
				}

				// Set whether or not anything was stolen, so free_mode turns false for the walk
				// home.
				this.isRunning = true;
			}));

			this.brain.PushTask(new Classes.CharacterActions.CharacterTaskMoveTo(homeObject, 0));
			this.brain.PushTask(new Classes.CharacterActions.CharacterFunctionTask((c)=>{
				this.state = eState.FREE; 
			}));
		}

		public override void LoadConfig()
		{
			base.LoadConfig();

			// Both speeds are read from the global settings section, with defaults of 1 and 2.
			this.walkSpeed = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("thief.walkspeed", 1f);
			this.runSpeed = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("thief.runspeed", 2f);
		}

		public override float GetCurrentSpeed()
		{
			// Speed follows the bag, not isRunning, so an empty-handed thief walks home at walk
			// speed.
			return this.isHaveBag == false ? this.GetWalkSpeed() : this.GetRunSpeed();
		}

		public virtual float GetWalkSpeed()
		{
			return this.walkSpeed;
		}

		public virtual float GetRunSpeed()
		{
			return this.runSpeed;
		}
	}	
}
