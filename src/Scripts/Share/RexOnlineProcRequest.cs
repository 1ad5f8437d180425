using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Share;
using RS;
using RS.SelvaTec;
using evrovel;

public partial class RexOnlineProc : SingletonMonoBehaviour<RexOnlineProc>
{
    //! ログイン結果 (GameTitleが設定する)
    public static bool gb_bridge;
    public static bool gb_isSetUserName;
    public static string gp_userName;
    public static bool gb_isTurnGacha;
    public static int gb_shareTroopIdOnStart;
    public static bool gb_isSetHomeTown;
    public static bool gb_isSetLivingArea;
    public static bool gb_shareIsFirstLvup;

    //! ユーザー作成済み (ガチャを回している)
    public static bool isUserCreated { get { return gb_isTurnGacha; } }

    //! データ復旧済み (ユーザー初期化済み)
    public static bool isDataRestored { get { return gb_shareIsFirstLvup; } }

    //! ブリッジ登録 (データ引き継ぎ) のURL
    public static string m_SignUpURL { get { return User.getResponse(); } }

    //! キャンペーン (特典UI) を表示するか
    public static bool IsCampaignOpen { get { return Generic.Setting != null && Generic.Setting.ShowPrivilegeUI != 0; } }

    //! 特典UIの設定 (サーバーの設定ブロック)
    public static GenericSetting PrivilegeInfo { get { return Generic.Setting; } }

    //! お知らせを表示済みか
    public static bool IsShownInformation;

    //! 2回目以降の接続か
    public static bool ConnectedSecond;

    //! 名前が設定されていないコンテンツの名前
    public const string CATEGORY_TROPHY_NAME = "Rex";

    //! セール期間のテスト表示
    public static bool S_isSalePeriodTest;

    //! 最後の通信の結果
    public static SERVER_CODE osg_rcode = SERVER_CODE.OK;

    //! フレンドの新着数・申請数
    public static int NewFriendCount;
    public static int FriendRequestCount;

    //! クエストバトルを中断したか
    public static bool bQuitQuestBattle;

    //! PvPの対戦相手が見つからなかったか
    public static bool _HasNotHit;

    //! コンティニューに必要なジュエル数
    public static int ContinueJewel;

    //-------------------------------------------------------------------------
    /// <summary>
    /// サーバー通信 (エラーはダイアログを出し、通信できない・メンテナンスならやり直す)
    /// doProc には機能別コード (成功時は0) と SERVER_CODE を返す
    /// </summary>
    //-------------------------------------------------------------------------
    private static IEnumerator Request<T>(Action request, Action<int, SERVER_CODE> doProc, Action waiting = null) where T : class, new()
    {
        SERVER_CODE serverResult;
        int serverCode;

        while (true)
        {
            serverResult = SERVER_CODE.OK;
            serverCode = 0;

            // 同期リクエストを投げる
            while (busy)
            {
                yield return null;
            }
            busy = true;

            request();

            while (!ManagerBase<T>.isDone())
            {
                if (waiting != null)
                    waiting();
                yield return null;
            }
            busy = false;

            if (!IsServerError() &&
                !ManagerBase<T>.isError())
            {
                // サーバーエラー以外
                break;
            }

            // エラーなのでダイアログ表示してwebapiからやり直し
            if (IsServerResultError(out serverResult))
            {
                // サーバーから返ってきたエラー
                serverCode = (int)serverResult;
                serverResult = SERVER_CODE.PROC_ERROR;
            }
            else
            if (IsWebError())
            {
                // WEBエラー or 圏外or unknown
                serverCode      = (int)SERVER_CODE.CANT_CONNECTION;
                serverResult    = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                serverCode      = ManagerBase<T>.getErrorCode();
                serverResult    = SERVER_CODE.PROC_ERROR;
            }
            yield return Instance.StartCoroutine(ShareErrorDialog(serverCode, serverResult, 2));

            if ((serverCode == (int)SERVER_CODE.CANT_CONNECTION)   ||       // 通信できない　→　やり直し
                (serverCode == (int)SERVER_CODE.MAINTENANCE_ERROR) )        // メンテナンス　→　やり直し
            {
                continue;
            }
            else
            if (IsFatalError(serverCode))
            {
                yield break;
            }
            break;
        }

        doProc(serverCode, serverResult);
    }

    #region 共通
    //! 街に入るときに取り直す所持データ (chkGenericのセクション名)
    private const string GENERIC_ALL = "basic,jewel,pvp,friend,troops,guardian,crystal,weapon,weaponMaterial,evolutionMaterial,ticket,msg,helper,profile,info,loginBonus,feed,offenseParty,defenseParty,slot,setting";

