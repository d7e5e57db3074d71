/*
 * Button group whose per-frame Update only runs the ButtonGroup update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MyApplication {
public class UIObjectList : ButtonGroup
{
	// オーバーライド用	更新関数
	public override void Update()
	{
		base.Update(); //ボタングループの更新処理を行う 

	}
}
}
