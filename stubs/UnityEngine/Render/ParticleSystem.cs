// Stand-in for UnityEngine's ParticleSystem: play/stop/emission state over game time; nothing is drawn (Unity engine is not available here).
using System;

namespace UnityEngine
{
	// Plain model: one shot of `duration` seconds (no looping), while it emits there is one particle,
	// and particles live `startLifetime` seconds after emission ends. It starts playing when added (play on awake); like Unity it brings its ParticleSystemRenderer.
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get { return ps.emissionOn; } set { ps.SetEmission(value); } }
		}

		bool emissionOn = true;
		[NonSerialized] bool playing = true;
		[NonSerialized] float playStart = Time.time, emitEnd = float.NegativeInfinity, clearedAt = float.NegativeInfinity;
		const float duration = 1f, startLifetime = 1f;

		public EmissionModule emission { get { return new EmissionModule(this); } }

		float Now { get { return Time.time; } }

		// When emission ends (or ended): stopped, emission off, or the shot's duration over.
		float EmissionEnd { get { return playing && emissionOn ? playStart + duration : emitEnd; } }

		void EndEmission() { emitEnd = Math.Min(Now, EmissionEnd); }

		void SetEmission(bool on)
		{
			if (on == emissionOn) return;
			if (!on) EndEmission();
			emissionOn = on;
		}

		public int particleCount
		{
			get
			{
				float end = EmissionEnd;
				if (end <= clearedAt || Now < playStart) return 0;
				return Now < end + startLifetime ? 1 : 0;
			}
		}

		void ForAll(bool withChildren, Action<ParticleSystem> act)
		{
			if (!withChildren) { act(this); return; }
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) act(ps);
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren) { ForAll(withChildren, ps => ps.DoPlay()); }
		void DoPlay()
		{
			if (playing && Now < EmissionEnd) return;
			playing = true;
			playStart = Now;
		}

		public void Stop(bool withChildren) { ForAll(withChildren, ps => { if (ps.playing) { ps.EndEmission(); ps.playing = false; } }); }

		public void Clear(bool withChildren) { ForAll(withChildren, ps => ps.clearedAt = ps.Now); }

		public void Simulate(float t, bool withChildren, bool restart)
		{
			ForAll(withChildren, ps =>
			{
				if (restart || !ps.playing) { ps.playing = true; ps.playStart = ps.Now; ps.clearedAt = float.NegativeInfinity; }
				ps.playStart -= t;
			});
		}
	}
}
