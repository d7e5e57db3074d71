/*
 * Queues save and load requests for console save slots and runs them one at a time. The Request
 * methods append a RequestHandle and return it, and Update pops the oldest one when no coroutine
 * is busy. Each coroutine then drives ConsoleSaveManager by polling its static flags every frame,
 * and callers poll the handle's is_finished and is_failed to learn the outcome. is_coroutine_busy
 * is the only lock, so each coroutine must clear it on every path or the queue stalls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SaveRequestManager : SingletonMonoBehaviour<SaveRequestManager>
{
	public enum SaveDataType
	{
		SYSTEM_DATA,
		GAME_DATA,
		LOAD_GAME_DATA,
	}

	public class RequestHandle
	{
		public string image_name;
		public List<byte> image_byte;
		public string data_name;
		public List<byte> data_byte;
		public string info_name;
		public List<byte> info_byte;
		public SaveDataType type;
		public int page_index;
		public bool is_finished = false;
		public bool is_failed = false;
		public bool is_quicksave = false;
		public bool is_async_save = false;
	}

	List<RequestHandle> save_request_queue_ = new List<RequestHandle>();
	bool is_coroutine_busy = false;

	/// <summary>
	/// Counts as saving while a request is running or still queued, and that includes page loads.
	/// </summary>
	public bool IsSaving { get { return is_coroutine_busy || save_request_queue_.Count != 0; } }

	// Use this for initialization
	void Start()
	{	
		
	}

	// Update is called once per frame
	void Update ()
	{
		if( is_coroutine_busy || save_request_queue_.Count <= 0 )
		{
			return;
		}

		// Set before the coroutine starts so the next frame's Update cannot start a second request
		// while this one runs; at most one request starts per frame, in queue order.
		is_coroutine_busy = true;
		RequestHandle request = save_request_queue_[0];
		save_request_queue_.RemoveAt( 0 );

		switch( request.type )
		{
		case SaveDataType.SYSTEM_DATA:
			Debug.Log( "==========================================Start SaveSystemDataCoroutine" );
			StartCoroutine( SaveSystemDataCoroutine( request ) );
			break;

		case SaveDataType.GAME_DATA:
			Debug.Log( "==========================================Start SaveGameDataCoroutine" );
			StartCoroutine( SaveGameDataCoroutine( request ) );
			break;

		case SaveDataType.LOAD_GAME_DATA:
			Debug.Log( "==========================================Start LoadGameDataCoroutine" );
			StartCoroutine( LoadGameDataCoroutine( request ) );
			break;
		}

	}

	public RequestHandle RequestSystemSave( byte[] data )
	{
		RequestHandle handle = new RequestHandle();

		handle.type = SaveDataType.SYSTEM_DATA;
		
		handle.data_byte = new List<byte>(data);

		// 新しいシステムセーブが来た場合は、過去のキューを全て削除する
		for( int i = 0; i < save_request_queue_.Count; i++ )
		{
			// A superseded system save is reported as finished and not failed, so anyone polling
			// its handle stops waiting even though that save never ran.
			if( save_request_queue_[i].type == SaveDataType.SYSTEM_DATA )
			{
				save_request_queue_[i].is_finished = true;
				save_request_queue_[i].is_failed = false;
				save_request_queue_.RemoveAt( i );
			}
		}
		
		save_request_queue_.Add( handle );

		return handle;
	}

	public RequestHandle RequestGameSave( string image_name, byte[] image_byte, string data_name, byte[] data_byte, string info_name, byte[] info_byte, int page_index )
	{
		RequestHandle handle = new RequestHandle();
		
		handle.type = SaveDataType.GAME_DATA;

		handle.data_name = data_name;
		handle.data_byte = new List<byte>(data_byte);
		handle.image_name = image_name;
		handle.image_byte = new List<byte>(image_byte);
		handle.info_name = info_name;
		handle.info_byte = new List<byte>(info_byte);
		
		handle.page_index = page_index;
		
		// 新しい同page番号のセーブが来た場合は、過去のキューを全て削除する
		for( int i = 0; i < save_request_queue_.Count; i++ )
		{
			// Only game saves for the same page are superseded; loads for that page and saves for
			// other pages stay queued.
			if( save_request_queue_[i].page_index == page_index && save_request_queue_[i].type == SaveDataType.GAME_DATA )
			{
				save_request_queue_[i].is_finished = true;
				save_request_queue_[i].is_failed = false;
				save_request_queue_.RemoveAt( i );
			}
		}
		
		save_request_queue_.Add( handle );

		return handle;
	}

	/// <summary>
	/// Queues a page load that carries no file data; the handle ends either finished or failed
	/// depending on whether the page reads as corrupt.
	/// </summary>
	public RequestHandle RequestLoadLiveSavePageData( int page_index )
	{
		RequestHandle handle = new RequestHandle();
		
		handle.type = SaveDataType.LOAD_GAME_DATA;
		
		handle.page_index = page_index;
		
		save_request_queue_.Add( handle );

		return handle;
	}

	IEnumerator SaveSystemDataCoroutine( RequestHandle save_info )
	{
		// The queued bytes are copied into a local array because SaveSystemData takes its argument
		// by ref.
		byte[] data = save_info.data_byte.ToArray();
		ConsoleSaveManager.SaveSystemData( ref data );

		Debug.Log( "trying to write system data..." );

		// Polls until the save reports either completion or failure.
		while ( ! ConsoleSaveManager.systemSaveComplete && !ConsoleSaveManager.saveFailed )
		{
			Debug.Log( "saving system data..." );
			yield return null;
		}

		Debug.Log( "==========================================End SaveSystemDataCoroutine" );

		if( ConsoleSaveManager.saveFailed )
		{
			MyApplication.CommonDialog.DispMessageDialog( MyApplication.SystemMessageDataManager.GetMessage( MyApplication.Label.SystemMessage.MENU_SAVE_ERROR_NOSPACE ) , 2 );

			// The no-space message stays up for two real-time seconds, unaffected by time scale,
			// before the handle is marked failed and the queue released.
			yield return new WaitForSecondsRealtime(2);

			save_info.is_failed = true;
		}
		else
		{
			save_info.is_finished = true;
		}

		is_coroutine_busy = false;
		
		yield return null;
	}

	IEnumerator SaveGameDataCoroutine( RequestHandle save_info )
	{
		// Saves the caller marked as async start after a one-second real-time delay.
		if( save_info.is_async_save )
		{
			yield return new WaitForSecondsRealtime(1);
		}

		int page_index = save_info.page_index;

		// The live page is loaded before writing, and the loop waits until it has loaded or been
		// flagged corrupt.
		ConsoleSaveManager.LoadLiveSavePageData( save_info.page_index, true );
		
		while ( ! ConsoleSaveManager.pageLoadComplete && !ConsoleSaveManager.loadCorrupt )
		{
			yield return null;
		}
		
		if( ConsoleSaveManager.loadCorrupt )
		{
			// A corrupt page gets a warning chosen by the quick-save or async flag, and other
			// saves skip the warning; then the slot is erased and a restore notice is shown before
			// the new data is written.
			if( save_info.is_quicksave )
			{
				yield return StartCoroutine( MyApplication.CommonDialog.StartConfirmDialog( MyApplication.SystemMessageDataManager.GetMessage( MyApplication.Label.SystemMessage.SAVELOAD_CORRUPT_PAGE_03 ), "" ) );
			}
			else if( save_info.is_async_save )
			{
				yield return StartCoroutine( MyApplication.CommonDialog.StartConfirmDialog( MyApplication.SystemMessageDataManager.GetMessage( MyApplication.Label.SystemMessage.SAVELOAD_CORRUPT_PAGE_04 ), "" ) );
			}

			// セーブ領域の消去
			ConsoleSaveManager.EraseSaveSlot( save_info.page_index );

			while ( ! ConsoleSaveManager.fileDeletionComplete  )
			{
				yield return null;
			}

			yield return StartCoroutine( MyApplication.CommonDialog.StartConfirmDialog( MyApplication.SystemMessageDataManager.GetMessage( MyApplication.Label.SystemMessage.SAVELOAD_RESTORE_PAGE ), "" ) );
		}
		
		// The previous contents of all three virtual files are kept so they can be written back if
		// the page save fails.
		byte[] prev_image_byte = ConsoleSaveManager.ReadVirtualFileData( save_info.image_name );
		byte[] prev_data_byte = ConsoleSaveManager.ReadVirtualFileData( save_info.data_name );
		byte[] prev_info_byte = ConsoleSaveManager.ReadVirtualFileData( save_info.info_name );
		
		ConsoleSaveManager.WriteVirtualFileData( save_info.image_name, save_info.image_byte.ToArray() );
		
		yield return null;
		
		ConsoleSaveManager.WriteVirtualFileData( save_info.data_name, save_info.data_byte.ToArray() );
		
		yield return null;
		
		ConsoleSaveManager.WriteVirtualFileData( save_info.info_name, save_info.info_byte.ToArray() );
		
		yield return null;
		
		Debug.Log( "trying to write page..." );
		
		// Yields on whatever WriteVirtualSavePageAsync returns, then polls until the page save
		// completes or fails.
		yield return ConsoleSaveManager.WriteVirtualSavePageAsync();
		
		while ( ! ConsoleSaveManager.pageSaveComplete && !ConsoleSaveManager.saveFailed )
		{
			Debug.Log( "saving page data... " + ConsoleSaveManager.pageSaveComplete.ToString() + ", " + ConsoleSaveManager.saveFailed.ToString() );
			yield return null;
		}
		
		if( ConsoleSaveManager.saveFailed )
		{
			MyApplication.CommonDialog.DispMessageDialog( MyApplication.SystemMessageDataManager.GetMessage( MyApplication.Label.SystemMessage.MENU_SAVE_ERROR_NOSPACE ) , 2 );
			
			// On failure pageSaveComplete is forced true and the kept bytes are written back into
			// the three virtual files; a quick save also reports false to the novel scene.
			ConsoleSaveManager.pageSaveComplete = true;
			ConsoleSaveManager.WriteVirtualFileData( save_info.image_name, prev_image_byte );
			ConsoleSaveManager.WriteVirtualFileData( save_info.data_name, prev_data_byte );
			ConsoleSaveManager.WriteVirtualFileData( save_info.info_name, prev_info_byte );
			
			if( save_info.is_quicksave )
			{
				Object.FindObjectOfType<MyApplication.NovelSceneMain>().QuickSaveComplete( false );
			}

			save_info.is_failed = true;

			yield return new WaitForSecondsRealtime(2);
		}
		else
		{
			MyApplication.CommonDialog.HideMessageDialog();

			Debug.Log( "saving complete!" );

			if( save_info.is_quicksave )
			{
				Object.FindObjectOfType<MyApplication.NovelSceneMain>().QuickSaveComplete( true );
			}
		}
		
		// Reached on both paths, so a failed game save ends with both is_failed and is_finished
		// set, unlike a failed system save or load.
		save_info.is_finished = true;
		
		// Releasing the flag lets Update start the next queued request on a later frame.
		is_coroutine_busy = false;

		Debug.Log( "==========================================End SaveGameDataCoroutine" + page_index.ToString() );
		
		yield return null;
	}

	IEnumerator LoadGameDataCoroutine( RequestHandle save_info )
	{
		int page_index = save_info.page_index;
		
		ConsoleSaveManager.LoadLiveSavePageData( save_info.page_index, false );
		
		while ( ! ConsoleSaveManager.pageLoadComplete  && !ConsoleSaveManager.loadCorrupt )
		{
			Debug.Log( "loading page save..." );
			yield return null;
		}
		
		// Corruption marks the handle failed only, and a clean load marks it finished only.
		if( ConsoleSaveManager.loadCorrupt )
		{
			// エラー
			save_info.is_failed = true;
		}
		else
		{
			// 完了
			save_info.is_finished = true;
		}
		
		is_coroutine_busy = false;

		Debug.Log( "==========================================End LoadGameDataCoroutine" + page_index.ToString() );
		
		yield return null;
	}
}
