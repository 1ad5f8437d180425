/*
 * Holds the single shared copy of the castle, barracks, research plant and defense records, plus
 * the rank and level tables read from TownParameterData. Each Get method returns its cached
 * object, and fills it on first use from DummyData when that is set or from built-in starting
 * values. The Async methods either start an online coroutine on RexOnlineProc or, when that is
 * off, change gold, jewels and timers locally, call the callback with OK and then raise the
 * matching event. CastleData calls back into the singleton from ChangeRank to read its rank table
 * and work out the fame needed for the next rank.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Share;

/*
   Factory関連のデータ
 */
public class ShareFactoryDB
{
	/// <summary>
	/// Every event starts with an empty handler, so raising it never hits a null delegate, even
	/// when nothing has subscribed.
	/// </summary>
	public event Action StartLevelUpBarracksEvt = () => {};
	public event Action StartLevelUpPlantEvt = () => {};
	public event Action StartLevelUpDefenseEvt = () => {};
	//
	public event Action LevelUpBarracksEvt = () => {};
	public event Action LevelUpPlantEvt = () => {};
	public event Action LevelUpDefenseEvt = () => {};
	//
	public event Action StartResearchEvt = () => {};
	public event Action CompleteResearchEvt = () => {};
	public event Action CloseResearchFindingsEvt = () => {};
	
	
	/// <summary>
	/// Created lazily by Instance. The private constructor means the getter below is the only way
	/// to create it.
	/// </summary>
	private static ShareFactoryDB instance = null;

	/// <summary>
	/// Not locked, so two threads reaching the null check together could each create an instance.
	/// </summary>
	public static ShareFactoryDB Instance
	{
		get {
			if( instance == null ) {
				instance = new ShareFactoryDB();
			}
			return instance;
		}
	}

	/// <summary>
	/// Drops the singleton, so the next Instance call starts with empty caches. Handlers subscribed
	/// to the old instance's events no longer receive anything raised on the new one.
	/// </summary>
	public static  void  RemoveInstance(){
		instance = null;
	}

	//キャッシュ
	ShareDummyData dummyData = null;

	/// <summary>
	/// When this is set before the first Get call, the factory records come from its factoryData
	/// instead of the built-in defaults.
	/// </summary>
	public ShareDummyData DummyData {
		get { return dummyData; }
		set { dummyData = value; }
	}

	//キャッシュ
	Share.CastleData castleData = null;
	/// <summary>
	/// Mutable per-player records, each filled on first access by its Get method.
	/// </summary>
	Share.BarracksData barracksData = null;
	Share.PlantData plantData = null;
	Share.DefenseData defenseData = null;

	//静的データのキャッシュ
	Share.CastleRankInformation[] castleRankInfoCache = null;
	/// <summary>
	/// Table caches. A null entry means not yet loaded, so the next Get call loads it again.
	/// </summary>
	Share.BarracksLevelInformation[] barracksLevelInfoCache = null;
	Share.PlantLevelInformation[] plantLevelInfoCache = null;
	Share.DefenseLevelInformation[] defenseLevelInfoCache = null;
	

	/// <summary>
	/// Awake does nothing, so construction only sets up the empty caches.
	/// </summary>
	private ShareFactoryDB()
	{
		Awake();
	}


	/* ################################################################# */
	/* Not Impl */


	private void Awake() {}


	/* キャッシュ */
	public Share.CastleData castleData_reference {
		// These accessors have a public setter and a private getter. Other code can inject a
		// record or set it to null to force a reload, but only this class reads it.
		private get { return castleData; }
		set { castleData = value; }
	}
	public Share.BarracksData barracksData_reference {
		private get { return barracksData; }
		set { barracksData = value; }
	}
	public Share.PlantData plantData_reference {
		private get { return plantData; }
		set { plantData = value; }
	}
	public Share.DefenseData defenseData_reference {
		private get { return defenseData; }
		set { defenseData = value; }
	}