    // chkGenericの結果を手元のデータにする (新着フラグは更新前になかったものに付く)
    private static void ApplyGeneric()
    {
        PreUpdateNewAll();

        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
        playerData.SetJewel(Generic.Jewel.castle_jewel);
        playerData.SetFriendPoint(Generic.Helper.FriendPt);
        playerData.SetMaxTroopsStoreNum(Generic.Slot.TroopsMax);
        playerData.SetMaxItemStoreNum(Generic.Slot.ItemMax);
        playerData.SetMaxGuardianStoreNum(Generic.Slot.GuardianMax);

        CastleData castleData = ShareFactoryDB.Instance.GetCastleData();
        castleData.UserName = Generic.Profile.UserName;
        castleData.Area = (AREA)Generic.Profile.LivingArea;
        castleData.Area2 = (AREA)Generic.Profile.HomeTownArea;

        List<TroopsData> troops = new List<TroopsData>();
        for (int i = 0; i < Generic.Troops.ListCnt; i++)
        {
            GenericTroopsListItem item = Generic.Troops.list(i);
            TroopsData data = SafeGetTroopsData(item.No);
            if (data == null)
                continue;
            data.Uid = GetRefIndex(item.UIdx, uIdxType.TROOPS);
            data.Level = item.Lvl;
            data.SkillLevel = item.SpAttackLvl;
            data.Exp = item.Exp;
            data.LimitExceedCount = item.LimitBreakCnt;
            data.IsLocked = item.IsProtect != 0;
            data.AcquisitionDate = UnixTimeToSystemDate(item.Date);
            if (item.WeaponNo != 0)
                data.EquipWeapon(item.WeaponNo);
            troops.Add(data);
        }
        ShareTroopsDB.inst.dataSets = troops.ToArray();

        ShareDefenseDB defenseDB = ShareDefenseDB.ins;
        GuardianData[] oldGuardians = defenseDB.GetGuardianDataSet() ?? new GuardianData[0];
        List<GuardianData> guardians = new List<GuardianData>();
        for (int i = 0; i < Generic.Guardian.ListCnt; i++)
        {
            GenericGuardianListItem item = Generic.Guardian.list(i);
            GuardianInformation info = defenseDB.GetGuardianInfoByNo(item.No);
            if (info == null)
                continue;
            int uid = GetRefIndex(item.UIdx, uIdxType.GUARDIAN);
            int[] skills = new int[item.SkillListCnt];
            for (int j = 0; j < skills.Length; j++)
            {
                skills[j] = item.skillList(j).SkillNo;
            }
            // 補正値はサーバーが持たないので、手元にある守護者のものを引き継ぐ
            GuardianData old = Array.Find(oldGuardians, a => a != null && a.UniqNo == uid);
            GuardianParameterInformation param = new GuardianParameterInformation(info.element, item.Hp, item.Attack, (float)item.Speed, info.personarity, false, skills,
                                                                                  old != null ? old.ParamInfo.Adjustment : GuardianAdjustmentInformation.NewRand(), info.guardianType);
            GuardianData data = new GuardianData(uid, item.No, param);
            data.IsLocked = item.IsProtect != 0;
            guardians.Add(data);
        }
        defenseDB.guardianDataSet = guardians.ToArray();

        ShareItemDB itemDB = ShareItemDB.Instance;
        List<CrystalParameterInformation> crystals = new List<CrystalParameterInformation>();
        for (int i = 0; i < Generic.Crystal.ListCnt; i++)
        {
            GenericCrystalListItem item = Generic.Crystal.list(i);
            crystals.Add(itemDB.CreateNewCrystalStoreInfo(GetRefIndex(item.UIdx, uIdxType.ITEM), item.No, item.Lvl));
        }
        itemDB.CrystalList = crystals;
        List<ItemStoreData> weapons = new List<ItemStoreData>();
        for (int i = 0; i < Generic.Weapon.ListCnt; i++)
        {
            weapons.Add(new ItemStoreData(Generic.Weapon.list(i).No, Generic.Weapon.list(i).Cnt, ITEM_TYPE.WEAPON));
        }
        itemDB.WeaponStoreList = weapons;
        List<ItemStoreData> weaponMaterials = new List<ItemStoreData>();
        for (int i = 0; i < Generic.WeaponMaterial.ListCnt; i++)
        {
            weaponMaterials.Add(new ItemStoreData(Generic.WeaponMaterial.list(i).No, Generic.WeaponMaterial.list(i).Cnt, ITEM_TYPE.WEAPON_MATERIAL));
        }
        itemDB.WeaponMaterialStoreList = weaponMaterials;
        List<ItemStoreData> evolutionMaterials = new List<ItemStoreData>();
        for (int i = 0; i < Generic.EvolutionMaterial.ListCnt; i++)
        {
            evolutionMaterials.Add(new ItemStoreData(Generic.EvolutionMaterial.list(i).No, Generic.EvolutionMaterial.list(i).Cnt, ITEM_TYPE.EVOLUTION_MATERIAL));
        }
        itemDB.EvolutionMaterialStoreList = evolutionMaterials;

        unReadMessageNum = Generic.Message.NotReadMessageCnt;
        PostUpdateNewAll();
        UpdateTownCountProperties();
    }
    #endregion

