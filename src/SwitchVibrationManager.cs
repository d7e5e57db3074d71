/*
 * Declares an empty class whose behaviour comes only from its self-typed generic base.
 */
using UnityEngine;


public class SwitchVibrationManager : SingletonMonoBehaviour<SwitchVibrationManager>
{

}
