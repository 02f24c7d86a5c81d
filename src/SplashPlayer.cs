/*
 * Splash screen player. It lists the PNG files in the splash folder, then loads each one from disk
 * into a sprite and shows it on the "splash" Image. Each image fades in over 1 second, holds, and
 * fades out, with the camera background set to the image's corner colour. After the last image,
 * the "init" scene loads. Files appear in the order Directory.GetFiles returns, which .NET does
 * not guarantee to be sorted.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.UI;

public class SplashPlayer : MonoBehaviour
{
    private string[] files;

    public void Awake()
    {
        AnalyticsEvent.ScreenVisit("splash", null);

        files = Directory.GetFiles(PathUtils.GetPath("splash/"), "*.png");
    }
    private IEnumerator Start()
    {
        for(int i = 0; i < files.Length; i++) {
            string fileName = "splash/" + Path.GetFileName(files[i]);
            Sprite splashSprite = SplashPlayer.GetSprite(PathUtils.GetPath(fileName));
            Image image = GameObject.Find("splash").GetComponent<Image>();
            image.sprite = splashSprite;
            image.color = Color.white;
            // GetPixel(0, 0) reads the bottom-left pixel, so the area around the image matches its
            // corner colour.
            Camera.main.backgroundColor = splashSprite.texture.GetPixel(0, 0);
            // Alpha is set to zero at once and a frame passes before the fade-in starts.
            image.CrossFadeAlpha(0.0f, 0.0f, true);
            yield return null;
            image.CrossFadeAlpha(1f, 1f, true);
            // The 3 second wait starts with the 1 second fade-in, so each image takes about 5
            // seconds: 3 seconds shown in total, a 1 second fade-out, and 1 second of waiting.
            yield return new WaitForSeconds(3f);
            image.CrossFadeAlpha(0.0f, 1f, true);
            yield return new WaitForSeconds(1f);
        }

        yield return null;
        Application.LoadLevel("init");
    }

    public static Sprite GetSprite(string filename)
    {
        Texture2D texPNG = SplashPlayer.LoadTexturePNG(filename, TextureFormat.ARGB32, true, false, false, -1);
        if (texPNG == null)
            return null;
        // The pivot is the bottom-left corner, with 100 pixels per unit.
        return Sprite.Create(texPNG, new Rect(0.0f, 0.0f, texPNG.width, texPNG.height), Vector2.zero, 100f, 0U, SpriteMeshType.Tight, Vector4.zero);
    }

    public static byte[] LoadBytes(string path)
    {
        FileInfo fileInfo = new FileInfo(path);
        BinaryReader binaryReader = new BinaryReader(File.OpenRead(path));
        // Reads the whole file in one call, using the length from FileInfo.
        byte[] bytes = binaryReader.ReadBytes((int)fileInfo.Length);
        binaryReader.Close();
        return bytes;
    }
    public static Texture2D LoadTexturePNG(string path, TextureFormat format = TextureFormat.ARGB32, bool isRepeat = true, bool isMipMap = false, bool compressed = false, int maxsize = -1)
    {
        byte[] data = SplashPlayer.LoadBytes(path);
        // The 1x1 size is a placeholder; LoadImage resizes the texture to the PNG's own
        // dimensions.
        Texture2D texture2D = new Texture2D(1, 1, format, isMipMap);
        texture2D.wrapMode = isRepeat ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
        texture2D.LoadImage(data);
        return texture2D;
    }
}