	//静的データのキャッシュ
	public Share.CastleRankInformation[] castleRankInfoCache_reference {
		private get { return castleRankInfoCache; }
		set { castleRankInfoCache = value; }
	}
	public Share.BarracksLevelInformation[] barracksLevelInfoCache_reference {
		private get { return barracksLevelInfoCache; }
		set { barracksLevelInfoCache = value; }
	}
	public Share.PlantLevelInformation[] plantLevelInfoCache_reference {
		private get { return plantLevelInfoCache; }
		set { plantLevelInfoCache = value; }
	}
	public Share.DefenseLevelInformation[] defenseLevelInfoCache_reference {
		private get { return defenseLevelInfoCache; }
		set { defenseLevelInfoCache = value; }
	}


	/* 砦データ */
	public Share.CastleData GetCastleData()
	{
		// Once the cache is set, later calls return the same object, so changes made through it
		// persist across callers.
		if(castleData_reference != null) {
			return castleData_reference;
		}

		//ローカルテスト用
		if(dummyData != null) {
			// The cache is assigned before ChangeRank runs, so the nested GetCastleData call on
			// the singleton returns this same dummy record instead of recursing.
			castleData_reference = dummyData.factoryData.castleData;
			// Re-applies the record's own rank, which recomputes the HP, troop, population and
			// required-fame fields from the rank table.
			castleData_reference.ChangeRank( Instance.GetCastleData().Rank ); 
		} else {
			// Default starting castle at rank 70. The CastleData constructor already reads the
			// rank table through ChangeRank.
			castleData_reference = new Share.CastleData(
				70, 0, 5, 0, "プレイヤー名れっくす", "コメントコメントコメントコメントコメント",
				Share.AREA.NONE, Share.AREA.NONE );
		}

		return castleData_reference;
	}

	//派生を作った方がいいのかも知れないけど、こいつは通信処理専用なので、Share.CastleDataのままでやる
	public void UpdateCastleDataAsync(
		string name, Share.AREA area, Share.AREA area2,
		Action<Share.SERVER_TITLE_CODE, Share.SERVER_CODE> action ) {

		// Online, the callback runs when the coroutine finishes. Offline, it is called at once
		// with OK and no local field is changed.
		if(RexOnlineProc.IsEnabled()) {
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(
				RexOnlineProc.Factory_UpdateCastleData(name, area, area2, action) );
		} else {
			action( Share.SERVER_TITLE_CODE.OK, Share.SERVER_CODE.OK );
		}
	}
	/**
	   地域名のリストを返します 
	 */
	public static string[] GetAreaNames()
	{
		// Builds a new array on every call, so callers may change it freely. Index 0 is the unset
		// entry and 47 prefectures follow, 48 entries in all.
		return new string[]{"未設定",
							"北海道",
							"青森県", "岩手県", "宮城県", "秋田県", "山形県", "福島県",
							"茨城県", "栃木県", "群馬県", "埼玉県", "千葉県", "東京都", "神奈川県",
							"新潟県", "富山県", "石川県", "福井県", "山梨県", "長野県",
							"岐阜県", "静岡県", "愛知県", "三重県",
							"滋賀県", "京都府", "大阪府", "兵庫県", "奈良県", "和歌山県",
							"鳥取県", "島根県", "岡山県", "広島県", "山口県",
							"徳島県", "香川県", "愛媛県", "高知県",
							"福岡県", "佐賀県", "長崎県", "熊本県", "大分県", "宮崎県", "鹿児島県",
							"沖縄県"};
	}
	public Share.CastleRankInformation[] GetCastleRankInfos()
	{
		if(castleRankInfoCache_reference != null) {
			return castleRankInfoCache_reference;
		}

		// Loaded once from TownParameterData. If the loader returns null, the next call tries to
		// load again.
		castleRankInfoCache_reference = TownParameterData.CastleRankInfos();

		return castleRankInfoCache_reference;
	}

