/*
 * Wraps the AudioSource on a pooled object so the sound system can stop, pause and resume it, and
 * identifies its pool by the object name.
 */
using UnityEngine;
using GartaLin.Classes.Pool;

namespace GartaLin.Components {
    public class AudioPoolable : MonoBehaviour, IPoolable {
        private AudioSource source;

        public void Awake() {
            source = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Pause calls Stop, so Continue replays the clip from its start rather than resuming.
        /// </summary>
        public void Pause() {
            if (source != null) {
                source.Stop();
            }
        }

        public void Continue() {
            if (source != null) {
                source.Play();
            }
        }

        public void Stop() {
            if (source != null) {
                source.Stop();
            }
        }

        public AudioSource GetSource() {
            return source;
        }

        public string GetPoolName() {
            return name;
        }

        public void OnPoolFetch() {

        }

        /// <summary>
        /// Resets volume to 1 so a sound quieted before release starts at full volume on its next
        /// fetch; source must already be set by Awake.
        /// </summary>
        public void OnPoolRelease() {
            source.Stop();
            source.volume = 1;
        }
    }
}
