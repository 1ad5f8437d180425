/*
 * Keeps the player's message list in a lazily created singleton and offers callback-based calls to
 * fetch, mark read, delete and open attachments of messages. Each call first checks
 * RexOnlineProc.IsEnabled(). When it is enabled, the work starts as a coroutine on the
 * RexOnlineProc singleton and the result arrives through the callback. Otherwise the local list,
 * seeded once from the dummy data, is used and the callback runs at once. GetItemType and
 * DeleteMessageAsync read the list directly, so it must already be set.
 */
using System.Collections.Generic;
using System;
using Share;
using System.Linq;
using evrovel.unity.linq;


public class ShareMessageBox {
	private static ShareMessageBox __instance;

	
	private ShareMessageBox ()
	{
		this.Awake ();
	}

	// プロパティ
	/**_proc_doc_
	 * @brief   実体を返す
	 * @date    2012/12/26
	 * @return  static
	 * @note
	 */
	public static ShareMessageBox instance {
		
		get {
			
			// 空だったら新規作成
			if (__instance == null) {
				__instance = new ShareMessageBox ();
			}

			return __instance;
		}
	}

	/**_proc_doc_
	 * @brief   実体を開放
	 * @date    2012/12/25
	 * @return  なし
	 * @note
	 */
	public static void RemoveInstance ()
	{
		__instance = null;
	}
	// ====================================//
	// 変数
	// ====================================//
	private ShareDummyData _dummy_data;

	// プロパティ.
	// ダミーデータ設定
	public ShareDummyData SetDummyData {
		set {
			this._dummy_data = value;
		}

		get {
			return _dummy_data;
		}
	}
	
	// メッセージリスト変数
	private List<MessageData> _log;

	
	// ログ取得
	public List<MessageData> log {
		set {
			this._log = value;
		}
		
		private get {
			return _log;
		}
	}
	
	
	// メッセージボックス初期化
	private void Awake ()
	{
		
	}
	/**_proc_doc_
	 * @brief   IDからメッセージを取得
	 * @date    2012/09/12
	 * @param
	 */
	public Share.MessageData GetItemType (int id)
	{
		// Linear search that returns the first message with this id, or null when none matches.
		for (int i = 0; i < log.Count; i++) {
			if (log [i].id == id) {
				return log [i];
			}
		}
		
		return null;
	}
	
	
	
	
	
	/**_proc_doc_
	 *
	 * @brief	メッセージ取得
	 * @date	2012/09/12
	 * @param
	 * @return
	 * @note
	 */
	public void GetMessageAsync (Action<MessageData[], Share.SERVER_CODE> callback)
	{
		if (RexOnlineProc.IsEnabled ()) {
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine (RexOnlineProc.MessageBox_GetMessage (callback));
			
		} else {
			// 空だったらダミーメッセージ作成
			if (log == null) {
				// The list is built only while it is null. Later calls return the same list, so
				// local deletions persist between calls. The new list holds the dummy data's
				// MessageData objects.
				if (_dummy_data != null) {
					log = new List<MessageData> (_dummy_data.messageData);
				} else {
					log = new List<MessageData> ();
				}
			}
			
			callback.Invoke (log.ToArray (), SERVER_CODE.OK);
		}
	}
	/**_proc_doc_
	 * @fn SetMessageReadAsync
	 * @brief   未読メッセージの既読化
	 * @date    2012/09/20
	 * @note
	 **/
	public void SetMessageReadAsync (List<int> readList, Action<SERVER_CODE> callback)
	{
		if (RexOnlineProc.IsEnabled ()) {
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine (RexOnlineProc.MessageBox_SetRead (readList, callback));
			// The caller's list is emptied as soon as the coroutine has been started, and that
			// same list object was handed to the coroutine.
			readList.Clear ();
		} else {
			callback.Invoke (SERVER_CODE.OK);
		}
	}
	/**_proc_doc_
	 *
	 * @brief	メッセージの削除
	 * @date	2012/09/19
	 * @param	int[] idList	削除したいメッセージのid配列
	 *			Action<SERVER_CODE> callback  処理終了時に呼ばれるデリゲート
	 * @return  void
	 * @note
	 */
	public void DeleteMessageAsync (int[] idList, Action<SERVER_CODE> callback)
	{
		// Only ids found in the list whose message is already read are queued. Unknown or unread
		// ids are skipped without error.
		List<int> removeList = new List<int> ();
		foreach (int id in idList) {
			MessageData data = log.FirstOrDefault (x => x.id == id);
			if (data == null)
				continue;
			
			if (data.IsRead) {
				removeList.Add (id);
			}
		}
		
		if (RexOnlineProc.IsEnabled ()) {
			// Nothing is removed in this branch. DeleteMessageListCallback trims the local list,
			// and only when it receives an OK code.
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine (RexOnlineProc.MessageBox_Delete (
					log, 
					removeList,
					DeleteMessageListCallback,
					callback) 
			);
			
		} else {
			
			foreach (int removeID in removeList) {
				int i = log.kgIndexOf (a => a.id == removeID);
				if (i < 0) {
					continue;
				}
				
				log.RemoveAt (i);
			}
			callback.Invoke (SERVER_CODE.OK);
		}
	}
	
	/// <summary>
	/// Removes each target still present in the list. The code is passed on to the caller whether
	/// or not anything was removed.
	/// </summary>
	private void DeleteMessageListCallback (List<int> removeTarget, SERVER_CODE code, System.Action<SERVER_CODE> callback)
	{
		// 削除に成功したらローカルリストからも削除
		if (code == SERVER_CODE.OK) {
			foreach (int removeID in removeTarget) {
				int i = log.kgIndexOf (a => a.id == removeID);
				if (i < 0) {
					continue;
				}
				
				log.RemoveAt (i);
			}	
		}
		
		callback.Invoke (code);
	}
	
	
	/**_proc_doc_
	 *
	 * @brief	追加データ取得
	 * @date    2012/10/09
	 * @param	int		メッセージID
	 *			Action	処理終了時に呼ばれるデリゲート
	 * @return
	 * @note
	 */
	
	public void GetAppendDataAsync (int id, Action<int, SERVER_CASTLE_CODE, SERVER_CODE> callback)
	{
		if (RexOnlineProc.IsEnabled ()) {
			// GetItemType(id) is evaluated here, so the message list must already be loaded before
			// an online attachment request.
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine (
				RexOnlineProc.MessageBox_GetAppendData (
					id,
					GetItemType (id),
					callback)
			);
		} else {
			// そのまま返す
			callback.Invoke (id, SERVER_CASTLE_CODE.OK, SERVER_CODE.OK);
		}
	}
	// 未読メッセージ数取得
	public int GetUnreadMessageCount ()
	{
		if (RexOnlineProc.IsEnabled ()) {
			return RexOnlineProc.GetUnReadMessages ();
		} else {
			
			// Offline, the count is random. It is 0 unless ShareUtils.GetRandomBool(1, 1) returns
			// true, and then 0 to 19, since Random.Range excludes its upper int bound.
			int count = 0;
			if (ShareUtils.GetRandomBool (1, 1)) {
				count = UnityEngine.Random.Range (0, 20);
			}
			return count;
		}
	}
	
}
