/*
 * Brain task for a character working on its current task target. Start reads the task, starts the
 * action animation and an optional sound, and may hide the worker. Update counts down the target's
 * interact count, scaled by interaction speed, and reports progress to the target. Stop restores
 * the sorting layer, gives the worker a copy of the target's produce plus any bag bonus, and ends
 * the animation. Animator events are forwarded to the target.
 */
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes.CharacterActions{
	using GartaLin;

    public class CharacterInteractionTask : BrainTask
    {
        float currentInteractCount;
        Task task;
        float timeout;
        float maxTimeout;
        SpellService spellService;
        MapEntity.eVirtualSortingLayer defaultVirtualSortingLayer;


        public CharacterInteractionTask()
        {

        }
        /// <summary>
        /// Progress is reported before the decrement. With an interact count of 4 and a speed of 2,
        /// the first frame reports 0, one second in reports 0.5, and the task ends after two
        /// seconds.
        /// </summary>
        override public bool Update()
        {
            task.target.OnTaskProgress(1f - timeout / maxTimeout);
            timeout -= Time.deltaTime * character.GetInteractionSpeed();
            return timeout <= 0;
        }

        override public void Start()
        {
            base.Start();
            defaultVirtualSortingLayer = character.sortingLayer;
            task = character.GetCurrentTask();

            currentInteractCount = task.target.GetInteractCount();
            timeout = currentInteractCount;
            maxTimeout = timeout;
            character.GetComponent<Animator>().SetFloat("action_idx", task.target.GetInteractAction());
            character.GetComponent<Animator>().SetBool("action", true);

            character.mover.LookAt(task.target.GetPosition());

            // Only the worker in slot 0 plays the sound. ONE_SHOT passes the countdown as the
            // duration; other modes pass -1.
            if (task.slotIndex == 0)
            {
                var key = task.target.GetInteractSoundKey();
                var mode = task.target.GetInteractSoundMode();
                if (!string.IsNullOrEmpty(key))
                {
                    SoundManager.GetInstance().PlaySound(task.target.GetPosition(), key, mode == eSoundMode.LOOP, mode == eSoundMode.ONE_SHOT ? timeout : -1);
                }
            }
            spellService = uFrame.Kernel.uFrameKernel.Container.Resolve<SpellService>();

            // && binds tighter than ||, so this means an invisible-interact MineBuilding or any
            // MineProducingBuilding. Stop uses the same test to show the worker again.
            if (task.target is MineBuilding && (task.target as MineBuilding).isInvisibleInteract || task.target is MineProducingBuilding)
            {
                (character as WorkerEntity).Hide();
            }
        }

        public override void SendEvent(string ev)
        {
            base.SendEvent(ev);
            if (task != null)
            {
                task.target.OnWorkerAnimatorEvent(ev);
            }
        }

        override public void Stop()
        {
            base.Stop();

            character.sortingLayer = defaultVirtualSortingLayer;



            // Only slot 0 collects produce, and never from a BaseBuilding.
            if (task.slotIndex == 0 && !(task.target is BaseBuilding))
            {
                var targetProduce = task.target.GetProduce();
                // Each resource is cloned, so the bonus below changes the worker's copy and not
                // the target's own array.
                var produce = new Resource[targetProduce.Length];
                for (int i = 0; i < produce.Length; i++)
                {
                    produce[i] = targetProduce[i].Clone();
                }

                if (spellService.IsSpellRunning(eSpellType.BAG_BONUS) || spellService.IsSpellRunning(eSpellType.BAG_BONUS_CE) )
                {
                    for (int i = 0; i < produce.Length; i++)
                    {
                        // While either bag bonus spell runs, FOOD, GOLD and MATERIALS each gain
                        // the configured count, which defaults to 1, so FOOD 3 becomes 4.
                        if (produce[i].Type == Resource.eType.FOOD || produce[i].Type == Resource.eType.GOLD || produce[i].Type == Resource.eType.MATERIALS)
                        {
                            produce[i].Count += ConfigDatabase.instance.GetSection("globalsettings", "global").GetInt("spell.bag_bonus.count", 1);
                        }
                    }
                }

                if (produce != null && produce.Length > 0 && character is WorkerEntity)
                    (character as WorkerEntity).SetCarrying(produce);
            }
            character.GetComponent<Animator>().SetBool("action", false);

            if (task.target is MineBuilding && (task.target as MineBuilding).isInvisibleInteract || task.target is MineProducingBuilding)
            {
                (character as WorkerEntity).Show();
            }
        }
    }
}