    #region ダウンロード
    // リソースリストの取得
    public static IEnumerator Download_Start(Action<SERVER_CODE> doProc)
    {
        yield return Instance.StartCoroutine(Request<RS.Resource>(() => RS.Resource.getResList(Instance), (code, result) => doProc(result)));
    }

    // リソースのダウンロード (MD5の合わないファイルを取り直す)
    public static IEnumerator Download_Data(string[] groupNames, Action<float> progress, Action<SERVER_CODE> doProc)
    {
        SERVER_CODE serverResult = SERVER_CODE.PROC_ERROR;
        Action waiting = () => {
            if (progress != null && RS.Resource.ResourceFileList.Count > 0)
                progress(Mathf.Min(1f, (float)RS.Resource.HumanDownloaded));
        };
        yield return Instance.StartCoroutine(Request<RS.Resource>(() => RS.Resource.getResourceDownload(Instance, groupNames), (code, result) => serverResult = result, waiting));

        if (serverResult == SERVER_CODE.OK)
        {
            // 取得したリソースのバージョンを保存
            Save.setResVer(RS.Resource.ResVersion);
            WebAPI._ResVer = RS.Resource.ResVersion;
            if (progress != null)
                progress(1f);
        }
        doProc(serverResult);
    }
    #endregion

    #region チュートリアル
    // 本拠地の設定
    public static IEnumerator Tutorial_SetHomeArea(int areaNo, Action<SERVER_TITLE_CODE, SERVER_CODE> doProc)
    {
        yield return Instance.StartCoroutine(Request<User>(() => User.setHomeTown(Instance, areaNo), (code, result) => {
            if (code == 0)
                gb_isSetHomeTown = true;
            if (doProc != null)
                doProc((SERVER_TITLE_CODE)code, result);
        }));
    }

    // 活動地域の設定
    public static IEnumerator Tutorial_SetLivingArea(int areaNo, Action<SERVER_TITLE_CODE, SERVER_CODE> doProc)
    {
        yield return Instance.StartCoroutine(Request<User>(() => User.setlivingArea(Instance, areaNo), (code, result) => {
            if (code == 0)
                gb_isSetLivingArea = true;
            if (doProc != null)
                doProc((SERVER_TITLE_CODE)code, result);
        }));
    }

    // ユーザーの初期化
    public static IEnumerator Title_MakeUserInit(Action<SERVER_TITLE_CODE, SERVER_CODE> doProc)
    {
        yield return Instance.StartCoroutine(Request<User>(() => User.makeUserInit(Instance), (code, result) => {
            if (doProc != null)
                doProc((SERVER_TITLE_CODE)code, result);
        }));
    }

    // チュートリアルの進行を送る
    public static IEnumerator Title_SendTutorialCheckPoint(int tutorialID, Action<SERVER_CODE> doProc)
    {
        yield return Instance.StartCoroutine(Request<User>(() => User.setTutorialStep(Instance, tutorialID), (code, result) => {
            if (doProc != null)
                doProc(result);
        }));
    }
    #endregion

    #region 施設
    // 兵舎レベルアップ開始
    public static IEnumerator Factory_StartLevelUpBarracks(Action<SERVER_BARRACKS_CODE, SERVER_CODE> callback)
    {
        int serverCode = 0;
        SERVER_CODE serverResult = SERVER_CODE.OK;
        yield return Instance.StartCoroutine(Request<Barracks>(() => Barracks.startLvlUp(Instance), (code, result) => { serverCode = code; serverResult = result; }));
        if (serverCode == 0)
        {
            SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
            BarracksData barracksData = ShareFactoryDB.Instance.GetBarracksData();

            // コスト分のゴールドを減らす
            playerData.SetGold(playerData.gold - barracksData.LevelUpCost);
            barracksData.StartLevelUp(RexOnlineProc.UnixTimeToSystemDate(Barracks.getLevelUpTime()) - barracksData.NecessareyLevelUpTime);
            ShareFactoryDB.Instance.NotifyStartBarracksLevelUp();

            // ローカル通知追加
            var localNotificationID = Notification.setLocalNotification(Barracks.getLevelUpTime() * 1000L,
                                                                    "無限∞ナイツ",
                                                                    "兵舎のレベルアップが完了しました！",
                                                                    "兵舎のレベルアップが完了しました！");
            Save.setKV("BarrackLevelup", localNotificationID);
        }
        callback((SERVER_BARRACKS_CODE)serverCode, serverResult);
    }

