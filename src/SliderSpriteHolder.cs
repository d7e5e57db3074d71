/*********************************************************************/
// TCGサンプル
// 
// TCGで使う、スライダーのアセットまとめ
/*********************************************************************/
using UnityEngine;

/// <summary>
/// Holds four sprites assigned in the Inspector. Nothing in this class reads them or changes them.
/// </summary>
public class SliderSpriteHolder : MonoBehaviour
{
	public Sprite backGroundSprite;
	public Sprite fillSprite;
	public Sprite handleSprite;
	public Sprite imageSprite;
}
