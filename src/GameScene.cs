/*
 * A scene whose settings object is read as GameSceneSettings, or null otherwise.
 */
using uFrame.Kernel;

namespace GartaLin
{
	public class GameScene : Scene
	{
		public GameSceneSettings Settings
		{
			get { return _SettingsObject as GameSceneSettings; }
			set { _SettingsObject = value; }
		}
	}
}
