/*
 * Marker attribute for properties. It has no members and holds no data.
 */
using UnityEngine;

public class SearchableEnumAttribute : PropertyAttribute
{

}