	/**
	    安全なものしか取れない
	 */
	public Share.CastleRankInformation SafeGetCastleRankInfoByRank(int rank)
	{
		// The upper bound is the table's entry count. For example, rank 70 with a 50-entry table
		// becomes 50 and rank 0 becomes 1.
		rank = Mathf.Clamp(rank, 1, GetMaxCastleRank());
		Share.CastleRankInformation res = GetCastleRankInfoByRank(rank);
		
		if(res != null) {
			return res;
		}
		// Used when no entry carries the clamped rank. It can still return null if rank 1 is
		// missing too.
		return GetCastleRankInfoByRank(1);
	}
	public Share.CastleRankInformation GetCastleRankInfoByRank(int rank)
	{
		int rank_capture = rank;
		// FirstOrDefault returns null when no entry has that Rank. With duplicate ranks, the first
		// one in table order wins.
		return GetCastleRankInfos().FirstOrDefault(castleRankInfo => castleRankInfo.Rank == rank_capture);
	}
	/**
	   砦のランク最大値 (ランクテーブルの最大値ではない)
	 */
	public int GetMaxCastleRank()
	{
		// Both values read the same table, so the result is the entry count. This is the highest
		// rank only when ranks run from 1 to N without gaps.
		int ev0 = GetCastleRankInfos().Length;
		int ev1 = GetCastleRankInfos().Length;
		return Mathf.Max(ev0, ev1);
	}
	/**
	   nから1下のランクになるために必要な 
	   士道点を求める
	 */
	public long SumTotalFameRequireRankUp(int nCurrentRank, int n = 1)
	{
		// Sums NextContinuousFame over entries whose rank is above n and at or below nCurrentRank.
		// For example, (6, 5) adds only the rank 6 entry.
		int n_capture = n; int nCurrentRank_capture = nCurrentRank;

		long result = 0;

		// Clamping n to the entry count means a rank at or past the top of the table leaves an
		// empty range. For example, (51, 50) with 50 entries returns 0.
		n_capture = Mathf.Clamp(n_capture, 1, GetMaxCastleRank());

		Share.CastleRankInformation[] List = GetCastleRankInfos();
		// Entries with a zero or negative NextContinuousFame mark the capped rank and add nothing.
		IEnumerable<Share.CastleRankInformation> query =
			List.Where(num => n_capture < num.Rank && num.Rank <= nCurrentRank_capture); 
		foreach (Share.CastleRankInformation list in query) {
			//カンスト考慮
			if(list.NextContinuousFame > 0) result += list.NextContinuousFame;
			
		}

		return result;
	}
	


	/* 兵舎データ */
	public Share.BarracksData GetBarracksData()
	{
		// Same cache, dummy or default pattern as GetCastleData. The default barracks starts at
		// level 1.
		if(barracksData_reference != null) {
			return barracksData_reference;
		}

		//ローカルテスト用
		if(dummyData != null) {
			barracksData_reference = dummyData.factoryData.barracksData;
		} else {
			barracksData_reference = new Share.BarracksData(1);
		}

		return barracksData_reference;
	}
	//兵舎レベルアップ開始
	public void StartLevelUpBarracksAsync(Action<Share.SERVER_BARRACKS_CODE, Share.SERVER_CODE> action)
	{
		// Online, the server path does the gold and timer changes, and the local branch below is
		// skipped.
		if(RexOnlineProc.IsEnabled()) {
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine( RexOnlineProc.Factory_StartLevelUpBarracks(action) );
		} else {
			// The gold is subtracted without checking that it is enough, so callers are expected
			// to check the cost first.
			Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			Share.BarracksData barracksData = GetBarracksData();
			playerData.SetGold( playerData.gold - barracksData.LevelUpCost );

			//クライアントタイマー開始直前にセットするように変更
			DateTime now = ShareTime.Now;

			// The end time is the current ShareTime plus the level-up duration. For example, 10:00
			// plus 30 minutes ends at 10:30.
			barracksData.StartLevelUp(now + barracksData.NecessareyLevelUpTime);
			// The callback runs before StartLevelUpBarracksEvt, so it sees the timer already
			// started.
			action( Share.SERVER_BARRACKS_CODE.OK, Share.SERVER_CODE.OK );
			NotifyStartBarracksLevelUp(); //レベルアップ開始通知
		}
	}

	//ジュエル兵舎レベルアップ
	public void LevelUpBaracksUsingJewelAsync( Action<Share.SERVER_BARRACKS_CODE, Share.SERVER_CODE> action)
	{
		// Unlike the plant and defense jewel paths, this has no tutorial check and goes online
		// whenever RexOnlineProc is enabled.
		if(RexOnlineProc.IsEnabled()) {
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine( RexOnlineProc.BarracksLevelupSkip(action) );
		} else {
			Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			// The jewel price comes from the shop and depends on the remaining time to
			// LevelUpEndTime. The new level is always the current level plus one.
			Share.BarracksData barracksData = GetBarracksData(); 
			//要必要なジュエル数を調べる
			int jewel = ShareShop.Instance.GetFactoryLevelUpRequireJewel(barracksData.LevelUpEndTime);
			
			int new_level = barracksData.Level + 1;
			
			//ジュエルを消費する
			playerData.SetJewel( playerData.jewel - jewel );
			
			// Called before the level change, so the callback still sees the old level.
			// NotifyCompleteBarracksLevelUp then applies it.
			action( Share.SERVER_BARRACKS_CODE.OK, Share.SERVER_CODE.OK );

			//レベルアップ完了
			NotifyCompleteBarracksLevelUp(new_level);
		}
	}

