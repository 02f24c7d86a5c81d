/*
 * Labels a puzzle scene with a translated name built from the scene's level number, and offers a
 * Back action that loads the global map through the preloader when one exists.
 */
using System;
using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
	public class UIPuzzleCanvas : MonoBehaviour
	{
		public TextMesh textMesh;
		
		public void Awake()
		{
			// The level number must follow the first underscore, e.g. a scene named x_12 gives 12.
			int currentLevel = int.Parse(Application.loadedLevelName.Split ('_') [1]);
			
			this.textMesh.text = TR._("puzzle_name_" + currentLevel);	
		}

		public void Back()
		{
			if (PreloaderService.instance != null)
			{
				PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene(), true);
			}
		}
	}
}
