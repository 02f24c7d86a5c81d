/*
 * Loads the balance sections for the game scene being instantiated and announces them with
 * LevelSettingsServiceLoadedEvent. LevelTimeService reads levelConfig, and LevelRuleController
 * reads currentLevel.
 */
using UnityEngine;
using System;
using IniParser;
using IniParser.Model;
using IniParser.Parser;
using System.Linq;
using GartaLin.Classes;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class LevelSettingsServiceLoadedEvent
    {
    }
    
    public class LevelSettingsService : SystemServiceMonoBehavior
    {
        public IniSectionAccessor maxLevelConfig;
        public IniSectionAccessor levelConfig;

        public int currentLevel = 0;

        public override void Setup()
        {
            base.Setup();

            // Runs on the Instantiated state. A scene without settings falls back to level 0, so
            // both sections are looked up as "level_0".
            OnEvent<SceneLoaderEvent>().Where(evt => evt.State == SceneState.Instantiated && evt.SceneRoot is GameScene).Subscribe(evt =>
            {
                var gameSceneSettings = (evt.SceneRoot as GameScene).Settings;
                maxLevelConfig = ConfigDatabase.instance.GetSection("maxlevels", "level_" + (gameSceneSettings != null ? gameSceneSettings.levelNumber : 0));
                levelConfig = ConfigDatabase.instance.GetSection("levelbalance", "level_" + (gameSceneSettings != null ? gameSceneSettings.levelNumber : 0));
                currentLevel = gameSceneSettings != null ? gameSceneSettings.levelNumber : 0;

                Publish(new LevelSettingsServiceLoadedEvent());
            });
        }
    }
}
