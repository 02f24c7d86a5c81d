// Stand-in for UnityEngine's Animator and AnimatorStateInfo: parameters, layer weights and the last state played are kept; nothing animates (Unity engine is not available here).
// The scene gives the states' clip events, which are called as Unity's animation events are, and the states that bool parameters play.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string stateName;
		internal float time;

		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + stateName); } }
		public int shortNameHash { get { return Animator.StringToHash(stateName); } }
		public int nameHash { get { return fullPathHash; } }
		/// <summary>
		/// Always 1 in this stub; Unity gives the length of the playing state's clip.
		/// </summary>
		public float length { get { return 1f; } }
		public float normalizedTime { get { return time; } }
		public bool loop { get { return false; } }

		public bool IsName(string name)
		{
			return name == stateName || name == "Base Layer." + stateName;
		}

		// No controller data here: a state carries a tag when its name contains it (e.g. "LadderUp" is tagged "ladder").
		public bool IsTag(string tag)
		{
			return !string.IsNullOrEmpty(tag) && stateName != null && stateName.IndexOf(tag, StringComparison.OrdinalIgnoreCase) >= 0;
		}
	}

	public class Animator : Behaviour
	{
		// Each layer plays one state at a time; its normalized time runs with game time and speed, length 1 s.
		class LayerState
		{
			public string name = "";
			public float time;
			public float weight;
			public float lastSync;
			public float passed;
		}

		class ClipEvent
		{
			public string state, functionName;
			public float time;
			public object parameter;
		}

		[NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		[NonSerialized] readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
		[NonSerialized] readonly List<LayerState> layers = new List<LayerState>();
		readonly List<ClipEvent> clipEvents = new List<ClipEvent>();
		readonly Dictionary<string, string> boolStates = new Dictionary<string, string>();
		float m_Speed = 1f;

		public float speed { get { return m_Speed; } set { SyncAll(); m_Speed = value; } }
		public int layerCount { get { return Math.Max(1, layers.Count); } }
		public bool applyRootMotion { get; set; }

		LayerState Layer(int layer)
		{
			if (layer < 0) layer = 0;
			while (layers.Count <= layer) layers.Add(new LayerState { weight = layers.Count == 0 ? 1f : 0f, lastSync = Time.time });
			var s = layers[layer];
			Sync(s);
			return s;
		}

		void Sync(LayerState s)
		{
			float now = Time.time;
			if (isActiveAndEnabled) s.time += (now - s.lastSync) * m_Speed;
			s.lastSync = now;
		}

		void SyncAll() { foreach (var s in layers) Sync(s); }

		// Enabling starts the default state again, as Unity does.
		void OnEnable()
		{
			foreach (var s in layers) { s.name = ""; s.time = 0f; s.passed = 0f; s.lastSync = Time.time; }
		}

		// A state's clip event as the clip held it ("" the default state, entered on enabling; its time in seconds): the
		// function is called by name, with its parameter, on the animator's object as the state's time passes it.
		public void AddClipEvent(string state, float time, string functionName, object parameter = null)
		{
			clipEvents.Add(new ClipEvent { state = state, time = time, functionName = functionName, parameter = parameter });
		}

		// A transition of the controller as the scene gives it: while the bool parameter is set, that state plays.
		public void AddBoolState(string parameter, string state)
		{
			boolStates[parameter] = state;
		}

		void Update()
		{
			if (clipEvents.Count == 0) return;
			Layer(0);
			for (int i = 0; i < layers.Count; i++)
			{
				var s = layers[i];
				Sync(s);
				float from = s.passed, to = s.time;
				string state = s.name;
				s.passed = to;
				foreach (var e in clipEvents)
					if (e.state == state && e.time >= from && e.time < to) SendMessage(e.functionName, e.parameter);
			}
		}

		void OnDisable() { SyncAll(); }

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (var b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		string NameOf(int hash) { string n; return hashNames.TryGetValue(hash, out n) ? n : hash.ToString(); }
		string Remember(string name) { hashNames[StringToHash(name)] = name; return name; }

		void Enter(string state, int layer, float normalizedTime)
		{
			var s = Layer(layer);
			s.name = state;
			s.time = float.IsNegativeInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime;
			s.passed = s.time;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(Remember(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(NameOf(stateNameHash), layer, normalizedTime); }
		/// <summary>
		/// The transition duration is ignored and the state starts at once, whereas Unity blends
		/// into it over that time.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) { Play(stateName, layer, normalizedTimeOffset); }
		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) { Play(stateHashName, layer, normalizedTimeOffset); }
		/// <summary>
		/// The duration is ignored, and the offset, which Unity takes in seconds, is used here as
		/// normalized time.
		/// </summary>
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) { Play(stateName, layer, fixedTimeOffset); }
		public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) { Play(stateHashName, layer, fixedTimeOffset); }
		public void ForceStateNormalizedTime(float normalizedTime) { Layer(0).time = normalizedTime; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var s = Layer(layerIndex);
			return new AnimatorStateInfo { stateName = s.name, time = s.time };
		}

		/// <summary>
		/// Always true in this stub; Unity checks whether that layer has a state with that hash.
		/// </summary>
		public bool HasState(int layerIndex, int stateID) { return true; }
		public float GetLayerWeight(int layerIndex) { return Layer(layerIndex).weight; }
		public void SetLayerWeight(int layerIndex, float weight) { Layer(layerIndex).weight = weight; }

		T Get<T>(string name) { object v; return parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T); }
		public void SetBool(string name, bool value)
		{
			string state;
			if (value != GetBool(name) && boolStates.TryGetValue(name, out state)) Enter(value ? state : "", 0, 0f);
			parameters[name] = value;
		}
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return Get<int>(name); }
		/// <summary>
		/// The trigger stays set until ResetTrigger, whereas Unity clears it when a transition uses
		/// it.
		/// </summary>
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters[name] = false; }
	}
}
