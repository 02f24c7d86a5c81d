using uFrame.Kernel;

namespace GartaLin
{
	// The root of a level scene; its settings say which level the scene plays.
	public class GameScene : Scene
	{
		public GameSceneSettings Settings
		{
			get { return _SettingsObject as GameSceneSettings; }
			set { _SettingsObject = value; }
		}
	}
}
