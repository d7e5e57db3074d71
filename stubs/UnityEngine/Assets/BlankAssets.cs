// Stand-in engine part (no engine API): the blank placeholder art that Resources and AssetBundle
// hand out for art that isn't shipped.
using System;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.Video;

namespace StandIn
{
	public static class BlankAssets
	{
		const int TextureSize = 4;

		/// <summary>A blank asset of the type named <paramref name="name"/>, or null for a type that has no blank form.</summary>
		public static UnityEngine.Object Create(Type type, string name)
		{
			if (type == typeof(Sprite)) return BlankSprite(name);
			if (type == typeof(Texture2D) || type == typeof(Texture)) return BlankTexture(name);
			if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 2, 44100, false);
			if (type == typeof(VideoClip)) return new VideoClip { name = name };
			if (type == typeof(SpriteAtlas)) return new SpriteAtlas { name = name };
			if (type == typeof(Material)) return new Material { name = name };
			return null;
		}

		static Texture2D BlankTexture(string name)
		{
			return new Texture2D(TextureSize, TextureSize) { name = name };
		}

		internal static Sprite BlankSprite(string name)
		{
			Sprite s = Sprite.Create(BlankTexture(name), new Rect(0f, 0f, TextureSize, TextureSize), new Vector2(0.5f, 0.5f));
			s.name = name;
			return s;
		}
	}
}
