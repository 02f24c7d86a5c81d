/*
 * Plays a pooled sound by key once the level-start event arrives, stops it when the object is
 * disabled, and plays it again on re-enable after the level has started.
 */
using System;
using UnityEngine;
using GartaLin.Services;
using GartaLin.Classes.Pool;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Components
{
	public class AmbientSound : uFrameComponent {

		public string 					soundKey;
		public bool 					loop = true;
		public bool						playOnStart = true;

		private AudioPoolable 			currentSound;
		private bool					isLevelStarted = false;

        public void Awake() {
            this.OnEvent<LevelGameStart>().Subscribe(x => {
                OnLevelStarted();
            });
        }

		public void OnLevelStarted () {
			isLevelStarted = true;
			if (playOnStart) {
				currentSound = SoundManager.GetInstance().PlaySound(soundKey, loop, -1);
			}
		}

		public void OnDisable () {
			if (currentSound != null) {
				currentSound.Stop();
				currentSound = null;
			}
		}

		public void OnEnable () {
			// isLevelStarted keeps OnEnable, which also runs before the level starts, from playing
			// the sound early; any leftover handle is stopped first so the old instance is not
			// left playing.
			if (playOnStart && isLevelStarted) {
				if (currentSound != null) {
					currentSound.Stop();
					currentSound = null;
				}
				currentSound = SoundManager.GetInstance().PlaySound(soundKey, loop, -1);
			}
		}
	}
}
