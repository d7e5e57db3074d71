/*
 * Component holding a serialized label name and a list of element strings.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MyApplication{
	//ラベル生成用
	public class LabelCreator : MonoBehaviour {
		
		public string label_name;
		public List<string> label_elems = new List<string>();
	}
	
}