	//兵舎レベルアップ開始通知
	public void NotifyStartBarracksLevelUp() {
		StartLevelUpBarracksEvt();
	}
	//レベルアップ完了通知
	public void NotifyCompleteBarracksLevelUp(int new_level)
	{
		// Also the entry point when a timed level-up ends, so the record update and the event stay
		// together.
		Share.BarracksData barracksData = GetBarracksData();
		barracksData.CompleteLevelUp(new_level);
		LevelUpBarracksEvt();
	}
	//
	public Share.BarracksLevelInformation[] GetBarracksLevelInfos()
	{
		if(barracksLevelInfoCache_reference != null) {
			return barracksLevelInfoCache_reference;
		}

		// Cached like the rank table. A null result is loaded again on the next call.
		barracksLevelInfoCache_reference = TownParameterData.LoadBrracksLevelInfos();

		return barracksLevelInfoCache_reference;
	}
	public Share.BarracksLevelInformation GetBarracksLevelInfoByLevel(int level)
	{
		int level_capture = level;
		// Returns null when no entry has that level.
		return GetBarracksLevelInfos().FirstOrDefault(barracksLevelInfo => barracksLevelInfo.Level == level_capture);
	}


	/* 研究所データ */
	public Share.PlantData GetPlantData()
	{
		// The default plant starts at level 1.
		if(plantData_reference != null) {
			return plantData_reference;
		}

		//ローカルテスト用
		if(dummyData != null) {
			plantData_reference = dummyData.factoryData.plantData;
		} else {
			plantData_reference = new Share.PlantData(1);
		}

		return plantData_reference;
	}

