/*
 * Holds a static reference to the last instance that woke, plus a public list of vibration events,
 * each with two motor strengths and a remaining time.
 */
using System.Collections.Generic;
using UnityEngine;

public class VibrateEvent
{
    public int largeMotorStrength;
    public int smallMotorStrength;
    public float remainingTime;
}

public class SonyNPManager : MonoBehaviour
{
    private static bool initialized = false;
    private static SonyNPManager instance;

    private void Awake()
    {
        instance = this;
    }

    public static void Initialize()
    {
    }

    public List<VibrateEvent> vibrateEvents = new List<VibrateEvent>();
}
