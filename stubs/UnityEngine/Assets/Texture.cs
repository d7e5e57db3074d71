// Stand-in for UnityEngine.Texture and RenderTexture: sizes and sampling settings; a render
// texture holds no pixels, as nothing is drawn.
namespace UnityEngine
{
	public abstract class Texture : Object
	{
		public abstract int width { get; }
		public abstract int height { get; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
		public float mipMapBias { get; set; }
	}

	public class RenderTexture : Texture
	{
		static RenderTexture current;

		static RenderTexture() { StandIn.Engine.Resetting += () => current = null; }

		readonly int w, h;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			w = width;
			h = height;
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		/// <summary>The render texture that ReadPixels reads from.</summary>
		public static RenderTexture active { get { return current; } set { current = value; } }

		/// <summary>Frees the GPU copy: there is none here.</summary>
		public void Release() { }
	}
}
