using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.Audio;

namespace GartaLin.Host.Scenes
{
	// "init": the objects that outlive every scene: PreloaderService (loads data, profiles and options, then "mainmenu"),
	// SoundManager with its clips, mixer groups and pooled sound object, the custom cursor and the developer console.
	public static class InitScene
	{
		// The clips the game plays by name ("test" is the options window's volume test).
		static readonly string[] Clips =
		{
			"assign", "test", "bomb_timer_1", "bonus_activate", "bonus_ready", "building_upgrade", "complete_puzzle", "explosion_3",
			"fear_worker", "fish_splash", "footsteps", "game_complete", "impossible_task", "job_done", "parachute",
			"put_resource", "radio_tower_ready", "spell_star_collected", "spell_star_whoosh", "star_gone", "star_show",
			"take_puzzle", "track_win", "ambient_village", "birds", "wind",
		};

		public static void Build()
		{
			new GameObject("PreloaderService").AddComponent<PreloaderService>().guides = new[] { MetaParts.Guide(0, 2) };

			var sound = new GameObject("SoundManager");
			var original = SceneKit.Child(sound, "sound");
			original.AddComponent<AudioSource>().playOnAwake = false;
			var poolable = original.AddComponent<AudioPoolable>();
			var manager = sound.AddComponent<SoundManager>();
			manager.original = poolable;
			manager._clips = new AudioClip[Clips.Length];
			for (int i = 0; i < Clips.Length; i++)
				manager._clips[i] = AudioClip.Create(Clips[i], 44100, 1, 44100, false);
			// One mixer (a blank asset) exposing MusicVolume, SFXVolume and TestVolume, with a group for each.
			var mixer = Resources.Load<AudioMixer>("Audio/MainMixer");
			manager.musicMixer = mixer.FindMatchingGroups("Music")[0];
			manager.sfxMixer = mixer.FindMatchingGroups("SFX")[0];
			manager.testMixer = mixer.FindMatchingGroups("Test")[0];

			new GameObject("Cursor").AddComponent<CustomCursorComponent>();
			new GameObject("WBConsole").AddComponent<WBConsole>();
		}
	}
}
