// Stand-in for the cross-promotion service (it fetched the studio's other games, their pictures and links, from a server
// that cannot be had here): it serves them from the local file Promo/games.txt, each game a blank picture named after it.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace GartaLin
{
	public class PromoService : MonoBehaviour
	{
		[Serializable]
		public class GameDefinition
		{
			public string link;
			public Texture2D loadedTexture;
		}

		public static PromoService instance;

		public bool isReady;
		public GameDefinition[] gameDefinitions = new GameDefinition[0];

		// Each line of the file: a game's picture name and its link. No file: nothing to show, as when the server is down.
		public void Awake()
		{
			instance = this;
			var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Promo", "games.txt");
			gameDefinitions = (File.Exists(file) ? File.ReadAllLines(file) : new string[0])
				.Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Where(parts => parts.Length == 2)
				.Select(parts => new GameDefinition { loadedTexture = new Texture2D(1, 1) { name = parts[0] }, link = parts[1] }).ToArray();
			isReady = gameDefinitions.Length > 0;
		}
	}
}
