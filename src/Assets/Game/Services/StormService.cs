/*
 * Runs a repeating storm cycle for the game scene. When a GameScene loads, the level settings
 * decide whether the cycle is on and supply its timings. Update then drives one timer through
 * alternating idle and storm phases: the first storm starts after a fixed delay, each storm lasts
 * a set duration, and each later pause is drawn at random between a minimum and a maximum.
 * Starting plays an FX at once but announces the storm two seconds later through a PlayMaker event
 * and a StartSnowStormEvent, while stopping announces at once. Unloading the scene turns the cycle
 * off until the next load reads the settings again.
 */
using System.Collections;
using GartaLin;
using GartaLin.Services;
using UniRx;
using uFrame.Kernel;
using UnityEngine;

namespace Assets.Game.Services
{
    public class StartSnowStormEvent
    {
        public int tapCount;
        public string type;
    }

    public class StopSnowStormEvent
    {
    }

    public class StormService : SystemServiceMonoBehavior
    {
        [uFrame.IOC.Inject]
        public InputService inputService;
        [uFrame.IOC.Inject]
        public LevelSettingsService settingsService;

        private float firstStartTime;
        private float minTimeRestart;
        private float maxTimeRestart;
        private float duration;
        /// <summary>
        /// Seconds since the last phase change. It is reset to zero on each start and stop, so it
        /// measures either the idle gap or the storm length, depending on snowStormRunning.
        /// </summary>
        private float timeout;
        /// <summary>
        /// Idle gap before each storm after the first one, picked in StopSnowStorm.
        /// </summary>
        private float currentTimeRestart;
        private int tapCount;
        private bool enabled;

        private bool isFirstStartHasBeen;
        private bool snowStormRunning;

        private string stormType;
        private string stormFx;

        public void Awake()
        {
            this.OnEvent<SceneLoaderEvent>()
                .Where(x => x.State == SceneState.Loaded && x.SceneRoot is GameScene)
                .Subscribe(x =>
            {
                InitConfigValues();
            });
            this.OnEvent<SceneLoaderEvent>()
                .Where(x => x.State == SceneState.Unloaded && x.SceneRoot is GameScene)
                .Subscribe(x =>
            {
                // Clearing the first-start flag makes the next loaded scene wait firstStartTime
                // again instead of a random gap.
                enabled = false;
                isFirstStartHasBeen = false;
                snowStormRunning = false;
                timeout = 0.0f;
            });
        }

        public override void Setup()
        {
            base.Setup();

            isFirstStartHasBeen = false;
            snowStormRunning = false;

            timeout = 0.0f;
            currentTimeRestart = 0.0f;
        }

        private void InitConfigValues()
        {
            // Every value falls back to its default when the level config lacks the key, and with
            // the defaults the cycle stays off.
            enabled = settingsService.levelConfig.GetBool("storm_service_enabled", false);
            tapCount = settingsService.levelConfig.GetInt("storm_service_tapcount", 0);

            firstStartTime = settingsService.levelConfig.GetFloat("storm_service_firststarttime", 0.0f);

            minTimeRestart = settingsService.levelConfig.GetFloat("storm_service_mintimerestart", 0.0f);
            maxTimeRestart = settingsService.levelConfig.GetFloat("storm_service_maxtimerestart", 0.0f);

            duration = settingsService.levelConfig.GetFloat("storm_service_duration", 0.0f);

            stormType = settingsService.levelConfig.GetString("storm_service_type", "snow");
            stormFx = settingsService.levelConfig.GetString("storm_service_fx", "fx-blizzard-storm");
        }

        public void Update()
        {
            if (enabled)
            {
                if (uFrameKernel.IsKernelLoaded)
                {
                    timeout += Time.deltaTime;

                    if (!snowStormRunning)
                    {
                        // Example with firststarttime 10, duration 20 and restart 30 to 60: the
                        // storm starts at 10 s, stops at 30 s, then starts again 30 to 60 s later.
                        if (!isFirstStartHasBeen)
                        {
                            if (timeout >= firstStartTime)
                            {
                                StartSnowStorm();
                            }
                        }
                        else
                        {
                            if (timeout >= currentTimeRestart)
                            {
                                StartSnowStorm();
                            }
                        }
                    }
                    else
                    {
                        if (timeout >= duration)
                        {
                            StopSnowStorm();
                        }
                    }
                }
            }
        }

        private void StartSnowStorm()
        {
            timeout = 0;

            snowStormRunning = true;
            isFirstStartHasBeen = true;

            Publish(new PlayFXCmd()
            {
                fxName = stormFx,
                position = Vector3.zero,
                timeout = duration
            });

            StartCoroutine(SendEvent());
        }

        private void StopSnowStorm()
        {
            timeout = 0;
            snowStormRunning = false;

            // Random.Range with float arguments can return either bound, so equal minimum and
            // maximum give a fixed gap.
            currentTimeRestart = UnityEngine.Random.Range(minTimeRestart, maxTimeRestart);
            // Requires a PlayMakerFSM component on the same GameObject.
            GetComponent<PlayMakerFSM>().SendEvent("STORM_STOPPED");
            Publish(new StopSnowStormEvent());
        }

        private IEnumerator SendEvent()
        {
            // The FX is already playing, but listeners hear of the storm only after this delay;
            // with a duration under two seconds, STORM_STOPPED is sent before STORM_STARTED.
            yield return new WaitForSeconds(2.0f);
            GetComponent<PlayMakerFSM>().SendEvent("STORM_STARTED");
            Publish(new StartSnowStormEvent() { tapCount = tapCount, type = stormType });
        }
    }
}
