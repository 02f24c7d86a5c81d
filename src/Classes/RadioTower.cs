/*
 * Runs a production tower as a state machine. Once activated, it counts a timer down while
 * PRODUCING and mirrors progress on a simplebar and its foundation. At zero it shows a radio UI
 * and waits for OnCommand to pick a resource type, which it then spawns on the foundation. When
 * the foundation reports empty, it refills the timer and produces again. Activation is held back,
 * with a block icon shown, until a path to its target exists. A fast-output spell speeds the
 * countdown and gets its own effect.
 */
using System;
using System.Linq;
using GartaLin.Services;
using UniRx;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Classes
{
    public class RadioTower : BaseBuilding
    {
        private SimplebarService simplebarService;
        public string specialSound;
        public Vector3 fxSpellPisionon;
        public Foundation foundation;
        public SpellService spellService;

        [HideInInspector]
        public Vector3 producePoint;
        private TaskService taskService;
        private Transform blockIcon;

        /// <summary>
        /// Starts at BROKEN, the enum's first value; the cycle then runs PRODUCING,
        /// WAITING_COMMAND, WAITING and back to PRODUCING.
        /// </summary>
        private eState state;
        /// <summary>
        /// Set when the scene loads with a built tower but no path to its target; OnPathChanged
        /// clears it once the path check passes.
        /// </summary>
        private bool _lockByPath;

        /// <summary>
        /// Read from global config in KernelLoaded and defaults to 1, which leaves the countdown
        /// speed unchanged.
        /// </summary>
        private float fastResourcesOutputMultiplier = 1f;

        public override void Awake()
        {
            base.Awake();
            blockIcon = this.transform.Find("block-icon");
            if (blockIcon != null) blockIcon.gameObject.SetActive(false);
            // With no foundation assigned, the nearest object tagged Foundation by straight-line
            // distance is used; if none exist, foundation stays null and Produce only refills the
            // timer.
            if (this.foundation == null)
            {
                var nearestFoundation = GameObject.FindGameObjectsWithTag("Foundation")
                    .OrderBy(x => Vector3.Distance(x.transform.position, this.transform.position)).FirstOrDefault();
                if (nearestFoundation != null)
                {
                    foundation = nearestFoundation.GetComponent<Foundation>();
                }
            }
            
        }

        protected override void OnPathChanged(EventPathChanged ev)
        {
            base.OnPathChanged(ev);
            if (!_lockByPath) return; // already activated, skipping
            if (CheckPathForTarget())
            {
                _lockByPath = false;
                if (blockIcon != null) blockIcon.gameObject.SetActive(false);
                StartProducing(); // activate  on path changed
            }
        }

        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            // Towers at level zero are not started here; OnLevelIncrease starts them later from
            // BROKEN.
            if (level > 0 )
            {
                if (CheckPathForTarget()) StartProducing(); // activate on scene loaded
                else
                {
                    _lockByPath = true;
                    if (blockIcon != null) blockIcon.gameObject.SetActive(true);
                }
            }

            taskService = uFrameKernel.Container.Resolve<TaskService>();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            simplebarService = uFrameKernel.Container.Resolve<SimplebarService>();
            spellService = uFrameKernel.Container.Resolve<SpellService>();

            fastResourcesOutputMultiplier =
                ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("spell.fast_resources_output.multiplier", 1);
            
            OnEvent<OnSpellStartedEvent>().Subscribe(mEvent =>
            {
                if (mEvent.spellType == eSpellType.FAST_RESOURCES_OUTPUT)
                {
                    Publish(new PlayFXCmd
                    {
                        fxName = "fx-resources-fast",
                        position = transform.position + (this.fxSpellPisionon.sqrMagnitude < 0.01f ? Vector3.up/2 : fxSpellPisionon),
                        owner = this,
                        timeout = 0
                    });
                }
            });
            
            OnEvent<OnSpellStoppedEvent>().Subscribe(mEvent =>
            {
                if (mEvent.spellType == eSpellType.FAST_RESOURCES_OUTPUT)
                {
                    Publish(new StopFxCmd
                    {
                        owner = this,
                    });
                }
            });
        }

        public override void OnLevelIncrease()
        {
            base.OnLevelIncrease();
            if (state == eState.BROKEN)
            {
                StartProducing();
            }
        }

        /// <summary>
        /// Does not reset currentTime. Because it starts at zero, the first cycle after activation
        /// ends on the first counted update; later cycles get a full restoreTime from the WAITING
        /// branch of OnUpdate.
        /// </summary>
        public virtual void StartProducing()
        {
            state = eState.PRODUCING;
            simplebarService.Show(this);
        }

        public override void LevelUp()
        {
            base.LevelUp();
            
        }

        public override void OnInputDown()
        {
            base.OnInputDown();

        }

        public override Resource[] GetWillProduce()
        {
            return new Resource[0];
        }

        public override Resource[] GetProduce()
        {
            return new Resource[0];
        }

        public virtual void Produce(Resource.eType resourceType)
        {
            
            // The spawn count always comes from the first produce entry, whichever resource type
            // was chosen.
            if (this.foundation != null && this.produce != null && this.produce.Length > 0)
            {
                
                if (!string.IsNullOrEmpty(specialSound))
                {
                    SoundManager.GetInstance().PlaySound(this.transform.position, specialSound);
                }
                
                state = eState.WAITING;
                
                foundation.Spawn(resourceType, produce[0].Count);
                foundation.SetState(0);
            }
            else
            {
                // Without a foundation or produce data, only the timer is refilled, so the next
                // cycle still runs the full restoreTime.
                currentTime = restoreTime;
            }
        }

        enum eState
        {
            BROKEN,
            PRODUCING,  
            WAITING,
            WAITING_COMMAND
        }

        private float currentTime = 0f;
        private float sendEventTimeout = 0;


        public void OnCommand(Resource.eType resourceType)
        {
            // Commands outside WAITING_COMMAND are ignored, so repeated taps cannot produce twice
            // in one cycle.
            if (state == eState.WAITING_COMMAND)
            {
                
                Publish(new InputHitObjectEvent
                {
                    gameObject = this.gameObject,
                    inputType = eInputType.NORMAL
                });
                Produce(resourceType);

                Publish(new HideUIRadioCmd
                {
                    target = this
                });
                state = eState.WAITING;

                this.SetState(2);
                
                var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
                // Marks the chosen type under its enum name, for example "GOLD"; the profile is
                // not saved here.
                profile.storage[resourceType.ToString()] = true;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            sendEventTimeout += Time.deltaTime;
            // Limits the CAN_PRODUCE event to about once a second, and sends it only while
            // producing.
            if (sendEventTimeout > 1.0f)
            {
                sendEventTimeout = 0;
                if (fsm != null)
                {
                    if (state == eState.PRODUCING)
                    {
                        fsm.SendEvent("CAN_PRODUCE");
                    }
                    
                }
            }

            // The countdown pauses while a task targets this tower.
            if (state == eState.PRODUCING && taskService.GetTaskForTarget(this) == null)
            {
                if (spellService != null && spellService.IsSpellRunning(eSpellType.FAST_RESOURCES_OUTPUT))
                {
                    // With a multiplier of 2, a 10 second restoreTime runs out in 5 seconds.
                    this.currentTime -= Time.deltaTime * fastResourcesOutputMultiplier;
                }
                else
                {
                    this.currentTime -= Time.deltaTime;
                }
                
                // Progress is the used share of restoreTime; with restoreTime 10 and currentTime 4
                // it is 0.6.
                simplebarService.UpdateProgress(this, 1.0f - currentTime/restoreTime);
                if (foundation != null) foundation.SetState(1.0f - currentTime/restoreTime);
                if (currentTime <= 0)
                {
                    Publish(new ShowUIRadioCmd
                    {
                        target = this
                    });
                    state = eState.WAITING_COMMAND;
                    Publish(new HideSimplebarCmd
                    {
                        target = this
                    });
                    this.SetState(1);
                    
                    SoundManager.GetInstance().PlaySound("radio_tower_ready");
                }
            }

            // WAITING ends once the foundation reports empty, or on the next update when there is
            // no foundation.
            if (state == eState.WAITING && (foundation == null || foundation.isEmpty()))
            {
                this.currentTime = restoreTime;
                StartProducing();
                if (foundation != null) foundation.toggleFx(false);
            }
        }
    }
}
