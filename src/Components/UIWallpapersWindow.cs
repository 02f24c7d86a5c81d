/*
 * Shows a window that sets a numbered image as the desktop wallpaper after the player confirms.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;

namespace GartaLin.Components
{
    public class UIWallpapersWindow : BaseWindow
    {
        public static UIWallpapersWindow instance;
		
		public override void Awake(){
			base.Awake ();
			
			gameObject.SetActive(false);

            instance = this;
		}

        public void SetWallpaper(int idx){
            // Cancelling does nothing; confirming sets wallpapers/<idx>.jpg, stretched.
            UIPromptWindow.instance.ShowPrompt(TR._("ui.wallpaper.prompt"), () => {
                SetWallpaperInternal(idx);
            }, () => {
            });
        }

        private void SetWallpaperInternal(int idx){
            string path = PathUtils.GetPath(string.Format("wallpapers/{0}.jpg", idx));
            WallpapersWin32.Set(path, WallpapersWin32.Style.Stretched);
        }
		
		public override void Show(){
            base.Show();
		}
    }
}
