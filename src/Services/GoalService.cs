/*
 * Runs the level's goals from config, checks them for completion as game events arrive, and drives
 * the goal panel. When a GameScene loads, CreateGoals builds every goal listed under the level's
 * "goal" key by reflection and queues panel entries for the ones that are not hidden. Goal events
 * go to each goal. Those events and resource changes then run UpdateGoals, which retires finished
 * goals, reveals the goals named in their "activate" lists, and declares the win once none are
 * left. All panel changes pass through a CommandSequencer that Update advances, so entries appear
 * and disappear one at a time with their animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GartaLin.Classes;
using GartaLin.Classes.Goals;
using GartaLin.Components;
using GartaLin.Interfaces;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Services
{
    public class GoalService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Holds hidden and visible goals in config order. The goal at index 0 is the one
        /// HighlightNextGoal points at.
        /// </summary>
        private List<BaseGoal> currentGoals = new List<BaseGoal>();

        /// <summary>
        /// Ids of finished goals. The list is replaced with a new one on each GameScene load.
        /// </summary>
        private List<string> completedGoals = new List<string>();

        [Inject]
        public PoolService poolService;

        [Inject]
        public AttentionService attentionService;

        public Transform panelTransform;

        /// <summary>
        /// Pool key for panel entries. InitUI sets it to the name of the panel's first child.
        /// </summary>
        public string poolName;

        /// <summary>
        /// Runs panel create and remove commands in order, one per frame step.
        /// </summary>
        private CommandSequencer sequencer = new CommandSequencer();

        /// <summary>
        /// Reused by HighlightNextGoal and cleared at the start of each call.
        /// </summary>
        private List<IHintable> tmpListToHighlight = new List<IHintable>();

        /// <summary>
        /// Panel entries now shown. The command classes below add to it and remove from it.
        /// </summary>
        public List<UIGoalEntity> currentUIGoals = new List<UIGoalEntity>();

        public override void Setup()
        {
            base.Setup();

            // Only scene loads whose root is a GameScene rebuild the goals.
            this.OnEvent<SceneLoaderEvent>()
                .Where(x => x.State == SceneState.Loaded && x.SceneRoot is GameScene)
                .Subscribe(x =>
            {
                completedGoals = new List<string>();
                CreateGoals();
            });

            this.OnEvent<LevelGameStart>().Subscribe(x =>
            {
                HighlightNextGoal();
            }); 
            
            this.OnEvent<GoalUpdateAttentionCmd>().Subscribe(x =>
            {
                HighlightNextGoal();
            });
            
            this.OnEvent<GoalEventCmd>().Subscribe(x =>
            {
                OnGoalEvent(x.ev, x.data);
            });

            this.OnEvent<EventResourcesChanged>().Subscribe(x =>
            {
                UpdateGoals();
            });

            this.OnEvent<EventTaskCancelled>()
                .Subscribe(x =>
                {
                    HighlightNextGoal();
                });
            
            // The panel template is registered at setup, so an object named "goals-panel" with at
            // least one child has to exist by then.
            InitUI();
        }

        /// <summary>
        /// Every goal sees every event, and completion is checked once after all of them have
        /// handled it.
        /// </summary>
        private void OnGoalEvent(string ev, params object[] data)
        {

            for (int i=0;i<currentGoals.Count;i++)
            {
                currentGoals[i].OnEvent(ev, data);
            }

            UpdateGoals();
        }

        /// <summary>
        /// Returns descriptions in currentGoals order and leaves out goals whose "hidden" flag is
        /// set.
        /// </summary>
        public string[] GetStringGoals()
        {
            return currentGoals.Where(x => !x.accessor.GetBool("hidden", false)).Select(x => x.GetDescription()).ToArray();
        }

        private void UpdateGoals()
        {
            // Finished goals are gathered first and removed afterwards, because removing from
            // currentGoals during the indexed loop would skip the next goal.
            List<BaseGoal> toRemove = null;
            
            for (int i=0;i<currentGoals.Count;i++)
            {
                if (currentGoals[i].IsComplete())
                {
                    if (toRemove == null)
                    {
                        toRemove = new List<BaseGoal>();

                    }
                    toRemove.Add(currentGoals[i]);
                    // The sound plays once for each finished goal, so two goals finishing on the
                    // same update play it twice.
                    SoundManager.GetInstance().PlaySound("job_done");
                }
            }

            if (toRemove != null)
            {

                for (int i = 0; i < toRemove.Count; i++)
                {
                    DehighlightGoal(toRemove[i]);

                    completedGoals.Add(toRemove[i].id);

                    toRemove[i].Stop();

                    currentGoals.Remove(toRemove[i]);

                    var accessor = toRemove[i].accessor;

                    // Only a goal with a non-empty "activate" list loses its panel entry. Any
                    // other finished goal keeps its entry, and UpdateUIGoals below refreshes it.
                    if (accessor.GetStringArray("activate").Length > 0)
                    {
                        RemoveUIGoal(toRemove[i]);
                    }

                    var activate = accessor.GetStringArray("activate");

                    foreach (var s in activate)
                    {
                        // An id that matches no goal in currentGoals is ignored.
                        CreateGoalById(s);
                    }
                    

                    // The level ends when this removal leaves no goals, with LevelEnd published
                    // before LevelGameWin.
                    if (currentGoals.Count == 0)
                    {
                        SoundManager.GetInstance().PlaySound("game_complete");
                        Publish(new LevelEnd());
                        Publish(new LevelGameWin());
                    }

                }
            }

            

            UpdateUIGoals();
            HighlightNextGoal();
        }

        /// <summary>
        /// Does not build a new goal. It looks up one already in currentGoals, usually a hidden one
        /// made at load, and queues an animated panel entry for it.
        /// </summary>
        private void CreateGoalById(string id)
        {
            var goal = currentGoals.Find(x => x.id == id);
            if (goal != null)
            {
                AddUIGoal(goal, true);
            }
        }

        /// <summary>
        /// Searches the level's goal sections for the one whose "id" equals id and returns its
        /// accessor, or null if no section matches.
        /// </summary>
        private IniSectionAccessor FindGoalAccessorById(string id)
        {
            var levelSettings = uFrameKernel.Container.Resolve<LevelSettingsService>();
            var goals = levelSettings.levelConfig.GetStringArray("goal");

            for (int i = 0; i < goals.Length; i++)
            {
                var accessor = ConfigDatabase.instance.GetSection("levelbalance", goals[i]);
                if (accessor.GetString("id", string.Empty) == id)
                {
                    return accessor;
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces currentGoals with a fresh list built from the level config. Each section's
        /// "type" value X resolves to the class GartaLin.Classes.Goals.X, matched without regard to
        /// case. GetType is told to throw, so an unknown type stops loading. The class needs a
        /// constructor that takes the section accessor.
        /// </summary>
        private void CreateGoals()
        {
            var levelSettings = uFrameKernel.Container.Resolve<LevelSettingsService>();
            var goals = levelSettings.levelConfig.GetStringArray("goal");
            
            currentGoals = new List<BaseGoal>();
            
            for (int i = 0; i < goals.Length; i++)
            {
                var accessor = ConfigDatabase.instance.GetSection("levelbalance", goals[i]);
                

                if (!accessor.GetBool("hidden", false))
                {
                    var goalTypeString = "GartaLin.Classes.Goals." + accessor.GetString("type", string.Empty);
                    Type type = Assembly.GetExecutingAssembly().GetType(goalTypeString, true, true);
                    currentGoals.Add(Activator.CreateInstance(type, accessor) as BaseGoal);
                    AddUIGoal(currentGoals[currentGoals.Count - 1]);
                } else
                {
                    
                    var goalTypeString = "GartaLin.Classes.Goals." + accessor.GetString("type", string.Empty);
                    Type type = Assembly.GetExecutingAssembly().GetType(goalTypeString, true, true);
                    // A hidden goal is built and tracked like any other, but it gets no panel
                    // entry until another goal activates it.
                    currentGoals.Add(Activator.CreateInstance(type, accessor) as BaseGoal);
                }
            }

        }

        /// <summary>
        /// Sends HideAttentionCmd for each target of the goal that has an IHintable component.
        /// Targets without one are skipped.
        /// </summary>
        public void DehighlightGoal(BaseGoal goal)
        {
            var list = goal.GetTargets();

            if (list != null)
            {
                foreach (var goalTarget in list)
                {
                    if (goalTarget.GetComponent<IHintable>() != null)
                    {
                        Publish(new HideAttentionCmd()
                        {
                            target = goalTarget.GetComponent<IHintable>()
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Only the first goal is highlighted. A target is picked when it is hintable and its
        /// ResourceMapEntity reports work available and no pending task.
        /// </summary>
        public void HighlightNextGoal()
        {
            if (currentGoals.Count > 0)
            {
                tmpListToHighlight.Clear();

                var goal = currentGoals[0];

                var list = goal.GetAttentionTargets();

                if (list != null)
                {

                    foreach (var goalTarget in list)
                    {
                        var target = goalTarget.GetComponent<IHintable>();
                        
                        if (target != null && goalTarget.GetComponent<ResourceMapEntity>().IsWorkAvailable() && !goalTarget.GetComponent<ResourceMapEntity>().IsTaskPending())
                        {
                            tmpListToHighlight.Add(target);
                        }
                    }
                }
                
                // Show is called even when no target qualified and the list is empty.
                attentionService.Show(tmpListToHighlight);
            }
        }

        public void InitUI()
        {
            // The panel's first child serves as the template. It is registered with the pool under
            // its own name and then deactivated.
            panelTransform = GameObject.Find("goals-panel").transform;
            poolName = panelTransform.GetChild(0).name;
            poolService.Register(panelTransform.GetChild(0).gameObject.GetComponent<UIGoalEntity>());
            panelTransform.GetChild(0).gameObject.SetActive(false);
            
            // On scene unload the panel list is only cleared, and its entries are not released to
            // the pool.
            this.OnEvent<SceneLoaderEvent>()
                .Where(x => x.State == SceneState.Unloaded)
                .Subscribe(x =>
                {
                    currentUIGoals.Clear();
                });
        }
   
        /// <summary>
        /// The sequencer moves forward only here, so queued panel commands wait for frames.
        /// </summary>
        public void Update()
        {
            sequencer.Update();
        }

        /// <summary>
        /// Queues the panel change and does not apply it at once. animated picks the delayed
        /// fade-in command.
        /// </summary>
        public void AddUIGoal(BaseGoal goal, bool animated = false)
        {
            if (!animated)
            {
                sequencer.PushCmd(new CreateGoalCmd(this, goal));
            }
            else
            {
                sequencer.PushCmd(new CreateGoalAnimatedCmd(this, goal));
            }
        }

        /// <summary>
        /// Matches goals by reference and returns null if the goal has no panel entry.
        /// </summary>
        public UIGoalEntity GetUIGoalFor(BaseGoal goal)
        {
            for (int i = 0; i < currentUIGoals.Count; i++)
            {
                if (currentUIGoals[i].goal == goal)
                {
                    return currentUIGoals[i];
                }
            }

            return null;
        }

        public void RemoveUIGoal(BaseGoal goal)
        {
            sequencer.PushCmd(new RemoveGoalCmd(this, goal));
        }

        public void UpdateUIGoals()
        {
            for (int i = 0; i < currentUIGoals.Count; i++)
            {
                currentUIGoals[i].UpdateState();
            }
        }
    }

    /// <summary>
    /// Adds a panel entry at once. Update returns true on its first call, so the sequencer moves on
    /// right away.
    /// </summary>
    class CreateGoalCmd : CommandSequencerAction
    {

        private BaseGoal goal;

        GoalService service;
        public CreateGoalCmd(GoalService service, BaseGoal goal)
        {
            this.service = service;
            this.goal = goal;
        }

        public override bool Update()
        {
            UIGoalEntity uiGoal = service.poolService.Fetch(service.poolName) as UIGoalEntity;
            uiGoal.goal = goal;
            // Local z is set to 0 and the scale to one, so the pooled entry sits flat in the panel
            // whatever its last state was.
            Vector3 tmp = uiGoal.transform.localPosition;
            tmp.z = 0;
            uiGoal.transform.localPosition = tmp;
            uiGoal.transform.localScale = Vector3.one;
            service.currentUIGoals.Add(uiGoal);
            uiGoal.UpdateState();
            return true;
        }
    }

    /// <summary>
    /// Waits 0.5 seconds, then adds a panel entry that grows in width and then fades in. Because
    /// the command is not a MonoBehaviour, the coroutine runs on the service.
    /// </summary>
    class CreateGoalAnimatedCmd : CommandSequencerAction
    {

        private BaseGoal goal;

        GoalService service;
        public CreateGoalAnimatedCmd(GoalService service, BaseGoal goal)
        {
            this.service = service;
            this.goal = goal;
        }

        bool completeFlag;

        public IEnumerator _ShowCoroutine()
        {
            UIGoalEntity uiGoal = service.poolService.Fetch(service.poolName) as UIGoalEntity;
            uiGoal.goal = goal;
            Vector3 tmp = uiGoal.transform.localPosition;
            tmp.z = 0;
            uiGoal.transform.localPosition = tmp;
            uiGoal.transform.localScale = Vector3.one;
            service.currentUIGoals.Add(uiGoal);
            uiGoal.UpdateState();

            if (uiGoal != null)
            {
                CanvasGroup cav = uiGoal.GetComponent<CanvasGroup>();

                LayoutElement layoutElement = uiGoal.GetComponent<LayoutElement>();

                cav.alpha = 0;

                float t = 0;

                // The canvas layout is refreshed before sizeDelta is read, so the new entry's full
                // width is measured before it is set to 0.
                Canvas.ForceUpdateCanvases();

                float startSize = uiGoal.GetComponent<RectTransform>().sizeDelta.x;

                layoutElement.preferredWidth = 0f;

                // t rises by deltaTime, so each phase takes about one second, about 60 frames at
                // 60 fps.
                while (t < 1.0)
                {

                    layoutElement.preferredWidth = Mathf.Lerp(0f, startSize, t);

                    t += Time.deltaTime;
                    yield return null;
                }

                // Setting preferredWidth to -1 hands the width back to the layout group.
                layoutElement.preferredWidth = -1;

                t = 0f;

                while (t < 1.0)
                {
                    cav.alpha = Mathf.Lerp(0, 1, t);

                    t += Time.deltaTime;
                    yield return null;
                }

                cav.alpha = 1;

                completeFlag = true;
            }

            yield return null;
        }

        float timeout = 0.5f;

        bool isCoroutineStarted;

        /// <summary>
        /// Returns false until the delay has passed and the coroutine has finished. Only the first
        /// call after the delay starts the coroutine.
        /// </summary>
        public override bool Update()
        {

            timeout -= Time.deltaTime;
            if (timeout > 0)
            {
                return false;
            }

            if (!isCoroutineStarted)
            {
                isCoroutineStarted = true;
                service.StartCoroutine(_ShowCoroutine());
            }
            
            
            return completeFlag;
        }
    }

    /// <summary>
    /// Waits 1.5 seconds, then fades a goal's panel entry out, shrinks its width to 0, and returns
    /// it to the pool.
    /// </summary>
    class RemoveGoalCmd : CommandSequencerAction
    {

        private BaseGoal goal;

        GoalService service;
        public RemoveGoalCmd(GoalService service, BaseGoal goal)
        {
            this.service = service;
            this.goal = goal;
        }

        bool completeFlag;

        public IEnumerator _HideCoroutine()
        {
            UIGoalEntity uiGoal = service.GetUIGoalFor(goal);
            
            // When the goal has no panel entry, the command finishes right after its delay.
            if (uiGoal != null)
            {
                CanvasGroup cav = uiGoal.GetComponent<CanvasGroup>();

                LayoutElement layoutElement = uiGoal.GetComponent<LayoutElement>();

                float t = 0;

                while (t < 1.0)
                {
                    cav.alpha = Mathf.Lerp(1f, 0f, t);
                    t += Time.deltaTime;
                    yield return null;
                }

                float startSize = uiGoal.GetComponent<RectTransform>().sizeDelta.x;

                t = 0;

                while (t < 1.0)
                {
                    layoutElement.preferredWidth = Mathf.Lerp(startSize, 0, t);
                    t += Time.deltaTime;
                    yield return null;
                }
                service.poolService.Release(uiGoal);
                service.currentUIGoals.Remove(uiGoal);
                // Width and alpha are restored after release, so the next fetch of this pooled
                // entry starts fully visible and sized by the layout.
                layoutElement.preferredWidth = -1;
                cav.alpha = 1;
            }
            completeFlag = true;


            yield return null;
        }

        float timeout = 1.5f;

        bool isCoroutineStarted;

        public override bool Update()
        {
            

            timeout -= Time.deltaTime;
            if (timeout > 0)
            {
                return false;
            }
            
            if (!isCoroutineStarted)
            {
                isCoroutineStarted = true;
                service.StartCoroutine(_HideCoroutine());
            }


            return completeFlag;
        }
    }
}
