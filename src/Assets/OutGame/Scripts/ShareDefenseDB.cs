/*
 * Acts as the shared store for defense formations and guardians. A lazily created singleton caches
 * DefenseInformation, GuardianInformation and GuardianData arrays. Callers either inject these
 * through the public setters, or the caches are filled on first read from dummyData, and guardian
 * info falls back to a loaded asset. Lookups, counts and capacity checks read those caches, while
 * RandomEditDefenseInfo rewrites a formation's walls from the troop database. Guardian locking and
 * defense upload go to RexOnlineProc coroutines when online and are handled locally otherwise.
 * Guardian display loads the model and its element materials through RexAssetBundle, instantiates
 * the boss and then plays its entrance animation.
 */
#define STAGE_BOSS_ATTACK_TEST
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;
using Share;

public class ShareDefenseDB {

	//=============================================================
	// インスタンス作成
	//=============================================================
	private static ShareDefenseDB INS = null;
	/// <summary>
	/// Optional source for all three caches; when it is null, defense info and guardian data stay
	/// null until set, while guardian info is loaded from the asset instead.
	/// </summary>
	private ShareDummyData m_dummyData = null;

	//=============================================================
	// コンストラクタ
	//=============================================================
	private ShareDefenseDB() {
		Awake();
	}

	//=============================================================
	// シングルトン
	//=============================================================
	public static ShareDefenseDB ins {
		get {
			// Created on first access; RemoveInstance drops the reference, so the next access
			// builds a fresh instance whose caches are all empty again.
			if (INS == null) {
				INS = new ShareDefenseDB();
			}
			return INS;
		}
	}
	public static void RemoveInstance() { INS = null; }

	//=============================================================
	// 定数
	//=============================================================
	public int storeFrameNum { get { return CommonData.GetLimitStoreFrameNum(ShopStoreFrameData.FRAME_TYPE.GUARDIAN); } }

	//=============================================================
	// ダミーデータ
	//=============================================================
	public ShareDummyData dummyData { get { return m_dummyData; } set { m_dummyData = value; } }

	//=============================================================
	// ステージクリアでボスガーディアン化するか？
	//=============================================================
	bool m_isAddBossGuardian = false;
	/// <summary>
	/// Marked before a stage clear is applied; ApplyDefenseAsync reads it to decide whether to
	/// upload and then resets it to false.
	/// </summary>
	public bool isAddBossGuardian { get { return m_isAddBossGuardian; } set { m_isAddBossGuardian = value; } }


	//=============================================================
	// 初期化
	//=============================================================
	void Awake() {
	}


	//=============================================================
	//                          DATA
	//=============================================================
	private DefenseInformation m_defenseInfo = null;
	private GuardianInformation[] m_guardianInfoSet = null;
	private GuardianData[] m_guardianDataSet = null;

	//=============================================================
	// セッター／プロパティ
	//=============================================================
	public DefenseInformation defenseInfo { private get { return m_defenseInfo; } set { m_defenseInfo = value; } }
	/// <summary>
	/// Setters are public but getters are private, so outside code can inject or clear a cache
	/// while reads go through the Get methods. Assigning null makes the next Get call refill that
	/// cache.
	/// </summary>
	public GuardianInformation[] guardianInfoSet { private get { return m_guardianInfoSet; } set { m_guardianInfoSet = value; } }
	public GuardianData[] guardianDataSet { private get { return m_guardianDataSet; } set { m_guardianDataSet = value; } }


	//=============================================================
	//                          COMMON
	//=============================================================
	public DefenseInformation GetDefenseInfo() {
		// Only on a cache miss is dummyData consulted; a null result is not cached, so later calls
		// try again.
		if (defenseInfo != null) { return defenseInfo; }

		if (dummyData != null) { defenseInfo = dummyData.defenseInfo; }

		return defenseInfo;
	}

