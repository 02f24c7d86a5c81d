/*
 * Repairable resource that, on task completion, creates a new spell star from the prefab at its
 * own position with its points value. It launches the star before running the base completion.
 */
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class SpellRestoreEntity : ResourceRepairable
    {
        public SpellStarEntity spellStarPrefab;
        public int points = 50;

        public override void OnTaskFinished()
        {
            // Instantiate creates a new copy on each completion.
            SpellStarEntity spellStarEntity = (Instantiate(spellStarPrefab.gameObject)).GetComponent<SpellStarEntity>();
            spellStarEntity.transform.position = this.transform.position;
            spellStarEntity.points = this.points;
            spellStarEntity.Run();
            base.OnTaskFinished();
        }
    }
}
