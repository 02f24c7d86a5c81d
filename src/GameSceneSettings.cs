/*
 * Serializable scene settings that carry the level number.
 */
using System;
using uFrame.Kernel;

namespace GartaLin
{
	[Serializable]
	public class GameSceneSettings : ISceneSettings
	{
		public int levelNumber;
	}
}
