using System;
using Share;

public class SharePlayerDB
{
	/// <summary>
	/// 人口の上限
	/// </summary>
	public const long POPULATION_MAX_NUM = 999999999999;
	
	// -----------------------------------------------------
	// 変数
	private static SharePlayerDB _instance;
	private ShareDummyData _dummyData;
	private Share.SharePlayerData _playerData;
	
	// イベント
	public event Action PlayerUpdateEvt = () => { };
	
	private SharePlayerDB ()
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
	public static SharePlayerDB instance {
		
		get {
			
			// 空だったら新規作成
			if (_instance == null) {
				// Built on first access. After RemoveInstance the next access builds a fresh
				// instance with no cached player data and no dummy data.
				_instance = new SharePlayerDB ();
			}
			
			return _instance;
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
		_instance = null;
	}
	
	// プロパティ.
	// ダミーデータ設定
	public ShareDummyData SetDummyData {
		set {
			this._dummyData = value;
		}
		
		get {
			return _dummyData;
		}
	}
	
	/**_proc_doc_
	 * @fn Awake
	 * @brief   初期化
	 * @date    2012/12/20
	 * @return  なし
	 * @note
	 */
	private void Awake ()
	{
	}
	
	// プロパティ.
	// プレイヤーDB設定
	public SharePlayerData PlayerData {
		set {
			this._playerData = value;
		}
		
		// The getter is private, so outside callers must go through GetPlayerData, which fills the
		// cache on first use.
		private get {
			return _playerData;
		}
	}
	
	
	/**_proc_doc_
	 * @brief   プレイヤーデータ情報を対応したデータベースから取得する
	 * @date    2012/12/26
	 * @param   callback:ゲットが終了したときに呼ばれるコールバック
	 * @return  なし
	 * @note
	 */
	
	public void GetPlayerDataAsync (Action<SharePlayerData, SERVER_CODE, string> callback)
	{
		// 既にデータを取得していたらそれを返す
		if (PlayerData != null) {
			callback.Invoke (PlayerData, SERVER_CODE.OK, string.Empty);
			return;
		}
		
		// GetPlayerData fills the cache, so the callback always runs synchronously with
		// SERVER_CODE.OK and an empty message.
		PlayerData = GetPlayerData ();
		
		// 終了
		callback.Invoke (PlayerData, SERVER_CODE.OK, string.Empty);

	}
	
	/**_proc_doc_
	 * @brief   プレイヤーDBからデータ情報を取得する
	 * @date    2012/12/20
	 * @param	なし
	 * @return  SharePlayerData プレイヤーデータ
	 * @note
	 */
	public SharePlayerData GetPlayerData ()
	{
		// 既にデータを取得していたらそれを返す
		if (PlayerData != null) {
			return PlayerData;
		}
		
		// データを取得もとから取得
		if (SetDummyData != null) {
			// The population is overwritten on the object taken from the dummy data. SetPopulation
			// also raises PlayerUpdateEvt.
			PlayerData = SetDummyData.playerData;
			// テストの時間短縮
			PlayerData.SetPopulation (300000);
		} else {
			//ダミーデータ
			PlayerData = ShareDummyData.GenDummyPlayerData ();
			
		}
		
		// ダミーデータ情報を返す
		return PlayerData;

	}
	
	/// <summary>
	/// Time until the castle's population cap is reached. With maxPopulation 1000, population 400
	/// and SoldierProduction 7: 600 / 7 = 85.7, rounded up to 86 seconds. A population at or over
	/// the cap gives TimeSpan.Zero.
	/// </summary>
	public System.TimeSpan GetMaxPoputaionRemainingTime ()
	{
		Share.CastleData casdata = ShareFactoryDB.Instance.GetCastleData ();
		// Reads through the singleton rather than this, so the two are the same object only while
		// RemoveInstance has not been called.
		Share.SharePlayerData plydata = instance.GetPlayerData ();
		System.TimeSpan ret = TimeSpan.Zero;
		
		long dif = casdata.maxPopulation - plydata.population;
		if (dif > 0) {
			ret = System.TimeSpan.FromSeconds (Math.Ceiling ((double)dif / (double)casdata.SoldierProduction));
		}
		
		return ret;
	}

	public void NotifyUpdate ()
	{
		PlayerUpdateEvt ();
	}

	/// <summary>
	/// ブリッジのマスクデータありかどうか
	/// </summary>
	public bool IsRegisted_BRIDGE ()
	{
		
		// Online, the flag comes from RexOnlineProc. Offline it comes from the dummy data, or is
		// false when no dummy data is set.
		if (RexOnlineProc.IsEnabled ()) {
			return RexOnlineProc.gb_bridge;
		} else {
			if (SetDummyData != null)
				return SetDummyData.hasBridgeMask;
			else
				return false;
		}
	}
}
