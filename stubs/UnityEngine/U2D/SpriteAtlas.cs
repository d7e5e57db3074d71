// Stand-in for UnityEngine.U2D.SpriteAtlas: a blank atlas that holds a blank sprite of any asked name.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
		readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

		internal SpriteAtlas() { }

		public Sprite GetSprite(string name)
		{
			Sprite s;
			if (!sprites.TryGetValue(name, out s)) sprites[name] = s = StandIn.BlankAssets.BlankSprite(name);
			return s;
		}
	}
}
