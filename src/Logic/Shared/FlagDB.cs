/*
 * Tracks which troops, guardians, crystals, weapons, materials and recipes the player has not yet
 * looked at, as integer lists held by one lazily created shared instance. Each list is built on
 * first use by its Get method: from dummy data where that method supports it and dummy data is
 * set, otherwise empty. The Is, Add, Remove and AllRemove methods query and edit these lists, and
 * the Add methods keep out duplicates. Save and Load run only when RexOnlineProc reports online
 * mode. They move the lists to and from a NewFlag object, translating troop, guardian and crystal
 * ids to and from RexOnlineProc's long indices.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Share;

public class ShareFlagDB
{
/// <summary>
/// The single shared instance, created by the instance getter on first access.
/// </summary>
static	ShareFlagDB _instance;

	/// <summary>
	/// Persistence object, created on the first Save or replaced by Load.
	/// </summary>
	NewFlag newFlag_;
	
	ShareDummyData _dummyData;						// ダミーデータ

	List<int> _gotTroopsInfoNoList = null;			// 取得した部隊情報テーブルNo
	List<int> _newTroopsDataUidList = null;			// 未確認の部隊情報データ管理番号
	List<int> _newGuardianDataUidList = null;		// 未確認の守護者情報データ管理番号

	List<int> _shownDetailRecipeNoList = null; // 詳細を表示済みのレシピ番号リスト

	List<int> _newWeaponNoList = null;						// 未確認の武器情報データ番号
	List<int> _newCrystalUidList = null;					// 未確認のクリスタル管理番号

	List<int> _newWeaponMaterialNoList = null;				// 未確認の魂情報テーブル番号
	List<int> _newEvolutionMaterialNoList = null;			// 未確認の進化素材情報テーブル番号

	
	// constructor

	private ShareFlagDB()
{
		this.Awake();
	}

	private void Awake()
	{

	}

	/// <summary>
	/// Lazy creation without locking: the first caller of instance constructs the object.
	/// </summary>
	public static ShareFlagDB instance{
		get{
			if( _instance == null ) _instance = new ShareFlagDB();
			return _instance;
		}
	}

	// ----------------------------------------------
	// accessor
	//
	public ShareDummyData dummyData
	{
		get { return _dummyData; }
		set { _dummyData = value; }
	}
	/// <summary>
	/// The getters are private, so outside code goes through the Get methods, which create a
	/// missing list. The setters let a caller replace a list outright.
	/// </summary>
	public List<int> gotTroopsInfoNoList
	{
		set { _gotTroopsInfoNoList = value; }
		private get { return _gotTroopsInfoNoList; }
	}
	public List<int> newTroopsDataUidList
	{
		set { _newTroopsDataUidList = value; }
		private get { return _newTroopsDataUidList; }
	}
	public List<int> newGuardianDataUidList
	{
		set { _newGuardianDataUidList = value; }
		private get { return _newGuardianDataUidList; }
	}
	public List<int> shownDetailRecipeNoList
	{
		set { _shownDetailRecipeNoList = value; }
		private get { return _shownDetailRecipeNoList; }
	}
	public List<int> newWeaponNoList
	{
		set { _newWeaponNoList = value; }
		private get { return _newWeaponNoList; }
	}

	public List<int> newCrystalUidList
	{
		set { _newCrystalUidList = value; }
		private get { return _newCrystalUidList; }
	}

	public List<int> newWeaponMaterialNoList
	{
		set { _newWeaponMaterialNoList = value; }
		private get { return _newWeaponMaterialNoList; }
	}
	public List<int> newEvolutionMaterialNoList
	{
		set { _newEvolutionMaterialNoList = value; }
		private get { return _newEvolutionMaterialNoList; }
	}

	// ---------------------------------------------
	// - public functions
	//
	public void Save()
	{
		// Outside online mode nothing is written.
		if(RexOnlineProc.IsEnabled())
		{
			if( newFlag_ == null) newFlag_ = new NewFlag();
			
			// One buffer is reused for the three id groups that need index translation. It is
			// cleared after the troops and the guardians so each group starts empty.
			List<long> longNewFlagIdxList = new List<long>();
			
			// Reads the backing lists directly, not through the Get methods, so a list never
			// created stays null and its NewFlag setter is skipped.
			if(newTroopsDataUidList != null){
				for(int i = 0; i < newTroopsDataUidList.Count; i ++){
					// Each local uid becomes one long index of its kind, so a list of 3 troop uids
					// yields 3 longs.
					longNewFlagIdxList.Add(
					RexOnlineProc.GetuIdx(newTroopsDataUidList[i], RexOnlineProc.uIdxType.TROOPS));
				}
				newFlag_.SetNewTroopsUidx(longNewFlagIdxList);
				
				longNewFlagIdxList.Clear();
			}
			
			if(newGuardianDataUidList != null){
				for(int i = 0; i < newGuardianDataUidList.Count; i ++){
					longNewFlagIdxList.Add(
					RexOnlineProc.GetuIdx(newGuardianDataUidList[i], RexOnlineProc.uIdxType.GUARDIAN));
				}
				
				newFlag_.SetNewGuardiansUidx(longNewFlagIdxList);
				
				longNewFlagIdxList.Clear();
			}
			
			if(newCrystalUidList != null){
				for(int i = 0; i < newCrystalUidList.Count; i ++){
					longNewFlagIdxList.Add(
					RexOnlineProc.GetuIdx(newCrystalUidList[i], RexOnlineProc.uIdxType.ITEM));
				}
				newFlag_.SetNewCrystalUidx(longNewFlagIdxList);
			}
			
			// Weapon, material and recipe numbers are stored without translation.
			if(newWeaponNoList != null){
				newFlag_.SetNewWeaponNo(newWeaponNoList);
			}
			
			if(newWeaponMaterialNoList != null){
				newFlag_.SetNewWeaponMaterialNo(newWeaponMaterialNoList);
			}
			
			if(newEvolutionMaterialNoList != null){
				newFlag_.SetNewEvolutionMaterialNo(newEvolutionMaterialNoList);
			}
			
			// The shown-recipe list is written with SetNewRecipeNo, and Load reads it back from
			// GetNewRecipeNo into the same list.
			if(shownDetailRecipeNoList != null){
				newFlag_.SetNewRecipeNo(shownDetailRecipeNoList);
			}

			// The other seven lists have been handed over by this point; gotTroopsInfoNoList is
			// not part of the save.
			newFlag_.Save();
		}
	}
	
	public void Load()
	{
		if(RexOnlineProc.IsEnabled())
		{
			// If Load returns null, every list keeps its current contents.
			newFlag_ = NewFlag.Load();

			if(newFlag_ != null)
			{
				// tmp holds one stored index group at a time and is cleared before the next group,
				// so groups never mix.
				List<long> tmp = new List<long>();
				
				// TROOPS
				newTroopsDataUidList = new List<int>();
				
				if(newFlag_.GetNewTroopsUidx() != null){
					tmp.AddRange(newFlag_.GetNewTroopsUidx());
					for(int i = 0; i < tmp.Count; i ++){
						int localIdx;
						// Indices that GetLocalIndex cannot resolve are logged and dropped, so the
						// rebuilt list can be shorter than what was saved. Resolved ones are
						// converted with GetRefIndex, and localIdx itself goes unused.
						if(RexOnlineProc.GetLocalIndex(tmp[i], out localIdx, RexOnlineProc.uIdxType.TROOPS)){
							newTroopsDataUidList.Add(
							RexOnlineProc.GetRefIndex(tmp[i], RexOnlineProc.uIdxType.TROOPS));
						}else{
							Debug.Log("not found troops " + tmp[i]);
						}
					}
				}
				
				// GUARDIAN
				newGuardianDataUidList = new List<int>();
				
				tmp.Clear();
				if(newFlag_.GetNewGuardianUidx() != null){
					tmp.AddRange(newFlag_.GetNewGuardianUidx());
					for(int i = 0; i < tmp.Count; i ++){
						int localIdx;
						// Same resolve-or-drop rule as for troops, with the guardian index kind.
						if(RexOnlineProc.GetLocalIndex(tmp[i], out localIdx, RexOnlineProc.uIdxType.GUARDIAN)){
							newGuardianDataUidList.Add(
							RexOnlineProc.GetRefIndex(tmp[i], RexOnlineProc.uIdxType.GUARDIAN));
						}else{
							Debug.Log("not found guardian " + tmp[i]);
						}
					}
				}
				
				// ITEM
				newCrystalUidList = new List<int>();
				
				tmp.Clear();
				if(newFlag_.GetNewCrystalUidx() != null){
					tmp.AddRange(newFlag_.GetNewCrystalUidx());
					for(int i = 0; i < tmp.Count; i ++){
						int localIdx;
						// Same resolve-or-drop rule, with the item index kind for crystals.
						if(RexOnlineProc.GetLocalIndex(tmp[i], out localIdx, RexOnlineProc.uIdxType.ITEM)){
							newCrystalUidList.Add(
							RexOnlineProc.GetRefIndex(tmp[i], RexOnlineProc.uIdxType.ITEM));
						}else{
							Debug.Log("not found crystal " + tmp[i]);
						}
					}
				}

				// 単純リスト
				newWeaponNoList = new List<int>();
				// Plain number lists are copied as they are; a null from NewFlag leaves the fresh
				// list empty.
				if(newFlag_.GetNewWeaponNo() != null){
					newWeaponNoList.AddRange(newFlag_.GetNewWeaponNo());
				}
				
				newWeaponMaterialNoList = new List<int>();
				if(newFlag_.GetNewWeaponMaterialNo() != null){
					newWeaponMaterialNoList.AddRange(newFlag_.GetNewWeaponMaterialNo());
				}
				
				newEvolutionMaterialNoList = new List<int>();
				if(newFlag_.GetNewEvolutionMaterialNo() != null){
					newEvolutionMaterialNoList.AddRange(newFlag_.GetNewEvolutionMaterialNo());
				}
				
				shownDetailRecipeNoList = new List<int>();
				if(newFlag_.GetNewRecipeNo() != null){
					shownDetailRecipeNoList.AddRange(newFlag_.GetNewRecipeNo());
				}

				Debug.Log("new flag loaded");
			}
		}
	}

	// ------------------------------
	// 取得した部隊情報のコンテナにあるか
	public bool IsNewTroopsInfo(int troopsInfoTableNo)
	{
		// Here "new" means absent from the got list. This is the reverse of the unseen-list
		// checks, which test presence.
		int table_no = troopsInfoTableNo;
		return !GetGotTroopsInfoNoList().Any(this_no => this_no == table_no);
	}

	// 取得した部隊情報のリストに追加
	public void AddGotTroopsInfo(int troopsInfoTableNo)
	{
		if( IsNewTroopsInfo(troopsInfoTableNo) )
		{
			GetGotTroopsInfoNoList().Add( troopsInfoTableNo );
		}
	}

	// --------------------------------
	// 部隊情報のNEWフラグを返す(データ管理番号から判断)
	public bool IsNewTroopsData(int uId)
	{
		int u_id = uId;
		// True while the uid is still in the unseen list.
		return GetNewTroopsDataUidList().Any(this_uid => this_uid == u_id);
	}

	// 未確認の部隊データ管理番号のリストに追加
	public void AddNewTroopsData(int uId)
	{
		// Checked first so each uid appears at most once, which lets a single Remove (first match
		// only) clear it fully.
		if( !IsNewTroopsData(uId) )
		{
			GetNewTroopsDataUidList().Add(uId);
		}
	}

	// 未確認の部隊コンテナから削除
	public void RemoveTroosDataNewFlag(int uId)
	{
		// Removing an absent uid does nothing; in online mode the town counts are refreshed either
		// way.
		GetNewTroopsDataUidList().Remove(uId);

		if(RexOnlineProc.IsEnabled())
		RexOnlineProc.UpdateTownCountProperties();
	}

	public void RemoveTroosDataNewFlag(TroopsData[] trDatas)
	{
		// In online mode the town counts are refreshed once per element.
		for(int i=0; i<trDatas.Length; i++){
			RemoveTroosDataNewFlag(trDatas[i].Uid);
		}
	}

	// 未確認の部隊コンテナを空にする
	public void AllRemoveTroopsDataNewFlag()
	{
		// Unlike the single removal, clearing does not refresh the town counts.
		GetNewTroopsDataUidList().Clear();
	}

	// --------------------------------
	// 未確認の守護者情報があるか判定
	public bool IsNewGuardianData(int gId)
	{
		int g_id = gId;
		return GetNewGuardianDataUidList().Any(this_gid => this_gid == g_id);
	}

	// 未確認の守護者情報に追加
	public void AddNewGuardianData(int gId)
	{
		if( !IsNewGuardianData(gId) )
		{
			GetNewGuardianDataUidList().Add(gId);
		}
	}

	// 未確認の守護者情報から削除
	public void RemoveGuardianDataNewFlag(int gId)
	{
		// Same rule as for troops: a single removal is enough because Add keeps out duplicates,
		// and online mode refreshes the town counts.
		GetNewGuardianDataUidList().Remove(gId);

		if(RexOnlineProc.IsEnabled())
		RexOnlineProc.UpdateTownCountProperties();
	}

	public void RemoveGuardianDataNewFlag(GuardianData[] gdDatas)
	{
		for(int i=0; i<gdDatas.Length; i++){
			RemoveGuardianDataNewFlag(gdDatas[i].UniqNo);
		}
	}

	// ------------------------------
	public bool IsNewRecipe(int recipeNo)
	{
		int recip_no = recipeNo;
		// A recipe counts as new until SetShowDetailRecipe records it.
		return !GetShownDetailRecipeNoList().Any(this_recipNo => this_recipNo == recip_no);
	}
	
	public void SetShowDetailRecipe(int recipeNo)
	{
		if( IsNewRecipe(recipeNo) )
		{
			GetShownDetailRecipeNoList().Add(recipeNo);
		}
		
		// The town counts refresh in online mode even when the recipe was already recorded.
		if(RexOnlineProc.IsEnabled())
		RexOnlineProc.UpdateTownCountProperties();
	}

	// --------------------------------
	// 未確認の武器情報があるか判定
	public bool IsNewWeapon(int weaponTableNo)
	{
		int data_no = weaponTableNo;
		return GetNewWeaponNoList().Any(this_no => this_no == data_no);
	}

	// 未確認の武器情報に追加
	public void AddNewWeaponNo(int weaponTableNo)
	{
		if( !IsNewWeapon(weaponTableNo) )
		{
			GetNewWeaponNoList().Add(weaponTableNo);
		}
	}

	// 未確認の武器情報をコンテナをカラにする
	public void AllRemoveWeaponNewFlag()
	{
		GetNewWeaponNoList().Clear();
	}

	// -------------------------------------
	// クリスタル
	public bool IsNewCrystal(int cId)
	{
		int g_id = cId;
		return GetNewCrystalUidList().Any(this_gid => this_gid == g_id);
	}
	
	// 未確認のクリスタル情報に追加
	public void AddNewCrystalUid(int cId)
	{
		if( !IsNewCrystal(cId) )
		{
			GetNewCrystalUidList().Add(cId);
		}
	}
	
	// 未確認のクリスタル情報をコンテナをカラにする
	public void AllRemoveCrystalNewFlag()
	{
		GetNewCrystalUidList().Clear();
	}



	// -------------------------------------
	public bool IsNewWeaponMaterial(int matNo)
	{
		int data_no = matNo;
		return GetNewWeaponMaterialNoList().Any(this_heroTableNo => this_heroTableNo == data_no);
	}

	// 未確認の理力情報に追加
	public void AddNewWeaponMaterialNo(int matNo)
	{
		if( !IsNewWeaponMaterial(matNo) )
		{
			GetNewWeaponMaterialNoList().Add(matNo);
		}
	}

	// 未確認の追跡素材情報コンテナをカラにする
	public void AllRemoveWeaponMaterialNewFlag()
	{
		GetNewWeaponMaterialNoList().Clear();
	}

	// -------------------------------------
	public bool IsNewEvolutionMaterial(int matNo)
	{
		int mat_no = matNo;
		return GetNewEvolutionMaterialNoList().Any(this_no => this_no == mat_no);
	}

	// 未確認の進化素材データに追加
	public void AddNewEvolutionMaterialNo(int matNo)
	{
		if( !IsNewEvolutionMaterial(matNo) )
		{
			GetNewEvolutionMaterialNoList().Add(matNo);
		}
	}

	// 未確認の進化素材データコンテナをカラにする
	public void AllRemoveEvolutionMaterialNewFlag()
	{
		GetNewEvolutionMaterialNoList().Clear();
	}

	// 未確認の部隊データの数を返す
	public int GetTroopsNewCount()
	{
		// Like every count method here, this creates the list if it was missing, so the result is
		// 0 instead of an exception.
		return GetNewTroopsDataUidList().Count;
	}

	public int GetGuardianNewCount()
	{
		return GetNewGuardianDataUidList().Count;
	}

	public int GetWeaponNewCount()
	{
		return GetNewWeaponNoList().Count;
	}

	public int GetWeaponMaterialNewCount()
	{
		return GetNewWeaponMaterialNoList().Count;
	}

	public int GetEvolutionMaterialNewCount()
	{
		return GetNewEvolutionMaterialNoList().Count;
	}

	public int GetCrystalNewCount()
	{
		return GetNewCrystalUidList().Count;
	}

	// ------------------------------------------------
	// - リストを取得する
	//
	private List<int> GetGotTroopsInfoNoList()
	{
		// Returns the stored list once set. Otherwise it takes dummyData.flag's list object
		// itself, so later additions also change the dummy data's list.
		if( this.gotTroopsInfoNoList != null ) return this.gotTroopsInfoNoList;
		// - 初期データを作る
		if( dummyData != null )
		{
			gotTroopsInfoNoList = dummyData.flag.gotTroopsInfoIds;
		}else{
			gotTroopsInfoNoList = new List<int>();
		}
		
		return gotTroopsInfoNoList;
	}

	public List<int> GetNewTroopsDataUidList()
	{
		if( this.newTroopsDataUidList != null ) return this.newTroopsDataUidList;
		// - 初期データを作る
		if( dummyData != null )
		{
			newTroopsDataUidList = dummyData.flag.newTroopsUidList;
		}else{
			newTroopsDataUidList = new List<int>();
		}
		
		return newTroopsDataUidList;
	}

	List<int> GetShownDetailRecipeNoList()
	{
		if (this.shownDetailRecipeNoList != null) return this.shownDetailRecipeNoList;

		if (dummyData != null)
		{
			// The shown recipes are seeded from the dummy data's newRecipeNoList.
			shownDetailRecipeNoList = dummyData.flag.newRecipeNoList;
		}
		else
		{
			shownDetailRecipeNoList = new List<int>();
		}

		return shownDetailRecipeNoList;
	}
	
	public List<int> GetNewGuardianDataUidList()
	{
		if( this.newGuardianDataUidList != null ) return this.newGuardianDataUidList;
		// - 初期データを作る
		if( dummyData != null )
		{
			newGuardianDataUidList = dummyData.flag.newGuardianUidList;
		}else{
			newGuardianDataUidList = new List<int>();
		}
		
		return newGuardianDataUidList;
	}
	
	public List<int> GetNewWeaponNoList()
	{
		// Unlike the troop, guardian and recipe lists, the weapon, crystal and material lists
		// never read dummy data and always start empty.
		if( newWeaponNoList != null ) return newWeaponNoList;
		
		newWeaponNoList = new List<int>();

		return newWeaponNoList;
	}

	public List<int> GetNewCrystalUidList()
	{
		if( newCrystalUidList != null ) return newCrystalUidList;
		
		newCrystalUidList = new List<int>();
		
		return newCrystalUidList;
	}

	public List<int> GetNewWeaponMaterialNoList()
	{
		if( newWeaponMaterialNoList != null ) return newWeaponMaterialNoList;

		newWeaponMaterialNoList =  new List<int>();

		return newWeaponMaterialNoList;
	}
	
	public List<int> GetNewEvolutionMaterialNoList()
	{
		if( newEvolutionMaterialNoList != null ) return newEvolutionMaterialNoList;

		newEvolutionMaterialNoList = new List<int>();
		
		return newEvolutionMaterialNoList;
	}

}