	//研究所レベルアップ開始
	public void LevelUpPlantAsync(Action<Share.SERVER_PLANT_CODE, Share.SERVER_CODE> action)
	{
		//研究所制限対策
		if( !SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial && RexOnlineProc.IsEnabled()) {
			// Taken only outside the tutorial while online. During the tutorial the local branch
			// runs even when online is enabled.
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.PlantLevelUp(action));
		} else {
			Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			Share.PlantData plantData = GetPlantData();
			//クライアントタイマー開始直前にセットするように変更
			DateTime now = ShareTime.Now;
			// Gold is subtracted and the timer started before the callback and the
			// StartLevelUpPlantEvt event.
			playerData.SetGold( playerData.gold - plantData.LevelUpCost );
			plantData.StartLevelUp(now + plantData.NecessareyLevelUpTime);
			action( Share.SERVER_PLANT_CODE.OK, Share.SERVER_CODE.OK );
			NotifyStartPlantLevelUp(); //レベルアップ開始通知
		}
	}

	//ジュエル研究所レベルアップ
	public void LevelUpPlantUsingJewelAsync( Action<Share.SERVER_PLANT_CODE, Share.SERVER_CODE> action)
	{
		//研究所制限対策
		if( !SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial && RexOnlineProc.IsEnabled()) {
			// Same tutorial gate as LevelUpPlantAsync, so a tutorial skip is always handled
			// locally.
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine( RexOnlineProc.PlantLevelupSkip(action) );
		} else {
			Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			Share.PlantData plantData = GetPlantData();
			//要必要なジュエル数を調べる
			int jewel = ShareShop.Instance.GetFactoryLevelUpRequireJewel(plantData.LevelUpEndTime);
			
			// Computed before the jewels are spent. For example, level 3 becomes 4.
			int new_level = plantData.Level + 1;
			
			//ジュエルを消費する
			playerData.SetJewel( playerData.jewel - jewel );
			
			action( Share.SERVER_PLANT_CODE.OK, Share.SERVER_CODE.OK );

			//レベルアップ完了
			NotifyCompletePlantLevelUp(new_level);
		}
	}
	//研究所レベルアップ開始通知
	public void NotifyStartPlantLevelUp() {
		StartLevelUpPlantEvt();
	}
	//レベルアップ完了通知
	public void NotifyCompletePlantLevelUp(int new_level)
	{
		Share.PlantData plantData = GetPlantData();
		plantData.CompleteLevelUp(new_level);
		LevelUpPlantEvt();
	}
	
	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	public int GetEnablePlantLevel(int Level)
	{
		return Level;
	}
	//
	public Share.PlantLevelInformation[] GetPlantLevelInfos()
	{
		if(plantLevelInfoCache_reference != null) {
			return plantLevelInfoCache_reference;
		}

		// Loaded once and then served from the cache.
		plantLevelInfoCache_reference = TownParameterData.LoadPlantLevelInfos();

		return plantLevelInfoCache_reference;
	}
	public Share.PlantLevelInformation GetPlantLevelInfoByLevel(int Level)
	{
		int level_capture = Level;
		return GetPlantLevelInfos().FirstOrDefault(plantLevelInfo => plantLevelInfo.Level == level_capture);
	}

	//開発開始通知
	public void NotifyStartPlantResearch() {
		StartResearchEvt();
	}
	//開発完了通知
	public void NotifyCompletePlantResearch() {
		// Marks the production complete on the record before raising CompleteResearchEvt, so
		// handlers see the finished state.
		Share.PlantData plantData = GetPlantData();
		plantData.CompleteProduction();
		CompleteResearchEvt();
	}
	//開発完了通知を閉じる
	public void NotifyClosePlantResearchFindings() {
		Share.PlantData plantData = GetPlantData();
		// Clears the completion flag set by CompleteProduction before the event, so handlers see
		// the findings as closed.
		plantData.IsProductionCompleted = false;
		CloseResearchFindingsEvt();
	}


	/* 防衛データ */
	public Share.DefenseData GetDefenseData()
	{
		// The default defense record starts at level 1.
		if(defenseData_reference != null) {
			return defenseData_reference;
		}

		//ローカルテスト用
		if(dummyData != null) {
			defenseData_reference = dummyData.factoryData.defenseData;
		} else {
			defenseData_reference = new Share.DefenseData(1);
		}

		return defenseData_reference;
	}
	//防衛レベルアップ開始
	public void LevelUpDefenseAsync(Action<Share.SERVER_DEFENSE_CODE, Share.SERVER_CODE> action)
	{
		// Has no tutorial check, unlike LevelUpDefenseUsingJewelAsync.
		if(RexOnlineProc.IsEnabled()) {
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.DefenseLevelUp(action));
		} else {
			Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			Share.DefenseData defenseData = GetDefenseData();
			//クライアントタイマー開始直前にセットするように変更
			DateTime now = ShareTime.Now;
			// Spends gold and starts the timer from the current ShareTime, then calls the
			// callback, then raises StartLevelUpDefenseEvt.
			playerData.SetGold( playerData.gold - defenseData.LevelUpCost );
			defenseData.StartLevelUp(now + defenseData.NecessareyLevelUpTime);
			action( Share.SERVER_DEFENSE_CODE.OK, Share.SERVER_CODE.OK );
			NotifyStartDefenseLevelUp(); //レベルアップ開始通知
		}
	}

	//ジュエル防衛レベルアップ
	public void LevelUpDefenseUsingJewelAsync( Action<Share.SERVER_DEFENSE_CODE, Share.SERVER_CODE> action)
	{
		// During the tutorial, the jewel skip is always applied locally.
		if(!SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial && RexOnlineProc.IsEnabled()) {
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine( RexOnlineProc.DefenseLevelupSkip(action) );
		} else {
			Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			Share.DefenseData defenseData = GetDefenseData();

			//要必要なジュエル数を調べる
			int jewel = ShareShop.Instance.GetFactoryLevelUpRequireJewel(defenseData.LevelUpEndTime);
						
			// The level the completion path will apply, which is always the current level plus
			// one.
			int new_level = defenseData.Level + 1;
			
			//ジュエルを消費する
			playerData.SetJewel( playerData.jewel - jewel );
			
			action( Share.SERVER_DEFENSE_CODE.OK, Share.SERVER_CODE.OK );

			//レベルアップ完了
			NotifyCompleteDefenseLevelUp(new_level);
		}
	}
	//レベルアップ開始通知
	public void NotifyStartDefenseLevelUp() {
		StartLevelUpDefenseEvt();
	}
	//レベルアップ完了通知
	public void NotifyCompleteDefenseLevelUp(int new_level)
	{
		Share.DefenseData defenseData = GetDefenseData();
		defenseData.CompleteLevelUp(new_level);
		LevelUpDefenseEvt();
	}
	//
	public Share.DefenseLevelInformation[] GetDefenseLevelInfos()
	{
		if(defenseLevelInfoCache_reference != null) {
			return defenseLevelInfoCache_reference;
		}

		// Cached after the first load from TownParameterData.
		defenseLevelInfoCache_reference = TownParameterData.LoadDefenseLevelInfos();

		return defenseLevelInfoCache_reference;
	}
	public Share.DefenseLevelInformation GetDefenseLevelInfoByLevel(int Level)
	{
		int level_capture = Level;
		// Returns null for a level that is not in the table.
		return GetDefenseLevelInfos().FirstOrDefault(defenseLevelInfo => defenseLevelInfo.Level == level_capture);
	}
}



