/*
 * Replaces the sprite of the Image on this object with one loaded from a file, resolved through
 * PathUtils, when that file exists.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class UIFileSprite : MonoBehaviour
    {
        public string path;
        public string ce_path;

        private Image image;

        public void Awake()
        {
            image = GetComponent<Image>();
            // If there is no Image or the file is missing, the sprite assigned in the editor stays
            // as it is.
            if (image != null && File.Exists(PathUtils.GetPath(path)))
            {
                
                image.sprite = SplashPlayer.GetSprite(PathUtils.GetPath(path));
            }
        }
    }
}
