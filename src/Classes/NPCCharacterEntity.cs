/*
 * Makes an enemy-derived NPC that goes up one level each time its task finishes, reloading its
 * config for that level and optionally disabling itself.
 */
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class NPCCharacterEntity : BaseEnemy
    {
        public bool disableOnInteract = true;
        private int level = 0;

        public NPCCharacterEntity()
            : base()
        {

        }

        public override void Awake()
        {
            base.Awake();

            this.gameObject.AddComponent<CharacterEntity>();
            this.punchScaleOnClick = false;
            this.deactivateOnFinished = false;
            this.removeFromPathOnFinished = false;
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();

            if (this.disableOnInteract)
            {
                this.Disable();
            }

            // Level rises before LoadConfig runs, so GetConfigKey then returns the next level's
            // key.
            level++;
            LoadConfig();

            this.Publish(new GoalUpdateAttentionCmd());
        }

        public override string GetConfigKey(int overrideLevel = -1)
        {
            // Keys have the form id__level: id guard at level 2 gives guard__2. A non-negative
            // overrideLevel such as 0 replaces the stored level.
            return this.id + "__" + ((overrideLevel > -1) ? overrideLevel : level);
        }

    }
}
