// Stand-in for UnityEngine's Texture and Texture2D: pixels kept in memory, PNG read and written by BigGustave (Unity engine is not available here).
using System;
using BigGustave;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		int w, h;
		Color[] pixels;   // row 0 is the bottom row, as in Unity; null = all clear

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			w = Math.Max(0, width);
			h = Math.Max(0, height);
		}

		public int width { get { return w; } }
		public int height { get { return h; } }

		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Clamp) { x = Math.Min(Math.Max(x, 0), w - 1); y = Math.Min(Math.Max(y, 0), h - 1); }
			else { x = ((x % w) + w) % w; y = ((y % h) + h) % h; }
			return y * w + x;
		}

		public Color GetPixel(int x, int y)
		{
			if (w == 0 || h == 0 || pixels == null) return new Color(0, 0, 0, 0);
			return pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (w == 0 || h == 0) return;
			if (pixels == null) pixels = new Color[w * h];
			pixels[Index(x, y)] = color;
		}

		// Nothing is drawn here: the screen holds the main camera's background colour.
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			var cam = Camera.main;
			var c = cam != null ? cam.backgroundColor : new Color(0, 0, 0, 1);
			c.a = 1f;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					if (destX + x >= 0 && destX + x < w && destY + y >= 0 && destY + y < h) SetPixel(destX + x, destY + y, c);
		}

		public byte[] EncodeToPNG()
		{
			var png = PngBuilder.Create(w, h, true);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					var c = GetPixel(x, h - 1 - y);
					png.SetPixel(new Pixel(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a), false), x, y);
				}
			return png.Save();
		}

		// PNG data only; other data: false (the texture is kept).
		public bool LoadImage(byte[] data)
		{
			Png png;
			try { png = Png.Open(data); }
			catch (ArgumentException) { return false; }
			w = png.Width; h = png.Height;
			pixels = new Color[w * h];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					var p = png.GetPixel(x, y);
					pixels[(h - 1 - y) * w + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
				}
			return true;
		}

		static byte Byte(float v) { return (byte)Math.Round(Mathf.Clamp01(v) * 255f); }
	}
}
