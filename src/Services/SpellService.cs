/*
 * Manages up to three level spells that share one point pool. The pool grows over time and from
 * collected stars. Each configured slot becomes ready once the pool covers its cost, and starting
 * a spell deducts that cost and keeps the spell running for a configured time. On GameScene load,
 * the level's baffs setting fills currentSpells and tells the spell UI which slots to show. A
 * StartSpellCmd, for example from keys 1 to 3, starts a ready slot's spell. Update pauses while an
 * input frame is open; otherwise it adds points, expires running spells and flips slot readiness,
 * and each start also reports achievement counters and profile usage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using GartaLin.Components;
using GartaLin.Classes;
using uFrame.Kernel;
using GartaLin.Services;
using Container = GartaLin.Container;
using UniRx;
using uFrame.IOC;

namespace GartaLin.Services
{
    [WBClassAlias("ss")]
    public class SpellService : SystemServiceMonoBehavior
    {
        public UISpellTutorialWindow spellTutorialWindow;

        /// <summary>
        /// Used in two ways: in currentSpells as a slot with its cost in points and its readiness,
        /// and in runningSpells as an active spell with its remaining and starting durations.
        /// </summary>
        public class sSpellData
        {
            public eSpellType spellType;
            public float timeout;
            public float startTimeout;
            public bool isReady;
            public float points;
        }

        public const float pointsMax = 150;

        /// <summary>
        /// Every assignment is clamped to 0..150 and announced with SpellPointsChanged, even when
        /// the value does not change. For example, 140 plus 20 stores 150, and 10 minus 40.5 stores
        /// 0.
        /// </summary>
        public float Points
        {
            get
            {
                return _points;
            }
            set
            {
                _points = Mathf.Clamp (value, 0, pointsMax);
                Publish (new SpellPointsChanged(){points = _points});
            }
        }

        public void Full ()
        {
            Points = pointsMax;
        }

        //Сервис отвечает за взаимодействие между классами
        [Inject]
        public InputService inputService;
        [Inject]
        public EquipmentService equipmentService;
        [Inject]
        public LevelSettingsService settingsService;

        /// <summary>
        /// Active spells; Update removes an entry once its timeout drops below zero.
        /// </summary>
        public List<sSpellData> runningSpells = new List<sSpellData> ();

        /// <summary>
        /// Slots parsed from the level's baffs. StartSpellCmd.index and the readiness events refer
        /// to indices in this list.
        /// </summary>
        private List<sSpellData> currentSpells = new List<sSpellData> ();

        /// <summary>
        /// Start counts per spell type, kept for the service's lifetime; this class does not clear
        /// them on scene load.
        /// </summary>
        private Dictionary<eSpellType,int> spellUseCount = new Dictionary<eSpellType, int> ();

        /// <summary>
        /// Rises by the elapsed time on each unpaused frame and is capped at pointsMax.
        /// </summary>
        public float powerValue;
        /// <summary>
        /// Starts true, drops to false once a level with at least one spell loads, and is set back
        /// to true by any spell start.
        /// </summary>
        public bool isSpellUsed = true;

        /// <summary>
        /// Set after a GameScene load has parsed the spells; the tutorial coroutine waits on it.
        /// </summary>
        private bool isLoaded;

        private float _points;

        public void ShowTutorial (Action callback)
        {
            StartCoroutine (_ShowTutorial (callback));
        }

        /// <summary>
        /// When tutorials are on, this waits for the level's spells and then walks the slots in
        /// order. For each slot it shows the spell's tutorial window only if the profile has no
        /// entry under the spell type's name, waits for no frame to be open, and then saves that
        /// entry as true. The callback runs in every case, and runs immediately when tutorials are
        /// off.
        /// </summary>
        IEnumerator _ShowTutorial (Action callback)
        {
            if (OptionsManager.Tutorial) 
            {
                UserProfile profile = UserProfileManager.GetInstance ().GetCurrentProfile (true);

                while (!isLoaded)
                {
                    yield return null;
                }

                for (int i = 0; i < currentSpells.Count; i++)
                {
                    // Waits until no input frame is open before checking this slot.
                    while (inputService.GetCurrentFrame () != null)
                    {
                        yield return null;
                    }

                    if (!profile.storage.ContainsKey(currentSpells [i].spellType.ToString())) 
                    {
                        spellTutorialWindow.ShowAdvanced (UISpellPanel.instance.GetSpellSprite(currentSpells [i].spellType), "spell.header", "spell.desc." + currentSpells [i].spellType.ToString ().ToLower ());

                        while (inputService.GetCurrentFrame () != null)
                        {
                            yield return null;
                        }

                        // The key is the spell type name, so each type's tutorial is shown once
                        // per profile.
                        profile.storage[currentSpells [i].spellType.ToString ()] = true;
                        UserProfileManager.GetInstance ().Save ();
                    }
                }
               
            }

            callback ();
        }
        
        public override void Setup ()
		{
			base.Setup ();

            // The handler checks the slot index against currentSpells and the slot's readiness,
            // but starts the spell by the command's spellType, so both fields must name the same
            // slot.
            this.OnEvent<StartSpellCmd>().Subscribe(
                (x) =>
                {
                    if(currentSpells.Count > x.index)
                    {
                        if(currentSpells[x.index].isReady)
                            StartSpell (x.spellType);
                    }
                });
            // Each GameScene load rebuilds the slot list from that level's config.
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Loaded).Where(x => x.SceneRoot is GameScene).Subscribe(
                x =>
                {
                    currentSpells.Clear();
                    InitLevelBaffs();
                    isLoaded = true;
                });

            // Points from a collected star; the Points setter caps the sum at 150.
            this.OnEvent<PushPointsEvent>().Subscribe(
                (mEvent) =>
                {
                    SoundManager.GetInstance().PlaySound("spell_star_collected");
                    Points += mEvent.points;
                });

            this.OnEvent<LevelGameStart>().Subscribe(x =>
            {
                // Thermometer equipment fills the pool at level start, so every configured slot
                // turns ready on the next unpaused Update.
                if (equipmentService.GetCurrentEquipment () == EquipmentService.eEquipmentType.THERMOMETER)
                {
                    Points = pointsMax;
                }
            });

            // Sets the backing field directly, so no SpellPointsChanged is published here.
            _points = 0;
            timer = 0;
        }

        /// <summary>
        /// Parses the comma-separated baffs value. Each entry is either none or a spell name with
        /// an optional colon and cost. For example, a:30,none,b gives slot 0 costing 30, slot 1
        /// disabled and slot 2 at the default cost of 2 × 40.5 = 81. Enum.Parse throws for a name
        /// that is not an eSpellType member after upper-casing.
        /// </summary>
        void InitLevelBaffs ()
        {
            string baff = settingsService.levelConfig.GetString ("baffs", string.Empty);

            string[] result = baff.Split (",".ToCharArray (), StringSplitOptions.RemoveEmptyEntries);

            // An empty or missing value disables all three slots; result is then empty, so the
            // loop below adds nothing.
            if (string.IsNullOrEmpty (baff))
            {
                for(int i = 0; i < 3; i++)
                    Publish(new UISpellSloDisableEvent (){index = i, isActive = false});
            }

            for (int i = 0; i < result.Length; i++) 
            {
                // Entries beyond the third are ignored.
                if (i < 3)
                {
                    if (result [i].Equals ("none")) 
                    {
                        // A none slot adds nothing to currentSpells, so later spells shift down:
                        // in a:30,none,b the spell b becomes currentSpells[1] although its slot
                        // index here is 2.
                        Publish (new UISpellSloDisableEvent (){ index = i, isActive = false });
                    } else 
                    {
                        string[] spellInfo = result [i].Split (":".ToCharArray (), StringSplitOptions.RemoveEmptyEntries);

                        float cost = 0;

                        if (spellInfo.Length == 1)
                        {
                            // Without an explicit cost, the cost grows with slot position: 0, 40.5
                            // and 81 for slots 0 to 2.
                            float costConst = 40.5f;
                            cost = i * costConst;
                        } else
                        {
                            // If parsing fails, TryParse leaves cost at 0, which makes the spell
                            // ready on the next unpaused Update.
                            float.TryParse(spellInfo [1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out cost);
                        }

                        currentSpells.Add (new sSpellData ()
                        {
                            spellType = (eSpellType)Enum.Parse(typeof(eSpellType), spellInfo [0].ToUpper ()),
                            isReady = false,
                            points = cost
                        });

                        Publish(new UISpellSloDisableEvent (){ index = i, isActive = true });
                    }
                }
            }

            // Positions and costs are published by currentSpells index, not by the original slot
            // index.
            for(int i = 0; i < currentSpells.Count; i++)
            {
                //добавляет данные спеллы в UISpellPanel
                Publish (new UISpellSlotPositionChange (){ index = i, points = currentSpells[i].points, type = currentSpells[i].spellType });
            }

            // With no spells the panel is hidden and isSpellUsed keeps its previous value.
            bool isHideAllPanel = currentSpells.Count == 0;

            if(!isHideAllPanel)
            {
                isSpellUsed = false;
            }
            Publish(new UISpellPanelHideEvent (){hide = isHideAllPanel});

        }

        /// <summary>
        /// A request for a type that is already running is ignored. This method checks neither
        /// readiness nor cost; the StartSpellCmd handler and TryUseAnySpell make those checks.
        /// </summary>
        public void StartSpell (eSpellType spellType)
        {
            if (!IsSpellRunning (spellType))
            {
                startSpell (spellType);
                return;
            }
        }



        /// <summary>
        /// Starts a spell with no checks: it records the spell as running, deducts the cost of its
        /// first matching slot and reports the usage. The duration comes from the globalsettings
        /// key spell.&lt;type&gt;.time, with a default of 1 s. CLOCK equipment adds 3 s, so a 5 s
        /// spell lasts 8 s.
        /// </summary>
        void startSpell (eSpellType spellType)
        {
            isSpellUsed = true;

            Publish (new AchievementCounterEvent ()
            {
                ev = "SPELL_STARTED",
                count = 1
            });
            //Время действия спела
            float timeout = ConfigDatabase.instance.GetSection ("globalsettings", "global").GetFloat ("spell." + spellType.ToString().ToLower() + ".time", 1);

            if (equipmentService.GetCurrentEquipment () == EquipmentService.eEquipmentType.CLOCK) {
                timeout += 3.0f;
            }

            runningSpells.Add (new sSpellData (){ spellType = spellType, timeout = timeout, startTimeout = timeout});

            Publish (new OnSpellStartedEvent (){ spellType = spellType });

            //reset
            ResetSpells (spellType);

            SoundManager.GetInstance().PlaySound("bonus_activate");

            // The three-times counter is published on the third start of a type and on every start
            // after it.
            if (!spellUseCount.ContainsKey (spellType)) 
            {
                spellUseCount.Add (spellType, 0);
            }

            spellUseCount [spellType]++;

            if (spellUseCount [spellType] >= 3) 
            {
                Publish (new AchievementCounterEvent ()
                {
                    ev = "SPELL_USED_THREE_TIMES_" + spellType.ToString ().ToUpper (),
                    count = 1
                });
            }

            // The profile mark is set on every start, so ALL_SPELL_USED is published again on each
            // start once the profile reports all spells used.
            UserProfile profile = UserProfileManager.GetInstance ().GetCurrentProfile (true);

            profile.SetSpellUsed (spellType);

            if (profile.IsAllSpellsUsed ()) 
            {
                Publish (new AchievementCounterEvent ()
                {
                    ev = "ALL_SPELL_USED",
                    count = 1
                });
            }

            // The count includes the spell just added, so more than one means another spell was
            // already active.
            if (runningSpells.Count > 1) 
            {
                Publish (new AchievementCounterEvent ()
                {
                    ev = "PARALLEL_SPELL_USED",
                    count = 1
                });
            }

            
        }

        /// <summary>
        /// Seconds accumulated toward the next passive point grant.
        /// </summary>
        float timer;

        // Update is called once per frame
        public void Update ()
		{
			if (uFrameKernel.IsKernelLoaded) {

                // Everything below pauses while an input frame is open: no points, no spell
                // countdown, no readiness changes and no hotkeys.
                if(inputService.GetCurrentFrame() == null)
                {
                    timer += Time.deltaTime;
                    // The config is read every frame, and with the defaults one point is added per
                    // second. Resetting the timer to 0 instead of subtracting the step drops the
                    // overshoot of the last frame.
                    if (timer >= ConfigDatabase.instance.GetSection ("globalsettings", "global").GetFloat ("spell.ui.time_step", 1.0f))
                    {
                        timer = 0;
                        Points += ConfigDatabase.instance.GetSection ("globalsettings", "global").GetFloat ("spell.ui.points", 1.0f);
                    }

                    // The break removes at most one expired spell per frame and keeps the index
                    // valid after RemoveAt; any other expired spell stops on a later frame.
                    for (int i = 0; i < runningSpells.Count; i++)
                    {
                        runningSpells[i].timeout -= Time.deltaTime;

                        if (runningSpells[i].timeout < 0)
                        {
                            eSpellType type = runningSpells[i].spellType;

                            runningSpells.RemoveAt(i);

                            Publish(new OnSpellStoppedEvent()
                            {
                                spellType = type
                            });

                            break;
                        }
                    }

                    //workaround for thermometr effect
                    powerValue += Time.deltaTime;

                    if (powerValue > pointsMax)
                    {
                        powerValue = pointsMax;
                    }



                    // Readiness follows Points both ways. A slot turns ready when the pool reaches
                    // its cost, and turns back to not ready when the pool falls below it, for
                    // example after another spell spends points. The UI event sends isActive false
                    // for ready and true for not ready.
                    for (int i = 0; i < currentSpells.Count; i++)
                    {
                        //Activate spell
                        if (Points >= currentSpells[i].points && !currentSpells[i].isReady)
                        {
                            currentSpells[i].isReady = true;

                            //отображение готовности спела
                            Publish(new UISpellSlotSetActiveEvent()
                            {
                                isActive = false,
                                index = i
                            });

                            // Sends AVAILABLE_<type> to this object's FSM when it has one, and to
                            // all FSMs otherwise.
                            if (GetComponent<PlayMakerFSM>() != null)
                            {
                                GetComponent<PlayMakerFSM>().SendEvent("AVAILABLE_" + currentSpells[i].spellType);
                            }
                            else
                            {
                                PlayMakerFSM.BroadcastEvent("AVAILABLE_" + currentSpells[i].spellType);
                            }
                        } else if (Points < currentSpells[i].points && currentSpells[i].isReady)
                        {
                            currentSpells[i].isReady = false;

                            Publish(new UISpellSlotSetActiveEvent()
                            {
                                isActive = true,
                                index = i
                            });
                        }
                    }

                    // Keys 1 to 3 map to currentSpells indices 0 to 2. When the slot does not
                    // exist, the early return ends this Update call and skips the later key
                    // checks.
                    if (Input.GetKeyDown(KeyCode.Alpha1))
                    {
                        if (currentSpells.Count == 0)
                        {
                            return;
                        }

                        Publish(new StartSpellCmd()
                        {
                            spellType = currentSpells[0].spellType,
                            index = 0

                        });
                    }
                    if (Input.GetKeyDown(KeyCode.Alpha2))
                    {
                        if (currentSpells.Count < 2)
                        {
                            return;
                        }

                        Publish(new StartSpellCmd()
                        {
                            spellType = currentSpells[1].spellType,
                            index = 1

                        });
                    }
                    if (Input.GetKeyDown(KeyCode.Alpha3))
                    {
                        if (currentSpells.Count < 3)
                        {
                            return;
                        }

                        Publish(new StartSpellCmd()
                        {
                            spellType = currentSpells[2].spellType,
                            index = 2

                        });
                    }
                }
            }
        }

        /// <summary>
        /// Spends the cost of the first slot holding this type and marks that slot not ready; for
        /// example, Points 100 minus a cost of 40.5 leaves 59.5. A type with no slot spends
        /// nothing.
        /// </summary>
        void ResetSpells (eSpellType spellType)
        {
            for(int i = 0; i < currentSpells.Count; i++)
            {
                if (spellType == currentSpells[i].spellType)
                {
                    Points -= currentSpells[i].points;
                    currentSpells[i].isReady = false;

                    Publish(new UISpellSlotSetActiveEvent()
                    {
                        isActive = true,
                        index = i
                    });

                    return;
                }
            }
        }

        public bool IsSpellRunning (eSpellType spellType)
        {
            for (int i = 0; i < runningSpells.Count; i++)
            {
                if (runningSpells [i].spellType == spellType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the remaining share of the first running entry of this type; 1 − (start − left)
        /// / start equals left / start, so a start of 8 s with 2 s left gives 0.25. Returns −1 when
        /// the type is not running or its start duration is about zero.
        /// </summary>
        public float GetRunningSpellPercent (eSpellType spellType)
        {
            if (runningSpells == null || runningSpells.Count == 0 || runningSpells.All (x => x.spellType != spellType)) 
            {
                return -1.0f;
            }

            for (int i = 0; i < runningSpells.Count; i++) 
            {
                if (runningSpells [i].spellType == spellType && Math.Abs (runningSpells [i].startTimeout) > 0.0001f) 
                {
                    return 1.0f - (runningSpells [i].startTimeout - runningSpells [i].timeout) / runningSpells [i].startTimeout;
                }
            }

            return -1.0f;
        }

        public bool IsHaveAnySpell ()
        {
            return currentSpells != null && currentSpells.Count > 0;
        }

        /// <summary>
        /// True only when the first slot of this type is ready; false when no slot holds the type.
        /// </summary>
        public bool IsAvalible (eSpellType spellType)
        {
            if (currentSpells == null || currentSpells.Count == 0 || currentSpells.All (x => x.spellType != spellType)) 
            {
                return false;
            }

            for (int i = 0; i < currentSpells.Count; i++)
            {
                if (currentSpells [i].spellType == spellType)
                {
                    return currentSpells [i].isReady;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts every ready slot whose cost Points still covers. Each start deducts its cost
        /// before the next slot is checked, so later slots are tested against the reduced pool.
        /// StartSpell skips types that are already running.
        /// </summary>
        public void TryUseAnySpell ()
        {
            if (currentSpells != null) 
            {
                for (int i = 0; i < currentSpells.Count; i++) {
                    if (currentSpells [i].isReady && Points >= currentSpells [i].points) {
                        StartSpell (currentSpells [i].spellType);
                    }
                }
            }
        }
	}
}
