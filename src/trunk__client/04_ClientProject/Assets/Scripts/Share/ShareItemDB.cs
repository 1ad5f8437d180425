/*
 * Keeps the player's item inventory and the item parameter tables in memory as one lazily created
 * singleton. Each catalogue (weapon, weapon material, evolution material, weapon recipe) and each
 * store list (weapons, crystals, both material kinds) is cached in a field. On first read it is
 * filled from ShareDummyData, or from a generator when no dummy data is set. Lookup, pairing and
 * increment/decrement methods read and edit those cached lists in place. Capacity checks count
 * occupied frames, with one frame per 99 units of an item and one frame per crystal, and compare
 * them with the player's max_item.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;
using Share;
using evrovel;
using evrovel.unity.linq;

public class ShareItemDB
{
	////////////////////////////////////////////////////////
	// クリスタル最大ロード数
	////////////////////////////////////////////////////////
	public const int MAX_CRYSTAL_UID_NUM	= 3;

	/// <summary>
	/// Created on the first Instance access and kept until RemoveInstance clears it; every cache
	/// below lives on this one object.
	/// </summary>
	private static ShareItemDB m_Instance;

	public static ShareItemDB Instance
	{
		get
		{
			if( m_Instance == null )
			{
				m_Instance = new ShareItemDB();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The next Instance access builds a new object whose caches are all empty, so every table and
	/// store is loaded again from whatever ShareDummyData is then assigned.
	/// </summary>
	public static void RemoveInstance()
	{
		m_Instance = null;
	}

	/// <summary>
	/// Read from CommonData on every access for the ITEM frame type; this class stores no copy.
	/// </summary>
	public int MaxStoreNum
	{
		get { return CommonData.GetLimitStoreFrameNum(ShopStoreFrameData.FRAME_TYPE.ITEM);}
	}
		
	/// <summary>
	/// Fallback source for every lazy Get* method. Assigning it after a cache has been filled does
	/// not refresh that cache, because those methods only consult it while their field is still
	/// null.
	/// </summary>
	private ShareDummyData	m_ShareDummyData;
	public ShareDummyData	ShareDummyData
	{
		get{ return( m_ShareDummyData);}
		set{ m_ShareDummyData = value;}
	}
	
	// Constructor
    // AddComponentMenu用にデフォルトコンストラクタを隠蔽する
	private ShareItemDB()
	{
		Awake();
	}

	void Awake()
	{
		
	}
	
	#region getter setter
	/// <summary>
	/// Each property in this region has a private getter, so outside code can only assign. Reads go
	/// through the matching Get* method, which fills a null field on demand.
	/// </summary>
	private Share.WeaponParameterInformation[] m_WeaponParamInfos;
	public Share.WeaponParameterInformation[] WeaponParamInfos
	{
		private get{ return m_WeaponParamInfos;}
		set{ m_WeaponParamInfos = value;}
	}
	
	private Share.ItemMaterialParameterInformation[] m_WeaponMaterialParamInfos;
	public Share.ItemMaterialParameterInformation[] WeaponMaterialParamInfos
	{
		private get{ return m_WeaponMaterialParamInfos;}
		set{ m_WeaponMaterialParamInfos = value;}
	}
	
	private Share.ItemMaterialParameterInformation[] m_EvolutionMaterialParamInfos;
	public Share.ItemMaterialParameterInformation[] EvolutionMaterialParamInfos
	{
		private get{ return m_EvolutionMaterialParamInfos;}
		set{ m_EvolutionMaterialParamInfos = value;}
	}
	
	private Share.WeaponRecipeParameterInformation[] m_WeaponRecipeParamInfos;
	public Share.WeaponRecipeParameterInformation[] WeaponRecipeParamInfos
	{
		private get{ return m_WeaponRecipeParamInfos;}
		set{ m_WeaponRecipeParamInfos = value;}
	}

	private List<Share.ItemStoreData> m_WeaponStoreList;
	public List<Share.ItemStoreData> WeaponStoreList
	{
		private get{ return m_WeaponStoreList;}
		set{ m_WeaponStoreList = value;}
	}
	
	private List<Share.CrystalParameterInformation> m_CrystalList;
	public List<Share.CrystalParameterInformation> CrystalList
	{
		private get{ return m_CrystalList;}
		set{ m_CrystalList = value;}
	}
	
	private List<Share.ItemStoreData> m_WeaponMaterialStoreList;
	public List<Share.ItemStoreData> WeaponMaterialStoreList
	{
		private get{ return m_WeaponMaterialStoreList;}
		set{ m_WeaponMaterialStoreList = value; }
	}
	
	private List<Share.ItemStoreData> m_EvolutionMaterialStoreList;
	public List<Share.ItemStoreData> EvolutionMaterialStoreList
	{
		private get{ return m_EvolutionMaterialStoreList; }
		set{ m_EvolutionMaterialStoreList = value; }
	}
	#endregion

	[Obsolete("Use PlayerData.MaxItemStoreNum instead")]
	public int GetMaxStoreFrameNum()
	{
		// Without dummy data this falls back to a fixed 500 frames.
		if(ShareDummyData!=null)
		{
			return( ShareDummyData.MaxStoreNum);
		}
		return( 500);
	}

	public void AddMaxStoreFrameNum(int addVal)
	{
		// The range check runs before the null test, so a negative value throws even when no dummy
		// data is set. A non-negative value is silently dropped when ShareDummyData is null.
		if( addVal < 0 )
		{
			throw new System.ArgumentOutOfRangeException("addVal","Negative value are not allowed.");
		}
		if(ShareDummyData!=null)
		{
			ShareDummyData.MaxStoreNum+=addVal;
		}
	}

    public Share.WeaponParameterInformation GetWeaponParamInfoByNo(int no)
    {
        // Linear search that skips null entries and returns the first whose id equals no, or null
        // when none does. Calling it loads the weapon table if it has not been loaded yet.
        return GetWeaponParamInfos().FirstOrDefault(data =>
        {
			return data != null && data.id == no;
        });
    }
    
    public Share.ItemMaterialParameterInformation GetWeaponMaterialInfoByNo(int materialNo)
    {
    	Share.ItemMaterialParameterInformation[] materialParamInfos = GetWeaponMaterialParamInfos();
    	// A null table yields null rather than an exception. The second getter call returns the
    	// same array, because the first call cached it.
    	if( materialParamInfos == null )
    	{
    		return null;
    	}
        return GetWeaponMaterialParamInfos().FirstOrDefault( data => {
    		return data != null && data.id == materialNo;
        });
    }

    public Share.ItemMaterialParameterInformation GetEvolutionMaterialInfoByNo(int no)
    {
    	Share.ItemMaterialParameterInformation[] materialParamInfos = GetEvolutionMaterialParamInfos();
    	if( materialParamInfos == null )
    	{
    		return null;
    	}
    	return GetEvolutionMaterialParamInfos().FirstOrDefault(data =>
        {
        	return data != null && data.id == no;
        });
    }

    public Share.WeaponRecipeParameterInformation GetWeaponRecipeInfoByNo(int no)
    {
    	Share.WeaponRecipeParameterInformation[] weaponRecipeParamInfos = GetWeaponRecipeParamInfos();
    	if( weaponRecipeParamInfos == null )
    	{
    		return null;
    	}
    	// The key compared here is crystalNoInRecipe, not a recipe id, so callers pass that
    	// number.
    	return GetWeaponRecipeParamInfos().FirstOrDefault(data => data!=null && data.crystalNoInRecipe == no);
    }
    
    public Share.WeaponRecipeParameterInformation[] GetWeaponRecipeInfosByBarracksLevel(int lvl)
    {
    	// Exact match on Max, so recipes whose Max equals lvl are returned and lower ones are not.
    	return GetWeaponRecipeParamInfos().Where( a => a.Max == lvl).ToArray();
    }
    
    public Share.WeaponRecipeParameterInformation[] GetAvailableWeaponRecipeInfosByBarracksLevel(int lvl)
    {
    	// Cumulative: for lvl 3, recipes with Max 1, 2 and 3 are all included.
    	return GetWeaponRecipeParamInfos().Where( a => a.Max <= lvl).ToArray();
    }
    
    public Share.CrystalParameterInformation GetCrystalInfoByUid( int crystalUid )
    {
    	// Matches on the crystal's getID; an empty or unloaded crystal list gives null.
    	return GetCrystalList().FirstOrDefault(a => a.getID==crystalUid);
    }

    public List<Share.ItemStoreData> GetWeaponStoreList()
    {
        // The first call adopts the dummy store list into the cache, and later calls return that
        // same list, so edits made by callers persist. When nothing can be loaded, a new empty
        // list is returned on each call and additions to it are not kept.
        if (WeaponStoreList == null && ShareDummyData != null)
        {
            WeaponStoreList = ShareDummyData.PlayerItemStore.weaponStoreList;
        }
        if (WeaponStoreList == null)
        {
            return new List<Share.ItemStoreData>();
        }
        return WeaponStoreList;
    }
    
    public List<Share.CrystalParameterInformation> GetCrystalList()
    {
    	if( CrystalList == null && ShareDummyData != null )
    	{
    		CrystalList = ShareDummyData.PlayerItemStore.crystalList;
    	}
    	if( CrystalList == null )
    	{
    		return new List<CrystalParameterInformation>();
    	}
    	return CrystalList;
    }
    
    public List<Share.ItemStoreData> GetWeaponMaterialStoreList()
    {
       	if( WeaponMaterialStoreList == null && ShareDummyData != null)
    	{
    		WeaponMaterialStoreList = ShareDummyData.PlayerItemStore.weaponMaterialStoreList;
    	}
    	if( WeaponMaterialStoreList == null )
    	{
    		return new List<Share.ItemStoreData>();
    	}
    	return WeaponMaterialStoreList;
    }

    public List<Share.ItemStoreData> GetEvolutionMaterialStoreList()
    {
       	if( EvolutionMaterialStoreList == null && ShareDummyData != null)
    	{
    		EvolutionMaterialStoreList = ShareDummyData.PlayerItemStore.evolutionMaterialStoreList;
    	}
    	if( EvolutionMaterialStoreList == null )
    	{
    		return new List<Share.ItemStoreData>();
    	}
    	return EvolutionMaterialStoreList;
    }

    public Share.ItemStoreData GetWeaponMaterialStoreByNo(int no)
    {
        // A missing entry gives a placeholder with count 0. The placeholder is not added to the
        // list, so changing it does not alter the store.
        var store = GetWeaponMaterialStoreList().
            FirstOrDefault(i => i.no == no);
        return store ?? new Share.ItemStoreData(no, 0, Share.ITEM_TYPE.WEAPON_MATERIAL);
    }

    public Share.ItemStoreData GetEvolutionMaterialStoreByNo(int no)
    {
        var store = GetEvolutionMaterialStoreList().
            FirstOrDefault(i => i.no == no);
        return store ?? new Share.ItemStoreData(no, 0, Share.ITEM_TYPE.EVOLUTION_MATERIAL);
    }
    
    public Pair<Share.WeaponParameterInformation, Share.ItemStoreData>[] GetWeaponStorePairs()
    {
        // Drops weapons with no catalogue entry and those with holdCount 0, so the result lists
        // only owned, known weapons.
        return GetWeaponStoreList()
            .Select(i =>
            {
                var info = GetWeaponParamInfoByNo(i.no);
                if (info == null || i.holdCount==0)
                {
                    return null;
                }
                return Pair.New(info, i);
            }).Where(a => !(a == null)).ToArray();
    }
    
    public Pair<Share.CrystalParameterInformation, Share.ItemStoreData>[] GetCrystalStorePairs()
    {
    	// Crystals are unique, so each one is paired with a synthetic store entry of count 1. That
    	// makes every crystal occupy exactly one frame in the frame totals.
    	return GetCrystalList().Select(
			a => Pair.New(a, new ItemStoreData(a.getID, 1, ITEM_TYPE.CRYSTAL))
		).ToArray();
    }

    public Pair<Share.ItemMaterialParameterInformation, Share.ItemStoreData>[] GetWeaponMaterialStorePairs()
    {
        // Only entries whose material info is missing are filtered; entries with holdCount 0 are
        // kept.
        return GetWeaponMaterialStoreList().
            Select(a =>
            {
                var info = GetWeaponMaterialInfoByNo(a.no);
                return Pair.New(info,a);
            }).Where(a => !(a.first == null)).ToArray();
    }

    public Pair<Share.ItemMaterialParameterInformation, Share.ItemStoreData>[] GetEvolutionMaterialStorePairs()
    {
        return GetEvolutionMaterialStoreList().
            Select(a =>
            {
                var info = GetEvolutionMaterialInfoByNo(a.no);
                return Pair.New(info, a);
            }).Where(a => !(a.first == null)).ToArray();
    }

    public Pair<Share.WeaponParameterInformation, Share.ItemStoreData> GetWeaponStorePairByNo(int no, Share.SUCCESS_GRADE grade = Share.SUCCESS_GRADE.NORMAL)
    {
        // Returns null when the weapon is not in the catalogue. A known but unowned weapon still
        // gets a pair with a zero-count placeholder.
        var info = GetWeaponParamInfoByNo(no);
        if (info == null)
        {
            return null;
        }
        var store = GetWeaponStoreList().
            FirstOrDefault(a => a.no == no);
        return Pair.New(info,store ?? new Share.ItemStoreData(no,0, ITEM_TYPE.WEAPON));
    }

    public Pair<Share.ItemMaterialParameterInformation, Share.ItemStoreData> GetWeaponMaterialStorePairByNo(int no)
    {
        // Unlike the weapon version, this always returns a pair; first is null when the material
        // number is not in the catalogue.
        var store = GetWeaponMaterialStoreList().
            FirstOrDefault(a => a.no == no);
        var info = GetWeaponMaterialInfoByNo(no);
        return Pair.New(info, store ?? new ItemStoreData(no, 0, Share.ITEM_TYPE.WEAPON_MATERIAL));
    }

    /// <summary>
    /// Sum of frames over all four categories. For example, weapons holding 150 and 20, plus 3
    /// crystals, give 2 + 1 + 3 = 6 frames before materials are added.
    /// </summary>
    public int GetAllStoresFrameNum()
    {
        int num = 0;
        num += GetStoreFrameNum(GetWeaponStorePairs());
        num += GetStoreFrameNum(GetCrystalStorePairs());
        num += GetStoreFrameNum(GetWeaponMaterialStorePairs());
        num += GetStoreFrameNum(GetEvolutionMaterialStorePairs());
        return num;
    }

    public Share.WeaponRecipeParameterInformation[] GetAvailableWeaponRecipe()
    {
        // Reads the current barracks level from ShareFactoryDB each call, so the result follows
        // upgrades without any refresh here.
        var barrackData = ShareFactoryDB.Instance.GetBarracksData(); //兵舎
        var barrackLvl = barrackData.Level;                   //現在の兵舎レベル
        var recipes = GetAvailableWeaponRecipeInfosByBarracksLevel(barrackLvl);
        // During a free season, recipes with Max 0 or below are excluded even though they pass the
        // level check.
        if(RexStayProc.Instance.isFreeSeason)
        {
            return recipes.Where(a => a.Max > 0).ToArray();
        }
        return recipes;
    }

    public void useWeaponMaterialOfRecipe(int recipeNo)
    {
        var recipe = GetWeaponRecipeInfoByNo(recipeNo);
        if (recipe==null)
        {
            return;
        }
        // Each non-zero material number consumes one unit; a number listed twice consumes two.
        foreach (var no in recipe.usedMaterialNos)
        {
            if (no == 0)
            {
                continue;
            }
            var m = GetWeaponMaterialInfoByNo(no);
            DecrementItemMaterialStore(m);
        }
    }

    public void DecrementWeaponStore(Share.WeaponParameterInformation info, int num = 1)
    {
        var store = GetWeaponStoreList();
        var ws = store.FirstOrDefault(a => a.no == info.id);
        // Asking for more than is held changes nothing, which keeps holdCount from going negative.
        if (ws == null || ws.holdCount < num)
        {
            return;
        }
        ws.Decrement(num);
        // Emptied entries are removed so the list holds only owned weapons.
        if (ws.holdCount == 0)
        {
            store.Remove(ws);
        }
    }

    public void IncrementWeaponStore(Share.WeaponParameterInformation info, int num = 1)
    {
        var store = GetWeaponStoreList();
        var ws = store.FirstOrDefault(i => i.no == info.id);
        if (ws == null)
        {
            // A new entry starts at num directly instead of being created at 0 and incremented.
            ws = new Share.ItemStoreData(info.id, num, ITEM_TYPE.WEAPON);
            store.Add(ws);
        }
        else
        {
            ws.Increment(num);
        }
    }
    
    public void DeleteCrystal( Share.CrystalParameterInformation info )
    {
    	// Removes the first crystal with the same getID; a negative index is treated as not found.
    	int index = GetCrystalList().kgIndexOf( (a)=>(a.getID==info.getID));
    	if( 0 <= index )
    	{
    		GetCrystalList().RemoveAt(index);
    	}
    }
    
    public void AddCrystal( Share.CrystalParameterInformation info )
    {
    	// Crystals are unique by getID, so adding one that is already present does nothing.
    	if( GetCrystalInfoByUid(info.getID) != null )
    	{
    		return;
    	}
    	
    	GetCrystalList().Add(info);
    }

    public void DecrementItemMaterialStore(Share.ItemMaterialParameterInformation info, int num = 1)
    {
        List<Share.ItemStoreData> stores;
        Share.ItemStoreData data;
        // Any type other than WEAPON_MATERIAL is treated as an evolution material.
        if (info.type == Share.ITEM_TYPE.WEAPON_MATERIAL)
        {
        	stores = GetWeaponMaterialStoreList();
			data = GetWeaponMaterialStoreByNo(info.id);
        }else{
        	stores = GetEvolutionMaterialStoreList();
			data = GetEvolutionMaterialStoreByNo(info.id);
        }
        
        // For a material that is not owned, the lookup returns a zero-count placeholder, so this
        // returns before anything changes.
        if( data.holdCount == 0 ||  data.holdCount<num)
        {
            return;
        }
        data.Decrement(num);
        if (data.holdCount == 0)
        {
            // The index is looked up again because data came from a separate search; this removes
            // the emptied entry from the same list.
            var index = stores.kgIndexOf(a => a.no == info.id);
            stores.RemoveAt(index);
        }
    }
    
    public void IncrementItemMaterialStore(Share.ItemMaterialParameterInformation info, int num = 1)
    {
    	List<Share.ItemStoreData> stores;
        if (info.type == Share.ITEM_TYPE.WEAPON_MATERIAL)
        {
        	stores = GetWeaponMaterialStoreList();
        }else{
        	stores = GetEvolutionMaterialStoreList();
        }
        
        var ws = stores.FirstOrDefault(i => i.no == info.id);
        if (ws == null)
        {
            // Created at 0 and then raised by the shared Increment below, so new and existing
            // entries take the same path.
            ws = new Share.ItemStoreData(info.id, 0, info.type);
            stores.Add(ws);
        }
        ws.Increment(num);
    }

    public bool IsFullItemData()
    {
        // Full once frames reach the limit, so nothing more fits even though the store is not over
        // it.
        int maxNum = SharePlayerDB.instance.GetPlayerData().max_item;
        return (maxNum <= GetAllStoresFrameNum());
    }

    public bool IsStoreOverItemData()
    {
        // Strict comparison: true only when the frames already exceed max_item.
        int maxNum = SharePlayerDB.instance.GetPlayerData().max_item;
        return (maxNum < GetAllStoresFrameNum());
    }

    /// <summary>
    /// Predicts whether adding num units of one item would exceed capacity. For example, with max
    /// 100 and 98 frames used, remain is 2. Adding 50 to a weapon holding 60 moves it from 1 frame
    /// to ceil(110/99) = 2, so diff is 1 and 2 &lt; 1 is false: it fits.
    /// </summary>
    public bool IsStoreOverItemData(ITEM_TYPE type, int itemNo, int num)
    {
        //アイテム倉庫の最大容量
        int maxNum = SharePlayerDB.instance.GetPlayerData().max_item;
        //現在の総アイテム数
        int allItemsFrameNum = GetAllStoresFrameNum();

        //現状の割り込みアイテム数が最大数より多いかどうか(最大数を超えることはありえないが、バグ等が仕込まれる懸念への配慮)
        if( maxNum < allItemsFrameNum )
        {
            return( true);
        }

        //クリスタルは武器の次に余裕が0であることが多いと思われるので先に
        if( type == ITEM_TYPE.CRYSTAL )
        {
            // Each crystal takes its own frame, so num is compared as a frame count directly.
            return (maxNum < allItemsFrameNum + num);
        }

        //最大数から現状の総アイテム数を引いたもの
        int remain = maxNum - allItemsFrameNum;
        //一つのアイテム内の現状の個数(nullだったり、リストに無いのは必然処理上必ず0になるのでここで飛ばしている)
        int currentNum = 0;
        List<ItemStoreData> itemStoreData = null;
        // Only these three types choose a list; crystals have already returned above.
        switch (type)
        {
            case ITEM_TYPE.WEAPON:  itemStoreData = GetWeaponStoreList();                break;
            case ITEM_TYPE.WEAPON_MATERIAL: itemStoreData = GetWeaponMaterialStoreList(); break;
            case ITEM_TYPE.EVOLUTION_MATERIAL: itemStoreData = GetEvolutionMaterialStoreList(); break;
        }
        ItemStoreData weaponStoreData = itemStoreData.FirstOrDefault(a => a.no == itemNo);
        if (weaponStoreData == null)
        {
            currentNum = 0;
        }
        else
        {
            currentNum = weaponStoreData.holdCount;
        }
        //現在のアイテム数 + 取ってくるアイテム数
        int sum = currentNum + num;
        //アイテム増加数
        int diff = GetStoreFrameNum(sum) - GetStoreFrameNum(currentNum);

        // True only when the extra frames needed exceed the frames left; an exact fit counts as
        // not over.
        return (remain < diff);
    }

    //合言葉を送信
    public void CampaignCodeAsync(string campaignCode, Action<ReceivedItemInformation[], SERVER_FRIEND_CODE, SERVER_CODE> onComp)
    {
        //オンライン状態(ステイ中)の場合
        if (RexOnlineProc.IsEnabled())
        {
            // When online, the server request runs as a coroutine on the RexOnlineProc singleton,
            // and onComp is called from there.
            SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Others_CampaignCode(campaignCode, onComp));
            return;
        }
        //ダミーデータから合言葉で入手したアイテムの情報を作成
        var items = Enumerable.Range(0, UnityEngine.Random.Range(1, 6)).Select(
                a => ShareDummyData.GenDummyReceivedItemInfo(ShareTroopsDB.inst.GetInfos(),
                    ShareDefenseDB.ins.GetGuardianInfos(),
                    ShareItemDB.Instance.GetWeaponParamInfos(),
                    ShareItemDB.Instance.GetWeaponMaterialParamInfos(),
                    ShareItemDB.Instance.GetEvolutionMaterialParamInfos())).ToArray();
        //検索しやすくするためにソートしておく
        items = ReceivedItemInformation.Sort(items);
        //ランダムな友達コードを作成しておく
        int friendCode = UnityEngine.Random.Range(190800, 190804);
		//デバッグ0以下を除いた範囲にする。
		if(friendCode==190800){
			// Random.Range with ints excludes its upper bound, so friendCode is one of four
			// values, and the lowest of them is mapped to 0.
			friendCode=0;
		}
        // In the offline path the callback runs synchronously, before this method returns, and
        // always reports OK.
        onComp.Invoke(items, ((SERVER_FRIEND_CODE)friendCode), SERVER_CODE.OK);        
    }

    //一つのアイテム内でのストアの枠数
    public int GetStoreFrameNum(int num)
    {
        // Frames needed for a count, rounded up per 99. For example, 99 gives 1, 100 gives 2, 198
        // gives 2 and 199 gives 3; zero or negative gives 0.
        if (num <= 0) { return 0; }
        return ((num - 1) / 99) + 1;
    }

	//ペア配列全体でのストアの枠数
    public int GetStoreFrameNum<T>(Pair<T, ItemStoreData>[] pairs)
    {
        int num = 0;
        foreach (var pair in pairs)
        {
            // Uses holdCount of each pair's store entry, so crystal pairs with count 1 add one
            // frame each.
            num += GetStoreFrameNum(pair.second.holdCount);
        }
        return num;
    }

    //一つの枠内に収まるアイテムの個数を取得(99個までの制限)
    public int[] GetItemNumsLimitedInFrame(int num)
    {
        // Splits a count into frame-sized chunks. For example, 250 gives [99, 99, 52] and 198
        // gives [99, 99]. Zero still yields [0], because the final remainder is always added.
        List<int> numList = new List<int>();
        while (num > 99)
        {
            numList.Add(99);
            num -= 99;
        }
        numList.Add(num);
        return numList.ToArray();
    }

    //アイテム数が99を超えないように調整
    public Pair<T, ItemStoreData>[] ConvertItemLimitedInFrame<T>(Pair<T, ItemStoreData>[] ps)
    {
        // Expands each pair holding more than 99 into one pair per chunk. All chunks share the
        // same first value and each gets a clone of the store entry with the chunk count, so 250
        // becomes three pairs.
        return ps.SelectMany(a =>
        {
            //99個以下なら問題ない
            if (a.second.holdCount <= 99)
            {
                return new[] { a };
            }
            //99個以下になるように処理
            var nums = GetItemNumsLimitedInFrame(a.second.holdCount);
            var pairs = new Pair<T, ItemStoreData>[nums.Length];
            for (int i = 0; i < nums.Length; i++)
            {
                ItemStoreData store = a.second.clone(nums[i]);
                pairs[i] = Pair.New(a.first, store);
            }
            return pairs;
        }).ToArray();
    }


    public CrystalParameterInformation CreateNewCrystalStoreInfo(int crystalUid, int guardianNo, int crystalNo)
    {
		ShareProduction sProduction = ShareProduction.Instance;
    	ShareDefenseDB defenseDB = ShareDefenseDB.ins;
		GuardianInformation controlInfo = defenseDB.GetGuardianInfoByNo(guardianNo);
        // A guardian that cannot be found falls back to AGGRESSIVE.
        PERSONALITY personality =  controlInfo!=null?controlInfo.personarity:PERSONALITY.AGGRESSIVE;
        
        // Material numbers come back without duplicates, in sorted rate-list order.
        int[] weaponMaterialNos = GetWeaponMaterialNosByCrystalNo(guardianNo,crystalNo);
        
        TimeSpan guardianTimeMinSpan = sProduction.GetMinGuardianProductTimeByCrystalNo(guardianNo, crystalNo);
        TimeSpan guardianTimeMaxSpan = sProduction.GetMaxGuardianProductTimeByCrystalNo(guardianNo, crystalNo);
        TimeSpan weaponTimeMinSpan = sProduction.GetMinWeaponMaterialProductTimeByCrystalNo(guardianNo, crystalNo);
        TimeSpan weaponTimeMaxSpan = sProduction.GetMaxWeaponMaterialProductTimeByCrystalNo(guardianNo, crystalNo);
        // Guardian and weapon-material production each store a min/max span from ShareProduction
        // for this guardian and crystal pair.
        CrystalParameterInformation.ProductTime guardianTime = new CrystalParameterInformation.ProductTime(guardianTimeMinSpan,
            guardianTimeMaxSpan);
        CrystalParameterInformation.ProductTime weaponTime = new CrystalParameterInformation.ProductTime(weaponTimeMinSpan,
            weaponTimeMaxSpan);
		
		CrystalParameterInformation crystalParamInfo = new CrystalParameterInformation( crystalUid,
			crystalNo,
			guardianNo,
            personality,
            weaponMaterialNos,
            guardianTime,
			weaponTime );
        
        return crystalParamInfo;
    }
    
	public int[] GetWeaponMaterialNosByCrystalNo(int guardianNo,int crystalNo)
	{
		List<int> crystalSetNos = new List<int>();
		
		// limit -1 requests every entry once, in sorted order.
		int[] weaponMaterialNos = GetWeaponMaterialNosInRateParamList(guardianNo,crystalNo,-1,false);
			
		foreach (var i in weaponMaterialNos)
		{
			var wNo = i;
			// Keeps the first occurrence and skips later repeats, so the order of first appearance
			// is preserved.
			if(crystalSetNos.Any(v => v==wNo))
			{
				continue;
			}
			
			crystalSetNos.Add(i);
		}
		
		return crystalSetNos.ToArray();
	}
    
    public int[] GetWeaponMaterialNosInRateParamList(int guardianNo,int crystalNo, int limit = -1 , bool isReverse = false )
    {
		List<int> weaponMaterialsNo                        = new List<int>();
    	List<CrystalData.WeaponMaterialSelectRateParam> wmp = GetSortedWeaponMaterialRateParamList(guardianNo, crystalNo);
    	// Reversing happens before the limit is applied, so a limited list is then taken from the
    	// other end of the ordering.
    	if( isReverse )
    	{
	    	wmp.Reverse();
    	}
	    
	    // A limit below 1 means no cap, and each entry appears once whatever its SelectCountLimt.
	    if( limit < 1 )
	    {
	    	weaponMaterialsNo = wmp.Select(a=>a.WeaponMaterialNo).ToList();
	    }
	    else
	    {
		    // Otherwise each entry is repeated up to its SelectCountLimt, with the total capped at
		    // limit. For example, limit 3 with A (2) and B (2) gives [A, A, B].
		    foreach (var mp in wmp)
		    {
		        //リストに追加する数を枠数内に納める。
                for (int j = 0; j < mp.SelectCountLimt && weaponMaterialsNo.Count < limit; j++ )
                {
                    weaponMaterialsNo.Add(mp.WeaponMaterialNo);
                }
		    }
		}
		return weaponMaterialsNo.ToArray();
    }

    public List<CrystalData.WeaponMaterialSelectRateParam> GetSortedWeaponMaterialRateParamList(int guardianNo,int crystalNo )
    {
        // 0はスキップ、存在しないデータを排除(アイテムリストに無い、ガーディアンシート不備のため、そこで生成されるはずのないNo)
    	List<CrystalData.WeaponMaterialSelectRateParam> weaponMaterialRateParams = new List<CrystalData.WeaponMaterialSelectRateParam>();
        // A null result leaves the list empty, so callers get an empty list rather than null.
        CrystalData.WeaponMaterialSelectRateParam[] guardianWMRP = CrystalData.SafeGetWeaponMaterialRateParamsByCrystalNo(guardianNo);
        
        if(guardianWMRP != null)
        {
            // Removes entries that are null, number 0, or absent from the weapon material
            // catalogue. The sort key below dereferences the catalogue entry, so this filter must
            // run first.
            var temparr = guardianWMRP.Where(a => {
            if (a == null || a.WeaponMaterialNo == 0) { return false; }
            var info = ShareItemDB.Instance.GetWeaponMaterialInfoByNo(a.WeaponMaterialNo);
                return info != null && info.id == a.WeaponMaterialNo; }).ToArray();

            // ランクの低いWMから出す。
            weaponMaterialRateParams = ShareUtils.OrdersBy(temparr, new ShareUtils.OrderInfo<CrystalData.WeaponMaterialSelectRateParam>[] {
                new ShareUtils.OrderInfo<CrystalData.WeaponMaterialSelectRateParam>(a => (object)(int)ShareItemDB.Instance.GetWeaponMaterialInfoByNo(a.WeaponMaterialNo).rarity, true),
                new ShareUtils.OrderInfo<CrystalData.WeaponMaterialSelectRateParam>(a => (object)a.WeaponMaterialNo, false)
            }).ToList();
        }
        return weaponMaterialRateParams;
    }
    
    #region ストア関連の取得(サーバー取得エリア)
    /// <summary>
    /// Once cached, the table is never reloaded unless the setter or RemoveInstance is used. If the
    /// dummy table field is null, the cache stays null and the next call tries again.
    /// </summary>
    public Share.WeaponParameterInformation[] GetWeaponParamInfos()
    {
        if (WeaponParamInfos != null)
        {
            return WeaponParamInfos;
        }
        if (ShareDummyData != null)
        {
            WeaponParamInfos = ShareDummyData.PlayerItemTable.weaponParamList;
        }
        else
        {
            // Reached only when ShareDummyData is null; the table is then produced by
            // GenDummyWeaponParamInfos instead.
            WeaponParamInfos = ShareDummyData.GenDummyWeaponParamInfos();
        }
        return WeaponParamInfos;
    }
    
    public Share.ItemMaterialParameterInformation[] GetWeaponMaterialParamInfos()
    {
        if (WeaponMaterialParamInfos != null)
        {
            return WeaponMaterialParamInfos;
        }
        if(ShareDummyData != null )
        {
        	WeaponMaterialParamInfos = ShareDummyData.PlayerItemTable.weaponMaterialParamList;
        }else{
        	WeaponMaterialParamInfos = ShareDummyData.GenDummyWeaponMaterialParamInfos();
        }
        return WeaponMaterialParamInfos;
    }
    
    public Share.ItemMaterialParameterInformation[] GetEvolutionMaterialParamInfos()
    {
        if (EvolutionMaterialParamInfos != null)
        {
            return EvolutionMaterialParamInfos;
        }
        if(ShareDummyData != null )
        {
        	EvolutionMaterialParamInfos = ShareDummyData.PlayerItemTable.evolutionMaterialParamList;
        }else{
        	EvolutionMaterialParamInfos = ShareDummyData.GenDummyEvolutionMaterialParamInfos();
        }
        return EvolutionMaterialParamInfos;
    }
    
    public Share.WeaponRecipeParameterInformation[] GetWeaponRecipeParamInfos()
    {
        if (WeaponRecipeParamInfos != null)
        {
            return WeaponRecipeParamInfos;
        }
        if(ShareDummyData != null )
        {
        	WeaponRecipeParamInfos = ShareDummyData.PlayerItemTable.weaponRecipeList;
        }else{
        	// The generated recipes need the weapon and material catalogues, so those are loaded
        	// first by the nested getter calls.
        	WeaponRecipeParamInfos = ShareDummyData.GenDummyRecipeParamInfos(GetWeaponParamInfos(), GetWeaponMaterialParamInfos());
        }
        return WeaponRecipeParamInfos;
    }
    #endregion
}
