// Stand-in for UnityEngine.Texture2D: a readable 8-bit-per-channel pixel grid (row 0 at the bottom)
// with raw data in its format, and real PNG encoding and decoding (8-bit RGB/RGBA, not interlaced).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		int w, h;
		Color32[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			Resize(width, height);
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }
		public TextureFormat format { get; private set; }

		protected internal override Object CloneAsset()
		{
			Texture2D copy = (Texture2D)base.CloneAsset();
			copy.pixels = (Color32[])pixels.Clone();
			return copy;
		}

		bool HasAlpha { get { return format != TextureFormat.RGB24; } }
		int BytesPerPixel { get { return format == TextureFormat.RGB24 ? 3 : 4; } }

		/// <summary>New size, every pixel blank (transparent black; opaque black without alpha).</summary>
		void Resize(int width, int height)
		{
			w = Math.Max(0, width);
			h = Math.Max(0, height);
			pixels = new Color32[w * h];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(new Color32(0, 0, 0, 0));
		}

		Color32 Stored(Color32 c)
		{
			if (!HasAlpha) c.a = 255;
			return c;
		}

		int Wrap(int v, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp) return Math.Max(0, Math.Min(v, size - 1));
			v %= size;
			return v < 0 ? v + size : v;
		}

		public Color GetPixel(int x, int y)
		{
			if (w == 0 || h == 0) return new Color(0f, 0f, 0f, 0f);
			return pixels[Wrap(y, h) * w + Wrap(x, w)];
		}

		/// <summary>Colour at normalised coordinates, mixed from the four nearest pixels.</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			if (w == 0 || h == 0) return new Color(0f, 0f, 0f, 0f);
			float fx = u * w - 0.5f, fy = v * h - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color c00 = GetPixel(x0, y0), c10 = GetPixel(x0 + 1, y0);
			Color c01 = GetPixel(x0, y0 + 1), c11 = GetPixel(x0 + 1, y0 + 1);
			return Mix(Mix(c00, c10, tx), Mix(c01, c11, tx), ty);
		}

		static Color Mix(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public Color[] GetPixels(int miplevel = 0)
		{
			Color[] result = new Color[pixels.Length];
			for (int i = 0; i < pixels.Length; i++) result[i] = pixels[i];
			return result;
		}

		public void SetPixels(Color[] colors, int miplevel = 0)
		{
			if (colors == null || colors.Length != pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
		}

		/// <summary>New size and format, every pixel blank.</summary>
		public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			Resize(width, height);
			return true;
		}

		/// <summary>Sends the pixels to the graphics card: nothing to do here, the pixels are kept as they are.</summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		/// <summary>Copies a block of the active render texture (or the screen) here. Nothing is drawn,
		/// so the block read is blank.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			int rw = (int)source.width, rh = (int)source.height;
			for (int y = Math.Max(0, destY); y < Math.Min(h, destY + rh); y++)
				for (int x = Math.Max(0, destX); x < Math.Min(w, destX + rw); x++)
					pixels[y * w + x] = Stored(new Color32(0, 0, 0, 0));
		}

		/// <summary>The pixels in the texture's format, bottom row first.</summary>
		public byte[] GetRawTextureData()
		{
			int bpp = BytesPerPixel;
			byte[] data = new byte[pixels.Length * bpp];
			for (int i = 0; i < pixels.Length; i++) {
				Color32 c = pixels[i];
				int o = i * bpp;
				switch (format) {
				case TextureFormat.RGB24: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; break;
				case TextureFormat.ARGB32: data[o] = c.a; data[o + 1] = c.r; data[o + 2] = c.g; data[o + 3] = c.b; break;
				default: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a; break;
				}
			}
			return data;
		}

		/// <summary>Fills the pixels from raw data in the texture's format (size unchanged).</summary>
		public void LoadRawTextureData(byte[] data)
		{
			int bpp = BytesPerPixel;
			if (data.Length < pixels.Length * bpp)
				throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
			for (int i = 0; i < pixels.Length; i++) {
				int o = i * bpp;
				switch (format) {
				case TextureFormat.RGB24: pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
				case TextureFormat.ARGB32: pixels[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
				default: pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]); break;
				}
			}
		}

		// ---- PNG ----
		static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		/// <summary>A PNG file of the pixels: 8-bit RGB for RGB24, RGBA otherwise.</summary>
		public byte[] EncodeToPNG()
		{
			int channels = HasAlpha ? 4 : 3;
			byte[] raw = new byte[h * (1 + w * channels)];
			int o = 0;
			for (int row = h - 1; row >= 0; row--) {
				raw[o++] = 0; // filter: none
				for (int x = 0; x < w; x++) {
					Color32 c = pixels[row * w + x];
					raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b;
					if (channels == 4) raw[o++] = c.a;
				}
			}
			byte[] compressed;
			using (MemoryStream ms = new MemoryStream()) {
				using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
				compressed = ms.ToArray();
			}
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)w);
			WriteBigEndian(header, 4, (uint)h);
			header[8] = 8;
			header[9] = (byte)(channels == 4 ? 6 : 2);
			using (MemoryStream png = new MemoryStream()) {
				png.Write(PngSignature, 0, PngSignature.Length);
				WriteChunk(png, "IHDR", header);
				WriteChunk(png, "IDAT", compressed);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		/// <summary>Reads a PNG (8-bit RGB or RGBA, not interlaced) into this texture, which takes its size.
		/// False, with the texture unchanged, when the data isn't such a PNG.</summary>
		public bool LoadImage(byte[] data, bool markNonReadable = false)
		{
			if (data == null || data.Length < PngSignature.Length) return false;
			for (int i = 0; i < PngSignature.Length; i++) if (data[i] != PngSignature[i]) return false;
			int pw = 0, ph = 0, colorType = -1;
			MemoryStream idat = new MemoryStream();
			int p = PngSignature.Length;
			while (p + 8 <= data.Length) {
				int len = (int)ReadBigEndian(data, p);
				string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
				int start = p + 8;
				if (len < 0 || len > data.Length - start - 4) return false;
				if (type == "IHDR") {
					if (len < 13) return false;
					pw = (int)ReadBigEndian(data, start);
					ph = (int)ReadBigEndian(data, start + 4);
					colorType = data[start + 9];
					if (data[start + 8] != 8 || (colorType != 2 && colorType != 6) || data[start + 12] != 0) return false;
				} else if (type == "IDAT") {
					idat.Write(data, start, len);
				} else if (type == "IEND") {
					break;
				}
				p = start + len + 4;
			}
			if (colorType < 0 || pw <= 0 || ph <= 0) return false;

			int channels = colorType == 6 ? 4 : 3;
			int stride = pw * channels;
			byte[] raw = new byte[ph * (stride + 1)];
			try {
				idat.Position = 0;
				using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress)) {
					int read = 0, n;
					while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
					if (read < raw.Length) return false;
				}
			} catch (InvalidDataException) {
				return false;
			}

			byte[] prev = new byte[stride];
			byte[] cur = new byte[stride];
			Color32[] result = new Color32[pw * ph];
			for (int row = 0; row < ph; row++) {
				int o = row * (stride + 1);
				byte filter = raw[o];
				if (filter > 4) return false;
				for (int i = 0; i < stride; i++) {
					int a = i >= channels ? cur[i - channels] : 0;
					int b = prev[i];
					int c = i >= channels ? prev[i - channels] : 0;
					int x = raw[o + 1 + i];
					switch (filter) {
					case 1: x += a; break;
					case 2: x += b; break;
					case 3: x += (a + b) / 2; break;
					case 4: x += Paeth(a, b, c); break;
					}
					cur[i] = (byte)x;
				}
				int dest = (ph - 1 - row) * pw;
				for (int px = 0; px < pw; px++) {
					int s = px * channels;
					result[dest + px] = new Color32(cur[s], cur[s + 1], cur[s + 2], channels == 4 ? cur[s + 3] : (byte)255);
				}
				byte[] t = prev; prev = cur; cur = t;
			}

			format = channels == 4 ? TextureFormat.RGBA32 : TextureFormat.RGB24;
			w = pw;
			h = ph;
			pixels = result;
			return true;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc) return a;
			return pb <= pc ? b : c;
		}

		static void WriteChunk(Stream s, string type, byte[] body)
		{
			byte[] head = new byte[8];
			WriteBigEndian(head, 0, (uint)body.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(body, 0, body.Length);
			uint crc = Crc32.Update(0xFFFFFFFFu, head, 4, 4);
			crc = Crc32.Update(crc, body, 0, body.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			WriteBigEndian(tail, 0, crc);
			s.Write(tail, 0, 4);
		}

		static void WriteBigEndian(byte[] b, int o, uint v)
		{
			b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
		}

		static uint ReadBigEndian(byte[] b, int o)
		{
			return (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);
		}

		/// <summary>The CRC-32 of PNG chunks (polynomial 0xEDB88320).</summary>
		static class Crc32
		{
			static readonly uint[] table = MakeTable();

			static uint[] MakeTable()
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++) {
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				return t;
			}

			public static uint Update(uint crc, byte[] buf, int offset, int count)
			{
				for (int i = offset; i < offset + count; i++) crc = table[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
				return crc;
			}
		}
	}
}
