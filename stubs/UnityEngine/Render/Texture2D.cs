// Stand-in for UnityEngine's Texture and Texture2D: pixels kept in memory, PNG read and written for real (Unity engine is not available here).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14, DXT1 = 10, DXT5 = 12 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		int w, h;
		Color[] pixels;   // row 0 is the bottom row, as in Unity; null = all clear
		TextureFormat fmt;

		Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			w = Math.Max(0, width);
			h = Math.Max(0, height);
			fmt = format;
		}

		public override int width { get { return w; } set { } }
		public override int height { get { return h; } set { } }
		public TextureFormat format { get { return fmt; } }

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

		public Color[] GetPixels() { return pixels != null ? (Color[])pixels.Clone() : new Color[w * h]; }
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != w * h) throw new ArgumentException("SetPixels: array size does not match the texture");
			pixels = (Color[])colors.Clone();
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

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
			var raw = new byte[h * (1 + w * 4)];
			int i = 0;
			for (int row = 0; row < h; row++)
			{
				raw[i++] = 0;
				for (int x = 0; x < w; x++)
				{
					var c = GetPixel(x, h - 1 - row);
					raw[i++] = Byte(c.r); raw[i++] = Byte(c.g); raw[i++] = Byte(c.b); raw[i++] = Byte(c.a);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			PutBE(ihdr, 0, w); PutBE(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", Zlib(raw));
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// PNG: size always, pixels for non-interlaced images of any colour type; other data: false (the texture is kept).
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			int nw, nh;
			Color[] px;
			if (!DecodePng(data, out nw, out nh, out px)) return false;
			w = nw; h = nh; pixels = px;
			fmt = TextureFormat.RGBA32;
			return true;
		}

		static byte Byte(float v) { return (byte)Math.Round(Mathf.Clamp01(v) * 255f); }
		static void PutBE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static int BE(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[4];
			PutBE(head, 0, data.Length);
			s.Write(head, 0, 4);
			var td = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, td, 0);
			Buffer.BlockCopy(data, 0, td, 4, data.Length);
			s.Write(td, 0, td.Length);
			PutBE(head, 0, (int)Crc32(td));
			s.Write(head, 0, 4);
		}

		static uint[] crcTable;
		static uint Crc32(byte[] data)
		{
			if (crcTable == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				crcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (var b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}

		static byte[] Zlib(byte[] raw)
		{
			var ms = new MemoryStream();
			ms.WriteByte(0x78); ms.WriteByte(0x9C);
			using (var z = new DeflateStream(ms, CompressionMode.Compress, true)) z.Write(raw, 0, raw.Length);
			uint a = 1, b = 0;
			foreach (var x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
			var tail = new byte[4];
			PutBE(tail, 0, (int)((b << 16) | a));
			ms.Write(tail, 0, 4);
			return ms.ToArray();
		}

		static bool DecodePng(byte[] d, out int w, out int h, out Color[] px)
		{
			w = h = 0; px = null;
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (d == null || d.Length < 33) return false;
			for (int i = 0; i < 8; i++) if (d[i] != sig[i]) return false;
			int depth = 0, type = 0, interlace = 0;
			byte[] palette = null, trns = null;
			var idat = new MemoryStream();
			for (int pos = 8; pos + 8 <= d.Length;)
			{
				int len = BE(d, pos), at = pos + 8;
				string kind = Encoding.ASCII.GetString(d, pos + 4, 4);
				if (len < 0 || at + len > d.Length) break;
				if (kind == "IHDR") { w = BE(d, at); h = BE(d, at + 4); depth = d[at + 8]; type = d[at + 9]; interlace = d[at + 12]; }
				else if (kind == "PLTE") { palette = new byte[len]; Buffer.BlockCopy(d, at, palette, 0, len); }
				else if (kind == "tRNS") { trns = new byte[len]; Buffer.BlockCopy(d, at, trns, 0, len); }
				else if (kind == "IDAT") idat.Write(d, at, len);
				else if (kind == "IEND") break;
				pos = at + len + 4;
			}
			if (w <= 0 || h <= 0) return false;
			int channels = type == 2 ? 3 : type == 4 ? 2 : type == 6 ? 4 : 1;
			int bits = channels * depth, stride = (w * bits + 7) / 8, bpp = Math.Max(1, bits / 8);
			if (interlace != 0 || depth == 0 || idat.Length < 2) return true;
			byte[] raw;
			try
			{
				var ms = new MemoryStream();
				using (var z = new DeflateStream(new MemoryStream(idat.ToArray(), 2, (int)idat.Length - 2), CompressionMode.Decompress)) z.CopyTo(ms);
				raw = ms.ToArray();
			}
			catch (InvalidDataException) { return true; }
			if (raw.Length < h * (stride + 1)) return true;
			var prev = new byte[stride];
			var cur = new byte[stride];
			var result = new Color[w * h];
			int max = (1 << Math.Min(depth, 8)) - 1;
			for (int y = 0; y < h; y++)
			{
				int f = raw[y * (stride + 1)];
				Buffer.BlockCopy(raw, y * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
					int add = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0;
					cur[i] = (byte)(cur[i] + add);
				}
				for (int x = 0; x < w; x++)
				{
					Func<int, float> s = ch => Sample(cur, x * channels + ch, depth) / (float)max;
					Color col;
					if (type == 3)
					{
						int idx = (int)Sample(cur, x, depth);
						col = palette != null && idx * 3 + 2 < palette.Length ? new Color(palette[idx * 3] / 255f, palette[idx * 3 + 1] / 255f, palette[idx * 3 + 2] / 255f, trns != null && idx < trns.Length ? trns[idx] / 255f : 1f) : new Color(0, 0, 0, 1);
					}
					else if (type == 2) col = new Color(s(0), s(1), s(2), 1f);
					else if (type == 4) col = new Color(s(0), s(0), s(0), s(1));
					else if (type == 6) col = new Color(s(0), s(1), s(2), s(3));
					else col = new Color(s(0), s(0), s(0), 1f);
					result[(h - 1 - y) * w + x] = col;
				}
				var t = prev; prev = cur; cur = t;
			}
			px = result;
			return true;
		}

		// The n-th sample of a row (16-bit samples give their high byte).
		static uint Sample(byte[] row, int n, int depth)
		{
			if (depth == 8) return row[n];
			if (depth == 16) return row[n * 2];
			int bit = n * depth;
			return (uint)(row[bit / 8] >> (8 - depth - bit % 8)) & (uint)((1 << depth) - 1);
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
	}
}