	//!< 防衛テストに出す編成があるか
	public bool ExistsDefenseTestTeamData {
		get {
			var info = GetDefenseInfo();
			// True when at least one wall resolves to a troop or any wall holds a guardian;
			// TroopsUids already skips guardian walls and empty slots.
			return info != null && (info.TroopsUids().Length > 0 || info.GetGuardianUid() != 0);
		}
	}

	public GuardianInformation[] GetGuardianInfos() {
		if (guardianInfoSet != null) { return guardianInfoSet; }

		// Dummy data takes precedence over the asset, and whatever is loaded is cached, so the
		// asset is read once per instance unless guardianInfoSet is reset.
		if (dummyData != null) { guardianInfoSet = dummyData.guardianInfoSet; }
		else { guardianInfoSet = GuardianInformationData.LoadAsset().GuardianInformationList; }

		return guardianInfoSet;
	}

	public GuardianData[] GetGuardianDataSet() {
		if (guardianDataSet != null) { return guardianDataSet; }

		if (dummyData != null) { guardianDataSet = dummyData.guardianDataSet; }

		return guardianDataSet;
	}

	public int GetGuardianDataSetNum() {
		GuardianData[] set = GetGuardianDataSet();
		// Reports 0 instead of failing when no guardian data is available; the capacity checks
		// below rely on this.
		return (set == null) ? 0 : set.Length;
	}

	public GuardianInformation GetGuardianInfoByNo(int no) {
		int ___no = no;
		return GetGuardianInfos()
			.FirstOrDefault(v => v != null && v.guardianNo == ___no);
	}

	public GuardianData GetGuardianDataByUid(int uid) {
		int ___uid = uid;
		return GetGuardianDataSet()
			.FirstOrDefault(v => v != null && v.UniqNo == ___uid);
	}

	public int GetStoreNumOfGuardian(int _no) {
		var count = 0;
		foreach (var guardian in GetGuardianDataSet()) {
			// Counts owned guardians that share one guardian number, e.g. three owned copies of
			// guardian no 7 give 3.
			if (guardian.GuardianNo == _no) {
				count++;
			}
		}
		return count;
	}

	public GuardianData FirstGuardianData(Func<GuardianData, bool> _selector = null) {
		if (_selector == null) {
			// The default selector picks the first non-null entry with a non-zero UniqNo, skipping
			// empty records.
			_selector = a => a != null && a.UniqNo != 0;
		}
		return GetGuardianDataSet()
				.FirstOrDefault(_selector);
	}

	public void GetDefenseDataInWall(int wallNo, out TroopsData[] troopsDataSet, out GuardianData guardianData) {
		// A formation must be available and wallNo must be 0 to CASTLEWALL_NUM - 1, because
		// GetCastelWallInfo returns null outside that range.
		var wallData = GetDefenseInfo().GetCastelWallInfo(wallNo);
		var troopUids = wallData.GetTroopsUids();
		var guardianUid = wallData.guardianUid;

		// Exactly one output is filled. A guardian wall gives null troops and the guardian looked
		// up by uid. A troop wall gives five slots in order, each null when its uid has no data,
		// plus a null guardian.
		troopsDataSet = new TroopsData[CastleWallInformation.TOP_TROOPS_NUM];
		var troopsDB = ShareTroopsDB.inst;
		if (wallData.isGuardian) {
			troopsDataSet = null;
			guardianData = GetGuardianDataByUid(guardianUid);
		}
		else {
			for (var troopsIndex = 0; troopsIndex < CastleWallInformation.TOP_TROOPS_NUM; troopsIndex++) {
				var uid = troopUids[troopsIndex];
				troopsDataSet[troopsIndex] = troopsDB.GetTroopsDataByUid(uid);
			}
			guardianData = null;
		}
	}

