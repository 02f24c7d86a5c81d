/*
 * Building that raises the maximum resources by its config "restoretime" value. This happens at
 * level initialisation when its level is above zero and again on each LevelUp. It sends
 * "STORAGE_BUILDED" to its FSM when its task finishes.
 */
using GartaLin.Utils;
using UnityEngine;

namespace GartaLin.Classes
{
    public class StorageBuilding : BaseBuilding
    {
        public override void OnLevelInitialize()
        {
            base.OnLevelInitialize();
            // A building at level 0 adds nothing at level start.
            if (level > 0)
                Publish(new AddMaxResourcesCmd { maxResources = config.GetInt("restoretime", 0) });
        }

        public override void LevelUp()
        {
            base.LevelUp();
            Publish(new AddMaxResourcesCmd { maxResources = config.GetInt("restoretime", 0) });
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();
            if (fsm != null)
                fsm.SendEvent("STORAGE_BUILDED");
        }

        public override void LoadConfig()
        {
            base.LoadConfig();
        }
    }
}
