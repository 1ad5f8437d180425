/*
 * Holds troop data as a lazily created singleton and serves lookups, experience and level maths,
 * party editing and helper selection over it. Each Get method returns its cached array if it is
 * set. Otherwise it fills the cache from dummyData when that is set, or from a fallback where one
 * exists, and then keeps it. Setting dummyData after a cache is filled does not change that cache.
 * Level maths chains from GetTroopsLevelByTotalExp through SumTotalExpRequireLevelUp and
 * GetTotalExpRequireLevelUp down to GetLevelParameterInfo. Party changes are written to the server
 * by ApplyPartyAsync only while indexesRefreshFlg is true, and that call clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Share;

public class ShareTroopsDB
{
	// 
	// Data 
	//---------------------------------------------------------------
	private static ShareTroopsDB sInstance;
	
	// 文字列転換用配列。
	private Dictionary<string, string> mTroopsTypeStr;
	/// <summary>
	/// Like mTroopsTypeStr, these map an enum value's ToString() name to display text. They are
	/// filled once in Awake and read by TroopsTypeStr, AttackIconStr and ElementStr.
	/// </summary>
	private Dictionary<string, string> mAttackIconStr;
	private Dictionary<string, string> mElementStr;
	
	/// <summary>
	/// When non-null, the lazy getters take their arrays from this object instead of their
	/// fallbacks. Caches that are already filled are not refreshed when it changes.
	/// </summary>
	private ShareDummyData mDummyData;
	/// <summary>
	/// A null cache means it is not loaded yet, and the matching Get method fills it on its next
	/// call.
	/// </summary>
	private TroopsInformation[] mInfos = null;
	private TroopsData[] mLevel1Sets = null;
	private TroopsData[] mDataSets = null;
	private int[] mTroopsIndexes = null;
	private TroopsLevelParameterInformation[] mLevelParamInfos = null;
	private TroopsPartyInformation[] mParties = null;
	
	private HelperTroopsData[] mHelpers = null;
	/// <summary>
	/// Holds the last array returned by GetAnyHelpers, so it can be read again through
	/// turnLogHelpers.
	/// </summary>
	private HelperTroopsData[] mTurnLogHelpers = null;
	

	/// <summary>
	/// Exposed as indexesRefreshFlg. ApplyPartyAsync sends parties to the server only while it is
	/// true and resets it to false on every call.
	/// </summary>
	private bool mFlagNeedCheckDummyDataDirtyNGOneMore;





	//クラス化用関数。


	private ShareTroopsDB()
	{
		// The constructor is private, so instances come only from inst. Awake builds the three
		// string lookup tables.
		Awake();
	}
	
	public static ShareTroopsDB inst
	{
		get
		{
			if( sInstance == null )
			{
				sInstance = new ShareTroopsDB();
			}
			return sInstance;
		}
	}

	public static void RemoveInstance()
	{
		if (sInstance != null)
		{
			sInstance = null;
		}
	}
	
	
	void Awake()
	{
		mTroopsTypeStr = 
			ShareUtils.GenDicFromSimpleTabSpliteText("Information/TroopsTypeHash");
		mAttackIconStr = 
			ShareUtils.GenDicFromSimpleTabSpliteText("Information/AttackIconHash");
		mElementStr = 
			ShareUtils.GenDicFromSimpleTabSpliteText("Information/ElementHash");
	}
	
	
	#region CommonConstantParameters

	// 部隊保管上限数を返す。
	public int troopStoreLimitNum 
	{
		get
		{
			// This limit comes from CommonData for the troops frame type, a separate source from
			// the player's max_troops used by IsFullTroopsData.
			return CommonData.GetLimitStoreFrameNum(ShopStoreFrameData.FRAME_TYPE.TROOPS);
		}
	}
	#endregion
		
		
		
		
	//
	//接続要求用パラメタ情報存在判定。
	//
	public ShareDummyData dummyData
	{
		get
		{
			return mDummyData;
		}
		set
		{
			mDummyData = value;
		}
	}
	
	public TroopsInformation[] infos
	{
		get
		{
			return mInfos;
		}
		set
		{
			mInfos = value;
		}
	}
	
	public TroopsData[] level1Sets
	{
		get
		{
			return mLevel1Sets;
		}
		set
		{
			mLevel1Sets = value;
		}
	}
	
	public TroopsData[] dataSets
	{
		get
		{
			return mDataSets;
		}
		set
		{
			mDataSets = value;
		}
	}
	
	// 現在の部隊情報候補として指標列を返す。
	public int[] troopsIndexes
	{
		private get
		{
			return mTroopsIndexes;
		}
		set
		{
			mTroopsIndexes = value;
		}
	}

	public TroopsLevelParameterInformation[] levelParamInfos
	{
		private get
		{
			return mLevelParamInfos;
		}
		set
		{
			mLevelParamInfos = value;
		}
	}

	private TroopsPartyInformation[] parties
	{
		get
		{
			return mParties;
		}
		set
		{
			mParties = value;
		}
	}


	public HelperTroopsData[] helpers
	{
		get
		{
			return mHelpers;
		}
		set
		{
			mHelpers = value;
		}
	}
	
	public HelperTroopsData[] turnLogHelpers
	{
		get
		{
			return mTurnLogHelpers;
		}
		private set
		{
			mTurnLogHelpers = value;
		}
	}

	public bool indexesRefreshFlg
	{
		get
		{
			return mFlagNeedCheckDummyDataDirtyNGOneMore;
		}
		set
		{
			mFlagNeedCheckDummyDataDirtyNGOneMore = value;
		}
	}



	// 部隊情報系。

	// 部隊情報群を返す。接続条件が整っていた場合はダミー情報
	public TroopsInformation[] GetInfos()
	{
		// If the dummy's array is null, infos stays null and the next call tries loading again.
		if (infos != null)
		{
			return infos;
		}
		
		// ダミーの用意がされているか確認
		if (mDummyData != null)
		{
			infos = mDummyData.troopsInformationAll;
		}
		else
		{
			infos = TroopsInformationData.LoadAsset().TroopsInformationList;
		}
		return infos;
	}
	
	// 管理番号を参照し、対象の部隊情報を返す。
	public TroopsInformation GetTroopsInfoByNo(int no)
	{
		var tmpNo = no;
		// Null entries are skipped, and the first entry with a matching number is returned, or
		// null when none matches.
		return GetInfos().FirstOrDefault(a => a != null && a.ParamInfo.No == tmpNo);
	}

	// 進化先部隊情報を返す。
	public TroopsInformation GetEvolutionTroopsInfo(int no)
	{
		var tempNo = no;
		// Matches an entry whose Level1No equals no but whose own No differs. For example, no 10
		// matches an entry with No 11 and Level1No 10, but not entry 10 itself. The first such
		// entry in array order wins.
		return GetInfos().FirstOrDefault(a => a != null && tempNo == a.ParamInfo.Level1No && tempNo != a.ParamInfo.No);
	}



	// 部隊データ系。

	// レベル1の部隊データを返す。
	public TroopsData[] GetLevel1DataSet()
	{
		if (level1Sets != null)
		{
			return level1Sets;
		}
		// Generated from whatever GetInfos returns, whether or not dummy data is set.
		level1Sets = ShareDummyData.GenDummyTroopsLevel1Data( GetInfos() );
		return level1Sets;
	}

	// 部隊情報とレベルを参照し、対象の部隊データを抽出する。
	public TroopsData GetTroopsLevel1DataByNo(int no)
	{
		var tmpNo = no;
		return GetLevel1DataSet().FirstOrDefault(a => a != null && a.No == tmpNo);
	}




	// 部隊保持用部隊データ。

	// 部隊データ配列を返す。
	public TroopsData[] GetDataSet()
	{
		if (dataSets != null)
		{
			return dataSets;
		}
		
		// ダミーの用意がされているか確認
		if (mDummyData != null)
		{
			// This cache has no fallback beyond the dummy data, so without either it stays null.
			// GetDataSetNum treats that null as zero.
			dataSets = mDummyData.troopsDataAll;
		}
		return dataSets;
	}

	// 部隊データ数を返す。
	public int GetDataSetNum()
	{
		var dataSet = GetDataSet();
		return dataSet == null ? 0 : dataSet.Length;
	}

	// 部隊データがコールバック非同期で必要な時用。
	public void GetDataSetAsync(Action<TroopsData[]> cb)
	{
		// The callback runs synchronously, before this method returns.
		cb( GetDataSet() );
	}

	// 識別IDを参照し、対象の部隊データを返す。
	public TroopsData GetTroopsDataByUid(int uid)
	{
		var tmpUid = uid;
		return GetDataSet().FirstOrDefault(a => a != null && a.Uid == tmpUid);
	}

	// 条件に合致して、かつ先頭の部隊データ等を返す。
	public TroopsData FirstTroopsData(Func<TroopsData, bool> pred = null )
	{
		if( pred == null )
		{
			// The default predicate skips null entries and entries with Uid 0.
			pred = ( a => a != null && a.Uid != 0);
		}
		return GetDataSet().FirstOrDefault(pred);
	}

	// 条件に合致した部隊番号配列を返す。
	public int[] GetExistTroopsNos( Func<TroopsInformation, bool> pred = null )
	{
		var infos = (pred == null) ? 
			GetInfos() : GetInfos().Where(pred).ToArray();
		// Numbers come back in array order, with duplicates kept.
		return infos.Select(r => r.ParamInfo.No).ToArray();
	}

	// 条件にあう部隊の保持数を返す。
	public int GetStoreNumOfTroops(int troopsNo)
	{
		int count = 0;
		
		foreach( TroopsData data in GetDataSet())
		{
			if(data.TroopsParam.No == troopsNo)
			{
				count++;
			}
		}
		
		return count;
	}

	// 部隊レベル等にかかるパラメタ情報を返す。
	public TroopsLevelParameterInformation[] GetLevelParameterInfos()
	{
		if (levelParamInfos == null)
		{
			// Generated once by ShareDummyData and then cached for all later lookups.
			levelParamInfos = 
				ShareDummyData.GenDummyTroopsLevelParameterInfos(100);
		}
		return levelParamInfos;
	}

	// 対象のパラメタ情報を返す。
	public TroopsLevelParameterInformation GetLevelParameterInfo(
		LEVEL_TYPE lvType,
		int lv
		)
	{
		var infos = GetLevelParameterInfos();
		// A linear scan that returns the first entry matching both level type and level, or null.
		for (var i = 0; i < infos.Length; i++)
		{
			if (infos[i].LevelType == lvType && infos[i].Level == lv)
			{
				return infos[i];
			}
		}
		return null;
	}

	// 次のレベルまでに必要な累計経験値を返す。
	public int GetTotalExpRequireNextLevelUp(int lv, int no, int limitExceedCount)
	{
		// A non-positive or unknown number, or a level already at the maximum for this
		// limitExceedCount, gives 0. Otherwise workaround is true, so a missing level falls back
		// to the last entry of the same type.
		var info = (no > 0) ? 
			GetTroopsInfoByNo(no) : null;

		if( info == null || info.ParamInfo == null)
		{
			return 0;
		}

		// 最高レベルに達しているか確認。
		var maxLv = info.ParamInfo.GetMaxLevelByLimitExceedCount(limitExceedCount);
		if (lv >= maxLv)
		{
			return 0;
		}

		var lvType = info.ParamInfo.LevelType;
		return GetTotalExpRequireNextLevelUp(lv, lvType, true);
	}

	// 次のレベルまでに必要な累計経験値を返す。
	public int GetTotalExpRequireNextLevelUp(int lv, LEVEL_TYPE lvType, bool workaround = false)
	{
		// For example, lv 4 looks up the entry for level 5.
		var tgtLv = lv + 1;
		return GetTotalExpRequireLevelUp(tgtLv, lvType, workaround);
	}

	// 次のレベルまでに必要な累計経験値を返す。
	public int GetTotalExpRequireLevelUp(int tgtLv, LEVEL_TYPE lvType, bool workaround = false)
	{
		var tmpLvType = lvType;
		var lvParamInfo = GetLevelParameterInfo(tmpLvType, tgtLv);
		
		// The fallback applies only when workaround is set. It takes the last matching entry in
		// array order, on the assumption that the array is sorted by level.
		if( lvParamInfo == null && workaround )
		{
			// 対象レベルが見つからない場合、対象の最大レベルのパラメータを返す。
			var infos = GetLevelParameterInfos().Where(r =>
				{
					return r.LevelType == tmpLvType;
				}).ToArray();
			if( infos.Length > 0 )
			{
				// 対象の配列が整列されていると考え末尾の値を取る。
				lvParamInfo = infos[infos.Length - 1];
			}
		}
		// Returns the found entry's Exp, or 0 when no entry is found.
		return lvParamInfo != null ? lvParamInfo.Exp : 0;
	}

	// 最大レベルに至るまでの経験値を返す。
	public long SumTotalExpRequireLevelUp(
		int no,
		int limitExceedCount,
		int dstLv,
		int srcLv
		)
	{
		// Adds the Exp entry of each level from srcLv+1 through dstLv. For srcLv 1 and dstLv 3
		// that is Exp(2)+Exp(3). Missing levels add nothing, because workaround is false here, and
		// a dstLv not above srcLv gives 0.
		long cumulativeExp = 0;

		// 対象レベルを補正
		if (srcLv < 1) 
		{
			// A source level below 1 is raised to 1.
			srcLv = 1;
		}

		var info = (no > 0) ? 
			GetTroopsInfoByNo(no) : null;
		
		if( info == null || info.ParamInfo == null)
		{
			return 0;
		}
		
		// 最高レベルに達しているか確認。
		var maxLv = info.ParamInfo.GetMaxLevelByLimitExceedCount(limitExceedCount);
		// A source level already at or above the maximum returns 0, whatever dstLv is.
		if (srcLv >= maxLv)
		{
			return 0;
		}
		
		var lvType = info.ParamInfo.LevelType;

		for (var lv = (srcLv + 1); lv <= dstLv; lv++)
		{
			// 各レベルごとの累計を探す。
			var lvExp = GetTotalExpRequireLevelUp(lv, lvType, false);
			if (lvExp > 0)
			{
				cumulativeExp += lvExp;
			}
		}
		return cumulativeExp;
	}

	// 部隊に保持されている経験値からレベルを返す。
	public int GetTroopsLevelByTotalExp(TroopsData troopsData, 
		long totalExp, out int nextLevelUpEXP)
	{
		if (troopsData == null)
		{
			nextLevelUpEXP = 0;
			return 0;
		}
		
		if (totalExp < 0)
		{
			totalExp = 0;
		}
		
		// The level search starts at the troop's current Level, so it never returns a lower level.
		// totalExp is clamped to the range 0 through the sum from level 1 to maxLv. Example:
		// Exp(2)=100, Exp(3)=150, maxLv 3, Level 1, totalExp 120. The limit is 250 and the first
		// threshold is 100, so the level becomes 2. The next threshold is 250, and 120 is below
		// it, so the method returns 2 with nextLevelUpEXP 130.
		var maxLv = troopsData.LimitExceedMaxLevel;
		var curLv = troopsData.Level;
		var nextLv = curLv + 1;
		// デフォルト値として一旦レベルの上限に到達しているとして処理。
		
		var limitTotalExp = SumTotalExpRequireLevelUp(
			troopsData.No, troopsData.LimitExceedCount, maxLv, 1);

		// 保持可能な限界を超えていないか調査。
		if (totalExp > limitTotalExp)
		{
			totalExp = limitTotalExp;
		}

		// 次のレベルの累計を探す。
		long nextLevelUpTotalExp = 
			SumTotalExpRequireLevelUp(
				troopsData.No, troopsData.LimitExceedCount, nextLv, 1);
		
		// 現在の累計経験値を超えているなら、超えている限り繰り返し。
		while (totalExp >= nextLevelUpTotalExp && curLv < maxLv)
		{
			// 次のレベルの到達が判明しているので、計算用に加算しておく。
			curLv++;
			// With totalExp 300 in the same example, the value is clamped to 250. The loop reaches
			// level 3 and breaks, so nextLevelUpTotalExp stays 250 and nextLevelUpEXP is 0.
			nextLv++;

			// 上限に到達 
			if (curLv >= maxLv)
			{
				// ここでbreakをしないとnextLevelUpTotalExpが変動し、一致はしないものの
				// 保持可能な限界値までいかない場合があるので、しっかり上限に合わせてから処理を終了する。
				break;
			}

			// 次のレベルの累計を探す。
			nextLevelUpTotalExp = 
				SumTotalExpRequireLevelUp(troopsData.No, troopsData.LimitExceedCount, nextLv, 1);
		}
		
		// 見つかったなら、次のレベルアップに必要な経験値を求めて返す。
		nextLevelUpEXP = (int)(nextLevelUpTotalExp - totalExp);
		return curLv;
	}


	// 保持データを削除する。
	public void DeleteTroopsData(int[] dstUids)
	{
		// Rebuilds the cached array without the listed uids and replaces the cache through the
		// property. Uids not present are ignored.
		dataSets = GetDataSet().Where(a => 
			!dstUids.Any(r => r == a.Uid)).ToArray();
	}

	public void DeleteTroopsData(TroopsData[] troopsData)
	{
		// Besides removing the entries by uid, this overload also clears their NEW flags in
		// ShareFlagDB.
		DeleteTroopsData(troopsData
			.Select(i => i.Uid).ToArray());
		
		// 削除する部隊のNEWフラグも削除する
		ShareFlagDB.instance.RemoveTroosDataNewFlag(troopsData);
	}


	//--Other
	// サーバー側で所有限界まで所有しているか問い合わせ
	// NOTE:ローカル側ではUIのボタン表示処理で使用しているのみ。
	public bool IsFullTroopsData()
	{
		// Full means the count has reached max_troops. The overloads below require the count to
		// exceed it.
		int troopsMaxNum = SharePlayerDB.instance.GetPlayerData().max_troops;
		return ( troopsMaxNum <= GetDataSetNum() );
	}
	// サーバー側で、所有上限よりも多い部隊を持っているか問い合わせ
	// NOTE:ローカル側ではUIのボタン表示処理で使用しているのみ。
	public bool IsStoreOverTroopsData()
	{
		int troopsMaxNum = SharePlayerDB.instance.GetPlayerData().max_troops;
		return ( troopsMaxNum < GetDataSetNum() );
	}
	// サーバー側で、所有上限よりも多い部隊を持っているか問い合わせ
	// NOTE:ローカル側ではUIのボタン表示処理で使用しているのみ。
	public bool IsStoreOverTroopsData(int num)
	{
		int troopsMaxNum = SharePlayerDB.instance.GetPlayerData().max_troops;
		// For example, with max_troops 50, 48 owned and num 3, the sum is 51, so the result is
		// true.
		return (troopsMaxNum < GetDataSetNum() + num);
	}

	// 部隊編成系。

	// パーティ配列を返す。
	public TroopsPartyInformation[] GetParties()
	{
		if(parties != null)
		{
			return parties;
		}
		
		// ダミーの用意がされているか確認
		if (mDummyData != null)
		{
			parties = mDummyData.troopsPartyInformationAll;
		}
		else
		{
			// 作成したそれぞれに必用な部隊数を参照し、それぞれ用意する。
			var castleData = ShareFactoryDB.Instance.GetCastleData();
			// Without dummy data, builds CommonData.MaxPartyNum parties, each constructed with its
			// index.
			parties = Enumerable.Range(0, CommonData.MaxPartyNum)
				.Select(r => new TroopsPartyInformation(r)).ToArray();
		}

		return parties;
	}

	// 対象のパーティを返す。
	public TroopsPartyInformation GetPartyByIndex(int index)
	{
		// There is no bounds check, so index must lie within GetParties().Length.
		return GetParties()[index];
	}

	// 部隊編成配列がコールバック非同期で必要な時用。
	public void GetPartiesAsync(Action<TroopsPartyInformation[]> cb)
	{
		cb( GetParties() );
	}

	// 対象パーティ内の部隊データを返す。
	public void GetTroopsDataInParty(int partyIndex, out TroopsData mainData, out TroopsData[] subDatas)
	{
		var partyInfo = GetParties()[partyIndex];
		// Any leader or sub uid that matches no owned troop yields null in its slot.
		mainData = GetTroopsDataByUid( partyInfo.LeaderTroopsUid );

		// Sub slots are every party slot except the leader, so MAX_PARTY_SIZE - 1 entries.
		var num =  TroopsPartyInformation.MAX_PARTY_SIZE - 1;
		subDatas = new TroopsData[num];

		for (int ind = 0; ind < num; ind++)
		{
			subDatas[ind] = GetTroopsDataByUid( partyInfo.GetSubTroopsUid(ind));
		}
	}

	// TroopsPartyInformationの当該部隊を入れ替える
	public void ExchangeTroopsInParty(int partyIndex, int troopsIndex, int troopsUid)
	{
		TroopsPartyInformation partyInfo = GetParties()[partyIndex];
		// Changes the cached party object only. This does not set indexesRefreshFlg, which
		// ApplyPartyAsync checks before writing.
		partyInfo.SetTroopsUid(troopsIndex, troopsUid);
	}

	// 部隊ロック操作を行う。
	public void LockTroopsAsync( 
		int uid,
		bool edLock,
		Action<bool, SERVER_CODE> cb
		)
	{
		// サーバー設計
		if( RexOnlineProc.IsEnabled() )
		{
			// Online, the request runs as a coroutine started on the RexOnlineProc instance and
			// receives cb.
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(
				RexOnlineProc.Troops_LockTroops(uid, edLock, cb)
				);
		}
		// オフラインにおける対処
		else
		{
			// 対象情報を探す。
			var troopsData = GetTroopsDataByUid(uid);
			// Offline, an unknown uid reports the opposite of the requested state with
			// SERVER_CODE.OTHER. Otherwise the lock is set directly and cb runs synchronously.
			if (troopsData == null)
			{
				// 対象の部隊情報無し
				cb(!edLock, SERVER_CODE.OTHER);
				return;

			}
			troopsData.IsLocked = edLock;

			cb(edLock, SERVER_CODE.OK);
		}
	}

	// パーティを見込み保存に書き込む。
	public void ApplyPartyAsync( Action<SERVER_BARRACKS_CODE, SERVER_CODE> result )
	{
		// 部隊情報に手が加えられている場合のみサーバー側に書込
		if( !SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial
			&& indexesRefreshFlg && RexOnlineProc.IsEnabled() )
		{
			// The write is started only outside the tutorial, while the flag is set and online
			// play is enabled. Every other case reports OK at once.
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(
				RexOnlineProc.Troops_ApplyParty(result)
			);
		}
		// 書込不要時の処理
		else
		{
			result( SERVER_BARRACKS_CODE.OK, SERVER_CODE.OK );
		}
		// The flag is cleared right after the coroutine starts, not when its result arrives.
		indexesRefreshFlg = false;
	}

	
	//現在の自分の状態からランダムで入れ替えを行う
	public void RandomEditPartyInfo(int partyIndex)
	{
		// 対象を取る。
		partyIndex = ShareUtils.ClampIndex(partyIndex, GetParties().Length);
		// ClampIndex keeps the index within the party count before the lookup.
		RandomEditPartyInfo( GetPartyByIndex(partyIndex) );
	}

	// 対象パーティを現在の自分の状態からランダムで入れ替えを行う
	public void RandomEditPartyInfo(TroopsPartyInformation party)
	{
		if(party == null){ return;}
		
		CastleData castleData = ShareFactoryDB.Instance.GetCastleData();
		TroopsData[] troopsDataSets = GetDataSet();
		
		int maxNum = TroopsPartyInformation.MAX_PARTY_SIZE;
		// SoldierProduction becomes limitAge, the cap on the summed LeaderPoint of the chosen
		// troops. age starts at 0, and the empty filter list excludes nothing at first.
		int populationWithdrawl = castleData.SoldierProduction; // パーティ数に応じて取り下げ人口数を渡す
		int age = 0;
		List<int> filters = new List<int>();
		
		for(int i = 0; i < maxNum; i++)
		{
			// Clearing every slot to uid 0 first leaves any slots that get no pick empty.
			party.SetTroopsUid(i, 0);
		}
		
		var troopsDataSet = SelectRandomEditTroopsDataSet(
			troopsDataSets, maxNum, populationWithdrawl, 
			ref age,
			filters,
			true);
		
		for(int i = 0; i < maxNum; i++)
		{
			// When fewer troops were selected than there are slots, the remaining slots keep uid
			// 0.
			if( troopsDataSet.Length <= i ){ continue; }
			
			var troopsData = troopsDataSet[i];
			// パーティ情報の更新を行う。レベル公開情報は捨象。
			party.SetTroopsUid(i, troopsData.Uid);
		}
	}

	// 候補のなかから条件に応じた部隊配列の選択を行う。
	// NOTE:入れ事を許容する
	// この時点ではユニット出てきた位置をそのまま反映する。
	public TroopsData[] SelectRandomEditTroopsDataSet(
		TroopsData[] dataSets,
		int num,
		int limitAge, ref int ioAge,
		List<int> onceUIDs, 
		bool o_adjusting = true,
		ShareUtils.OrderInfo<TroopsData>[] o_orderBy = null
		)
	{
		// The default ordering is used both to choose each pick and to sort the final result.
		if( o_orderBy == null)
		{
			o_orderBy = GetTroopsSetectOrderInfo();	
		}

		return SelectRandomEditTroopsDataSet(dataSets, num, limitAge, ref ioAge, onceUIDs, o_adjusting, o_orderBy, o_orderBy);
	}

	public TroopsData[] SelectRandomEditTroopsDataSet(
		TroopsData[] dataSets,
		int num,
		int limitAge, ref int ioAge,
		List<int> onceUIDs, 
		bool o_adjusting,
		ShareUtils.OrderInfo<TroopsData>[] o_orderBy,
		ShareUtils.OrderInfo<TroopsData>[] o_orderByFinal
		)
	{
		// Builds shuffled lists of the non-negative element and attack icon values, which set the
		// order in which type pairs are tried.
		if( num <= 0 ){ return new TroopsData[0]; }
		
		var results = new List<TroopsData>();

		var elementTypes = ShareUtils.GetEnumValues<ELEMENT_TYPE>()
			.Where(r => r >= 0).ToArray();
		var elementTypesShuffle = ShareUtils.GetShuffle<ELEMENT_TYPE>(elementTypes);
		var elementTypeList = elementTypesShuffle.ToList();

		var attackIconTypes = ShareUtils.GetEnumValues<ATTACK_ICON_TYPE>()
			.Where(r => r >= 0).ToArray();
		var attackIconTypesShuffle = ShareUtils.GetShuffle<ATTACK_ICON_TYPE>(attackIconTypes);
		var attackIconTypeList = attackIconTypesShuffle.ToList();

		// 入れ事を許可しない時は、初期化時に追加で袋詰めしておく。
		if( o_adjusting && onceUIDs.Count > 0 
			&& dataSets != null )
		{
			// Moves the types of already used uids to the end of the lists, so unused combinations
			// are tried first.
			foreach(var uid in onceUIDs)
			{
				var data = dataSets.FirstOrDefault(r => r.Uid == uid);
				if( data == null ){ continue; }

				var parameter = data.TroopsParam;
				elementTypeList.Remove(parameter.Element);
				elementTypeList.Add(parameter.Element);
				attackIconTypeList.Remove(parameter.AttackIcon);
				attackIconTypeList.Add(parameter.AttackIcon);
			}
		}

		// Each round tries element and icon pairs in list order and keeps the first pair that
		// yields a candidate. A round with no match adds nothing, so fewer than num troops can
		// come back.
		for(var index = 0; index < num; index++)
		{
			var isSelect = false;
			foreach(var element in elementTypeList)
			{
				foreach(var attackIcon in attackIconTypeList)
				{
					var tmpElement = element;
					var tmpAttackIcon = attackIcon;
					// Copies are taken here so each predicate captures this iteration's values.
					var tmpIoAge = ioAge;

					Func<TroopsData, bool> troopsDataPred = (a) => 
					{
						if( a.TroopsParam.Element != tmpElement ){ return false; }
						if( a.TroopsParam.AttackIcon != tmpAttackIcon ){ return false; }
						if( onceUIDs.Any(r => r == a.Uid) ){ return false; }

						// 不損計算分処理。
						var troopsAge = a.TroopsParam.LeaderPoint;
						var tmpSum = tmpIoAge + troopsAge;// 計算用に仮決定で足してみる。
						// 保存不可。
						if (tmpSum > limitAge) { return false; }
					
						return true;
					};
					
					var selectTroops = SelectRandomEditTroopsData(dataSets, troopsDataPred, o_orderBy);
					if( selectTroops == null ){ continue; }

					var age = selectTroops.TroopsParam.LeaderPoint;
					
					// 採用処理。
					results.Add(selectTroops);
					// onceUIDs and ioAge belong to the caller and grow with each pick, so later
					// calls skip these troops and count their LeaderPoint.
					onceUIDs.Add(selectTroops.Uid);
					ioAge += age;
					
					// とりあえず見つかったので、前に回し、次も必要なら全体の部隊から探すようにしておく。
					elementTypeList.Remove(element);
					elementTypeList.Add(element);
					attackIconTypeList.Remove(attackIcon);
					attackIconTypeList.Add(attackIcon);
					isSelect = true;
					break;
				}
				if( isSelect ){ break; }
			}
		}

		// 補正を求める場合。
		return (o_orderByFinal != null) 
			? ShareUtils.OrdersBy(results.ToArray(), o_orderByFinal).ToArray() 
			: results.ToArray();
	}

	// 候補のなかから条件に応じた部隊データを返す。
	// 重み付き重複では、カテゴリ配列と一致する部隊を探して返したが
	// 単純に、鑑賞比べてみてそれらしいのを一個返す
	public TroopsData SelectRandomEditTroopsData(
		TroopsData[] dataSets, 
		Func<TroopsData, bool> targeting,
		ShareUtils.OrderInfo<TroopsData>[] orders
		)
	{
		if( dataSets == null ){ return null; }
		// Returns null when nothing matches. Otherwise it shuffles the matching entries, orders
		// them by the given orders and takes the first.
		if( (dataSets.Length == 0) || (targeting != null && dataSets.Count(targeting) == 0) ){ return null; }

		var tmpOrders = orders;
		if(orders == null)
		{
			tmpOrders = GetTroopsSetectOrderInfo();
		}
		var results = ShareUtils.OrdersBy(ShareUtils.GetShuffle(dataSets, targeting), tmpOrders).ToArray();

		return results[0];
		
	}

	// 指定条件部隊編成用部隊名義整列。
	public ShareUtils.OrderInfo<TroopsData>[] GetTroopsSetectOrderInfo()
	{
		// Orders by Level, then by Rarity, with the flag true for both.
		return new ShareUtils.OrderInfo<TroopsData>[]
		{
			new ShareUtils.OrderInfo<TroopsData>(a => a.Level, true),
			new ShareUtils.OrderInfo<TroopsData>(a => a.TroopsParam.Rarity, true)
		};
	}


	// ヘルパー系。

	// ヘルパー配列情報の取得。
	public HelperTroopsData[] GetHelpers()
	{
		if( helpers != null)
		{
			return helpers;
		}
		
		// ダミーの用意がされているか確認
		if (mDummyData != null)
		{
			// Helpers come only from the dummy data, so without it the result is null.
			helpers = mDummyData.dummyHelperTroopsDataAll;
		}
		
		return helpers;
	}
	
	// ヘルパー配列の候補からランダムの配列を返す。
	public HelperTroopsData[] GetAnyHelpers(int num)
	{
		// まず別配列に乱重みで纏められているか確認される。
		turnLogHelpers = GameDataHolder.Instance.GetAnyHelpers(num);
		// The array from GameDataHolder is preferred. When it is null, num random entries are
		// drawn from GetHelpers instead, and either result is stored in turnLogHelpers.
		if(turnLogHelpers == null)
		{
			var datas = GetHelpers();
			turnLogHelpers = ShareUtils.GetAnyRandom(datas, num);
		}
		return turnLogHelpers;
	}

	// 部隊属性文字参照用。

	// 部隊種別文字列化。
	public string TroopsTypeStr(TROOPS_TYPE troopsType)
	{
		string type;
		// The lookup uses the enum's name, and an unknown name gives string.Empty.
		if( this.mTroopsTypeStr.TryGetValue (troopsType.ToString (), out type) )
		{
			//見つかってたら
			return type;
		}
		return string.Empty;
	}

	// 攻撃アイコン文字列化。
	public string AttackIconStr(ATTACK_ICON_TYPE atkIcon)
	{
		string iconType;
		if( this.mAttackIconStr.TryGetValue (atkIcon.ToString (), out iconType) )
		{
			//見つかってたら
			return iconType;
		}
		return string.Empty;
	}

	// 属性文字列化。
	public string ElementStr(ELEMENT_TYPE element)
	{
		string elemStr;
		if( this.mElementStr.TryGetValue(element.ToString (), out elemStr) )
		{
			//見つかってたら
			return elemStr;
		}
		return string.Empty;
	}


	// 部隊情報目利きパック。
	
	// ランダムなレアリティ内容の部隊情報を得る。
	public TroopsInformation GetAnyRareTroopsInfo(RARITY rLow = RARITY.N, RARITY rHigh = RARITY.UR, bool isZeroLimit = true)
	{
		// そこそこ見定める回数。無限再検査防止
		int time = 1000;
		TroopsInformation foundInfo = null;
		
		// The counter starts at 1000 and is checked before each decrement, so at most 1001 draws
		// are made, and null is returned if none passes. Entries with LevelMax 0, when isZeroLimit
		// is set, and rarities outside rLow through rHigh are skipped.
		while(0 <= time)
		{
			time--;

			var anyInfo = ShareUtils.GetAnyRandom(GetInfos(), 1)[0];
			
			// 最大レベルが0
			if (isZeroLimit && anyInfo.ParamInfo.LevelMax == 0) { continue; }
			
			if (rLow > anyInfo.ParamInfo.Rarity) { continue; }
			if (anyInfo.ParamInfo.Rarity > rHigh) { continue; }
			
			foundInfo = anyInfo;
			
			break;
		}
		return foundInfo;
	}
	
	// ランダムな部隊情報を得る。
	public TroopsInformation GetAnyTroopsInfo()
	{
		// An empty draw gives null.
		var infos = ShareUtils.GetAnyRandom(GetInfos(), 1);
		if( infos.Length == 0 ){ return null; }
		return infos[0];
	}
}
