/*
 * MonoBehaviour that only exposes an array of sprites for assignment in the Inspector.
 */
using UnityEngine;

/*********************************************************************/
// TCGサンプル 
// 
// これはPrefab化するスクリプト
//
/*********************************************************************/
public class SpriteHolder : MonoBehaviour
{
	public Sprite[] sprite_list;
}
