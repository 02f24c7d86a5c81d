using System;
using UnityEngine;

namespace GartaLin
{
    // Stand-in for the cross-promotion service (an ad-like service that fetched a list of the studio's other games
    // with their pictures and links): it fetches nothing. It is ready, with games, only when someone sets them.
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

        public void Awake()
        {
            instance = this;
        }
    }
}
