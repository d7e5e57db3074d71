/*
 * Runs at startup. It loads system save data, or creates new data if there is none, then loads the
 * first language select scene or the title scene.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour
{
	void Start()
	{
		MyApplication.CommonDialog.DispMessageDialog(MyApplication.SystemMessageDataManager.GetMessage(MyApplication.Label.SystemMessage.SAVELOAD_LOADING), 0);

		Debug.Log("starting splash screen... " + Time.time);
		StartCoroutine(VerifySaveDataConsole());
	}
	
	private IEnumerator VerifySaveDataConsole()
	{
		// Waits 0.3 seconds of real time before starting the load.
		yield return new WaitForSecondsRealtime(0.3f);

		ConsoleSaveManager.LoadSystemData();

		// Polls each frame until loading finishes or is flagged corrupt.
		while (!ConsoleSaveManager.systemLoadComplete && !ConsoleSaveManager.loadCorrupt)
		{
			yield return null;
		}

		byte[] systemSaveBytes = null;

		// On corrupt data, the user confirms an error and slot 8 is erased. systemSaveBytes stays
		// null, so the new-data path below runs.
		if (ConsoleSaveManager.loadCorrupt)
		{
			yield return StartCoroutine(MyApplication.CommonDialog.StartConfirmDialog(MyApplication.SystemMessageDataManager.GetMessage(MyApplication.Label.SystemMessage.SPLASH_SYS_ERROR)));
			ConsoleSaveManager.EraseSaveSlot(8);
			while(!ConsoleSaveManager.fileDeletionComplete)
            {
                yield return null;
            }
		}
		else
        {
            ConsoleSaveManager.GetLoadedGame(out systemSaveBytes);
        }

		if (systemSaveBytes != null && systemSaveBytes.Length > 0)
		{
			SingletonMonoBehaviour<MyApplication.UserData>.Instance.LoadSystemData(ref systemSaveBytes);
		}
		else
		{
			MyApplication.CommonDialog.DispMessageDialog(MyApplication.SystemMessageDataManager.GetMessage(MyApplication.Label.SystemMessage.SPLASH_NEW_DATA), 0);
			// Lets the message dialog draw before the save starts.
			yield return new WaitForEndOfFrame();

            SaveRequestManager.RequestHandle info = SingletonMonoBehaviour<MyApplication.UserData>.Instance.SaveSystemData();
			while (!info.is_finished && !info.is_failed)
			{
				yield return null;
			}

			// Retries while the save fails and the user picks the left ("Yes") option. "No" leaves
			// the loop and carries on with the failed save.
			while (info.is_failed)
			{
				yield return StartCoroutine(MyApplication.CommonDialog.StartQuestionDialog(MyApplication.SystemMessageDataManager.GetMessage(MyApplication.Label.SystemMessage.SPLASH_NEW_DATA_RETRY), "Yes", "No"));
				if (MyApplication.CommonDialog.GetIsLeft())
				{
					MyApplication.CommonDialog.DispMessageDialog(MyApplication.SystemMessageDataManager.GetMessage(MyApplication.Label.SystemMessage.SPLASH_NEW_DATA), 0);
					yield return new WaitForEndOfFrame();
					info = SingletonMonoBehaviour<MyApplication.UserData>.Instance.SaveSystemData();
					while (!info.is_finished && !info.is_failed)
					{
						yield return null;
					}
				}
				else
				{
					break;
				}
			}
		}

		MyApplication.CommonDialog.HideMessageDialog();
		Debug.Log("system loaded or none found! " + Time.time);
		// The first-boot flag chooses the scene.
		if (!SingletonMonoBehaviour<MyApplication.UserData>.Instance.GetFlag(MyApplication.UserData.Flags.FIRST_BOOT_END))
		{
			MyApplication.TransitionManager.LoadScene("FirstLangSelect");
		}
		else
		{
			MyApplication.TransitionManager.LoadScene("TitleMenuScene");
		}
		yield return null;
	}
}
