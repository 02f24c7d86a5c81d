using System;
using uFrame.Kernel;

namespace GartaLin
{
	// Settings of a level scene (GameScene): the level number that keys its config (level_N) and its saves.
	[Serializable]
	public class GameSceneSettings : ISceneSettings
	{
		public int levelNumber;
	}
}