	public void LockGuardianAsync(int _uid, bool _lock, Action<bool, SERVER_CODE> _cb) {
		// Online, the server coroutine reports the result. Offline, the flag is set directly on
		// the cached record and the callback receives the new lock state with OK. If the uid is
		// not found, it receives the opposite of the requested state with OTHER.
		if (RexOnlineProc.IsEnabled())
		{
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Defense_LockGuardian(_uid, _lock, _cb));
		}
		else
		{
			var data = GetGuardianDataByUid(_uid);
			if (data == null)
			{
				_cb(!_lock, SERVER_CODE.OTHER);
			}
			else
			{
				data.IsLocked = _lock;
				_cb(_lock, SERVER_CODE.OK);
			}
		}
	}

	/// <summary>
	/// Reached through DefenseInformation.GetCastleWallAdditionHp, which supplies the formation's
	/// wall level.
	/// </summary>
	public int GetCastleWallAdditionHp(CastleWallInformation _wallData, int _cnWallLevel) {
		return GameDataHolder.Instance.CalcCastleWallAdditionHp(_wallData, _cnWallLevel);
	}

	void DeleteGuardianData(int[] _uids) {
		var uids = _uids;
		// Rebuilds the cache as a new array holding every guardian whose UniqNo is not in the
		// list; order is kept and uids not present are ignored.
		guardianDataSet = (from v in GetGuardianDataSet() where !uids.Any(id => id == v.UniqNo) select v).ToArray();
	}

	public void DeleteGuardianData(GuardianData[] _removeGuardians) {
		// New flags are cleared while the records are still in the cache, before they are removed.
		ShareFlagDB.instance.RemoveGuardianDataNewFlag(_removeGuardians);
		DeleteGuardianData((from i in _removeGuardians select i.UniqNo).ToArray());
	}

	public bool IsFullGuardianData() {
		var storeGuardianNum = SharePlayerDB.instance.GetPlayerData().max_guardian;
		// Full when the owned count reaches max_guardian, e.g. 50 of 50; IsStoreOverGuardianData
		// below needs strictly more, e.g. 51.
		return GetGuardianDataSetNum() >= storeGuardianNum;
	}
	
	public bool IsStoreOverGuardianData() {
		var storeGuardianNum = SharePlayerDB.instance.GetPlayerData().max_guardian;
		return GetGuardianDataSetNum() > storeGuardianNum;
	}

	public bool IsStoreOverGuardianData(int _appendNum) {
		var storeGuardianNum = SharePlayerDB.instance.GetPlayerData().max_guardian;
		// Asks whether adding _appendNum would exceed capacity: with max 50 and 3 to add, this is
		// true once 48 are owned, because 48 > 47.
		return GetGuardianDataSetNum() > (storeGuardianNum - _appendNum);
	}

	#region[SendServer]
	//!< サーバーへデフェンス送信
	public void ApplyDefenseAsync(Action<SERVER_DEFENSE_CODE, SERVER_CODE> _cb) {
		// Uploads only when a stage clear marked a boss guardian, no defense test is set and
		// online mode is on; every other case reports OK at once without a request.
		if(!SingletonMonoBehaviour<RexStayProc>.Instance._IsSetDefenseTest && m_isAddBossGuardian && RexOnlineProc.IsEnabled()) {
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Defense_ApplyDefense(_cb));
		}
		else {
			_cb(SERVER_DEFENSE_CODE.OK, SERVER_CODE.OK);
		}
		// Cleared on every call after the coroutine is started, so one marking yields at most one
		// upload.
		m_isAddBossGuardian = false;
	}
	#endregion[SendServer]

	public string GuardianPersonalityStr(PERSONALITY _personality) {
		switch (_personality) {
			// Any value not listed yields an empty string.
			default:						return string.Empty;
			case PERSONALITY.AGGRESSIVE:	return "攻撃的";
			case PERSONALITY.CAREFUL:		return "慎重";
			case PERSONALITY.COWARDICE:		return "憶病";
			case PERSONALITY.ROUGH:			return "大雑把";
		}
	}

	#region[EntitySetter]
	public void RandomEditDefenseInfo() {
		// Edits the cached formation in place.
		RandomEditDefenseInfo(GetDefenseInfo());
	}

	public void RandomEditDefenseInfo(DefenseInformation _defenseInfo, int _guardianUid = 0, int _guardianWallNo = -1) {
		if (_defenseInfo == null) { return; }

		var troopsDB = ShareTroopsDB.inst;
		//!< 所持の全兵器
		var AllTroopsSet = troopsDB.GetDataSet();

		//!< 城壁設定
		for (var wallNo = 0; wallNo < DefenseInformation.CASTLEWALL_NUM; wallNo++) {
			var wallData = _defenseInfo.GetCastelWallInfo(wallNo);
			if(_defenseInfo.GetCastelWallInfo(wallNo).isGuardian) {
				if(_guardianUid == 0) {
					_guardianUid = _defenseInfo.GetCastelWallInfo(wallNo).guardianUid;
				}
				if(_guardianWallNo == -1) {
					_guardianWallNo = wallNo;
				}
			}
			// guardianUid is cleared before the slots because SetTroopsUid ignores guardian walls;
			// in the other order, a former guardian wall would keep its old troop uids.
			wallData.guardianUid = 0;
			for (var troopsIndex = 0; troopsIndex < CastleWallInformation.TOP_TROOPS_NUM; troopsIndex++) {
				wallData.SetTroopsUid(troopsIndex, 0);
			}
		}

		var castleData = ShareFactoryDB.Instance.GetCastleData();
		// The castle's SoldierProduction is the cost budget. The cost counter and ignoreUids list
		// are passed to every selection call below, so each call receives the state the previous
		// one left.
		var checkCost = castleData.SoldierProduction;
		var cost = 0;
		var ignoreUids = new List<int>();

		//!< 全て乱数生成はやめた
		var tempTroopsSet = troopsDB.SelectRandomEditTroopsDataSet(AllTroopsSet, CastleWallInformation.TOP_TROOPS_NUM, checkCost / 2, ref cost, ignoreUids, false);
		var nextTroopsSet = troopsDB.SelectRandomEditTroopsDataSet(AllTroopsSet, CastleWallInformation.TOP_TROOPS_NUM, checkCost, ref cost, ignoreUids, false);

		//!< コストが余っている
		if(cost < checkCost) {
			//!< 1つ目は5体所持していないと有り得ないのでOK
			//!< 2つ目も5体所持していないと有り得ないのでOK

			//!< 最小コスト枠
			var minCostCheck = (CastleWallInformation.TOP_TROOPS_NUM - tempTroopsSet.Length);
			if(minCostCheck > 0) {
				var additionTroopsSet = troopsDB.SelectRandomEditTroopsDataSet(AllTroopsSet, minCostCheck, checkCost, ref cost, ignoreUids, true);
				if(additionTroopsSet.Length > 0) {
					List<TroopsData> list = new List<TroopsData>(tempTroopsSet);
					list.AddRange(additionTroopsSet);
					tempTroopsSet = (from v in ShareUtils.OrdersBy(list.ToArray(), troopsDB.GetTroopsSetectOrderInfo()) select v).ToArray();
				}
			}
		}

		//!< 両方の網にセット
		var orderNum = 2;
		for(var wallNo = 0; wallNo < DefenseInformation.CASTLEWALL_NUM; wallNo++) {
			var wallData = _defenseInfo.GetCastelWallInfo(wallNo);
			// The recorded guardian wall gets its guardian back and no troops; a _guardianWallNo
			// of -1 matches no wall.
			if (wallNo == _guardianWallNo) {
				wallData.guardianUid = _guardianUid;
				continue;
			}
			wallData.guardianUid = 0;

			TroopsData[] selectedTroopsSet = (orderNum > 1) ? tempTroopsSet : nextTroopsSet;
			orderNum--;

			// A set shorter than TOP_TROOPS_NUM leaves the remaining slots at 0 from the clearing
			// pass.
			for (var troopsIndex = 0; troopsIndex < selectedTroopsSet.Length; troopsIndex++) {
				var uid = selectedTroopsSet[troopsIndex].Uid;
				wallData.SetTroopsUid(troopsIndex, uid);
			}
		}
	}
	#endregion[EntitySetter]

	//!< ガーディアンにセットするアセットとアニメーションをロードする
	public void LoadGuardianAssetAsync(int _guardianNo, Action<SwipeBossBase> _cb) {

		BossData.BossParam param = GameDataHolder.Instance.BossData.GetBossParam(_guardianNo);
		// An unknown guardian number returns without invoking _cb.
		if (param == null) { return; }

		//!< ガーディアンのパス
		List<string> paramPaths = new List<string>();
		// The model path must stay first: LoadGuardianAssetCo instantiates _prefabAssetPaths[0],
		// and the material paths after it are only loaded.
		paramPaths.Add(param.Model);
		paramPaths.AddRange(GetBossElementMaterialAssetNameList(param.Model, param.ElementType, param.Variation));

		SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(
			LoadGuardianAssetCo(param.ElementType, param.Variation,
				paramPaths.ToArray(), (swipeBoss) =>
				{
					_cb(swipeBoss);
				})
		);
	}
	//!< アセットを借りて設定する
	private IEnumerator LoadGuardianAssetCo(ELEMENT_TYPE _elementType, int _variationNo, string[] _prefabAssetPaths, Action<SwipeBossBase> _cb)
	{
		// Waits until every path is loaded before instantiating, so the material assets are ready
		// for ChangeElementMaterials.
		yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(
			SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset(_prefabAssetPaths, null));
		GameObject bossPrefabObj = UnityEngine.Object.Instantiate(RexAssetBundle.Load(_prefabAssetPaths[0])) as GameObject;
		SwipeBossBase swipeBoss = bossPrefabObj.GetComponent<SwipeBossBase>();

		//!< ボスのマテリアル変更(Swipeの時は野望の城のみ)
		swipeBoss.ChangeElementMaterials(_elementType, _variationNo);

		// The boss reaches _cb with its logic disabled through SetEnable(false) but its GameObject
		// active, and the entrance animation starts only after the callback returns.
		swipeBoss.SetEnable(false);
		bossPrefabObj.SetActive(true);

		_cb(swipeBoss);

		// Runs on RexStayProc and expects a child named Pos01 that carries an Animation component.
		SingletonMonoBehaviour<RexStayProc>.Instance.StartCoroutine(GuardianAnimCo(swipeBoss.transform.Find("Pos01").animation));
	}

	//!< ガーディアンを動かす
	IEnumerator GuardianAnimCo(Animation _anim) {
		var anim = _anim;

		if (anim != null) {
			var motionTime = anim.GetClip("Appear01").length;
			anim.Play("Appear01");
			// Waits until 0.3 s before the clip ends, so the 0.3 s crossfade to Standby01 finishes
			// with it; e.g. a 2.0 s clip starts fading at 1.7 s. The second null check uses
			// Unity's overloaded comparison, which also catches an object destroyed during the
			// wait.
			yield return new WaitForSeconds(motionTime - 0.3f);
			if (anim != null) {
				anim.CrossFade("Standby01", 0.3f);
			}
		}
	}

	//!< アセットパスリストを作成
	private string[] GetBossElementMaterialAssetNameList(string _model, ELEMENT_TYPE _elementType, int _variationNo) {
		const string filePath = "Models/3D/ElmMat/M_";

		List<string> list = new List<string>();
		// The prefix is the first four characters of the model's file name, so that file name must
		// be at least four characters long.
		string prePath = System.IO.Path.GetFileName(_model).Substring(0, 4);

		string[] Element = new string[] {
			"Mu","Re","Gr","Bl",
			"Ye","Pu"
		};
		// Produces two paths that differ only in the final two-digit suffix. The element table
		// index is the enum value plus one, and the variation is written one-based. E.g. variation
		// 0 with prefix abcd gives M_abcd_, the element code, then 01_01, and a second path ending
		// 01_02.
		for (int i = 0; i < 2; i++) {
			string path = filePath + prePath + "_" + Element[(int)_elementType + 1] + (_variationNo + 1).ToString("D2") + "_" + (i + 1).ToString("D2");
			list.Add(path);
		}
		return list.ToArray();
	}
}
