// Stand-in for UnityEngine.Material: keeps the float and texture values set on it; shades nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		internal Material() { }

		/// <summary>A copy of another material, with its name and values.</summary>
		public Material(Material source)
		{
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		protected internal override Object CloneAsset() { return new Material(this); }

		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
	}
}