    // プロフィール (名前・活動地域・本拠地) の更新
    public static IEnumerator Factory_UpdateCastleData(string name, AREA area, AREA area2, Action<SERVER_TITLE_CODE, SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<User>(() => User.setProfile(Instance, name, (int)area2, (int)area), (code, result) => {
            if (code == 0)
            {
                CastleData castleData = ShareFactoryDB.Instance.GetCastleData();
                castleData.UserName = name;
                castleData.Area = area;
                castleData.Area2 = area2;
            }
            callback((SERVER_TITLE_CODE)code, result);
        }));
    }

    // 街の新着数を表示に反映する
    public static void UpdateTownCountProperties()
    {
        CityMain city = UnityEngine.Object.FindObjectOfType<CityMain>();
        if (city == null || city.GUI_Town == null)
        {
            return;
        }
        ShareFlagDB flagDB = ShareFlagDB.instance;
        GUI_FactoryProperties factoryProperty = city.GUI_Town.factoryProperties;
        factoryProperty.barracks.level = flagDB.GetTroopsNewCount() + flagDB.GetWeaponNewCount();
        factoryProperty.plant.level = flagDB.GetGuardianNewCount() + flagDB.GetCrystalNewCount() + flagDB.GetWeaponMaterialNewCount() + flagDB.GetEvolutionMaterialNewCount();
    }
    #endregion

    #region 新着フラグ
    // 更新前 (PreUpdateNewFlags) になかったものを新着にする
    private static void PostUpdateNewFlags(int flagNum)
    {
        ShareFlagDB flagDB = ShareFlagDB.instance;
        switch (flagNum)
        {
        case 0:
            foreach (TroopsData data in ShareTroopsDB.inst.GetDataSet())
            {
                if (!troopsUIdxList.Contains(GetuIdx(data.Uid, uIdxType.TROOPS)))
                    flagDB.AddNewTroopsData(data.Uid);
            }
            break;
        case 1:
            foreach (GuardianData data in ShareDefenseDB.ins.GetGuardianDataSet())
            {
                if (!guardianUIdxList.Contains(GetuIdx(data.UniqNo, uIdxType.GUARDIAN)))
                    flagDB.AddNewGuardianData(data.UniqNo);
            }
            break;
        case 2:
            foreach (KeyValuePair<long, int> item in deviItemList)
            {
                if (!itemUIdxList.Contains(item.Key))
                    flagDB.AddNewCrystalUid(item.Value);
            }
            break;
        case 3:
            foreach (ItemStoreData data in ShareItemDB.Instance.GetWeaponStoreList())
            {
                if (!weaponStoreDataList.Exists(a => a.no == data.no))
                    flagDB.AddNewWeaponNo(data.no);
            }
            break;
        case 4:
            foreach (ItemStoreData data in ShareItemDB.Instance.GetWeaponMaterialStoreList())
            {
                if (!dby.Exists(a => a.no == data.no))
                    flagDB.AddNewWeaponMaterialNo(data.no);
            }
            break;
        case 5:
            foreach (ItemStoreData data in ShareItemDB.Instance.GetEvolutionMaterialStoreList())
            {
                if (!dbz.Exists(a => a.no == data.no))
                    flagDB.AddNewEvolutionMaterialNo(data.no);
            }
            break;
        }
    }
    #endregion

    #region 生産
    // 武器の生産
    public static IEnumerator Product_ProduceWeapon(int recipeNo, Action<WeaponParameterInformation, SUCCESS_GRADE, SERVER_BARRACKS_CODE, SERVER_CODE> callback)
    {
        int serverCode = 0;
        SERVER_CODE serverResult = SERVER_CODE.OK;
        yield return Instance.StartCoroutine(Request<Barracks>(() => Barracks.genWeapon(Instance, recipeNo), (code, result) => { serverCode = code; serverResult = result; }));
        if (serverCode != 0)
        {
            callback(null, SUCCESS_GRADE.NORMAL, (SERVER_BARRACKS_CODE)serverCode, serverResult);
            yield break;
        }

        // 素材を使う
        GenWeaponResult genResult = Barracks.getGenWeaponResult();
        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
        ShareItemDB.Instance.useWeaponMaterialOfRecipe(recipeNo);

        callback(ShareItemDB.Instance.GetWeaponParamInfoByNo(genResult.weaponNo), (SUCCESS_GRADE)genResult.successType, SERVER_BARRACKS_CODE.OK, serverResult);
    }

    // 錬成した武具素材の受け取り
    public static IEnumerator Product_GetProductedWeaponMaterials(Action<Pair<int, int>[], SERVER_PLANT_CODE, SERVER_CODE> callback)
    {
        int serverCode = 0;
        SERVER_CODE serverResult = SERVER_CODE.OK;
        yield return Instance.StartCoroutine(Request<Plant>(() => Plant.getWeaponMaterialInfo(Instance), (code, result) => { serverCode = code; serverResult = result; }));
        if (serverCode != 0)
        {
            callback(null, (SERVER_PLANT_CODE)serverCode, serverResult);
            yield break;
        }

        WeaponMaterialInfo info = Plant.getWeaponMaterialInfoResult();
        Pair<int, int>[] materials = new Pair<int, int>[info.listCnt];
        for (int i = 0; i < info.listCnt; i++)
        {
            materials[i] = Pair.New(info.list(i).weaponMaterialNo, info.list(i).cnt);
        }
        callback(materials, SERVER_PLANT_CODE.OK, serverResult);
    }
    #endregion

    #region フレンド
    // 返ってきたリストをフレンド情報にする (項目はヘルパーリストと同じ)
    private static FriendData[] ToFriendDatas(string key, bool isConfirm)
    {
        List<object> list = WebAPI.getResponseKeyList(key);
        List<FriendData> datas = new List<FriendData>();
        if (list != null)
        {
            foreach (object item in list)
            {
                HelperListItem friend = new HelperListItem(item as Dictionary<string, object>);
                datas.Add(new FriendData(friend.publicUserId, friend.userName, friend.nationRank, UnixTimeToSystemDate(friend.lastPlayDate),
                                         friend.troopsNo, friend.troopsLvl, friend.limitBreakCnt, 0, isConfirm, friend.troopsWeaponNo));
            }
        }
        return datas.ToArray();
    }

    // フレンド一覧と申請一覧の取得
    public static IEnumerator Friend_GetFriendInfo(Action<FriendData[], FriendData[], SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.getFriendList(Instance), (code, result) => {
            if (code != 0)
            {
                callback(null, null, result);
                return;
            }
            FriendData[] friends = ToFriendDatas("friendList", true);
            FriendData[] requests = ToFriendDatas("requestList", false);
            dbo = new List<int>(Array.ConvertAll(friends, a => a.FriendCode));
            FriendRequestCount = requests.Length;
            callback(friends, requests, result);
        }));
    }

    // フレンドの削除
    public static IEnumerator Friend_DeleteFriend(FriendData data, Action<SERVER_FRIEND_CODE, SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.deleteFriend(Instance, data.FriendCode), (code, result) => {
            if (code == 0)
                dbo.Remove(data.FriendCode);
            callback((SERVER_FRIEND_CODE)code, result);
        }));
    }

    // フレンド申請の承認
    public static IEnumerator Friend_AcceptFriend(FriendData data, Action<SERVER_FRIEND_CODE, SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.acceptFriend(Instance, data.FriendCode), (code, result) => {
            if (code == 0)
                dbo.Add(data.FriendCode);
            callback((SERVER_FRIEND_CODE)code, result);
        }));
    }

    // フレンド申請の拒否
    public static IEnumerator Friend_RejectFriend(FriendData[] datas, Action<SERVER_FRIEND_CODE, SERVER_CODE> callback)
    {
        List<int> ids = new List<int>(Array.ConvertAll(datas, a => a.FriendCode));
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.rejectFriend(Instance, ids), (code, result) => callback((SERVER_FRIEND_CODE)code, result)));
    }

    // フレンドの検索
    public static IEnumerator Friend_SearchFriend(int friendCode, Action<FriendData, SERVER_FRIEND_CODE, SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.searchFriend(Instance, friendCode), (code, result) => {
            FriendData[] found = (code == 0) ? ToFriendDatas("friendList", false) : new FriendData[0];
            callback(found.Length > 0 ? found[0] : null, (SERVER_FRIEND_CODE)code, result);
        }));
    }

    // フレンドの申請
    public static IEnumerator Friend_ApplyFriend(int friendCode, Action<SERVER_FRIEND_CODE, SERVER_CODE> callback, bool isHelper)
    {
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.applyFriend(Instance, friendCode), (code, result) => callback((SERVER_FRIEND_CODE)code, result)));
    }

    // フレンドのステータス (新着を確認済み) を設定
    public static IEnumerator Friend_SetStatusFriend(Action<SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.setStatusFriend(Instance, 0), (code, result) => {
            if (code == 0)
                NewFriendCount = 0;
            callback(result);
        }));
    }
    #endregion

    #region ロック
    // 部隊のロック (サーバーのprotectはロックを切り替える)
    public static IEnumerator Troops_LockTroops(int uid, bool isLock, Action<bool, SERVER_CODE> callback)
    {
        TroopsData troopsData = ShareTroopsDB.inst.GetTroopsDataByUid(uid);
        if (troopsData == null || troopsData.IsLocked == isLock)
        {
            callback(troopsData != null && troopsData.IsLocked, troopsData == null ? SERVER_CODE.OTHER : SERVER_CODE.OK);
            yield break;
        }
        SERVER_CODE serverResult = SERVER_CODE.OK;
        yield return Instance.StartCoroutine(Request<Protect>(() => Protect.toggle(Instance, (int)uIdxType.TROOPS, GetuIdx(uid, uIdxType.TROOPS)), (code, result) => serverResult = result));
        if (serverResult == SERVER_CODE.OK)
            troopsData.IsLocked = isLock;
        callback(troopsData.IsLocked, serverResult);
    }

    // 守護者のロック
    public static IEnumerator Defense_LockGuardian(int uid, bool isLock, Action<bool, SERVER_CODE> callback)
    {
        GuardianData data = ShareDefenseDB.ins.GetGuardianDataByUid(uid);
        if (data == null || data.IsLocked == isLock)
        {
            callback(data != null && data.IsLocked, data == null ? SERVER_CODE.OTHER : SERVER_CODE.OK);
            yield break;
        }
        SERVER_CODE serverResult = SERVER_CODE.OK;
        yield return Instance.StartCoroutine(Request<Protect>(() => Protect.toggle(Instance, (int)uIdxType.GUARDIAN, GetuIdx(uid, uIdxType.GUARDIAN)), (code, result) => serverResult = result));
        if (serverResult == SERVER_CODE.OK)
            data.IsLocked = isLock;
        callback(data.IsLocked, serverResult);
    }
    #endregion

    #region クエスト・バトル
    // 受け取ったクエスト一覧をステージの状態とクエストボーナスにする
    private static void ApplyQuestList(QuestList list)
    {
        Dictionary<int, int> stageStatus = new Dictionary<int, int>();
        List<QuestBonusData> bonusList = new List<QuestBonusData>();
        QUEST_TYPE[] questTypes = { QUEST_TYPE.NORMAL, QUEST_TYPE.TECHNICAL, QUEST_TYPE.SPECIAL };
        int[] questCounts = { list.normalQuestListCnt, list.technicalQuestListCnt, list.specialQuestListCnt };
        for (int t = 0; t < questTypes.Length; t++)
        {
            for (int i = 0; i < questCounts[t]; i++)
            {
                QuestListItem quest = (t == 0) ? list.normalQuestList(i) : (t == 1) ? list.technicalQuestList(i) : list.specialQuestList(i);
                for (int j = 0; j < quest.stageListCnt; j++)
                {
                    QuestStageListItem stage = quest.stageList(j);
                    // クリア済み:2 新規:0 挑戦中:1
                    stageStatus[stage.stageNo] = (stage.isClear != 0) ? 2 : (stage.isNew != 0) ? 0 : 1;
                }
                // スペシャルクエストは期限をボーナスの期限として持つ
                if (quest.isBonus != 0 || questTypes[t] == QUEST_TYPE.SPECIAL)
                {
                    QUEST_BONUS_TYPE bonusType = (quest.isBonus != 0) ? (QUEST_BONUS_TYPE)quest.bonusType : QUEST_BONUS_TYPE.NONE;
                    long endDate = (questTypes[t] == QUEST_TYPE.SPECIAL) ? quest.questEndDate : quest.bonusEndDate;
                    bonusList.Add(new QuestBonusData(questTypes[t], quest.questNo, bonusType, (float)quest.bonusRate, UnixTimeToSystemDate(endDate)));
                }
            }
        }
        ShareQuestDB questDB = ShareQuestDB.Instance;
        questDB.UpdateStageDataSetByQuestListResult(stageStatus);
        questDB.UpdateQuestBonusDataSet(bonusList.ToArray());
        questDB.UpdateWorldMapData(null);
    }

    // 受け取ったヘルパー一覧を援軍データにする
    private static HelperTroopsData[] ToHelperTroopsDatas(HelperList list)
    {
        HelperTroopsData[] helpers = new HelperTroopsData[list.helperListCnt];
        for (int i = 0; i < helpers.Length; i++)
        {
            HelperListItem helper = list.helperList(i);
            helpers[i] = new HelperTroopsData(helper.publicUserId, (int)helper.uTroopsIdx, helper.troopsNo, helper.troopsLvl,
                                              helper.limitBreakCnt, helper.troopsSpSkillLvl, helper.troopsWeaponNo, helper.troopsWeaponNo != 0, helper.userName,
                                              helper.nationRank, helper.friendPt, UnixTimeToSystemDate(helper.lastPlayDate));
        }
        return helpers;
    }

    // クエスト一覧の取得
    public static IEnumerator Battle_GetQuestInfo(Action<WorldMapData, SERVER_CODE> onResult)
    {
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.getQuestList(Instance), (code, result) => {
            if (code == 0)
                ApplyQuestList(Battle.getQuestListResult());
            onResult(code == 0 ? ShareQuestDB.Instance.WorldMapData : null, result);
        }));
    }

    // 援軍の取得
    public static IEnumerator Battle_GetHelperInfo(Action<HelperTroopsData[], SERVER_CODE> onResult)
    {
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.getHelperList(Instance), (code, result) => {
            onResult(code == 0 ? ToHelperTroopsDatas(Battle.getHelperListResult()) : null, result);
        }));
    }

    // ワールドマップを更新してから援軍を取得
    public static IEnumerator Quest_UpdateWorldMapInfoAndGetHelperInfo(Action<HelperTroopsData[], SERVER_CODE> onResult)
    {
        SERVER_CODE questResult = SERVER_CODE.OK;
        yield return Instance.StartCoroutine(Battle_GetQuestInfo((data, result) => questResult = result));
        if (questResult != SERVER_CODE.OK)
        {
            onResult(null, questResult);
            yield break;
        }
        yield return Instance.StartCoroutine(Battle_GetHelperInfo(onResult));
    }

    // クエスト戦闘の開始 (選択中のステージ・メインパーティー・援軍で始める)
    public static IEnumerator Battle_StartBattle(Action<SERVER_BATTLE_CODE, SERVER_CODE, Action<SERVER_BATTLE_CODE, SERVER_CODE>> doProc, Action<SERVER_BATTLE_CODE, SERVER_CODE> callback)
    {
        GameDataHolder gd = GameDataHolder.Instance;
        HelperTroopsData helper = gd.SelectedFriend;
        int partyNo = Generic.OffenseParty.MainPartyNo;
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.startBattle(Instance, (int)gd.QuestType, gd.QuestNo, gd.SelectedStageIndex, partyNo,
            helper != null ? helper.HelperUid : 0, helper != null ? helper.HelperKey : 0L, helper != null ? helper.Assist : 0, helper != null ? helper.AssistLv : 0,
            helper != null ? helper.AssistSkillLv : 0, helper != null ? helper.HelperWeaponNo : 0, helper != null ? helper.AssistRevNum : 0), (code, result) => {
            if (code == 0)
            {
                // ドロップするアイテムを記録する
                DropItemList drops = Battle.getStartBattleResult();
                for (int i = 0; i < drops.dropItemListCnt; i++)
                {
                    DropItemListItem drop = drops.dropItemList(i);
                    gd.AddDropItemDataList(new DropItemData(drop.wave, drop.unitType, drop.dropType, drop.dropValue1, drop.dropValue2));
                }
                ContinueJewel = drops.continueJewel;
            }
            doProc((SERVER_BATTLE_CODE)code, result, callback);
        }));
    }

    // クエスト戦闘の終了
    public static IEnumerator Battle_EndBattle(SwipeBattle.BattleEndParam param, Action<SwipeBattle.BattleEndResult, SERVER_BATTLE_CODE, SERVER_CODE> callback)
    {
        HelperTroopsData helper = GameDataHolder.Instance.SelectedFriend;
        List<TroopsListItem> troopsList = new List<TroopsListItem>();
        List<TroopsConsumePopulationListItem> consumeList = new List<TroopsConsumePopulationListItem>();
        long consumePopulation = 0;
        foreach (SwipeBattle.TroopsResult troops in param.troops)
        {
            TroopsData data = (troops != null) ? ShareTroopsDB.inst.GetTroopsDataByUid(troops.trpId) : null;
            if (data == null)
                continue;
            long uIdx = GetuIdx(data.Uid, uIdxType.TROOPS);
            troopsList.Add(new TroopsListItem(uIdx, data.No, data.Level, data.SkillLevel, data.TownWeaponNo, data.LimitExceedCount));
            consumeList.Add(new TroopsConsumePopulationListItem(uIdx, troops.unitCost));
            consumePopulation += troops.unitCost;
        }
        List<WavePlayDataListItem> waveList = new List<WavePlayDataListItem>();
        for (int i = 0; i < param.fWaveCharaHp.Length && param.fWaveCharaHp[i].fm_time > 0; i++)
        {
            waveList.Add(new WavePlayDataListItem(i + 1, param.fWaveCharaHp[i].fm_time, 0, 0, param.fWaveCharaHp[i].fm_castle_gauge, consumeList));
        }
        EndBattleParam endParam = new EndBattleParam(consumePopulation, 0, param.fm_clear_time, param.fm_result,
            helper != null ? helper.HelperUid : 0, helper != null ? helper.HelperKey : 0L, helper != null ? helper.Assist : 0, helper != null ? helper.AssistLv : 0,
            helper != null ? helper.AssistSkillLv : 0, helper != null ? helper.HelperWeaponNo : 0, helper != null ? helper.AssistRevNum : 0, waveList, troopsList);

        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.endBattle(Instance, endParam), (code, result) => {
            if (code != 0)
            {
                callback(null, (SERVER_BATTLE_CODE)code, result);
                return;
            }
            // 獲得したゴールドと経験値を反映する
            BattleResult battleResult = Battle.getEndBattleResult();
            SharePlayerDB.instance.GetPlayerData().SetGold(battleResult.goldTotal);
            for (int i = 0; i < battleResult.troopsListCnt; i++)
            {
                BattleTroopsResultListItem item = battleResult.troopsList(i);
                TroopsData data = ShareTroopsDB.inst.GetTroopsDataByUid(GetRefIndex(item.uTroopsIdx, uIdxType.TROOPS));
                if (data == null)
                    continue;
                data.Exp = item.expTotal;
                data.Level = item.lvl;
            }
            callback(new SwipeBattle.BattleEndResult(), SERVER_BATTLE_CODE.OK, result);
        }));
    }

    // コンティニュー (ジュエルを使う)
    public static IEnumerator Battle_ContinueBattle(int continueNum, Action<bool> callback)
    {
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.continueBattle(Instance, continueNum), (code, result) => {
            if (code == 0)
                SharePlayerDB.instance.GetPlayerData().SetJewel(Battle.getContinueBattleResult().jewel);
            callback(code == 0);
        }));
    }

    // 戦術の購入 (ジュエルを使う)
    public static IEnumerator Battle_BuyStrategy(int kind, Action<bool> callback)
    {
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.buyStrategy(Instance, kind, kind), (code, result) => {
            if (code == 0)
                SharePlayerDB.instance.GetPlayerData().SetJewel(WebAPI.getResponseKeyInt("jewel"));
            callback(code == 0);
        }));
    }
    #endregion

    #region 対人戦
    //! 最後にマッチングした対戦
    private static MachtPvPPlayer lastMatchPvpPlayer;

    // マッチングの結果を防衛チームにする
    private static void MatchPvpPlayerResult(int code, SERVER_CODE result, Action<VersusDefenseTeamData, SERVER_BATTLE_CODE, SERVER_CODE> callback)
    {
        if (code != 0)
        {
            _HasNotHit = (code == (int)SERVER_BATTLE_CODE.MATCH_PVP_NONE);
            callback(null, (SERVER_BATTLE_CODE)code, result);
            return;
        }
        lastMatchPvpPlayer = Battle.getMatchPvpPlayerResult();
        VersusDefenseTeamData team = new VersusDefenseTeamData(lastMatchPvpPlayer.pvpId, lastMatchPvpPlayer.userName, lastMatchPvpPlayer.rank, lastMatchPvpPlayer.defenseLvl);
        callback(team, SERVER_BATTLE_CODE.OK, result);
    }

    // 対戦相手のマッチング
    public static IEnumerator PvP_Matching(Action<VersusDefenseTeamData, SERVER_BATTLE_CODE, SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.matchPvpPlayer(Instance), (code, result) => MatchPvpPlayerResult(code, result, callback)));
    }

    // 対戦相手を変える (前の対戦の次の相手)
    public static void GetPvPMatchingData(Action<VersusDefenseTeamData, SERVER_BATTLE_CODE, SERVER_CODE> callback)
    {
        if (lastMatchPvpPlayer == null)
        {
            Instance.StartCoroutine(PvP_Matching(callback));
            return;
        }
        long pvpId = lastMatchPvpPlayer.pvpId;
        Instance.StartCoroutine(Request<Battle>(() => Battle.matchPvpPlayerNext(Instance, pvpId), (code, result) => MatchPvpPlayerResult(code, result, callback)));
    }

    // 対人戦の受け付け (ON/OFF)
    public static IEnumerator PvP_SetPvpStatus(PVP_TYPE type, Action<SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.setPvpStatus(Instance, (int)type), (code, result) => callback(result)));
    }
    #endregion

    #region 錬成
    // 錬成した守護者の受け取り
    public static IEnumerator Product_GetProductedGuardian(Action<GuardianData, SERVER_PLANT_CODE, SERVER_CODE> callback)
    {
        int serverCode = 0;
        SERVER_CODE serverResult = SERVER_CODE.OK;
        yield return Instance.StartCoroutine(Request<Plant>(() => Plant.getGuardianInfo(Instance), (code, result) => { serverCode = code; serverResult = result; }));
        if (serverCode != 0)
        {
            callback(null, (SERVER_PLANT_CODE)serverCode, serverResult);
            yield break;
        }

        GuardianInfo info = Plant.getGuardianInfoResult();
        GuardianInformation guardianInfo = ShareDefenseDB.ins.GetGuardianInfoByNo(info.bossNo);
        int[] skills = new int[info.skillListCnt];
        for (int i = 0; i < skills.Length; i++)
        {
            skills[i] = info.skillList(i).skillNo;
        }
        GuardianParameterInformation param = new GuardianParameterInformation(guardianInfo.element, info.hp, info.attack, (float)info.speed,
                                                                              guardianInfo.personarity, false, skills, GuardianAdjustmentInformation.NewRand(), guardianInfo.guardianType);
        callback(new GuardianData(0, info.bossNo, param), SERVER_PLANT_CODE.OK, serverResult);
    }
    #endregion
}