namespace Share
{
	/// <summary>
	/// Serializable per-player castle record. Most of its rank-driven fields are set by ChangeRank
	/// from the singleton's rank table.
	/// </summary>
	[System.Serializable]
	public class CastleData
	{
		public const int MaxFame = 999999999;
		public const int MaxRank = 999;
		
		[SerializeField]
		int rank;
		[SerializeField]
		int fame;
		[SerializeField]
		long requiredFame;
		[SerializeField]
		int soldierProduction;
		[SerializeField]
		int armyTroop;
		[SerializeField]
		int lastTroop;
		[SerializeField]
		int airTroop;
		
		[SerializeField]
		int navyTroop;
		[SerializeField]
		string userName;
		[SerializeField]
		string comment;
		[SerializeField]
		AREA area;
		[SerializeField]
		AREA area2;

		/// <summary>
		/// Private and without [SerializeField], so Unity's serializer does not store them. They
		/// hold values only after ChangeRank runs.
		/// </summary>
		long infantryHp;
		long bomberHp;

		[SerializeField]
		public long maxPopulation;		// 総人口
		[SerializeField]
		public long savePopulation;		// 保存している人口
		[SerializeField]
		public long reservePopulation;	// 予備の人口
		[SerializeField]
		public int treasure;			// 所持財宝
		[SerializeField]
		public int bindTreasure;		// 後の演算用に保持しておく財宝
		[SerializeField]
		public int bindFood;			// 後の演算用に保持しておく食料
		[SerializeField]
		public int bindMorale;			// 後の演算用に保持しておく人口
		[SerializeField]
		int selectedTroopsPartyIndex;	// メインパーティーの番号 (0〜)

		/**
		   メインパーティーの番号 (0〜)
		 */
		public int SelectedTroopsPartyIndex
		{
			get { return selectedTroopsPartyIndex; }
			set { selectedTroopsPartyIndex = value; }
		}


		/// <summary>
		/// ChangeRank runs first and fills the rank-derived fields. armyTroop and the others are
		/// set afterwards, and lastTroop is written directly, without the clamp in its setter.
		/// </summary>
		public CastleData(
			int nRank, int nFame, int MaxTroop, int lastTroop,
			string userName, string comment, AREA area, AREA area2 )
		{
			ChangeRank(nRank);
			this.fame = nFame;
			this.armyTroop = MaxTroop;
			this.lastTroop = lastTroop;
			this.userName = userName;
			this.comment = comment;
			this.area = area;
			this.area2 = area2;
		}

		/**
		   砦ランク (変更するときは、ChangeRank関数を使う)
		 */
		public int Rank
		{
			// The setter writes only the rank number. ChangeRank also refreshes the HP, troop
			// counts, population and required fame.
			get { return rank; }
			set { rank = value; }
		}
		/**
		   名声
		 */
		public int Fame
		{
			get { return fame; }
			set { fame = value; }
		}
		/**
		    士道点の必要値
		 */
		public long RequiredFame
		{
			get { return requiredFame; }
			// Only ChangeRank sets this, through the requiredFame field.
			private set { requiredFame = value; }
		}
		/**
		    士道点の達成割合
		    0.0 - 1.0
		 */
		public float FameRatio
		{
			get
			{
				// Returns 0 instead of dividing by zero, for example when the rank has no next
				// entry.
				if(RequiredFame == 0) {
					return 0.0f;
				}

				// For example, Fame 300 against RequiredFame 1200 gives 0.25.
				return (float)Fame / (float)RequiredFame;
			}
		}

