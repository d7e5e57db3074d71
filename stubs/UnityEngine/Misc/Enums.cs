// Stand-in for the engine's plain enums that src/ names (values as the engine numbers them where it matters).
using System;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

	/// <summary>The keys the stand-in engine can hold (see StandIn.Engine key names).</summary>
	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftControl = 306,
	}

	public enum SystemLanguage
	{
		Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34,
		ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42,
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum HorizontalWrapMode { Wrap, Overflow }

	public enum VerticalWrapMode { Truncate, Overflow }

	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum RenderTextureFormat { ARGB32 = 0 }

	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
