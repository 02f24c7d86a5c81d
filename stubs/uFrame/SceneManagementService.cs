// Stand-in for uFrame's SceneManagementService (uFrame is not available here).
using System.Collections.Generic;
using UniRx;

namespace uFrame.Kernel
{
	public class SceneManagementService : SystemServiceMonoBehavior
	{
		readonly List<IScene> loadedScenes = new List<IScene>();

		public List<IScene> LoadedScenes => loadedScenes;

		public override void Setup()
		{
			base.Setup();
			OnEvent<SceneAwakeEvent>().Subscribe(e =>
			{
				Publish(new SceneLoaderEvent { State = SceneState.Instantiated, SceneRoot = e.Scene, Name = e.Scene.Name });
				loadedScenes.Add(e.Scene);
				Publish(new SceneLoaderEvent { State = SceneState.Loaded, SceneRoot = e.Scene, Name = e.Scene.Name });
			});
			OnEvent<SceneDestructEvent>().Subscribe(e =>
			{
				if (loadedScenes.Remove(e.Scene)) PublishUnloaded(e.Scene);
			});
		}

		// The kernel is going away with the level: its scenes are unloaded while the services still listen.
		internal void UnloadAll()
		{
			foreach (var scene in loadedScenes.ToArray())
			{
				loadedScenes.Remove(scene);
				PublishUnloaded(scene);
			}
		}

		void PublishUnloaded(IScene scene)
		{
			Publish(new SceneLoaderEvent { State = SceneState.Unloaded, SceneRoot = scene, Name = scene.Name });
		}
	}
}