		/**
		   砦HPの硬さ 歩兵用耐久値
		 */
		public long InfantryHp
		{
			get { return infantryHp; }
			private set { infantryHp = value; }
		}
		/**
		   砦HPの硬さ 大砲や爆撃機用耐久値
		 */
		public long BomberHp
		{
			get { return bomberHp; }
			private set { bomberHp = value; }
		}
		/**
		   本日最後に編成した兵士数
		 */
		public int LastTroop
		{
			get { return lastTroop; }
			set
			{
				// Clamps the value into the range 0 to ArmyTroop - 1. For example, with ArmyTroop
				// 5, a value of 7 is stored as 4. With ArmyTroop 0, the second check stores -1.
				if(value < 0) {
					value = 0;
				}

				if(ArmyTroop <= value) {
					value = ArmyTroop - 1;
				}

				lastTroop = value;
			}
		}
		/**
		   兵士生産力 (これ以上の兵数を編成できない)
		 */
		public int SoldierProduction
		{
			get { return soldierProduction; }
			set { soldierProduction = value; }
		}
		/**
		   陸兵編成数 (駐屯兵舎に滞在している数)
		 */
		public int ArmyTroop
		{
			get { return armyTroop; }
			set { armyTroop = value; }
		}
		/**
		   空兵編成数
		 */
		public int AirTroop
		{
			get
			{
				// A zero is treated as not set: the getter stores SoldierProduction × 2 and
				// returns it. For example, a production of 3 makes it 6.
				if(airTroop == 0) {
					airTroop = SoldierProduction * 2;
				}

				return airTroop;
			}
			set { airTroop = value; }
		}
		/**
		   海兵編成数
		 */
		public int NavyTroop
		{
			get { return navyTroop; }
			set { navyTroop = value; }
		}
		/**
		   砦主人の名前
		 */
		public string UserName
		{
			get { return userName; }
			set { userName = value; }
		}
		/**
		   つぶやき
		 */
		public string Comment
		{
			get { return comment; }
			set { comment = value; }
		}
		/**
		   活動地域
		 */
		public AREA Area 
		{
			get { return area; }
			set { area = value; }
		}
		/**
		   活動地域(Area2)
		 */
		public AREA Area2 
		{
			get { return area2; }
			set { area2 = value; }
		}

		/**
		   砦レベルを変更する
		 */
		public void ChangeRank(int newRank)
		{
			// Passing null makes the overload look the rank up through the clamped
			// SafeGetCastleRankInfoByRank.
			ChangeRank(newRank, null);
		}

		/// <summary>
		/// Sets the rank, copies the stats from the rank entry, then sets requiredFame to the
		/// NextContinuousFame of rank newRank + 1. For example, rank 5 takes the rank 6 entry's
		/// value, and the top rank gets 0.
		/// </summary>
		public void ChangeRank(int newRank, CastleRankInformation castleRankInfo)
		{
			// Stored unclamped. Rank 70 with a 50-entry table keeps 70 here while the stats come
			// from the rank 50 entry.
			rank = newRank;

			if(castleRankInfo == null) {
				castleRankInfo = ShareFactoryDB.Instance.SafeGetCastleRankInfoByRank(newRank);
			}

			// Null only when the table has neither the clamped rank nor rank 1. The stat fields
			// then keep their previous values.
			if(castleRankInfo != null) {
				//砦HPの硬さ
				InfantryHp = castleRankInfo.BaseHpInfantry;
				// Next, soldierProduction comes from SoldierMultiplier, airTroop from
				// MaxSoldierOnShipyard and navyTroop from SecondRankUpNeedFame.
				BomberHp = castleRankInfo.BaseHpBomber;
				//兵士生産力 (これ以上の兵数を編成できない) (滞在兵数ではない)
				soldierProduction = castleRankInfo.SoldierMultiplier;
				//空兵の最大編成 (滞在兵数ではない)
				airTroop = castleRankInfo.MaxSoldierOnShipyard;
				//海軍兵舎の最大編成 (滞在兵数ではない)
				navyTroop = castleRankInfo.SecondRankUpNeedFame;
				//総人口
				maxPopulation = castleRankInfo.maxPopulation;
			}

			//次ランクに必要な士道点を算出
			requiredFame = ShareFactoryDB.Instance.SumTotalFameRequireRankUp(newRank + 1, newRank);
		}

