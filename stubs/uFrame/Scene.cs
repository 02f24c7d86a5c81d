// Stand-in for uFrame's scene roots and scene events (uFrame is not available here).
using System.Collections;
using UnityEngine;

namespace uFrame.Kernel
{
	public enum SceneState
	{
		Instantiated,
		Loaded,
		Unloaded
	}

	public interface ISceneSettings
	{
	}

	public interface IScene
	{
		string Name { get; set; }
	}

	public class SceneLoaderEvent
	{
		public SceneState State { get; set; }
		public IScene SceneRoot { get; set; }
		public string Name { get; set; }
	}

	public class SceneAwakeEvent
	{
		public IScene Scene;
	}

	public class SceneDestructEvent
	{
		public IScene Scene;
	}

	// The root object of a scene. A game scene derives from it and exposes its own settings type, e.g.
	// `public GameSceneSettings Settings { get { return _SettingsObject as GameSceneSettings; } set { _SettingsObject = value; } }`.
	public class Scene : uFrameComponent, IScene
	{
		public string Name { get; set; }
		public ISceneSettings _SettingsObject { get; set; }

		// Announces itself once the kernel is up; SceneManagementService answers with SceneLoaderEvents.
		protected override IEnumerator Start()
		{
			if (string.IsNullOrEmpty(Name)) Name = Application.loadedLevelName;
			while (!uFrameKernel.IsKernelLoaded) yield return null;
			Publish(new SceneAwakeEvent { Scene = this });
			KernelLoaded();
		}

		protected override void OnDestroy()
		{
			Publish(new SceneDestructEvent { Scene = this });
			base.OnDestroy();
		}
	}
}
