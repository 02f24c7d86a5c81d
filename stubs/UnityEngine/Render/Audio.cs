// Stand-in for UnityEngine's AudioSource and AudioClip and UnityEngine.Audio's AudioMixer and AudioMixerGroup: they keep what the game sets; nothing is heard (Unity engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int m_Samples = 44100, m_Channels = 1, m_Frequency = 44100;

		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
		}

		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
	}

	// Plays in unscaled time: isPlaying from Play until Stop, or until the clip's length has passed (unless looping).
	public class AudioSource : Behaviour
	{
		[System.NonSerialized] bool playing, paused;
		[System.NonSerialized] float startedAt, startPosition, pausedPosition;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

		float Position
		{
			get
			{
				if (paused) return pausedPosition;
				float p = startPosition + (Time.unscaledTime - startedAt) * System.Math.Abs(pitch);
				if (loop && clip != null && clip.length > 0f) p %= clip.length;
				return p;
			}
		}

		public bool isPlaying
		{
			get { return playing && !paused && clip != null && (loop || startPosition + (Time.unscaledTime - startedAt) * System.Math.Abs(pitch) < clip.length); }
		}

		public float time
		{
			get { return playing ? Position : 0f; }
			set { startPosition = value; startedAt = Time.unscaledTime; pausedPosition = value; }
		}

		public void Play()
		{
			if (clip == null) return;
			if (!paused) startPosition = 0f;
			else startPosition = pausedPosition;
			playing = true;
			paused = false;
			startedAt = Time.unscaledTime;
		}

		public void Stop() { playing = false; paused = false; startPosition = 0f; }
		public void Pause() { if (isPlaying) { pausedPosition = Position; paused = true; } }
		public void UnPause() { if (paused) Play(); }

		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() { Stop(); }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		Dictionary<string, float> values;
		Dictionary<string, AudioMixerGroup> groups;

		AudioMixer() { }

		// Every parameter counts as exposed: set values are kept and read back.
		public bool SetFloat(string name, float value) { (values ?? (values = new Dictionary<string, float>()))[name] = value; return true; }
		public bool GetFloat(string name, out float value) { value = 0f; return values != null && values.TryGetValue(name, out value); }
		public bool ClearFloat(string name) { return values != null && values.Remove(name); }

		// The group at that path in this mixer (made on first request).
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			if (groups == null) groups = new Dictionary<string, AudioMixerGroup>();
			AudioMixerGroup g;
			// Always one group, made on first request for any path; Unity returns only existing
			// matching groups, possibly none.
			if (!groups.TryGetValue(subPath ?? "", out g)) groups[subPath ?? ""] = g = new AudioMixerGroup(this) { name = subPath };
			return new[] { g };
		}
	}

	public class AudioMixerGroup : Object
	{
		AudioMixer m_Mixer;

		AudioMixerGroup() { }
		internal AudioMixerGroup(AudioMixer mixer) { m_Mixer = mixer; }

		// A group made without a mixer (a missing asset) gets one of its own.
		public AudioMixer audioMixer
		{
			get
			{
				if (m_Mixer == null) m_Mixer = (AudioMixer)System.Activator.CreateInstance(typeof(AudioMixer), true);
				return m_Mixer;
			}
		}
	}
}
