/*
 * Keeps save data in memory and mirrors it to the save directory: master.sav holds system bytes
 * and pageN.sav holds one page of 20 slots, each with data, info and image bytes. Callers address
 * slots with path-style keys, which map to a page here and to an entry in VitaSavePage. Page loads
 * check the file, then fill the page over several frames in a coroutine started on the scene
 * instance; page saves serialize the live page the same way. Static flags report completion for
 * callers to poll.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;

public class ConsoleSaveManager : MonoBehaviour
{

	/// <summary>
	/// Set in Awake; static code needs it to start coroutines, so an instance must be awake before
	/// any page loads.
	/// </summary>
	public static ConsoleSaveManager instance;
	

	static int kSlotCount = 8;
	static string kEmptySlotIconFileName = "SaveIconEmpty.png";
	static string kSlotIconFileName = "PS4SaveIcon.png";
	static string kSlotTitle = "House in Fata Morgana";

	static string kSlotSubTitle = "";
	static string kSlotDetail = "";

	static string npPrefix = "Fata";
	static string npSysFileName = "Sys";
	static string npPageFileName = "Page";

	/// <summary>
	/// Only pageLoadComplete and systemLoadComplete are cleared when their operation starts; the
	/// other flags are only ever set to true here.
	/// </summary>
	public static bool pageLoadComplete = true;
	public static bool systemLoadComplete = false;
	public static bool pageSaveComplete = false;
	public static bool loadWasDataFound = false;
	public static bool systemSaveComplete = false;
	public static bool fileDeletionComplete = true;

	static bool isLoadingPage = false;

	/// <summary>
	/// When false, saves return without writing or raising their completion flags.
	/// </summary>
	public static bool fileWriteMode = true;
	public static bool saveFailed = false;
	public static bool loadCorrupt = false;



	static VitaSavePage[] vitaVirtualPages = new VitaSavePage[kSlotCount];

	/// <summary>
	/// Page chosen by the latest load or key lookup, -1 before any; WriteVirtualSavePageAsync saves
	/// whichever page this names.
	/// </summary>
	static int liveSavePage = -1;



	public const int saveThumbnailWidth = 320;
	public const int saveThumbnailHeight = 180;
	
	/// <summary>
	/// Every page gets initialized entries so lookups find indexedEntries and its byte lists.
	/// </summary>
	void Awake()
	{

		instance = this;
		systemSaveData = null;
		for(int i = 0; i < vitaVirtualPages.Length; i++)
		{
			vitaVirtualPages[i] = new VitaSavePage();
			vitaVirtualPages[i].Initialize();
		}
		
		
	}

	void Update () {
		
	}

	
	public static byte[] systemSaveData;

	/// <summary>
	/// Writes master.sav directly; systemSaveData is not changed here.
	/// </summary>
	public static void SaveSystemData( ref byte[] systemDataBytes  )
	{
		if (!fileWriteMode) return;

		saveFailed = false;

		if (!Directory.Exists(MyApplication.NovelSceneMain.GetSaveDirName()))
		{
			 Directory.CreateDirectory(MyApplication.NovelSceneMain.GetSaveDirName());
		}

		File.WriteAllBytes(MyApplication.NovelSceneMain.GetSaveDirName() + "/master.sav", systemDataBytes);
	
		systemSaveComplete = true;
	}
	
	

	
	public static void LoadSystemData()
	{
		isLoadingPage = false;
		systemLoadComplete = false;
		loadCorrupt = false;

		string path = MyApplication.NovelSceneMain.GetSaveDirName() + "/master.sav";

		if (File.Exists(path))
		{
			systemSaveData = File.ReadAllBytes(path);
		}
		else
		{
			systemSaveData = null;
		}
		
		systemLoadComplete = true;
		
		
	}
	
	
	
	/// <summary>
	/// Every page but savePage is emptied first, and a garbage collection runs unless ignore_gc is
	/// set. A missing file completes at once and keeps the live page's contents; a found file
	/// completes when the coroutine sets pageLoadComplete, or sets loadCorrupt instead.
	/// </summary>
	public static void LoadLiveSavePageData(int savePage, bool ignore_gc = false)
	{
		
		pageLoadComplete = false;
		liveSavePage = savePage;

		for (int i = 0; i < vitaVirtualPages.Length; i++)
		{
			if (i != liveSavePage)
			{
				vitaVirtualPages[i] = new VitaSavePage();
				vitaVirtualPages[i].Initialize();
			}
		}

		if (!ignore_gc)
		{
			System.GC.Collect();
		}

		isLoadingPage = true;
		loadCorrupt = false;
		loadWasDataFound = false;
	
		string path = MyApplication.NovelSceneMain.GetSaveDirName() + "/page"+liveSavePage.ToString()+".sav";

		if (File.Exists(path))
		{
			byte[] fullFileBytes;

			fullFileBytes = File.ReadAllBytes(path);
		
			loadWasDataFound = true;
			ReadVirtualFile(ref fullFileBytes);
		}
		else
		{
			pageLoadComplete = true;
		}

	}
	

	

	
	/// <summary>
	/// Returns false in every case; saveGameData receives systemSaveData, possibly null.
	/// </summary>
	public static bool GetLoadedGame( out byte[] saveGameData )
	{
		saveGameData = systemSaveData;
		return false;

	}


	/// <summary>
	/// slotIndex is 0-19 within the live page; true when that entry holds any image bytes.
	/// </summary>
	public static bool SlotExistsInCurrentPage(int slotIndex)
	{
		if(liveSavePage == -1) return false;

		if(vitaVirtualPages[liveSavePage].indexedEntries[slotIndex].saveImage == null) return false;
		else if(vitaVirtualPages[liveSavePage].indexedEntries[slotIndex].saveImage.Count > 0) return true;
		else return false;
	}

	
	/// <summary>
	/// Keys ending in sys_save read system data; other keys also make their page live. On false
	/// virtualFileData is unchanged, and a page entry needs more than one byte to count.
	/// </summary>
	public static bool GetVirtualFileData(string path, ref byte[] virtualFileData)
	{

		if (path.EndsWith("sys_save"))
		{
			if (systemSaveData != null)
			{
				

				virtualFileData = systemSaveData;
				return true;
			}
			else
			{
				
				return false;
			}

		}
		else
		{
			liveSavePage = GetSaveGameSlotFromSavePath(path);
			if (vitaVirtualPages[liveSavePage] != null)
			{
				if (vitaVirtualPages[liveSavePage].ContainsKey(path))
				{
					
					virtualFileData = vitaVirtualPages[liveSavePage].GetValue(path);
					
					return true;
				}
				
			}
			else
			{
				return false;
				
			}

		}
		
		return false;
		
	}
	
	
	/// <summary>
	/// Memory only: nothing reaches disk until SaveSystemData or WriteVirtualSavePageAsync runs,
	/// and a slot key makes its page the one that coroutine saves.
	/// </summary>
	public static void WriteVirtualFileData(string path, byte[] virtualFileData)
	{
		

		if (path.EndsWith("sys_save"))
		{
			systemSaveData = virtualFileData;
		
		
		}

		else
		{
			liveSavePage = GetSaveGameSlotFromSavePath(path);
			Debug.Log("save slot is " + liveSavePage.ToString());
			if (vitaVirtualPages[liveSavePage] == null)
			{
				
				vitaVirtualPages[liveSavePage] = new VitaSavePage();
				vitaVirtualPages[liveSavePage].Initialize();
			}

			vitaVirtualPages[liveSavePage].SetValue(path, virtualFileData);

		}
	}

	/// <summary>
	/// Same key routing as GetVirtualFileData, but returns the bytes directly, null when absent.
	/// </summary>
	public static byte[] ReadVirtualFileData(string path)
	{
		if (path.EndsWith("sys_save"))
		{

			return systemSaveData;
		}
		else
		{
			liveSavePage = GetSaveGameSlotFromSavePath(path);
			if(vitaVirtualPages[liveSavePage] == null)
			{
				
				vitaVirtualPages[liveSavePage] = new VitaSavePage();
			}
			return vitaVirtualPages[liveSavePage].GetValue(path);
		}

	}
	

	

	/// <summary>
	/// Reading all 20 tags once catches malformed data before the live page is replaced; on failure
	/// the reader is disposed and loadCorrupt set. Otherwise ReadVirtualFileAsync rereads the tags
	/// and disposes the reader.
	/// </summary>
	public static void ReadVirtualFile(ref byte[] saveDataBytes)
	{

		if (saveDataBytes != null)
		{
			ES2Settings settings = new ES2Settings();
			settings.saveLocation = ES2Settings.SaveLocation.ByteArray;

			ES2Reader reader = ES2Reader.Create(saveDataBytes, settings);
			try
			{
				for (int i = 0; i < 20; i++) reader.Read<VitaSaveEntry>("saveEntry" + i.ToString());
			}
			catch (System.Exception)
			{
				reader.Dispose();
				loadCorrupt = true;
				return;
			}
			instance.StartCoroutine(ReadVirtualFileAsync(reader));

		}
		else
		{pageLoadComplete = true;}
	}

	/// <summary>
	/// One entry per frame keeps a large page from stalling a single frame; the page is usable only
	/// once pageLoadComplete is set.
	/// </summary>
	static IEnumerator ReadVirtualFileAsync(ES2Reader reader)
    {

		vitaVirtualPages[liveSavePage] = new VitaSavePage();


		vitaVirtualPages[liveSavePage].entry0 = reader.Read<VitaSaveEntry>("saveEntry0");
		yield return null;
		vitaVirtualPages[liveSavePage].entry1 = reader.Read<VitaSaveEntry>("saveEntry1");
		yield return null;
		vitaVirtualPages[liveSavePage].entry2 = reader.Read<VitaSaveEntry>("saveEntry2");
		yield return null;
		vitaVirtualPages[liveSavePage].entry3 = reader.Read<VitaSaveEntry>("saveEntry3");
		yield return null;
		vitaVirtualPages[liveSavePage].entry4 = reader.Read<VitaSaveEntry>("saveEntry4");
		yield return null;
		vitaVirtualPages[liveSavePage].entry5 = reader.Read<VitaSaveEntry>("saveEntry5");
		yield return null;
		vitaVirtualPages[liveSavePage].entry6 = reader.Read<VitaSaveEntry>("saveEntry6");
		yield return null;
		vitaVirtualPages[liveSavePage].entry7 = reader.Read<VitaSaveEntry>("saveEntry7");
		yield return null;
		vitaVirtualPages[liveSavePage].entry8 = reader.Read<VitaSaveEntry>("saveEntry8");
		yield return null;
		vitaVirtualPages[liveSavePage].entry9 = reader.Read<VitaSaveEntry>("saveEntry9");
		yield return null;
		vitaVirtualPages[liveSavePage].entry10 = reader.Read<VitaSaveEntry>("saveEntry10");
		yield return null;
		vitaVirtualPages[liveSavePage].entry11 = reader.Read<VitaSaveEntry>("saveEntry11");
		yield return null;
		vitaVirtualPages[liveSavePage].entry12 = reader.Read<VitaSaveEntry>("saveEntry12");
		yield return null;
		vitaVirtualPages[liveSavePage].entry13 = reader.Read<VitaSaveEntry>("saveEntry13");
		yield return null;
		vitaVirtualPages[liveSavePage].entry14 = reader.Read<VitaSaveEntry>("saveEntry14");
		yield return null;
		vitaVirtualPages[liveSavePage].entry15 = reader.Read<VitaSaveEntry>("saveEntry15");
		yield return null;
		vitaVirtualPages[liveSavePage].entry16 = reader.Read<VitaSaveEntry>("saveEntry16");
		yield return null;
		vitaVirtualPages[liveSavePage].entry17 = reader.Read<VitaSaveEntry>("saveEntry17");
		yield return null;
		vitaVirtualPages[liveSavePage].entry18 = reader.Read<VitaSaveEntry>("saveEntry18");
		yield return null;
		vitaVirtualPages[liveSavePage].entry19 = reader.Read<VitaSaveEntry>("saveEntry19");
		// indexesOnly points indexedEntries at the entries just read; a full Initialize would
		// replace them with empty ones.
		vitaVirtualPages[liveSavePage].Initialize(true);

		pageLoadComplete = true;
		reader.Dispose();
		yield return null;


	}

	/// <summary>
	/// Strips the directory and markers, parses the rest and divides by 20: dir + "/saveInfo47"
	/// gives 47, page 2. /saveImage and /saveInfo must go before /save, or /save would leave Image
	/// or Info behind and int.Parse would throw.
	/// </summary>
	public static int GetSaveGameSlotFromSavePath(string path)
	{
		return int.Parse(path.Replace(MyApplication.NovelSceneMain.GetSaveDirName(), "").Replace("/saveImage", "").Replace("/saveInfo", "").Replace("/save", "")) / 20;
	}
	
	

	/// <summary>
	/// Writes tags saveEntry0 to saveEntry19, the ones ReadVirtualFile expects, yielding between
	/// steps. Run it after the writes it should capture.
	/// </summary>
	public static IEnumerator WriteVirtualSavePageAsync()
	{
		if (!fileWriteMode) yield break;
	
		ES2Settings settings = new ES2Settings();
		settings.saveLocation = ES2Settings.SaveLocation.ByteArray;
		
		yield return null;

		ES2Writer writer = ES2Writer.Create(settings);

		int usedSlotsOnPage = 0;
	
		for (int i = 0; i < vitaVirtualPages[liveSavePage].indexedEntries.Length; i++)
		{
			
			if(vitaVirtualPages[liveSavePage].indexedEntries[i].saveData.Count > 0) usedSlotsOnPage++;
		
		
			writer.Write(vitaVirtualPages[liveSavePage].indexedEntries[i], "saveEntry" + i.ToString());

			yield return null;
		}

		yield return null;

		writer.Save();

		yield return null;

		byte[] saveBytes = writer.stream.ReadAllBytes();
		yield return null;
		
		Debug.Log("VITASAVE wrote "+saveBytes.Length+" bytes from "+vitaVirtualPages[liveSavePage]+" dictionary entries" );
		

		if (!Directory.Exists(MyApplication.NovelSceneMain.GetSaveDirName()))
		{
			 Directory.CreateDirectory(MyApplication.NovelSceneMain.GetSaveDirName());
		}

		File.WriteAllBytes(MyApplication.NovelSceneMain.GetSaveDirName() + "/page"+liveSavePage.ToString()+".sav", saveBytes);
		
		pageSaveComplete = true;

		yield return null;

		writer.Dispose();

		
	}
	
	
	/// <summary>
	/// slotIndex is a page number here: indexes 0-7 reset that in-memory page, pageN.sav is deleted
	/// if present, and fileDeletionComplete is set either way.
	/// </summary>
	public static void EraseSaveSlot(int slotIndex)
	{
		
		
		if(slotIndex <= 7)
		{
		
			vitaVirtualPages[slotIndex] = new VitaSavePage();
			vitaVirtualPages[slotIndex].Initialize();
		}


		string path = MyApplication.NovelSceneMain.GetSaveDirName() + "/page"+slotIndex.ToString()+".sav";

		if (File.Exists(path))
		{
			File.Delete(path);
		}


		fileDeletionComplete = true;

	}
	

	
	public static bool CanQuickLoad()
	{
		return true; 
	}
}