		/**
		   現在のランク情報を返す
		 */
		public CastleRankInformation GetRankingInfo()
		{
			// Uses the stored rank but clamps it to the table, so an out-of-range rank gets the
			// nearest entry.
			return ShareFactoryDB.Instance.SafeGetCastleRankInfoByRank(rank);
		}
	}

	/// <summary>
	/// One row of the castle rank table. Rows are matched by Rank in the lookups above.
	/// </summary>
	[System.Serializable]
	public class CastleRankInformation
	{
		[SerializeField]
		int rank;
		[SerializeField]
		int nextContinuousFame;
		//
		[SerializeField]
		int soldierMultiplier;
		[SerializeField]
		int maxSoldierOnArmyNursery;
		[SerializeField]
		int maxSoldierOnShipyard;
		[SerializeField]
		int secondRankUpNeedFame;
		[SerializeField]
		public int storedOilMax;	// このランクの首都のグレード
		[SerializeField]
		public long maxPopulation;	// このランクの総人口
		
		/// <summary>
		/// Not serialized, so only the constructor sets these values.
		/// </summary>
		long baseHpInfantry;
		long baseHpBomber;

		//
		public CastleRankInformation(
			int nRank, int nNextContinuousFame,
			long nBaseHpInfantry, long nBaseHpBomber,
			int nSoldierMultiplier, int nMaxSoldierOnArmyNursery, int nMaxSoldierOnShipyard, int nSecondRankUpNeedFame)
		{
			// storedOilMax, maxPopulation and maxFriend are not constructor parameters. They keep
			// their defaults unless they are set another way.
			rank = nRank;
			nextContinuousFame = nNextContinuousFame;
			// Goes through the private setters, which write the same unserialized fields.
			BaseHpInfantry = nBaseHpInfantry;
			BaseHpBomber = nBaseHpBomber;
			soldierMultiplier = nSoldierMultiplier;
			maxSoldierOnArmyNursery = nMaxSoldierOnArmyNursery;
			maxSoldierOnShipyard = nMaxSoldierOnShipyard;
			secondRankUpNeedFame = nSecondRankUpNeedFame;
		}

		/**
		   ランク
		 */
		public int Rank
		{
			get { return rank; }
		}
		/**
		   連続成功時の名声 (ランクが上がる毎に増量。）
		 */
		public int NextContinuousFame
		{
			get { return nextContinuousFame; }
		}
		/**
		   HP (砦の硬さ) 歩兵用
		 */
		public long BaseHpInfantry
		{
			get { return baseHpInfantry; }
			private set { baseHpInfantry = value; }
		}
		/**
		   HP (砦の硬さ) 大砲や爆撃機用
		 */
		public long BaseHpBomber
		{
			get { return baseHpBomber; }
			private set { baseHpBomber = value; }
		}
		/**
		   兵士生産力
		 */
		public int SoldierMultiplier
		{
			get { return soldierMultiplier; }
		}
		/**
		   陸兵編成数 (駐屯兵舎に滞在している数)
		 */
		public int MaxSoldierOnArmyNursery
		{
			get { return maxSoldierOnArmyNursery; }
		}
		/**
		   空兵編成数 (滞在している数)
		 */
		public int MaxSoldierOnShipyard
		{
			get { return maxSoldierOnShipyard; }
		}
		/**
		   海兵編成数 (滞在している数)
		 */
		public int SecondRankUpNeedFame
		{
			get { return secondRankUpNeedFame; }
		}
		// フレンド上限数 (マスタに無い時は100人)
		[SerializeField]
		int maxFriend = 100;
		/// <summary>
		/// Returns the field, whose initializer sets it to 100 unless something overwrites it.
		/// </summary>
		public int friendMax
		{
			get { return maxFriend; }
		}
	}
}
