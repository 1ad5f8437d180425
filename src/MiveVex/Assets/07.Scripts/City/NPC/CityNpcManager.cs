/*
 * Creates, tracks and drives the town's NPCs: the villagers, one peddler and one fairy. The Init
 * coroutine must run first. It sets the NPC root object, which the lazily created peddler and
 * fairy are parented to. It then loads the effect and the 2D prefab bundles and spawns villagers
 * from TownNpcData. Setup then decides which special characters appear and which villager glows,
 * using ShareShop bonus data when RexOnlineProc is enabled and local GetDummy* data otherwise.
 * Touches route through CheckTouchNpc and Click. Name-started coroutines time the peddler, the
 * fairy and the bonus banner, and they share BonusNpcDataByTypeDic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Derives from SingletonMonoBehaviour and keeps all NPC state in instance fields, so every
/// coroutine below runs on this one component.
/// </summary>
public class CityNpcManager : SingletonMonoBehaviour<CityNpcManager>
{
    /// <summary>
    /// Written only by Setup from its noDisAppear argument, so each Setup call replaces the
    /// inspector value.
    /// </summary>
    public bool DisableCityNpcs
    {
        get { return disableCityNpcs; }
        private set { disableCityNpcs = value; }
    }
    [SerializeField]
    private bool disableCityNpcs;

    /****************************************
     * 
     * Public methods
     * 
     ***************************************/
    
    [Serializable]
    public struct PrefabSettingsProperties
    {
        /// <summary>
        /// Parent for every spawned NPC, the peddler, the fairy and the mob effect.
        /// </summary>
        public GameObject NpcRoot;
        /// <summary>
        /// When empty or null, NpcPrefabNames refills it from TownNpcData.CreatePrefabNames.
        /// </summary>
        public string[] PrefabNames;
    }
    /// <summary>
    /// A field rather than a property, so NpcRootObject and NpcPrefabNames change the stored struct
    /// itself and not a copy.
    /// </summary>
    public PrefabSettingsProperties PrefabSettings;

    /// <summary>
    /// CheckTouchNpc returns None, Normal, Pedder or Fairy; no method in this class returns Bonus.
    /// </summary>
    public enum NpcType
    {
        None = -1,
        Normal = 0,
        Bonus = 1,
        Pedder = 2,
        Fairy = 3,
    }

    /// <summary>
    /// Assigned in Init only when TownNpcData.LoadAsset returns data; otherwise it stays null.
    /// </summary>
    private TownNpcData.NpcSettingsProperties NpcSettings
    {
        get { return npcSettings; }
        set { npcSettings = value; }
    }
    private TownNpcData.NpcSettingsProperties npcSettings;

    /// <summary>
    /// 妖精が出ているか
    /// </summary>
    public bool IsFairyEnabled
    {
        // Reading this goes through the CityFairy getter, so it creates the fairy instance if none
        // exists yet.
        get { return CityFairy.NpcStatus != CityNpcBonus.NpcStat.None; }
    }

    /// <summary>
    /// NPCをタッチできるか（住人テストモードでは切る）
    /// </summary>
    public bool IsEnableTouch { get; set; } = true;

    public bool ShowNpcTextBalloon
    {
        // A null NpcSettings (no TownNpcData asset at Init) counts as balloons off.
        get { return NpcSettings != null ? NpcSettings.ShowTextBalloon : false; }
    }

    public GameObject NpcRootObject
    {
        get { return PrefabSettings.NpcRoot; }
        set { PrefabSettings.NpcRoot = value; }
    }

    /// <summary>
    /// Names are indexed by prefab number. A non-empty inspector list wins; otherwise
    /// CreatePrefabNames is called again on each access for as long as it yields an empty array.
    /// </summary>
    public string[] NpcPrefabNames
    {
        get
        {
            if (PrefabSettings.PrefabNames == null)
            {
                PrefabSettings.PrefabNames = new string[0];
            }

            if (PrefabSettings.PrefabNames.Length == 0)
            {
                PrefabSettings.PrefabNames = TownNpcData.CreatePrefabNames();
            }

            return PrefabSettings.PrefabNames;
        }
    }

    /// <summary>
    /// Cache of loaded NPC prefabs keyed by the wrapped prefab index, filled by LoadNpcPrefab. No
    /// method in this class removes entries.
    /// </summary>
    public Dictionary<Int32, GameObject> ItemMasterResourceDic
    {
        get 
        {
            if (itemMasterResourceDic == null)
            {
                itemMasterResourceDic = new Dictionary<int, GameObject>();
            }
            return itemMasterResourceDic; 
        }
        private set { itemMasterResourceDic = value; }
    }
    private Dictionary<Int32, GameObject> itemMasterResourceDic;

    /// <summary>
    /// Upper bound for numbers handed out by GetNewNpcNo; Init sets it, with 99 as the default.
    /// </summary>
    public int MaxNpcNo
    {
        get { return maxNpcNo; }
        private set { maxNpcNo = value; }
    }
    private int maxNpcNo;

    /// <summary>
    /// Holds every spawned CityNpc, including the move-point copies from CreateMovePointDummys,
    /// since SpawnNpc appends each one it creates.
    /// </summary>
    public List<CityNpc> NpcList
    {
        get 
        {
            if (npcList == null)
            {
                npcList = new List<CityNpc>();
            }
            return npcList; 
        }
        private set{ npcList = value; }
    }
    private List<CityNpc> npcList;

    public int[] NpcNos
    {
        get
        {
            if (NpcList.Count == 0)
            {
                return new int[0];
            }
            // Projects No from every entry, including move-point copies.
            return (NpcList.Select(a => a.No)).ToArray();
        }
    }   

    /// <summary>
    /// Created on first access under the current NpcRootObject. Init assigns the root before
    /// touching this getter so the peddler gets the right parent.
    /// </summary>
    public CityPeddler CityPeddler
    {
        get
        {
            if (cityPeddler == null)
            {
                cityPeddler = CityPeddler.CreateInstance(NpcRootObject);
            }
            return cityPeddler;
        }
        set { cityPeddler = value; }
    }
    private CityPeddler cityPeddler;
    /// <summary>
    /// Forwards to CityPeddler, so it also creates the peddler if absent.
    /// </summary>
    private int PeddlerButtonPartsIndex
    {
        get { return CityPeddler.ButtonPartsIndex; }
        set { CityPeddler.ButtonPartsIndex = value; }
    }

    public CityFairy CityFairy
    {
        get
        {
            if (cityFairy == null)
            {
                cityFairy = CityFairy.CreateInstance(NpcRootObject);
            }
            return cityFairy;
        }
        set { cityFairy = value; }
    }
    private CityFairy cityFairy;
    private int FairyButtonPartsIndex
    {
        get { return CityFairy.ButtonPartsIndex; }
        set { CityFairy.ButtonPartsIndex = value; }
    }

    /// <summary>
    /// Instance of the mob effect prefab; SpawnMob loads it only while this is null.
    /// </summary>
    private GameObject mobObject;

    /// <summary>
    /// Setup raises this flag for StartFairyTimeCount, which lowers it again, so one Setup allows
    /// at most one fairy countdown start.
    /// </summary>
    public bool StatusUpdating
    {
        get { return statusUpdating; }
        private set { statusUpdating = value; }
    }
    private bool statusUpdating;

    /// <summary>
    /// Latest bonus data per NPC type, written only through UpdateBonusNpcDataByType. The three
    /// properties below return null for a type until GetCurrentBonus has stored data for it.
    /// </summary>
    public Dictionary<Share.BONUS_NPC_TYPE, Share.BonusNpcData> BonusNpcDataByTypeDic
    {
        get 
        {
            if (bonusNpcDataByTypeDic == null)
            {
                bonusNpcDataByTypeDic = new Dictionary<Share.BONUS_NPC_TYPE, Share.BonusNpcData>();
            }
            return bonusNpcDataByTypeDic; 
        }
        private set { bonusNpcDataByTypeDic = value; }
    }
    private Dictionary<Share.BONUS_NPC_TYPE, Share.BonusNpcData> bonusNpcDataByTypeDic;

    public Share.BonusNpcData NormalNpcBonus
    {
        get
        {
            return GetBonusNpcDataByType(Share.BONUS_NPC_TYPE.NORMAL);
        }
    }
    public Share.BonusNpcData FairyBonusNpcBonus
    {
        get
        {
            return GetBonusNpcDataByType(Share.BONUS_NPC_TYPE.FAIRY);
        }
    }
    public Share.BonusNpcData PeddlerBonusNpcBonus
    {
        get
        {
            return GetBonusNpcDataByType(Share.BONUS_NPC_TYPE.PEDDLER);
        }
    }

    public Boolean IsGuideWindowsOpen
    {
        get
        {
            // True while either the TownB guide page or the novel UI is up; the disappear
            // coroutines wait on the TownB check alone.
            return IsGuideWindowsOpen_TownB() || IsGuideWindowsOpen_NoveGame();
        }
    }
    private Boolean IsGuideWindowsOpen_TownB()
    {
        return GUI_TownB_Properties.Instance.isGuidePageActive;
    }
    private Boolean IsGuideWindowsOpen_NoveGame()
    {
        // Null-checked, so a missing novel UI counts as closed.
        return (GUI_Novel_Properties.Instance != null && 
            GUI_Novel_Properties.Instance.gameObject.activeSelf);
    }

    /****************************************
     * 
     * Init & Setup & SpawnMob
     * 
     ***************************************/
    #region Init
    public IEnumerator Init(GameObject parentObj, int maxNpcNo = 99)
    {
        // The root must be set before the CityPeddler and CityFairy getters run below, because
        // each creates its instance under NpcRootObject.
        this.NpcRootObject = parentObj;
        this.MaxNpcNo = maxNpcNo;
        TownNpcData npcData = TownNpcData.LoadAsset();
        if (npcData != null)
        {
            NpcSettings = npcData.npcProperties;
        }

        // Awaited one after another: peddler, fairy, then the mob effect, before any villager
        // prefab is loaded.
        yield return StartCoroutine(CityPeddler.Init(null));
        yield return StartCoroutine(CityFairy.Init(null));

        yield return StartCoroutine(SpawnMob());
        
        // Adds the "Models/2D/" prefix so the names match the paths LoadNpcPrefab passes to
        // RexAssetBundle.Load after this bundle load finishes.
        string[] prefabNames = TownNpcData.CreatePrefabNames();
        for (int i = 0; i < prefabNames.Length; i++)
        {
            prefabNames[i] = "Models/2D/" + prefabNames[i];
        }

        yield return StartCoroutine(RexAssetBundle.Instance.LoadAsset(prefabNames, "2D"));
        // Destroys any existing villagers and spawns the list from TownNpcData again.
        LoadNpcs();
    }

    /// <summary>
    /// Expects Init to have finished, since it reads NpcList and the button parts. With NoneBonus
    /// both special characters end as None and no villager is chosen to glow.
    /// </summary>
    public void Setup(bool InitButton, bool NoneBonus = false, bool noDisAppear = false)
    {
		DisableCityNpcs = noDisAppear;

        if (InitButton)
        {
            // Makes sure the peddler and fairy button parts exist before CheckTouchNpc tests
            // against them.
            CityPeddler.CheckButtonComponents();
            CityFairy.CheckButtonComponents();
            if (DisableCityNpcs)
            {
                CreateMovePointDummys();
            }
        }

        // Both stay None unless a matching bonus entry or the tutorial branch below raises them.
        CityNpcBonus.NpcStat PeddlerNpcStatus = CityNpcBonus.NpcStat.None;
        CityNpcBonus.NpcStat FairyNpcStatus = CityNpcBonus.NpcStat.None;
        if (!NoneBonus)
        {
            GameDataHolder gameDataHolder = GameDataHolder.Instance;
            if (RexOnlineProc.IsEnabled())
            {
                // Server time is read once and used only for the NORMAL entry's DOING period
                // check.
                DateTime ServerTime = Share.ShareTime.Now;
                Share.BonusNpcData[] list = ShareShop.Instance.GetBonusNpcInfos();
                for (int i = 0; i < list.Length; i++)
                {
                    switch (list[i].bonusType)
                    {
                        // A set fairy entry shows the fairy and arms StatusUpdating so
                        // StartFairyTimeCount may later run.
                        case Share.BONUS_NPC_TYPE.FAIRY:
                            {
                                if (list[i].IsSet)
                                {//開始火おり
                                    FairyNpcStatus = CityNpcBonus.NpcStat.Normal;
                                    StatusUpdating = true;
                                }
                            }
                            break;
                        case Share.BONUS_NPC_TYPE.PEDDLER:
                            {
                                if (list[i].IsSet)
                                {//開始火おり
                                    PeddlerNpcStatus = CityNpcBonus.NpcStat.Normal;
                                }
                            }
                            break;
                        // A villager is chosen to glow when the entry is set and UNTAKEN, or DOING
                        // and not yet expired. For example, with Period 10:00 and server time
                        // 09:59 one glows; at 10:00 none does. A result of 0 means no eligible
                        // villager.
                        case Share.BONUS_NPC_TYPE.NORMAL:
                            {
                                if (list[i].IsSet && list[i].BonusStatus == Share.BONUS_STATUS.UNTAKEN)
                                {//未獲得
                                    int NewNpcNo = GetNewBonusTargetNo();
                                    if (NewNpcNo > 0)
                                    {
                                        SetNpcBonus(NewNpcNo);
                                    }
                                }
                                else if (list[i].BonusStatus == Share.BONUS_STATUS.DOING && ServerTime < list[i].Period)
                                {//獲得中
                                    int NewNpcNo = GetNewBonusTargetNo();
                                    if (NewNpcNo > 0)
                                    {
                                        SetNpcBonus(NewNpcNo);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            else
            {
                // When the new-game tutorial is finished and the town is in DEVELOP_TOWN mode, the
                // peddler shows, a villager glows and General becomes false. StartFairyTimeCount
                // then returns early. In every other case the flag stays true.
                Boolean General = true;

                if (ShareTutorial.NowInstance.GetNewGameTutorialData().IsFinished && gameDataHolder.DevelopTownMode == CityMain.DEVELOP_TOWN_MODE.DEVELOP_TOWN)
                {
                    PeddlerNpcStatus = CityNpcBonus.NpcStat.Normal;
                    int NewNpcNo = GetNewBonusTargetNo();
                    if (NewNpcNo > 0)
                    {
                        SetNpcBonus(NewNpcNo);
                    }
                    General = false;
                }
                // Dummy Info
                FairyNpcStatus = CityNpcBonus.NpcStat.Normal;
                StatusUpdating = General;
            }
        }
        // 来ている者は、ボーナスを出してから現れる
        if (PeddlerNpcStatus != CityNpcBonus.NpcStat.None) CityPeddler.bonusNpcStat = CityNpcBonus.NpcStat.None;
        // Each character about to show has its bonus state reset to None before NpcStatus is
        // assigned below.
        if (FairyNpcStatus != CityNpcBonus.NpcStat.None) CityFairy.Type = CityNpcBonus.NpcStat.None;
        // Assigned last so the status change sees the bonus state already reset.
        CityPeddler.NpcStatus = PeddlerNpcStatus;
        CityFairy.NpcStatus = FairyNpcStatus;
    }

    /// <summary>
    /// For each non-exhibition villager with move points, spawns one extra copy per point and
    /// stores their transforms in MovePoints. For example, villager 5 with three points gains
    /// CityNPC_05_Move00 to _Move02.
    /// </summary>
    public void CreateMovePointDummys()
    {
        // npcCount is read once, so copies appended to NpcList during the loop are not visited
        // themselves.
        for (int i = 0, npcCount = NpcList.Count; i < npcCount; i++ )
        {
            CityNpc villager = NpcList[i];
            if (villager.IsExhibition)
            {
                continue;
            }

            TownNpcData.NpcParameter Params = villager.Parameter;
            if (!Params.HasMovePoints)
            {
                continue;
            }

            // ToArray forces every spawn to happen now rather than lazily.
            villager.MovePoints = Enumerable.Range(0, Params.MovePoints.Length).Select
            (
                moveNo =>
                {
                    CityNpc SpawnedNpc = SpawnNpc(Params, -1, moveNo);
                    // Copies take the current visibility only at creation; later NpcsVisible
                    // changes toggle exhibition NPCs alone.
                    SpawnedNpc.gameObject.SetActive(NpcsVisible);
                    return SpawnedNpc.gameObject.transform;
                }
            ).ToArray();
        }
    }

    public bool NpcsVisible
    {
        get { return npcsVisible; }
        set
        {
            // Acts only on a real change and only on NPCs flagged IsExhibition.
            if (npcsVisible != value)
            {
                foreach( var obj in NpcList.Where(a => a.IsExhibition).Select(a => a.gameObject).ToArray())
                {
                    obj.SetActive(value);
                }
            }

            npcsVisible = value;
        }
    }

    private bool npcsVisible;

    public IEnumerator SpawnMob()
    {
        // Loads and spawns the effect only once; later calls do nothing while mobObject exists.
        if( mobObject != null )
		{ //Do nothing.
		}
		else
		{ //Load asset.
			string effectPrefabName = "Maps/Effects/E_TM_NPC01";
			yield return StartCoroutine( RexAssetBundle.Instance.LoadAsset( effectPrefabName, "Maps" ) );
			// Parented under NpcRootObject, so Init must set the root before this runs.
			mobObject = CityCharBase.SpawnPrefabInstance( effectPrefabName, NpcRootObject );
		}
    }

    public void LoadNpcs()
    {
        // Loads the asset again; when it is missing, the current NPCs are left untouched.
        TownNpcData data = TownNpcData.LoadAsset();
        if (data != null)
        {
            SpawnNpcs(data.NpcParameterList, true);
        }
    }

    public void SpawnNpcs(TownNpcData.NpcParameter[] paramList, bool clearNpcs)
    {
        // An empty or null list returns before clearing, so existing NPCs survive.
        if (paramList == null || paramList.Length == 0)
        {
            return;
        }

        // Destroys every listed GameObject, move-point copies included, then empties the list.
        if (clearNpcs)
        {
            foreach (CityNpc npc in NpcList)
            {
                Destroy(npc.gameObject);
            }
            NpcList.Clear();
        }

        foreach (TownNpcData.NpcParameter param in paramList)
        {
            // Null results from failed spawns are never added to NpcList.
            SpawnNpc(param);
        }
    }
    #endregion

    /****************************************
     * 
     * Spawn
     * 
     ***************************************/
    #region Spawn
    public CityNpc SpawnNpc(TownNpcData.NpcParameter Param, int PrefabNo = -1, int MoveNo = -1)
    {
        // Null parameters spawn nothing.
        if (Param == null)
        {
            return null;
        }

        // A negative PrefabNo means the prefab comes from Param.Prefab.
        if (PrefabNo < 0)
        {
            PrefabNo = (int)(Param.Prefab);
        }
        Vector3 SpawnPosition = Param.Position;
        Vector3 SpawnRotation = Param.Rotation;

        // The move point's pose is used only when the index is in range, the point is set and it
        // does not ask for the start position; otherwise the NPC spawns at Param.Position.
        if( MoveNo >= 0 && Param.HasMovePoints && MoveNo < Param.MovePoints.Length )
        {
            TownNpcData.MovePointParam MovePointParam = Param.MovePoints[MoveNo];
            if (MovePointParam.IsSet && !MovePointParam.UseStartPositon)
            {
                SpawnPosition = MovePointParam.Position;
                SpawnRotation = MovePointParam.Rotation;
            }
        }

        // wrap is true, so an out-of-range prefab index is folded into the name list.
        GameObject newNpc = SpawnNpcObject(PrefabNo, true, SpawnPosition, SpawnRotation);
        if (newNpc)
        {
            // For example, No 7 with MoveNo 2 gives "CityNPC_07_Move02".
            string npcName = CreateNpcName(Param.No);
            if (MoveNo >= 0)
            {
                npcName += string.Format("_Move{0:D2}", MoveNo);
            }
            newNpc.name = npcName;

            CityNpc city = newNpc.AddComponent<CityNpc>();
            // The second argument marks the NPC as a move-point copy.
            city.Init(Param, MoveNo >= 0);
            NpcList.Add(city);
            return city;
        }

        return null;
    }

    /// <summary>
    /// NPC名を作成する
    /// 
    /// ソートが正しく動作するように二桁0埋めする
    /// </summary>
    private string CreateNpcName(Int32 no)
    {
        // D2 pads to at least two digits: 5 gives "CityNPC_05", while 100 gives "CityNPC_100".
        return string.Format("CityNPC_{0:D2}", no);
    }

    /// <summary>
    /// 新規NPC生成
    /// </summary>
    public CityNpc SpawnNewNpc(Vector3 Position, Vector3 Rotation)
    {
        // A result of 0 means every number from 1 to MaxNpcNo is taken.
        int newNpcNo = GetNewNpcNo();
        if (newNpcNo != 0)
        {
            TownNpcData.NpcParameter parameter = new TownNpcData.NpcParameter();
            parameter.No = newNpcNo;
            // Prefab index is No minus 1, wrapped. With 5 prefab names, No 7 gives 6 % 5 = 1.
            parameter.Prefab = TownNpcData.ToNpcPrefabListEnum(CheckNpcPrefabIndex((newNpcNo - 1), true));
            parameter.Position = Position;
            parameter.Rotation = Rotation;
            parameter.MessageTypeNo = 1;

            return SpawnNpc(parameter);
        }

        return null;
    }
    /// <summary>
    /// 新規NPCに使用するNPC番号を取得する
    /// </summary>
    private int GetNewNpcNo()
    {
        // Scans upward from 1 for the first number not in NpcNos. For example, {1,2,4} gives 3.
        // Passing MaxNpcNo resets it to 0, which also ends the loop.
        int newNo = 1;
        int[] nos = NpcNos;

        while (newNo != 0)
        {
            if (!(nos.Any(a => a == newNo)))
            {
                break;
            }

            newNo++;
            if (newNo > MaxNpcNo)
            {
                newNo = 0;
            }
        }

        return newNo;
    }
    private GameObject SpawnNpcObject(Int32 prefIndex, Boolean wrap, Vector3 position, Vector3 angle)
    {
        // A null prefab (bad index or failed load) makes SpawnPrefabInstance return null.
        GameObject prefab = LoadNpcPrefab(prefIndex, wrap);
        return SpawnPrefabInstance(prefab, position, angle, NpcRootObject);
    }
    /// <summary>
    /// Four overloads convert Euler angles to a Quaternion and a parent GameObject to its
    /// Transform; all of them end in the Transform and Quaternion version.
    /// </summary>
    public static GameObject SpawnPrefabInstance(GameObject prefab, Vector3 position, Vector3 angle, GameObject parentObject = null)
    {
        return SpawnPrefabInstance(prefab, position, Quaternion.Euler(angle), parentObject);
    }

    public static GameObject SpawnPrefabInstance(GameObject prefab, Vector3 position, Quaternion rotation, GameObject parentObject = null)
    {
        // Unity's bool conversion treats a destroyed GameObject as absent, so the NPC then stays
        // unparented.
        return SpawnPrefabInstance(prefab, position, rotation, parentObject ? parentObject.transform : null);
    }

    public static GameObject SpawnPrefabInstance(GameObject prefab, Vector3 position, Vector3 angle, Transform parentTrans)
    {
        return SpawnPrefabInstance(prefab, position, Quaternion.Euler(angle), parentTrans);
    }

    public static GameObject SpawnPrefabInstance(GameObject prefab, Vector3 position, Quaternion rotation, Transform parentTrans)
    {
        if (prefab == null)
        {
            return null;
        }

        GameObject model = Instantiate(prefab, position, rotation) as GameObject;
        if (parentTrans != null)
        {
            // Instantiated in world space first; setting transform.parent keeps that world pose.
            model.transform.parent = parentTrans;
        }
        return model;
    }

    /// <summary>
    /// Maps an index onto NpcPrefabNames, returning -1 when no name exists. For example, with wrap
    /// and 4 names, 9 gives 1 and -1 gives -1 % 4 = -1 and then 3. Without wrap, anything outside 0
    /// to 3 gives -1.
    /// </summary>
    private Int32 CheckNpcPrefabIndex(Int32 prefabIndex, bool wrapMinMax)
    {
        int count = NpcPrefabNames.Length;
        if (count == 0)
        {
            return -1;
        }
        if (wrapMinMax && count > 0)
        {
            prefabIndex = prefabIndex % count;
            if (prefabIndex < 0)
            {
                prefabIndex += count;
            }
        }
        if (prefabIndex < 0 || count <= prefabIndex)
        {
            return -1;
        }
        return prefabIndex;
    }

    private GameObject LoadNpcPrefab(Int32 prefabIndex, bool wrapMinMax)
    {
        prefabIndex = CheckNpcPrefabIndex(prefabIndex, wrapMinMax);
        if (prefabIndex < 0)
        {
            return null;
        }

        // The key is the wrapped index, so 1 and 5 share one entry with 4 names. A failed load is
        // not cached and is retried on the next call.
        if (!ItemMasterResourceDic.ContainsKey(prefabIndex))
        {
            System.String path = "Models/2D/" + NpcPrefabNames[prefabIndex];
            UnityEngine.GameObject go = RexAssetBundle.Load(path) as UnityEngine.GameObject;
            if (go == null)
            {
                return null;
            }

            ItemMasterResourceDic.Add(prefabIndex, go);
        }

        return ItemMasterResourceDic[prefabIndex];
    }
    #endregion

    /****************************************
     * 
     * Touch / Click
     * 
     ***************************************/
    #region TouchClick
    public NpcType CheckTouchNpc(GameObject touchObject, out CityCharBase touchNpc)
    {
        // Touch is disabled in resident test mode, which returns None with no NPC.
        if (!IsEnableTouch) { touchNpc = null; return NpcType.None; }
        GameObject obj = touchObject;
        // Order matters: peddler buttons, then fairy buttons, then villagers.
        if (IsPeddlerButton(obj))
        {
            touchNpc = CityPeddler;
            return NpcType.Pedder;
        }
        if (IsFairyButton(obj))
        {
            touchNpc = CityFairy;
            return NpcType.Fairy;
        }

        // Only the NPC's own root GameObject matches, not its children.
        touchNpc = NpcList.FirstOrDefault(b => b.gameObject == obj);
        if (touchNpc)
        {
            return NpcType.Normal;
        }

        return NpcType.None;
    }

    public void Click(CityCharBase chara, bool isFast)
    {
        if (chara == null)
        {
            return;
        }

        // The as cast and Unity's bool test separate villagers from the peddler and fairy, which
        // are checked next.
        CityNpc npc = chara as CityNpc;
        if (npc)
        {
            npc.Click(isFast);
            if (!RexOnlineProc.IsEnabled())
            {
                //Dummy End
                int NewNpcNo = GetNewBonusTargetNo(npc.No);
                if (NewNpcNo > 0)
                {
                    SetNpcBonus(NewNpcNo);
                }
            }
        }
        else if (IsPeddler(chara))
        {
            CityPeddler.Click(isFast);
        }
        else if (IsFairy(chara))
        {
            CityFairy.Click(isFast);
        }
    }
    #endregion

    /****************************************
     * 
     * チュートリアル用の特型処理群
     * 
     ***************************************/

    /// <summary>
    /// ボーナス抽選
    /// </summary>
    public int GetNewBonusTargetNo(int ex=0)
    {
        int ExNo = ex;

        // Returns 0 as soon as any single NPC is Pleased; callers treat 0 as no target.
        if (NpcList.Count(c => (c.BonusNpcStat == CityNpcBonus.NpcStat.Pleased)) > 0)
        {//全員兜被りなら、抽選しない
            return 0;
        }

        // Candidates are NPCs not already showing a bonus; ex removes one more number.
        int[] npcNos = NpcList.Where(a => (!a.IsBonusActive)).Select(a => a.No).ToArray();
        if (ExNo > 0)
        {//いま光ってるのだけ除外する
            npcNos = npcNos.Where(a => (a != ExNo)).ToArray();
        }
        // The numbers are handed to ShareUtils.GetAny for the final pick.
        return ShareUtils.GetAny(npcNos);
    }

    /// <summary>
    /// 抽選したNPCを光らせる
    /// </summary>
    public void SetNpcBonus(int newTargetNpcNo)
    {
        int NpcNo = newTargetNpcNo;

        // Takes the first NPC with that number; an unknown number does nothing.
        CityNpc Npc = NpcList.FirstOrDefault(a => a.No == NpcNo);
        if (Npc != null)
        {
            Npc.SetBonus();
        }
    }

    public Share.BonusNpcData GetCurrentBonus(Share.BONUS_NPC_TYPE npcType)
    {
        Share.BonusNpcData info = null;

        // With RexOnlineProc enabled, the first server entry of the type is used; otherwise
        // GetDummyBonus data with IsSet forced true.
        if (RexOnlineProc.IsEnabled())
        {
            Share.BonusNpcData[] list = ShareShop.Instance.GetBonusNpcInfos();
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].bonusType == npcType)
                {
                    info = list[i];
                    break;
                }
            }
        }
        else
        {
            info = GetDummyBonus(npcType);
            if (info != null)
            {
                info.IsSet = true;
            }
        }

        // Stored and then read back. A null or mismatched result leaves the dictionary as it was,
        // so the previously stored data is returned.
        UpdateBonusNpcDataByType(npcType, info);
        return GetBonusNpcDataByType(npcType);
    }

    public Share.BonusNpcData GetBonusNpcDataByType(Share.BONUS_NPC_TYPE type)
    {
        if(BonusNpcDataByTypeDic.ContainsKey(type))
        {
            return BonusNpcDataByTypeDic[type];
        }

        return null;
    }

    public void UpdateBonusNpcDataByType(Share.BONUS_NPC_TYPE npcType, Share.BonusNpcData bonusNpcData)
    {
        // Rejects null and entries whose own bonusType differs from the key they would be stored
        // under.
        if (bonusNpcData == null ||
            npcType != bonusNpcData.bonusType)
        {
            return;
        }

        if (BonusNpcDataByTypeDic.ContainsKey(npcType))
        {
            BonusNpcDataByTypeDic[npcType] = null;
        }

        BonusNpcDataByTypeDic[npcType] = bonusNpcData;
    }

    /****************************************
     * 
     * Peddler
     * 
     ***************************************/
    #region Peddler
    public bool IsPeddler(CityCharBase chara)
    {
        // Requires the exact instance this manager holds, not just any CityPeddler; comparing
        // reads the getter, which can create it.
        return chara != null &&
                   chara as CityPeddler &&
                   chara == CityPeddler;
    }

    public bool IsPeddlerButton(GameObject obj)
    {
        return obj != null &&
                CityPeddler.IsButtonParts(obj);
    }

    public void StartPeddlerBalloonTimeCount()
    {
        // Started by name so StopPeddlerBalloonTimeCount can stop it by the same name.
        StartCoroutine("PeddlerBalloonTimeCountCoroutine");
    }

    public void StopPeddlerBalloonTimeCount()
    {
        //終了
        StopCoroutine("PeddlerBalloonTimeCountCoroutine");
    }

    /// <summary>
    /// Needs GetCurrentBonus(PEDDLER) to have run, because it reads the stored data. It pushes the
    /// remaining time once a second until Period passes and then calls TimeUp. For example, 30
    /// seconds left gives about 30 ticks. It exits without TimeUp when no set data exists.
    /// </summary>
    IEnumerator PeddlerBalloonTimeCountCoroutine()
    {
        for (; ; )
        {
            Share.BonusNpcData currentBonus = PeddlerBonusNpcBonus;
            if (currentBonus != null && currentBonus.IsSet)
            {
                TimeSpan remaintime = currentBonus.Period - Share.ShareTime.Now;
                if (remaintime <= TimeSpan.Zero)
                {//ボーナス時間終了
                    CityPeddler.TimeUp();
                    break;
                }
                else
                {
                    CityPeddler.UpdateTimeCount(remaintime);
                    yield return new WaitForSeconds(1.0f);
                }
            }
            else
            {
                break;
            }
        }
    }

    public void StartPeddlerDisAppear(bool fade)
    {
        // Fade is set before the coroutine starts because the coroutine reads it on its first
        // step.
        CityPeddler.Fade = fade;
        StartCoroutine("PeddlerDisAppearCoroutine");
    }

    public void StopPeddlerDisAppear()
    {
        // Status is left as it was; only the timers and the Fade flag are reset.
        StopCoroutine("PeddlerDisAppearCoroutine");
        StopCoroutine("PeddlerDisAppear2Coroutine");
        CityPeddler.Fade = false;
    }

    IEnumerator PeddlerDisAppearCoroutine()
    {
        // Without fade, the peddler shows Pleased for 4 seconds before starting to disappear.
        if (!CityPeddler.Fade)
        {
            CityPeddler.NpcStatus = CityNpcBonus.NpcStat.Pleased;
            yield return new WaitForSeconds(1.0f * 4);
        }

        //消去開始
        CityPeddler.NpcStatus = CityNpcBonus.NpcStat.Disappear;
        // Races the guide-window wait against the 3-second timer below. If no TownB guide is open,
        // the second coroutine runs through inside this call and sets None at once. Otherwise the
        // timer or the guide closing, whichever comes first, sets None and stops the other.
        StartCoroutine("PeddlerDisAppear2Coroutine");
        yield return new WaitForSeconds(1.0f * 3); //フェード
        if (CityPeddler.NpcStatus == CityNpcBonus.NpcStat.Disappear)
        {
            CityPeddler.NpcStatus = CityNpcBonus.NpcStat.None;
            StopCoroutine("PeddlerDisAppear2Coroutine");
        }
    }

    IEnumerator PeddlerDisAppear2Coroutine()
    {
        //濃いガイドウィンドウが開いていたら待つ
        while (IsGuideWindowsOpen_TownB())
        {
            yield return null;
        }

        // The status check keeps a later change, such as a new appearance, from being overwritten.
        if (CityPeddler.NpcStatus == CityNpcBonus.NpcStat.Disappear)
        {
            CityPeddler.NpcStatus = CityNpcBonus.NpcStat.None;
            StopCoroutine("PeddlerDisAppearCoroutine");
        }
    }
    #endregion

    /****************************************
     * 
     * Fairy
     * 
     ***************************************/
    #region Fairy
    public bool IsFairy(CityCharBase chara)
    {
        // Requires the exact fairy instance this manager holds.
        return chara != null &&
                   chara as CityFairy &&
                   chara == CityFairy;
    }

    public bool IsFairyButton(GameObject obj)
    {
        return obj != null &&
                CityFairy.IsButtonParts(obj);
    }

    public void StartFairyTimeCount()
    {
        // Runs only when Setup armed the flag and the fairy is not already showing; clearing the
        // flag allows only one start.
        if (!StatusUpdating || CityFairy.NpcStatus != CityNpcBonus.NpcStat.None)
        {//開始中ならなにもしない
            return;
        }

        StatusUpdating = false;

        StartCoroutine("FairyTimeCountCoroutine");
    }

    /// <summary>
    /// Waits until no guide window is open. It then waits Period minus now, less FairyBonusTime
    /// when that is positive, before TimeUp. For example, 10 minutes left with a 3-minute
    /// FairyBonusTime waits 7 minutes. Missing data or no time left calls TimeUp at once.
    /// </summary>
    IEnumerator FairyTimeCountCoroutine()
    {
        for (; ; )
        {
            if (IsGuideWindowsOpen)
            {//ガイド画面開いていたら待つ
                yield return null;
            }
            else
            {//タッチ検知できる状態だったら開始する
                break;
            }
        }

        //残り時間
        Share.BonusNpcData currentBonus = GetBonusNpcDataByType(Share.BONUS_NPC_TYPE.FAIRY);
        if (currentBonus != null)
        {
            // Changes the object held in BonusNpcDataByTypeDic itself, so later readers see IsSet
            // false.
            currentBonus.IsSet = false;
            DateTime ServerTime = Share.ShareTime.Now;
            DateTime EndTime = currentBonus.Period;

            TimeSpan remaintime = (EndTime - ServerTime);
            TimeSpan forcedClosingTime = CommonData.FairyBonusTime;
            if (forcedClosingTime > TimeSpan.Zero)
            {
                remaintime = remaintime - forcedClosingTime;
            }
            if (remaintime > TimeSpan.Zero)
            {
                Debug.Log("Start Fairy Time Count:" + remaintime);
                yield return new WaitForSeconds((float)remaintime.TotalSeconds);
            }
        }

        //end
        CityFairy.TimeUp();
    }

    public void StartFairyDisAppear(bool fade)
    {
        CityFairy.Fade = fade;
        // Stopping the countdown first keeps TimeUp from firing after removal has begun.
        StopCoroutine("FairyTimeCountCoroutine");
        StartCoroutine("FairyDisAppearCoroutine");
    }

    public void StopFairyDisAppear()
    {
        StopCoroutine("FairyDisAppearCoroutine");
        StopCoroutine("FairyDisAppear2Coroutine");
        CityFairy.Fade = false;
    }

    IEnumerator FairyDisAppearCoroutine()
    {
        // Unlike the peddler, there is no Pleased stage; without fade it only waits 2 seconds.
        if (!CityFairy.Fade)
        {
            yield return new WaitForSeconds(1.0f * 2);
        }

        //消去開始
        CityFairy.NpcStatus = CityNpcBonus.NpcStat.Disappear;
        // Same race as the peddler: guide-window wait against the 3-second timer, first to see
        // Disappear wins.
        StartCoroutine("FairyDisAppear2Coroutine");
        yield return new WaitForSeconds(1.0f * 3); //フェード
        if (CityFairy.NpcStatus == CityNpcBonus.NpcStat.Disappear)
        {
            CityFairy.NpcStatus = CityNpcBonus.NpcStat.None;
            StopCoroutine("FairyDisAppear2Coroutine");
        }
    }

    IEnumerator FairyDisAppear2Coroutine()
    {
        //濃いガイドウィンドウが開いていたら待つ
        while (IsGuideWindowsOpen_TownB())
        {
            yield return null;
        }

        // Leaves any status other than Disappear alone.
        if (CityFairy.NpcStatus == CityNpcBonus.NpcStat.Disappear)
        {
            CityFairy.NpcStatus = CityNpcBonus.NpcStat.None;
            StopCoroutine("FairyDisAppearCoroutine");
        }
    }
    #endregion

    /****************************************
     * 
     * Bonus Information
     * 
     ***************************************/
    #region Bnnus Information

    public void StartBonusInformationTimeCount()
    {
        StartCoroutine("BonusInformationTimeCountCoroutine");
    }

    public void StopBonusInformationTimeCount()
    {
        StopCoroutine("BonusInformationTimeCountCoroutine");
    }

    /// <summary>
    /// Every 0.3 seconds it shows the remaining time, capped at NpcBonusTime. For example, 2 hours
    /// left with a 30-minute cap shows 30 minutes until less remains. Kinds other than rate-up and
    /// cut-time show nothing but keep the loop running. It hides the banner and ends when the data
    /// is null or the time is up.
    /// </summary>
    IEnumerator BonusInformationTimeCountCoroutine()
    {
        for (; ; )
        {
            // Reads stored data, so GetCurrentBonus(NORMAL) must have run for the banner to
            // appear.
            Share.BonusNpcData currentBonus = NormalNpcBonus;
            if(currentBonus == null )
            {
                GUI_TownB_Properties.Instance.hideBonusInfo();
                break;
            }
            else
            {
                TimeSpan remaintime = currentBonus.Period - Share.ShareTime.Now;
                TimeSpan forcedClosingTime = CommonData.NpcBonusTime;
                if (remaintime > forcedClosingTime)
                {
                    remaintime = forcedClosingTime;
                }

                if (remaintime <= TimeSpan.Zero)
                {//ボーナス時間終了
                    GUI_TownB_Properties.Instance.hideBonusInfo();
                    break;
                }
                else
                {
                    switch (currentBonus.KindOfBonus)
                    {
                        case Share.BONUS_TYPE.PRODUCTION_GRADE_RATE_UP:
                            {
                                GUI_TownB_Properties.Instance.showProductionGradeRateInfo((float) currentBonus.MagRate, remaintime);
                            }
                            break;
                        case Share.BONUS_TYPE.CUT_PLANT_TIME:
                            {
                                GUI_TownB_Properties.Instance.showCutPlantTime(currentBonus.CutOffTime, remaintime);
                            }
                            break;
                    }

                    yield return new WaitForSeconds(0.3f);
                }
            }
        }
    }
    #endregion

    /****************************************
     * 
     * Dummy Methods
     * 
     ***************************************/
    private Share.BonusNpcData GetDummyBonus(Share.BONUS_NPC_TYPE type)
    {
        // Types without a generator give null, which GetCurrentBonus leaves unstored.
        switch (type)
        {
            case Share.BONUS_NPC_TYPE.NORMAL:
                return GenDummyBonus();

            case Share.BONUS_NPC_TYPE.FAIRY:
                return GenDummyFairyBonus();

            case Share.BONUS_NPC_TYPE.PEDDLER:
                return GenDummyPeddlerBonus();

            default:
                return null;
        }
    }

    private Share.BonusNpcData GenDummyBonus()
    {
        Share.BonusNpcData data = null;

        // Starts NpcBonusTime from now and ends 6 hours from now.
        DateTime dtS = Share.ShareTime.Now.Add(CommonData.NpcBonusTime);
        DateTime dtE = Share.ShareTime.Now.AddHours(6.0);

        // Picks the bonus kind, then an amount from that kind's fixed list.
        int btype = ShareUtils.GetAny
        (new int[] {
            (int)(Share.BONUS_TYPE.GOLD), 
            (int)(Share.BONUS_TYPE.PRODUCTION_GRADE_RATE_UP),
            (int)(Share.BONUS_TYPE.CUT_PLANT_TIME)
        });
        Share.BONUS_STATUS status = Share.BONUS_STATUS.UNTAKEN;

        switch (btype)
        {
            case (int)Share.BONUS_TYPE.GOLD:
                {
                    int mon = ShareUtils.GetAny(new int[] { 500, 1000, 1500, 2000, 3000 });
                    data = new Share.BonusNpcData(Share.BONUS_TYPE.GOLD, mon, 0, dtS, dtE);
                }
                break;
            case (int)Share.BONUS_TYPE.PRODUCTION_GRADE_RATE_UP:
                {
                    double rate = ShareUtils.GetAny(new double[] { 1.1, 1.2, 1.3, 1.4, 1.5 });
                    data = new Share.BonusNpcData(status, Share.BONUS_TYPE.PRODUCTION_GRADE_RATE_UP, rate, dtS, dtE);
                }
                break;
            case (int)Share.BONUS_TYPE.CUT_PLANT_TIME:
                {
                    int cutTime = ShareUtils.GetAny(new int[] { 5, 10, 15, 20, 25 });
                    data = new Share.BonusNpcData(Share.BONUS_TYPE.CUT_PLANT_TIME, cutTime, 0, dtS, dtE);
                }
                break;
            default:
                break;
        }

        // Every generated entry ends UNTAKEN, whichever constructor built it.
        data.BonusStatus = status;

        return data;
    }

    private Share.BonusNpcData GenDummyFairyBonus()
    {
        Share.BonusNpcData data = null;

        // Starts 60 seconds from now and ends 6 hours from now; the amount is one of 100 to 500.
        DateTime dtS = Share.ShareTime.Now.AddSeconds(60);
        DateTime dtE = Share.ShareTime.Now.AddHours(6.0);

        int mon = ShareUtils.GetAny(new int[] { 100, 200, 300, 400, 500 });
        data = new Share.BonusNpcData(mon, dtS, dtE);
        return data;
    }

    private Share.BonusNpcData GenDummyPeddlerBonus()
    {
        Share.BonusNpcData data = null;

        DateTime dtS = Share.ShareTime.Now.AddMinutes(30);
        DateTime dtE = Share.ShareTime.Now.AddHours(6.0);

        int itemNo = 1;
        // 1 and 2 each appear twice in the list given to GetAny, 6 once.
        int num = ShareUtils.GetAny(new int[] { 1, 1, 2, 2, 2, 6 });
        int price = 20;

        Share.ItemMaterialParameterInformation info = ShareUtils.GetAny(ShareItemDB.Instance.GetEvolutionMaterialParamInfos());
        if (info != null)
        {
            itemNo = info.id;
            // Unit price by rarity: HN 20, R 50, SR 100; any other rarity keeps 20, as does a null
            // info with item 1.
            switch (info.rarity)
            {
                case Share.RARITY.HN:
                    price = 20;
                    break;
                case Share.RARITY.R:
                    price = 50;
                    break;
                case Share.RARITY.SR:
                    price = 100;
                    break;
            }
        }

        // Total price is unit price times count. For example, SR with count 6 gives 600.
        price *= num;

        data = new Share.BonusNpcData(itemNo, num, price, dtS, dtE);
        return data;
    }

    public void DevelopuSetup()
    {
        // Raises each character to Normal only from None, leaving any other state untouched.
        if (CityPeddler.NpcStatus == CityNpcBonus.NpcStat.None)
        {
            CityPeddler.NpcStatus = CityNpcBonus.NpcStat.Normal;
        }

        if (CityFairy.NpcStatus == CityNpcBonus.NpcStat.None)
        {
            CityFairy.NpcStatus = CityNpcBonus.NpcStat.Normal;
        }
    }
}
