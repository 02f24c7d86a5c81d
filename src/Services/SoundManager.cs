/*
 * Plays pooled audio for music, sound effects and a volume test, with one instance kept alive
 * across scene loads. Awake sets the static instance, drops null clips and warms a pool of 15
 * AudioPoolable clones. Effects and the test sound go into playingSounds. Update counts down
 * optional timeouts and returns finished sources to the pool. The music source stays outside that
 * list; whenever it stops, Update restarts it with a random clip from tracks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

using GartaLin.Classes.Pool;
using GartaLin.Components;

namespace GartaLin.Services
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Names of the music clips Update chooses from; an empty array disables the music restart.
        /// </summary>
        public string[] tracks = new string[0];

        /// <summary>
        /// Clips looked up by asset name; null entries are removed in Awake.
        /// </summary>
        public AudioClip[] _clips;

        public AudioMixerGroup sfxMixer;
        public AudioMixerGroup musicMixer;
        public AudioMixerGroup testMixer;

        /// <summary>
        /// Sources that Update releases to the pool once they stop playing.
        /// </summary>
        public List<AudioPoolable> playingSounds = new List<AudioPoolable>();
        /// <summary>
        /// Remaining seconds per sound; Update stops a source once its value drops below zero.
        /// </summary>
        public Dictionary<AudioPoolable, float> timeouts = new Dictionary<AudioPoolable, float>();

		public PoolManager<AudioPoolable> poolManager;

        private static SoundManager Instance;

        public AudioPoolable original;
        public AudioPoolable musicTrack;

        /// <summary>
        /// Volume is on a 0-100 scale, divided by 100 and preprocessed before it is written to the
        /// test mixer's exposed "TestVolume" parameter.
        /// </summary>
        public void PlayTestSound(float volume)
        {
            float newVolume = GartaLin.Classes.OptionsManager.PreprocessVolume(volume / 100f);

            testMixer.audioMixer.SetFloat("TestVolume", newVolume);

            AudioPoolable poolable = poolManager.Fetch(original.name);
            poolable.GetSource().clip = GetClipByName("test");
            poolable.GetSource().outputAudioMixerGroup = testMixer;
            poolable.GetSource().loop = false;
            poolable.GetSource().Play();
            playingSounds.Add(poolable);
        }

        public static SoundManager GetInstance()
        {
            if (Instance == null)
            {
                return null;
            }
            return Instance;
        }

        public void Awake()
        {
            // A later copy destroys its own GameObject so the first instance stays the only one.
            if (Instance != null)
            {
                Destroy(this.gameObject);
                return;
            }

            _clips = _clips.Where(x => x != null).ToArray();

            Instance = this;
            // The instance survives scene loads, so music and pooled sources persist between
            // scenes.
            DontDestroyOnLoad(this);

            poolManager = new PoolManager<AudioPoolable>(PopulateFunction, DestroyFunction);
            poolManager.Create(original).Warmup(15);
        }

		public void MusicRandomOffset()
		{
			// Seeks the playing music to a random point between 10% and 50% of its length, e.g. 20
			// to 100 seconds for a 200-second clip.
			if (musicTrack != null) {
				if (musicTrack.GetSource().isPlaying) 
				{
					musicTrack.GetSource().time = UnityEngine.Random.Range(musicTrack.GetSource().clip.length * .1f, musicTrack.GetSource().clip.length * .5f);

				}
			}
		}

        /// <summary>
        /// The first call fetches a music source routed to the music mixer. Later calls stop the
        /// current track only when none of the new names is in the old list, so shared tracks keep
        /// playing. Update then starts a random new one.
        /// </summary>
        public void PlayMusic(params string[] tracks)
        {
            if (musicTrack == null)
            {
                musicTrack = poolManager.Fetch(original.name);
                var src = musicTrack.GetSource();
                src.outputAudioMixerGroup = musicMixer;
            }
            else
            {
                bool isEqual = false;
                for (var i = 0; i < tracks.Length; i++)
                {
					if (Array.IndexOf (this.tracks, tracks [i]) > -1)
						isEqual = true;
                }
                if (!isEqual)
                {
                    musicTrack.GetSource().Stop();
                }

            }

            this.tracks = tracks;
        }

        /// <summary>
        /// Timeout is in seconds; values of zero or less leave the sound to finish or loop on its
        /// own.
        /// </summary>
        public AudioPoolable PlaySound(Vector3 position, string name, bool isLoop = false, float timeout = -1)
        {
            AudioPoolable poolable = poolManager.Fetch(original.name);
            poolable.GetSource().clip = GetClipByName(name);
			poolable.GetSource().outputAudioMixerGroup = sfxMixer;
            poolable.GetSource().loop = isLoop;
            poolable.GetSource().Play();

            poolable.transform.position = position;
            playingSounds.Add(poolable);
            if (timeout > 0)
            {
                timeouts.Add(poolable, timeout);
            }

            return poolable;
        }

        public AudioPoolable PlaySound(string name, bool isLoop = false, float timeout = -1)
        {
            AudioPoolable poolable = poolManager.Fetch(original.name);
            poolable.GetSource().clip = GetClipByName(name);
			poolable.GetSource().outputAudioMixerGroup = sfxMixer;
            poolable.GetSource().loop = isLoop;
            poolable.GetSource().Play();

            // The positionless overload places the source at the world origin.
            poolable.transform.position = Vector3.zero;
            playingSounds.Add(poolable);
            if (timeout > 0)
            {
                timeouts.Add(poolable, timeout);
            }

            return poolable;
        }

        /// <summary>
        /// Linear search by clip name; the first match wins and an unknown name gives null.
        /// </summary>
        public AudioClip GetClipByName(string name)
        {
            for (var i = 0; i < _clips.Length; i++)
            {
                if (_clips[i].name == name)
                {
                    return _clips[i];
                }
            }

            return null;
        }

        public void Update()
        {
            // Music
            if (tracks.Length > 0 && !musicTrack.GetSource().isPlaying)
            {
                // Restarts from time 0 with a randomly chosen track, so the same track can repeat.
                musicTrack.GetSource().clip = GetClipByName(tracks[Random.Range(0, tracks.Length)]);
                musicTrack.GetSource().Stop();
                musicTrack.GetSource().time = 0;
                musicTrack.GetSource().Play();
            }

            // Sounds
            List<AudioPoolable> keys = new List<AudioPoolable>(timeouts.Keys);
            for (var i = 0; i < keys.Count; i++)
            {
                timeouts[keys[i]] -= Time.deltaTime;

                if (timeouts[keys[i]] < 0)
                {
                    // The source is only stopped here; the release loop below then returns it to
                    // the pool.
                    keys[i].GetSource().Stop();
                }
            }

            // Releases at most one stopped source per frame because of the break below, so other
            // finished sources wait for later frames.
            for (var i = 0; i < playingSounds.Count; i++)
            {
                if (playingSounds[i].GetSource().isPlaying)
                {
                    continue;
                }

                poolManager.Release(playingSounds[i]);

                if (timeouts.ContainsKey(playingSounds[i]))
                {
                    timeouts.Remove(playingSounds[i]);
                }
                playingSounds.RemoveAt(i);
                break;
            }
        }

        /// <summary>
        /// Mutes or restores volume only on sounds playing now; the music source is not in
        /// playingSounds and is unaffected.
        /// </summary>
        public void Toggle(bool flag)
        {
            if (flag == false)
            {
                for (var i = 0; i < playingSounds.Count; i++)
                {
                    playingSounds[i].GetSource().volume = 0;
                }
            }
            else
            {
                for (var i = 0; i < playingSounds.Count; i++)
                {
                    playingSounds[i].GetSource().volume = 1;
                }
            }
        }

        private void DestroyFunction(AudioPoolable entity)
        {
            Destroy(entity.gameObject);
        }

        private AudioPoolable PopulateFunction(AudioPoolable original)
        {
            GameObject container = GameObject.Instantiate(original.gameObject);
            // Gives the clone the original's name instead of the Unity "(Clone)" name.
            container.name = original.name;
            // The clone goes under the original's parent, or if it has none, under this object's
            // child of the same name.
            container.transform.SetParent(original.transform.parent == null ? transform.Find(container.name) : original.transform.parent);
            return container.GetComponent<AudioPoolable>();
        }
    }
}
