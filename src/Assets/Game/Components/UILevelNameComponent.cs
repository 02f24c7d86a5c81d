/*
 * Fills a text label with the level's name or number when a game scene finishes loading. It
 * listens for the SceneLoaderEvent whose state is Loaded and whose root is a GameScene. It then
 * shows either a translated name or a player-facing number, depending on useNumber.
 */
using System;
using GartaLin;
using GartaLin.Components;
using uFrame.Kernel;
using UniRx;
using UnityEngine.UI;

namespace Assets.Game.Components
{
    public class UILevelNameComponent : uFrameComponent
    {
        public Text levelName;
        public bool useNumber = false;

        public void Awake()
        {
            this.OnEvent<SceneLoaderEvent>()
                     .Where(x => x.State == SceneState.Loaded && x.SceneRoot is GameScene)
                     .Subscribe(x =>
                     {
                         if (this.useNumber) {
                             // Settings hold a zero-based index, so 1 is added. Numbers above 40
                             // then drop by 4, so index 50 becomes 51 and shows "47".
                             var levelNumber = (x.SceneRoot as GameScene).Settings.levelNumber + 1;
                             // Takes the zero-based index again, because levelNumber was shifted
                             // by one.
                             if (UIGlobalMapWindow.IsBonusLevel(levelNumber - 1))
                             {
                                 this.levelName.text = TR._("ui.bonuslevel.header");
                             }
                             else
                             {
                                 this.levelName.text = (levelNumber > 40) ? (levelNumber - 4).ToString() : levelNumber.ToString();
                             }
                         } else {
                             // In name mode the zero-based index builds the key, so index 3 looks
                             // up "level_3.level_name".
                             this.levelName.text = TR._("level_" + (x.SceneRoot as GameScene).Settings.levelNumber + ".level_name");
                         }
                     });
        }
    }
}
