/*
 * Turns novel flag keys into trophy indexes. A flag counts only when its value is set to 1.
 * AwardTrophy returns early when allowTrophyAwarding is false.
 */
using	System;
using	UnityEngine;

public class TrophyManager
{
    private static bool initialized = false;
    public static bool allowTrophyAwarding = true;
    public static void NovelFlagSet(string key, int value)
    {
        Debug.Log("novel flag " + key + " was set to " + value);

        // Any value other than 1 is ignored.
        if (value != 1)
            return;

        if (key== "sf.appendEND")
        {
            AwardTrophy(1);
        }
        else if (key == "sf.enterArtGallery")
        {
            AwardTrophy(8);
        }
        else if (key == "sf.enterConcertHall")
        {
            AwardTrophy(9);
        }
        else if (key == "sf.scenariobonus")
        {
            AwardTrophy(2);
        }
        else if (key == "sf.scenarioAssento")
        {
            AwardTrophy(3);
        }
        else if (key == "sf.scenarioHappy")
        {
            AwardTrophy(4);
        }
        else if (key == "sf.scenarioFD")
        {
            AwardTrophy(5);
        }
        else if (key == "sf.fataprologue")
        {
            AwardTrophy(6);
        }
        else if (key == "sf.fataend")
        {
            AwardTrophy(11);
        }
        
        // Runs after the chain above, so "sf.fataend" also reaches here after index 11. Any key
        // containing "badend" triggers the check. Index 7 is awarded only if "sf.fataend" and
        // "sf.badend1" through "sf.badend7" are all set.
        if (key == "sf.fataend" || key.Contains("badend"))
        {
            if (!SingletonMonoBehaviour<MyApplication.UserData>.Instance.GetNovelFlag("sf.fataend"))
                return;
            for (int i = 1; i <= 7; ++i)
            {
                if (!SingletonMonoBehaviour<MyApplication.UserData>.Instance.GetNovelFlag("sf.badend" + i))
                    return;
            }
            AwardTrophy(7);
        }
        else if (key == "sf.sstitle")
        {
            AwardTrophy(10);
        }
        else if (key == "sf.mainprologue")
        {
            AwardTrophy(12);
        }
    }

	public static void CheckAllTrophyFlags()
	{
	}

	public static void AwardTrophy(int trophyIndex)
	{
		if (!allowTrophyAwarding)
			return;
	}
}
