/*
 * Plain record holding a Transform with two strings, type and name.
 */
using UnityEngine;

public class MissingGraphic
{
    public Transform Object;
    public string type;
    public string name;
}
