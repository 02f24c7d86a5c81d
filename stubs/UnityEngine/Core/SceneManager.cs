// Stand-in for UnityEngine.SceneManagement's SceneManager and Scene (Unity engine is not available here).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = Application.loadedLevelName }; }
		public static void LoadScene(string sceneName) { EngineLoop.RequestScene(sceneName); }
	}
}
