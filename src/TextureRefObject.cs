/*
 * Asset type that holds one Sprite reference for other code to use.
 */
using UnityEngine;

public class TextureRefObject : ScriptableObject
{
	public Sprite sprite;
}
