/*
 * An empty PropertyAttribute marker for serialized fields that holds no data.
 */
using UnityEngine;

public class OrderdEnumAttribute : PropertyAttribute {
	
}
