/*
 * Runs the game's server calls as coroutines built on Request<T>. Request<T> puts calls one at a
 * time through the shared busy flag, polls the manager type T until it finishes, shows error
 * dialogs, and retries lost connections and maintenance. Each public method starts a request and
 * then, in its callback or after the yield, turns the manager's result objects into the local
 * Share databases (player, troops, guardians, items, quests, friends, PvP). It then reports a
 * feature code plus a SERVER_CODE to its caller. ApplyGeneric rebuilds all owned data from the
 * generic data block, bracketed by a new-flag snapshot before and a diff after. Static fields hold
 * login state and the last PvP match, which the later PvP calls read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Share;
using RS;
using RS.SelvaTec;
using evrovel;

public partial class RexOnlineProc : SingletonMonoBehaviour<RexOnlineProc>
{
    //! ログイン結果 (GameTitleが設定する)
    public static bool gb_bridge;
    /// <summary>
    /// Set by Tutorial_SetUserName from whether setName returned code 0; gp_userName then holds the
    /// accepted name.
    /// </summary>
    public static bool gb_isSetUserName;
    public static string gp_userName;
    public static bool gb_isTurnGacha;
    public static int gb_shareTroopIdOnStart;
    /// <summary>
    /// Set to true once setHomeTown succeeds, and gb_isSetLivingArea likewise for setlivingArea.
    /// Neither flag is reset in this class.
    /// </summary>
    public static bool gb_isSetHomeTown;
    public static bool gb_isSetLivingArea;
    /// <summary>
    /// isDataRestored reads this flag.
    /// </summary>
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

    //! 最後の通信の結果
    public static SERVER_CODE osg_rcode = SERVER_CODE.OK;

    //! フレンドの新着数・申請数
    public static int NewFriendCount;
    /// <summary>
    /// Overwritten with the pending request count on each successful Friend_GetFriendInfo.
    /// </summary>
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
    /// reported : 呼んだ画面が機能別コードを自ら知らせる (ダイアログは出さずに画面へ渡す)
    /// </summary>
    //-------------------------------------------------------------------------
    private static IEnumerator Request<T>(Action request, Action<int, SERVER_CODE> doProc, Action waiting = null, bool reported = false) where T : class, new()
    {
        // Both values are reset at the top of every pass, so a retry after a lost connection
        // starts again from OK and 0.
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
            // busy is one shared static flag, so only one request runs at a time. A second caller
            // waits frame by frame in the loop above until the first clears it after isDone.
            busy = true;

            // request() only starts the call. The outcome is read from ManagerBase<T> once isDone
            // reports completion, and waiting runs once per frame in the meantime; Download_Data
            // uses it for progress.
            request();

            while (!ManagerBase<T>.isDone())
            {
                if (waiting != null)
                    waiting();
                yield return null;
            }
            // busy is cleared before any error dialog, so other requests may start while the
            // dialog is shown.
            busy = false;

            // With neither error check set, the loop exits with OK and 0, and doProc receives (0,
            // OK).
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
                // The server's own result value becomes the feature code and PROC_ERROR becomes
                // the result. For example, a maintenance result leaves serverCode at
                // MAINTENANCE_ERROR, which the retry check below matches.
                serverResult = SERVER_CODE.PROC_ERROR;
            }
            else
            if (IsWebError())
            {
                // WEBエラー or 圏外or unknown
                serverCode      = (int)SERVER_CODE.CANT_CONNECTION;
                // Both values carry CANT_CONNECTION, which the retry check below matches after the
                // dialog.
                serverResult    = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                serverCode      = ManagerBase<T>.getErrorCode();
                serverResult    = SERVER_CODE.PROC_ERROR;
                // With reported set, or for MATCH_PVP_NONE, a non-fatal feature code skips the
                // dialog and goes straight to doProc so the calling screen can show it. Fatal
                // codes still get the dialog.
                if ((reported || serverCode == (int)SERVER_BATTLE_CODE.MATCH_PVP_NONE) && !IsFatalError(serverCode))   // 対戦相手なしは街が知らせる
                    break;
            }
            // The dialog coroutine runs on the singleton, and this loop waits for it to close
            // before deciding whether to retry.
            yield return Instance.StartCoroutine(ShareErrorDialog(serverCode, serverResult, 2));

            // After the dialog, these two codes loop back and reissue request(). The caller hears
            // back only once the call gets through or fails in another way.
            if ((serverCode == (int)SERVER_CODE.CANT_CONNECTION)   ||       // 通信できない　→　やり直し
                (serverCode == (int)SERVER_CODE.MAINTENANCE_ERROR) )        // メンテナンス　→　やり直し
            {
                continue;
            }
            else
            if (IsFatalError(serverCode))
            {
                // A fatal code reaches doProc here and the coroutine ends, passing the same pair
                // the final call would.
                doProc(serverCode, serverResult);
                yield break;
            }
            break;
        }

        // On each exit from the loop doProc runs once, on the frame the loop ends.
        doProc(serverCode, serverResult);
    }

    #region 共通
    //! 街に入るときに取り直す所持データ (chkGenericのセクション名)
    private const string GENERIC_ALL = "basic,jewel,pvp,friend,troops,guardian,crystal,weapon,weaponMaterial,evolutionMaterial,ticket,msg,helper,profile,info,loginBonus,feed,offenseParty,defenseParty,slot,setting";

    // chkGenericの結果を手元のデータにする (新着フラグは更新前になかったものに付く。手元にまだ何もなければ付けない)
    private static void ApplyGeneric()
    {
        // The pre-update snapshot is taken only when troop and guardian data both exist locally,
        // so the first load after login marks nothing as new. PostUpdateNewAll at the end diffs
        // against that snapshot.
        if (ShareTroopsDB.inst.GetDataSet() != null && ShareDefenseDB.ins.GetGuardianDataSet() != null) PreUpdateNewAll();

        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
        playerData.ID = Generic.Profile.PublicUserId;
        playerData.SetJewel(Generic.Jewel.castle_jewel);
        playerData.SetGold((int)Generic.Basic.Gold);
        playerData.SetFriendPoint(Generic.Helper.FriendPt);
        playerData.SetMaxTroopsStoreNum(Generic.Slot.TroopsMax);
        playerData.SetMaxItemStoreNum(Generic.Slot.ItemMax);
        playerData.SetMaxGuardianStoreNum(Generic.Slot.GuardianMax);
        // If several tickets carry the VS_MEDAL number, the last one in the list sets the medal
        // count.
        for (int i = 0; i < Generic.Ticket.ListCnt; i++)
            if (Generic.Ticket.list(i).No == (int)SHOP_TYPE.VS_MEDAL)
                playerData.SetVsMedal(Generic.Ticket.list(i).Cnt);
        ShareTutorial.NowInstance.GetPvpTutorialData().IsFinished = Generic.PvP.IsTutorialDone != 0;

        CastleData castleData = ShareFactoryDB.Instance.GetCastleData();
        // Area takes the profile's living area and Area2 the home-town area.
        castleData.UserName = Generic.Profile.UserName;
        castleData.Area = (AREA)Generic.Profile.LivingArea;
        castleData.Area2 = (AREA)Generic.Profile.HomeTownArea;

        // 施設のレベルと、サーバーで進んでいるレベルアップ
        BarracksData barracksData = ShareFactoryDB.Instance.GetBarracksData();
        // Each facility first takes the server's completed level, then restarts a pending level-up
        // from the server's end time, converted by UnixTimeToSystemDate.
        barracksData.CompleteLevelUp(Barracks.getLevel());
        if (Barracks.isLevelUpWait())
            barracksData.StartLevelUp(UnixTimeToSystemDate(Barracks.getLevelUpTime()));
        PlantData plantData = ShareFactoryDB.Instance.GetPlantData();
        plantData.CompleteLevelUp(Plant.getLevel());
        if (Plant.isLevelUpWait())
            plantData.StartLevelUp(UnixTimeToSystemDate(Plant.getLevelUpTime()));
        DefenseData defenseData = ShareFactoryDB.Instance.GetDefenseData();
        defenseData.CompleteLevelUp(Defense.getLevel());
        if (Defense.isLevelUpWait())
            defenseData.StartLevelUp(UnixTimeToSystemDate(Defense.getLevelUpTime()));

        // 研究所の生産 (1:生産中 2:完成して受け取り前)。ガーディアンの生産は特別生産
        if (Plant.getProductStatus() != 0 && !plantData.IsProducing && !plantData.IsProductionCompleted)
        {
            // Only a production the local plant does not already track is started. Item number and
            // count come from the local plant data, and the guardian flag comes from the server
            // product type. The duration is the server end time minus now, which is negative if
            // that time has already passed.
            DateTime productEnd = UnixTimeToSystemDate(Plant.getProductTime());
            plantData.StartProduction(plantData.ProductionItemNo, plantData.ProductionCount, Plant.getProductType() == (int)EQUIP_ITEM_TYPE.GUARDIAN,
                                      productEnd - ShareTime.Now, productEnd);
        }
        // Runs after the start block, so a status-2 production unknown locally is first started
        // and then completed in the same call.
        if (Plant.getProductStatus() == 2 && plantData.IsProducing)
            plantData.CompleteProduction();

        // The troop array is rebuilt entirely from the server list. Entries for which
        // SafeGetTroopsData gives null are dropped.
        List<TroopsData> troops = new List<TroopsData>();
        for (int i = 0; i < Generic.Troops.ListCnt; i++)
        {
            GenericTroopsListItem item = Generic.Troops.list(i);
            TroopsData data = SafeGetTroopsData(item.No);
            if (data == null)
                continue;
            // Uid is the local index mapped from the server uIdx by GetRefIndex; GetuIdx maps it
            // back when data is sent.
            data.Uid = GetRefIndex(item.UIdx, uIdxType.TROOPS);
            data.Level = item.Lvl;
            data.SkillLevel = item.SpAttackLvl;
            data.Exp = item.Exp;
            data.LimitExceedCount = item.LimitBreakCnt;
            data.IsLocked = item.IsProtect != 0;
            data.AcquisitionDate = UnixTimeToSystemDate(item.Date);
            // WeaponNo 0 means no weapon, so EquipWeapon is called only for a non-zero number.
            if (item.WeaponNo != 0)
                data.EquipWeapon(item.WeaponNo);
            troops.Add(data);
        }
        ShareTroopsDB.inst.dataSets = troops.ToArray();

        // サーバーの攻撃編成と防衛配置を手元の編成にする (空きは0)
        Func<long, uIdxType, int> localIndex = (uIdx, type) => uIdx != 0 ? GetRefIndex(uIdx, type) : 0;
        // Server party ids are 1-based, so partyId 1 fills GetParties()[0]. Each party lists its
        // leader and then four subs, and a zero uIdx stays 0 (empty) instead of going through
        // GetRefIndex.
        PartyList partyList = Barracks.getPartyList();
        for (int i = 0; i < partyList.partyListCnt; i++)
        {
            PartyListItem party = partyList.partyList(i);
            ShareTroopsDB.inst.GetParties()[party.partyId - 1] = new TroopsPartyInformation(party.partyId - 1, new[] { party.leaderUTroopsIdx,
                party.subUTroopsIdx1, party.subUTroopsIdx2, party.subUTroopsIdx3, party.subUTroopsIdx4 }.Select(u => localIndex(u, uIdxType.TROOPS)).ToArray());
        }
        castleData.SelectedTroopsPartyIndex = partyList.mainPartyNo;
        // Every wall slot gets an entry. Slots beyond the server list are empty walls, a
        // guardian-type wave holds only the guardian's local index, and any other type holds five
        // troop indexes with 0 for empty.
        CastleWallInformation[] walls = new CastleWallInformation[DefenseInformation.CASTLEWALL_NUM];
        for (int i = 0; i < walls.Length; i++)
        {
            GenericDefensePartyListItem wave = i < Generic.DefenseParty.ListCnt ? Generic.DefenseParty.list(i) : null;
            walls[i] = wave == null ? new CastleWallInformation(i, 0, new int[0])
                : wave.Type == (int)uIdxType.GUARDIAN ? new CastleWallInformation(i, localIndex(wave.UIdx1, uIdxType.GUARDIAN), new int[0])
                : new CastleWallInformation(i, 0, new[] { wave.UIdx1, wave.UIdx2, wave.UIdx3, wave.UIdx4, wave.UIdx5 }.Select(u => localIndex(u, uIdxType.TROOPS)).ToArray());
        }
        // DefenseInformation is built from the first three walls.
        ShareDefenseDB.ins.defenseInfo = new DefenseInformation(walls[0], walls[1], walls[2]);

        ShareDefenseDB defenseDB = ShareDefenseDB.ins;
        // Guardians whose No is unknown to the defense master data are skipped, like unknown
        // troops above.
        List<GuardianData> guardians = new List<GuardianData>();
        for (int i = 0; i < Generic.Guardian.ListCnt; i++)
        {
            GenericGuardianListItem item = Generic.Guardian.list(i);
            if (defenseDB.GetGuardianInfoByNo(item.No) == null)
                continue;
            int[] skills = new int[item.SkillListCnt];
            for (int j = 0; j < skills.Length; j++)
            {
                skills[j] = item.skillList(j).SkillNo;
            }
            // Skill numbers are copied out of the server skill list in order before the guardian
            // is built.
            GuardianData data = ToGuardianData(GetRefIndex(item.UIdx, uIdxType.GUARDIAN), item.No, item.Hp, item.Attack, item.Speed, skills);
            data.IsLocked = item.IsProtect != 0;
            guardians.Add(data);
        }
        defenseDB.guardianDataSet = guardians.ToArray();

        ShareItemDB itemDB = ShareItemDB.Instance;
        // Crystals get local item indexes. Weapons and the two material kinds are stored as number
        // and count pairs, and each list replaces the previous one.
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
        // New flags are computed only after all of the lists above have been replaced, and then
        // the town badges are refreshed from them.
        PostUpdateNewAll();
        UpdateTownCountProperties();
    }
    #endregion

    #region ダウンロード
    // リソースリストの取得
    public static IEnumerator Download_Start(Action<SERVER_CODE> doProc)
    {
        // Only the SERVER_CODE is forwarded; the feature code is dropped.
        yield return Instance.StartCoroutine(Request<RS.Resource>(() => RS.Resource.getResList(Instance), (code, result) => doProc(result)));
    }

    // リソースのダウンロード (MD5の合わないファイルを取り直す)
    public static IEnumerator Download_Data(string[] groupNames, Action<float> progress, Action<SERVER_CODE> doProc)
    {
        // PROC_ERROR is only a starting value. Request invokes the callback when it finishes, and
        // the callback overwrites it.
        SERVER_CODE serverResult = SERVER_CODE.PROC_ERROR;
        // Called every frame while the download runs. It reports HumanDownloaded clamped to at
        // most 1 and is skipped while the file list is empty.
        Action waiting = () => {
            if (progress != null && RS.Resource.ResourceFileList.Count > 0)
                progress(Mathf.Min(1f, (float)RS.Resource.HumanDownloaded));
        };
        yield return Instance.StartCoroutine(Request<RS.Resource>(() => RS.Resource.getResourceDownload(Instance, groupNames), (code, result) => serverResult = result, waiting));

        if (serverResult == SERVER_CODE.OK)
        {
            // 取得したリソースのバージョンを保存
            Save.setResVer(RS.Resource.ResVersion);
            // On success, the new resource version is saved and also set on WebAPI._ResVer.
            // Progress is then pushed to exactly 1 so the bar completes even if the last polled
            // value was lower.
            WebAPI._ResVer = RS.Resource.ResVersion;
            if (progress != null)
                progress(1f);
        }
        doProc(serverResult);
    }
    #endregion

    #region チュートリアル
    // 名前の設定 (使えない言葉が無いか確かめてから. 使えない名前は機能別コードで画面に渡す)
    public static IEnumerator Tutorial_SetUserName(string name, Action<SERVER_TITLE_CODE, SERVER_CODE> doProc)
    {
        int serverCode = 0;
        SERVER_CODE serverResult = SERVER_CODE.OK;
        // The check is sent as reported, so a rejected name comes back as a non-zero feature code
        // without the error dialog (unless the code is fatal), and setName is then not sent.
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.chkNGWord(Instance, 1, name), (code, result) => { serverCode = code; serverResult = result; }, null, true));
        if (serverCode == 0)
        {
            yield return Instance.StartCoroutine(Request<User>(() => User.setName(Instance, name), (code, result) => {
                serverCode = code;
                serverResult = result;
                // The assignment stores whether setName succeeded, and the name is kept only on
                // code 0.
                if (gb_isSetUserName = code == 0)
                    gp_userName = name;
            }, null, true));
        }
        // For a rejected word, serverCode holds the chkNGWord code; otherwise it holds the setName
        // code.
        doProc((SERVER_TITLE_CODE)serverCode, serverResult);
    }

    // 本拠地の設定
    public static IEnumerator Tutorial_SetHomeArea(int areaNo, Action<SERVER_TITLE_CODE, SERVER_CODE> doProc)
    {
        // This call is not reported, so errors show the dialog before doProc runs. doProc may be
        // null.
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
        // Not reported: errors get the dialog first, and then only the callback at the end runs.
        yield return Instance.StartCoroutine(Request<Barracks>(() => Barracks.startLvlUp(Instance), (code, result) => { serverCode = code; serverResult = result; }));
        if (serverCode == 0)
        {
            SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
            BarracksData barracksData = ShareFactoryDB.Instance.GetBarracksData();

            // コスト分のゴールドを減らす
            playerData.SetGold(playerData.gold - barracksData.LevelUpCost);
            barracksData.StartLevelUp(RexOnlineProc.UnixTimeToSystemDate(Barracks.getLevelUpTime()));
            ShareFactoryDB.Instance.NotifyStartBarracksLevelUp();

            // ローカル通知追加
            var localNotificationID = Notification.setLocalNotification(Barracks.getLevelUpTime() * 1000L,
                                                                    "無限∞ナイツ",
                                                                    "兵舎のレベルアップが完了しました！",
                                                                    "兵舎のレベルアップが完了しました！");
            // The id of the scheduled notification is saved under a fixed key. The end time was
            // multiplied by 1000 above to give milliseconds, so 1000 becomes 1000000.
            Save.setKV("BarrackLevelup", localNotificationID);
        }
        // Called on success and failure alike; local state changes only on code 0.
        callback((SERVER_BARRACKS_CODE)serverCode, serverResult);
    }

    // プロフィール (名前・活動地域・本拠地) の更新
    public static IEnumerator Factory_UpdateCastleData(string name, AREA area, AREA area2, Action<SERVER_TITLE_CODE, SERVER_CODE> callback)
    {
        // setProfile receives area2 before area. Castle data is updated only on code 0, and
        // CampaignResult decides which SERVER_CODE is passed on. Because the call is reported,
        // input errors reach the screen without a dialog.
        yield return Instance.StartCoroutine(Request<User>(() => User.setProfile(Instance, name, (int)area2, (int)area), (code, result) => {
            if (code == 0)
            {
                CastleData castleData = ShareFactoryDB.Instance.GetCastleData();
                castleData.UserName = name;
                castleData.Area = area;
                castleData.Area2 = area2;
            }
            callback((SERVER_TITLE_CODE)code, CampaignResult(code, result));   // 入力の誤りは画面が知らせる
        }, null, true));
    }

    // 街の新着数を表示に反映する
    public static void UpdateTownCountProperties()
    {
        // Returns quietly when there is no CityMain or town GUI, so it can be called from any
        // scene.
        CityMain city = UnityEngine.Object.FindObjectOfType<CityMain>();
        if (city == null || city.GUI_Town == null)
        {
            return;
        }
        ShareFlagDB flagDB = ShareFlagDB.instance;
        GUI_FactoryProperties factoryProperty = city.GUI_Town.factoryProperties;
        // The badge counts reuse the level fields. Barracks shows new troops plus new weapons, so
        // 2 + 1 shows 3; plant shows new guardians, crystals, weapon materials and evolution
        // materials.
        factoryProperty.barracks.level = flagDB.GetTroopsNewCount() + flagDB.GetWeaponNewCount();
        factoryProperty.plant.level = flagDB.GetGuardianNewCount() + flagDB.GetCrystalNewCount() + flagDB.GetWeaponMaterialNewCount() + flagDB.GetEvolutionMaterialNewCount();
    }
    #endregion

    #region 新着フラグ
    // 更新前 (PreUpdateNewFlags) になかったものを新着にする
    private static void PostUpdateNewFlags(int flagNum)
    {
        // flagNum selects the category: 0 troops, 1 guardians, 2 crystals, 3 weapons, 4 weapon
        // materials, 5 evolution materials. Any other value does nothing.
        ShareFlagDB flagDB = ShareFlagDB.instance;
        switch (flagNum)
        {
        case 0:
            foreach (TroopsData data in ShareTroopsDB.inst.GetDataSet())
            {
                // GetuIdx turns the local Uid back into the server uIdx so it can be matched
                // against the snapshot taken before the update.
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
            // deviItemList pairs server uIdx keys with local crystal ids. The key is compared with
            // the snapshot, and the value is what gets flagged.
            foreach (KeyValuePair<long, int> item in deviItemList)
            {
                if (!itemUIdxList.Contains(item.Key))
                    flagDB.AddNewCrystalUid(item.Value);
            }
            break;
        case 3:
            foreach (ItemStoreData data in ShareItemDB.Instance.GetWeaponStoreList())
            {
                // A stored weapon is new only if its number was absent before, so a higher count
                // for an existing number is not flagged. The two material cases below work the
                // same way.
                if (!weaponStoreDataList.Exists(a => a.no == data.no))
                    flagDB.AddNewWeaponNo(data.no);
            }
            break;
        case 4:
            foreach (ItemStoreData data in ShareItemDB.Instance.GetWeaponMaterialStoreList())
            {
                if (!weaponMaterialStoreDataList.Exists(a => a.no == data.no))
                    flagDB.AddNewWeaponMaterialNo(data.no);
            }
            break;
        case 5:
            foreach (ItemStoreData data in ShareItemDB.Instance.GetEvolutionMaterialStoreList())
            {
                if (!evolutionMaterialStoreDataList.Exists(a => a.no == data.no))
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
            // On failure nothing local changes, and the caller gets a null weapon with grade
            // NORMAL.
            callback(null, SUCCESS_GRADE.NORMAL, (SERVER_BARRACKS_CODE)serverCode, serverResult);
            yield break;
        }

        // 素材とゴールドを使い、できた武具を倉庫に入れる
        GenWeaponResult genResult = Barracks.getGenWeaponResult();
        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
        // Materials, gold (the recipe's getPoint) and the store are updated locally from master
        // data. The crafted weapon number and the success grade come from the server result.
        ShareItemDB.Instance.useWeaponMaterialOfRecipe(recipeNo);
        playerData.SetGold(playerData.gold - ShareItemDB.Instance.GetWeaponRecipeInfoByNo(recipeNo).getPoint);
        WeaponParameterInformation weapon = ShareItemDB.Instance.GetWeaponParamInfoByNo(genResult.weaponNo);
        ShareItemDB.Instance.IncrementWeaponStore(weapon);

        callback(weapon, (SUCCESS_GRADE)genResult.successType, SERVER_BARRACKS_CODE.OK, serverResult);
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
        // Each pair is (weapon material number, count), in server order.
        Pair<int, int>[] materials = new Pair<int, int>[info.listCnt];
        for (int i = 0; i < info.listCnt; i++)
        {
            materials[i] = Pair.New(info.list(i).weaponMaterialNo, info.list(i).cnt);
        }
        // 錬成したものはガチャと同じく所持データの取り直しで届く
        yield return Instance.StartCoroutine(SetupPlayerProperties(result => serverResult = result));
        callback(materials, SERVER_PLANT_CODE.OK, serverResult);
    }
    #endregion

    #region フレンド
    // 返ってきたリストをフレンド情報にする (項目はヘルパーリストと同じ)
    private static FriendData[] ToFriendDatas(string key, bool isConfirm)
    {
        // A missing key gives an empty array. Each item is parsed with HelperListItem because the
        // fields match the helper list; isConfirm separates accepted friends from pending
        // requests.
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
            // friendCodeList is replaced by the friend codes from this response, and
            // FriendRequestCount by the number of pending requests.
            FriendData[] friends = ToFriendDatas("friendList", true);
            FriendData[] requests = ToFriendDatas("requestList", false);
            friendCodeList = new List<int>(Array.ConvertAll(friends, a => a.FriendCode));
            FriendRequestCount = requests.Length;
            callback(friends, requests, result);
        }));
    }

    // フレンドの削除
    public static IEnumerator Friend_DeleteFriend(FriendData data, Action<SERVER_FRIEND_CODE, SERVER_CODE> callback)
    {
        // Sent as reported, so failures come back as feature codes without a dialog. The local
        // friend code list changes only on code 0, and accept below works the same way.
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.deleteFriend(Instance, data.FriendCode), (code, result) => {
            if (code == 0)
                friendCodeList.Remove(data.FriendCode);
            callback((SERVER_FRIEND_CODE)code, result);
        }, null, true));
    }

    // フレンド申請の承認
    public static IEnumerator Friend_AcceptFriend(FriendData data, Action<SERVER_FRIEND_CODE, SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.acceptFriend(Instance, data.FriendCode), (code, result) => {
            if (code == 0)
                friendCodeList.Add(data.FriendCode);
            callback((SERVER_FRIEND_CODE)code, result);
        }, null, true));
    }

    // フレンド申請の拒否
    public static IEnumerator Friend_RejectFriend(FriendData[] datas, Action<SERVER_FRIEND_CODE, SERVER_CODE> callback)
    {
        // All selected request codes go in one rejectFriend call, and no local list is changed.
        List<int> ids = new List<int>(Array.ConvertAll(datas, a => a.FriendCode));
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.rejectFriend(Instance, ids), (code, result) => callback((SERVER_FRIEND_CODE)code, result), null, true));
    }

    // フレンドの検索
    public static IEnumerator Friend_SearchFriend(int friendCode, Action<FriendData, SERVER_FRIEND_CODE, SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.searchFriend(Instance, friendCode), (code, result) => {
            // Only the first entry of friendList is used. An error or an empty result gives null.
            FriendData[] found = (code == 0) ? ToFriendDatas("friendList", false) : new FriendData[0];
            callback(found.Length > 0 ? found[0] : null, (SERVER_FRIEND_CODE)code, result);
        }, null, true));
    }

    // フレンドの申請
    public static IEnumerator Friend_ApplyFriend(int friendCode, Action<SERVER_FRIEND_CODE, SERVER_CODE> callback, bool isHelper)
    {
        // Sends the request only, and no local friend list changes here.
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.applyFriend(Instance, friendCode), (code, result) => callback((SERVER_FRIEND_CODE)code, result), null, true));
    }

    // フレンドのステータス (新着を確認済み) を設定
    public static IEnumerator Friend_SetStatusFriend(Action<SERVER_CODE> callback)
    {
        // The local new-friend count is cleared only when the server accepts status 0.
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.setStatusFriend(Instance, 0), (code, result) => {
            if (code == 0)
                NewFriendCount = 0;
            callback(result);
        }));
    }
    #endregion

    #region ロック
    // 部隊のロック
    public static IEnumerator Troops_LockTroops(int uid, bool isLock, Action<bool, SERVER_CODE> callback)
    {
        TroopsData data = ShareTroopsDB.inst.GetTroopsDataByUid(uid);
        // Returns ToggleLock's enumerator directly, so the caller has to start it as a coroutine.
        // An unknown uid is passed on as not found.
        return ToggleLock(uIdxType.TROOPS, uid, data != null, data != null && data.IsLocked, isLock, locked => data.IsLocked = locked, callback);
    }

    // 守護者のロック
    public static IEnumerator Defense_LockGuardian(int uid, bool isLock, Action<bool, SERVER_CODE> callback)
    {
        GuardianData data = ShareDefenseDB.ins.GetGuardianDataByUid(uid);
        return ToggleLock(uIdxType.GUARDIAN, uid, data != null, data != null && data.IsLocked, isLock, locked => data.IsLocked = locked, callback);
    }

    // ロックを isLock にする (サーバーのprotectはロックを切り替える)
    private static IEnumerator ToggleLock(uIdxType type, int uid, bool found, bool isLocked, bool isLock, Action<bool> setLocked, Action<bool, SERVER_CODE> callback)
    {
        // The server's protect call flips the lock, so it is sent only when the wanted state
        // differs. Already locked with isLock true returns (true, OK) with no request, and an
        // unknown uid returns (false, OTHER).
        if (!found || isLocked == isLock)
        {
            callback(isLocked, found ? SERVER_CODE.OK : SERVER_CODE.OTHER);
            yield break;
        }
        SERVER_CODE serverResult = SERVER_CODE.OK;
        yield return Instance.StartCoroutine(Request<Protect>(() => Protect.toggle(Instance, (int)type, GetuIdx(uid, type)), (code, result) => serverResult = result));
        // On failure the callback gets the unchanged state together with the error result.
        if (serverResult == SERVER_CODE.OK)
        {
            setLocked(isLock);
            isLocked = isLock;
        }
        callback(isLocked, serverResult);
    }
    #endregion

    #region クエスト・バトル
    // 受け取ったクエスト一覧をステージの状態とクエストボーナスにする
    private static void ApplyQuestList(QuestList list)
    {
        // Stage status is keyed by stage number across all three quest types, so a stage number
        // that appears twice keeps the last value.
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
                    // A special quest without a bonus still gets an entry with type NONE and its
                    // questEndDate as the expiry. Bonus quests of the other types use
                    // bonusEndDate.
                    QUEST_BONUS_TYPE bonusType = (quest.isBonus != 0) ? (QUEST_BONUS_TYPE)quest.bonusType : QUEST_BONUS_TYPE.NONE;
                    long endDate = (questTypes[t] == QUEST_TYPE.SPECIAL) ? quest.questEndDate : quest.bonusEndDate;
                    bonusList.Add(new QuestBonusData(questTypes[t], quest.questNo, bonusType, (float)quest.bonusRate, UnixTimeToSystemDate(endDate)));
                }
            }
        }
        ShareQuestDB questDB = ShareQuestDB.Instance;
        questDB.UpdateStageDataSetByQuestListResult(stageStatus);
        questDB.UpdateQuestBonusDataSet(bonusList.ToArray());
        // UpdateWorldMapData is called with null only after the stage and bonus data are in place.
        questDB.UpdateWorldMapData(null);
    }

    // 受け取ったヘルパー一覧を援軍データにする
    private static HelperTroopsData[] ToHelperTroopsDatas(HelperList list)
    {
        HelperTroopsData[] helpers = new HelperTroopsData[list.helperListCnt];
        for (int i = 0; i < helpers.Length; i++)
        {
            HelperListItem helper = list.helperList(i);
            // Removing and then conditionally adding keeps at most one entry per helper id in
            // friendCodeList, and drops it when the server says the helper is not a friend.
            friendCodeList.Remove(helper.publicUserId);
            if (helper.isFriend != 0)
                friendCodeList.Add(helper.publicUserId);
            // The weapon flag is derived from troopsWeaponNo and is true for any non-zero number.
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
            // The world map is returned only on success. On error the caller gets null and local
            // quest data is left untouched.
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
        // The helper list is requested only if the quest list succeeded; otherwise onResult
        // receives null with the quest error.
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
        // The party number comes from the generic offense-party data, not from the castle's
        // selected index. With no selected helper, every helper argument is zero.
        int partyNo = Generic.OffenseParty.MainPartyNo;
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.startBattle(Instance, (int)gd.QuestType, gd.QuestNo, gd.SelectedStageIndex, partyNo,
            helper != null ? helper.HelperUid : 0, helper != null ? helper.HelperKey : 0L, helper != null ? helper.Assist : 0, helper != null ? helper.AssistLv : 0,
            helper != null ? helper.AssistSkillLv : 0, helper != null ? helper.HelperWeaponNo : 0, helper != null ? helper.AssistRevNum : 0), (code, result) => {
            if (code == 0)
            {
                // ドロップするアイテムを記録する
                DropItemList drops = Battle.getStartBattleResult();
                // Drops are appended to the game data holder, and earlier entries are not cleared
                // here.
                for (int i = 0; i < drops.dropItemListCnt; i++)
                {
                    DropItemListItem drop = drops.dropItemList(i);
                    gd.AddDropItemDataList(new DropItemData(drop.wave, drop.unitType, drop.dropType, drop.dropValue1, drop.dropValue2));
                }
                // Keeps the jewel cost the server returned for continuing this battle.
                ContinueJewel = drops.continueJewel;
            }
            // doProc gets callback as its third argument so it can pass it along.
            doProc((SERVER_BATTLE_CODE)code, result, callback);
        }));
    }

    // 戦闘で得た経験値とレベルを部隊に反映する
    // (リザルトに出す部隊の結果を、レベルアップしたら前のレベルつきで残す)
    private static void SetTroopsExp(SwipeBattle.BattleEndResult endResult, long uTroopsIdx, int exp, int expTotal, int lvl)
    {
        // Troops missing locally are skipped. levelUpTroopsInfo is built before Level is
        // overwritten, so a jump from level 10 to 12 stores oldLv 10; without a level gain it
        // stays null. SkillLevel is recorded but not changed.
        TroopsData data = ShareTroopsDB.inst.GetTroopsDataByUid(GetRefIndex(uTroopsIdx, uIdxType.TROOPS));
        if (data == null)
            return;
        endResult.troops[data.Uid] = new ShareBattleResult.TroopsResult { troopsLevelUpResult = lvl, troopsExp = exp,
            levelUpTroopsInfo = lvl > data.Level ? new ShareBattleResult.LevelUpTroopsInfo { oldLv = data.Level, oldSLv = data.SkillLevel } : null };
        data.Exp = expTotal;
        data.Level = lvl;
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
            // Null results and troops missing locally are skipped. Each remaining troop adds its
            // unit cost, so costs 3 and 5 give consumePopulation 8.
            TroopsData data = (troops != null) ? ShareTroopsDB.inst.GetTroopsDataByUid(troops.trpId) : null;
            if (data == null)
                continue;
            long uIdx = GetuIdx(data.Uid, uIdxType.TROOPS);
            troopsList.Add(new TroopsListItem(uIdx, data.No, data.Level, data.SkillLevel, data.TownWeaponNo, data.LimitExceedCount));
            // The same consumeList object is attached to every wave entry below.
            consumeList.Add(new TroopsConsumePopulationListItem(uIdx, troops.unitCost));
            consumePopulation += troops.unitCost;
        }
        List<WavePlayDataListItem> waveList = new List<WavePlayDataListItem>();
        // Waves are taken in order until the first one with no elapsed time, and the wave numbers
        // sent are 1-based.
        for (int i = 0; i < param.fWaveCharaHp.Length && param.fWaveCharaHp[i].fm_time > 0; i++)
        {
            waveList.Add(new WavePlayDataListItem(i + 1, param.fWaveCharaHp[i].fm_time, 0, 0, param.fWaveCharaHp[i].fm_castle_gauge, consumeList));
        }
        // Helper fields fall back to zero when no helper was selected, as in Battle_StartBattle.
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
            SwipeBattle.BattleEndResult endResult = new SwipeBattle.BattleEndResult { gold = battleResult.gold, exp = battleResult.fameExp, rank = battleResult.rank, friendPt = battleResult.friendPt };
            // Gold is set to the server's total rather than increased by the earned amount.
            SharePlayerDB.instance.GetPlayerData().SetGold(battleResult.goldTotal);
            for (int i = 0; i < battleResult.troopsListCnt; i++)
                SetTroopsExp(endResult, battleResult.troopsList(i).uTroopsIdx, battleResult.troopsList(i).exp, battleResult.troopsList(i).expTotal, battleResult.troopsList(i).lvl);
            callback(endResult, SERVER_BATTLE_CODE.OK, result);
        }));
    }

    // コンティニュー (ジュエルを使う)
    public static IEnumerator Battle_ContinueBattle(int continueNum, Action<bool> callback)
    {
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.continueBattle(Instance, continueNum), (code, result) => {
            // The jewel balance is replaced by the server's figure, and the callback learns only
            // success or failure.
            if (code == 0)
                SharePlayerDB.instance.GetPlayerData().SetJewel(Battle.getContinueBattleResult().jewel);
            callback(code == 0);
        }));
    }

    // 戦術の購入 (ジュエルを使う)
    public static IEnumerator Battle_BuyStrategy(int kind, Action<bool> callback)
    {
        // kind is sent as both arguments. On success the jewel balance is read from the response's
        // jewel key.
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
            // _HasNotHit is set only on failure: true when no opponent was found, false for any
            // other error. A successful match leaves it as it was.
            _HasNotHit = (code == (int)SERVER_BATTLE_CODE.MATCH_PVP_NONE);
            callback(null, (SERVER_BATTLE_CODE)code, result);
            return;
        }
        // The match is kept in lastMatchPvpPlayer, which GetPvPMatchingData and EndPvpBattle read
        // afterwards.
        lastMatchPvpPlayer = Battle.getMatchPvpPlayerResult();
        SharePlayerDB.instance.GetPlayerData().SetVsMedal(lastMatchPvpPlayer.vsMedal);
        // 相手の防衛ライン (種別と5枠の武将番号・レベル・武器) を対戦データにする
        MachtPvPPlayer match = lastMatchPvpPlayer;
        // rank and defenseLvl each fill two constructor slots, and the matching time is the device
        // clock (DateTime.Now).
        pvpMatchingData = new PvpMatchingData(match.pvpId, match.rank, match.publicUserId, match.userName, (int)match.lastPlayDate, DateTime.Now, match.rank, match.defenseLvl, match.defenseLvl,
            match.guardianBossNo, match.guardianAttack, match.guardianHp, match.guardianSpeed, match.guardianSkillListCnt, match.planProductListCnt);
        // Three walls are always filled, and walls missing from the server list get type 0 and
        // zero slots.
        for (int i = 0; i < 3; i++)
        {
            PvPWaveListItem wave = (i < match.waveListCnt) ? match.waveList(i) : null;
            // slots applies each getter to the wave, or yields 0 when the wave is missing. The
            // weapon getters turn non-positive numbers into -1, so weaponNo 0 becomes -1 while 12
            // stays 12. The HP and attack rates are fixed at 100.
            Func<Func<PvPWaveListItem, int>[], int[]> slots = f => Array.ConvertAll(f, get => (wave != null) ? get(wave) : 0);
            pvpMatchingData.SetWallData(i, new PvpMatchingData.WallData((wave != null) ? wave.type : 0,
                slots(new Func<PvPWaveListItem, int>[] { w => w.troopsNo1, w => w.troopsNo2, w => w.troopsNo3, w => w.troopsNo4, w => w.troopsNo5 }),
                new int[] { 100, 100, 100, 100, 100 }, new int[] { 100, 100, 100, 100, 100 },
                slots(new Func<PvPWaveListItem, int>[] { w => w.weaponNo1 > 0 ? w.weaponNo1 : -1, w => w.weaponNo2 > 0 ? w.weaponNo2 : -1, w => w.weaponNo3 > 0 ? w.weaponNo3 : -1,
                    w => w.weaponNo4 > 0 ? w.weaponNo4 : -1, w => w.weaponNo5 > 0 ? w.weaponNo5 : -1 }),
                slots(new Func<PvPWaveListItem, int>[] { w => w.troopsLvl1, w => w.troopsLvl2, w => w.troopsLvl3, w => w.troopsLvl4, w => w.troopsLvl5 })));
        }
        for (int i = 0; i < match.guardianSkillListCnt; i++)
            pvpMatchingData.SetGuardianSkillData(i, new PvpMatchingData.GuardianSkill(match.guardianSkillList(i).skillNo));
        // 作戦プロダクト (戦術の種別と必要な聖霊石)
        for (int i = 0; i < match.planProductListCnt; i++)
            pvpMatchingData.SetPlanProductData(i, new PvpMatchingData.PlanProduct(match.planProductList(i).productId, match.planProductList(i).jewel, match.planProductList(i).productName, 0));
        // The caller gets only a summary team; the full defense is held in pvpMatchingData.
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
        // Starts the coroutine itself instead of returning it. With no previous match it falls
        // back to a fresh matching.
        if (lastMatchPvpPlayer == null)
        {
            Instance.StartCoroutine(PvP_Matching(callback));
            return;
        }
        // pvpId is copied before the request, so the lambda asks for the opponent after this one
        // even if lastMatchPvpPlayer changes meanwhile.
        long pvpId = lastMatchPvpPlayer.pvpId;
        Instance.StartCoroutine(Request<Battle>(() => Battle.matchPvpPlayerNext(Instance, pvpId), (code, result) => MatchPvpPlayerResult(code, result, callback)));
    }

    // 対人戦の受け付け (ON/OFF)
    public static IEnumerator PvP_SetPvpStatus(PVP_TYPE type, Action<SERVER_CODE> callback)
    {
        // Only the SERVER_CODE reaches the callback.
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.setPvpStatus(Instance, (int)type), (code, result) => callback(result)));
    }

    // 対人戦の終了を送る (pvpResult はサーバーの 0:負け 1:勝ち、相手は最後にマッチングした対戦)
    private static IEnumerator EndPvpBattle(SharePlayerData playerData, SwipeBattle.PvPEndParam param, int pvpResult, Action<SwipeBattle.PvpEndResult, SERVER_BATTLE_CODE, SERVER_CODE> callback)
    {
        // Needs a prior match: enemy is the last matched player and supplies the defense side of
        // every wave.
        MachtPvPPlayer enemy = lastMatchPvpPlayer;
        List<PvPTroopsListItem> troopsList = new List<PvPTroopsListItem>();
        List<PvPTroopsConsumePopulationListItem> consumeList = new List<PvPTroopsConsumePopulationListItem>();
        long consumePopulation = 0;
        foreach (SwipeBattle.TroopsResult troops in param.troops)
        {
            TroopsData data = (troops != null) ? ShareTroopsDB.inst.GetTroopsDataByUid(troops.trpId) : null;
            if (data == null)
                continue;
            long uIdx = GetuIdx(data.Uid, uIdxType.TROOPS);
            troopsList.Add(new PvPTroopsListItem(uIdx, data.No, data.Level, data.SkillLevel, data.TownWeaponNo, data.LimitExceedCount));
            // Consumption entries carry 0 as their third value.
            consumeList.Add(new PvPTroopsConsumePopulationListItem(uIdx, troops.unitCost, 0));
            consumePopulation += troops.unitCost;
        }
        List<PvPGuardianSkillListItem> guardianSkills = new List<PvPGuardianSkillListItem>();
        for (int i = 0; i < enemy.guardianSkillListCnt; i++)
        {
            guardianSkills.Add(new PvPGuardianSkillListItem(enemy.guardianSkillList(i).skillNo));
        }
        // 戦ったウェーブ (相手の防衛部隊とこちらの結果)
        List<PvPWavePlayDataListItem> waveList = new List<PvPWavePlayDataListItem>();
        int destructWallCnt = 0;
        // A wave is sent only while all three conditions hold: it was recorded on our side, it
        // exists in the enemy list, and its elapsed time is above zero. destructWallCnt counts
        // waves whose fm_result is 1, so results 1, 1, 0 give 2.
        for (int i = 0; i < param.fWaveCharaHp.Length && i < enemy.waveListCnt && param.fWaveCharaHp[i].fm_time > 0; i++)
        {
            SwipeBattle.WaveResult wave = param.fWaveCharaHp[i];
            PvPWaveListItem defense = enemy.waveList(i);
            int waveResult = (wave.fm_result == 1) ? 1 : 0;
            destructWallCnt += waveResult;
            waveList.Add(new PvPWavePlayDataListItem(wave.fm_time, wave.SkillNum, wave.fm_castle_gauge, defense.type,
                defense.troopsNo1, defense.troopsLvl1, defense.spAttackLvl1, defense.weaponNo1, defense.troopsLimitBreakCnt1,
                defense.troopsNo2, defense.troopsLvl2, defense.spAttackLvl2, defense.weaponNo2, defense.troopsLimitBreakCnt2,
                defense.troopsNo3, defense.troopsLvl3, defense.spAttackLvl3, defense.weaponNo3, defense.troopsLimitBreakCnt3,
                defense.troopsNo4, defense.troopsLvl4, defense.spAttackLvl4, defense.weaponNo4, defense.troopsLimitBreakCnt4,
                defense.troopsNo5, defense.troopsLvl5, defense.spAttackLvl5, defense.weaponNo5, defense.troopsLimitBreakCnt5,
                enemy.guardianBossNo, enemy.guardianAttack, enemy.guardianHp, (int)enemy.guardianSpeed, wave.fm_rampart_vitality, waveResult,
                consumeList, guardianSkills));
        }
        // キングの残りHP率 (%)
        SwipeKing king = UnityEngine.Object.FindObjectOfType<SwipeKing>();
        // The king HP rate is 100 minus damage as a percentage of max vitality, rounded, so 250
        // damage out of 1000 gives 75. With no king in the scene, 0 is sent.
        int kingHpRate = (king != null) ? Mathf.RoundToInt(100f - param.fm_castle_damage * 100f / king.GetMaxVitality()) : 0;
        EndPvPBattleParam endParam = new EndPvPBattleParam(enemy.pvpId, enemy.publicUserId, Generic.OffenseParty.MainPartyNo, pvpResult, param.fm_clear_time,
            kingHpRate, consumePopulation, destructWallCnt, waveList, troopsList);

        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.endPvpBattle(Instance, endParam), (code, result) => {
            if (code != 0)
            {
                callback(null, (SERVER_BATTLE_CODE)code, result);
                return;
            }
            // 獲得したゴールドと経験値を反映する
            PvPBattleResult battleResult = Battle.getPvPBattleResult();
            SwipeBattle.PvpEndResult endResult = new SwipeBattle.PvpEndResult { gold = battleResult.gold, exp = battleResult.fameExp, rank = battleResult.rank,
                rankingPt = battleResult.rankingPt, rankingPtTotal = battleResult.rankingPtTotal };
            // Gold is set to the server total on the player data passed in.
            playerData.SetGold(battleResult.goldTotal);
            for (int i = 0; i < battleResult.troopsListCnt; i++)
                SetTroopsExp(endResult, battleResult.troopsList(i).uTroopsIdx, battleResult.troopsList(i).exp, battleResult.troopsList(i).expTotal, battleResult.troopsList(i).lvl);
            callback(endResult, SERVER_BATTLE_CODE.OK, result);
        }));
    }

    // 対人戦の終了
    public static IEnumerator PvP_EndBattle(SharePlayerData playerData, SwipeBattle.PvPEndParam param, Action<SwipeBattle.PvpEndResult, SERVER_BATTLE_CODE, SERVER_CODE> callback)
    {
        // Only fm_result 1 counts as a win; any other value is sent as a loss.
        yield return Instance.StartCoroutine(EndPvpBattle(playerData, param, (param.fm_result == 1) ? 1 : 0, callback));
    }

    // 対人戦の中止 (負けとして送る)
    public static IEnumerator PvP_CancelBattle(SharePlayerData playerData, SwipeBattle.PvPEndParam param, Action<SwipeBattle.PvpEndResult, SERVER_BATTLE_CODE, SERVER_CODE> callback)
    {
        // Cancelling always sends 0, the loss value, through the same end path.
        yield return Instance.StartCoroutine(EndPvpBattle(playerData, param, 0, callback));
    }
    #endregion

    #region ガチャ
    // ガチャ一覧の取得
    public static IEnumerator Gacha_GetGacaData(Action<GachaData[], SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.getGachaList(Instance), (code, result) => {
            GachaData[] gachaData = null;
            if (code == 0)
            {
                // Each gachaList entry is a JSON dictionary read field by field. On error
                // gachaData stays null.
                List<object> list = WebAPI.getResponseKeyList("gachaList");
                gachaData = new GachaData[list.Count];
                for (int i = 0; i < gachaData.Length; i++)
                {
                    Dictionary<string, object> item = (Dictionary<string, object>)list[i];
                    gachaData[i] = new GachaData((GACHA_TYPE)JSONSupport.getInt(item, "gachaType"), JSONSupport.getInt(item, "gachaNo"),
                                                 (GACHA_CONSUME_PT_TYPE)JSONSupport.getInt(item, "consumePtType"), JSONSupport.getInt(item, "pt1Draw"),
                                                 JSONSupport.getInt(item, "pt10Draw"), JSONSupport.getString(item, "linkName"), JSONSupport.getString(item, "poolName"));
                }
            }
            callback(gachaData, result);
        }));
    }

    // ガチャを回す (引いた部隊・アイテムは所持データの取り直しで届く)
    public static IEnumerator Gacha_ExecGacha(GachaData gachaData, int gachaNum, Action<TurnGachaData[], ReceivedItemInformation[], SERVER_CASTLE_CODE, SERVER_CODE> callback)
    {
        int serverCode = 0;
        SERVER_CODE serverResult = SERVER_CODE.OK;
        TurnGachaData[] turnGachaData = null;
        ReceivedItemInformation[] receivedItems = null;
        yield return Instance.StartCoroutine(Request<WebAPI>(() => WebAPI.turnGacha(Instance, gachaData.GachaId, (int)gachaData.ConsumePtType, gachaNum), (code, result) => {
            serverCode = code;
            serverResult = result;
            if (code != 0)
                return;
            // Setting this flag makes isUserCreated true from here on.
            gb_isTurnGacha = true;   // ガチャを引いたユーザー (タイトルではログインの isTurnGacha)
            List<object> troopsList = WebAPI.getResponseKeyList("troopsList");
            turnGachaData = new TurnGachaData[troopsList.Count];
            for (int i = 0; i < turnGachaData.Length; i++)
            {
                Dictionary<string, object> item = (Dictionary<string, object>)troopsList[i];
                turnGachaData[i] = new TurnGachaData(JSONSupport.getInt(item, "troopsNo"), (RARITY)JSONSupport.getInt(item, "rarity"),
                                                     JSONSupport.getInt(item, "isEquipWeapon") != 0, JSONSupport.getInt(item, "limitBreakCnt"));
            }
            // Items come from the itemList key of the same turnGacha response.
            receivedItems = ToReceivedItems();
        }));

        // The full data refetch runs only when the gacha succeeded. Its result then replaces
        // serverResult, while serverCode stays 0.
        if (serverCode == 0 && serverResult == SERVER_CODE.OK)
            yield return Instance.StartCoroutine(SetupPlayerProperties(result => serverResult = result));

        callback(turnGachaData, receivedItems, (SERVER_CASTLE_CODE)serverCode, serverResult);
    }
    #endregion

    // 返答のアイテム一覧 (itemList) を受け取ったアイテムにする
    private static ReceivedItemInformation[] ToReceivedItems()
    {
        List<object> itemList = WebAPI.getResponseKeyList("itemList");
        ReceivedItemInformation[] receivedItems = new ReceivedItemInformation[itemList.Count];
        for (int i = 0; i < receivedItems.Length; i++)
        {
            Dictionary<string, object> item = (Dictionary<string, object>)itemList[i];
            receivedItems[i] = new ReceivedItemInformation((RECEIVED_ITEM_TYPE)JSONSupport.getInt(item, "itemType"), JSONSupport.getInt(item, "itemNo"),
                                                           JSONSupport.getInt(item, "itemLvl"), JSONSupport.getInt(item, "limitBreakCnt"));
        }
        // The returned order is the one produced by ReceivedItemInformation.Sort.
        return ReceivedItemInformation.Sort(receivedItems);
    }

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
        int[] skills = new int[info.skillListCnt];
        for (int i = 0; i < skills.Length; i++)
        {
            skills[i] = info.skillList(i).skillNo;
        }
        // The guardian itself arrives through the refetch. The callback gets a copy built from the
        // server values with uid 0.
        yield return Instance.StartCoroutine(SetupPlayerProperties(result => serverResult = result));
        callback(ToGuardianData(0, info.bossNo, info.hp, info.attack, info.speed, skills), SERVER_PLANT_CODE.OK, serverResult);
    }

    // サーバーのガーディアンの値 (種類の番号・HP・攻撃・速さ・スキル) をガーディアンデータにする
    private static GuardianData ToGuardianData(int uid, int no, int hp, int attack, double speed, int[] skills)
    {
        // Element, personality and guardian type come from master data for the number. HP, attack,
        // speed (narrowed to float) and skills come from the server, and the adjustment info is
        // derived from the skills.
        GuardianInformation info = ShareDefenseDB.ins.GetGuardianInfoByNo(no);
        GuardianParameterInformation param = new GuardianParameterInformation(info.element, hp, attack, (float)speed, info.personarity, false, skills,
                                                                              GameDataHolder.Instance.BossData.GetGuardianAdjustmentInfoFromSkills(skills), info.guardianType);
        return new GuardianData(uid, no, param);
    }
    #endregion

    #region 対人戦の履歴・ランキング
    // 対人戦の部隊データ (No が 0 なら未設定)
    private static TroopsData ToPvpTroopsData(int no, int level, int skillLevel, int weaponNo, int limitBreakCnt)
    {
        // No 0 marks an empty slot and is returned as null, so the arrays keep five positions.
        if (no == 0)
            return null;
        TroopsData data = new TroopsData(no);
        data.Level = level;
        data.SkillLevel = skillLevel;
        data.LimitExceedCount = limitBreakCnt;
        data.EquipWeapon(weaponNo);
        return data;
    }

    // 受け取った履歴を履歴データにする (勝敗の詳細が無ければ勝ち負けから)
    private static PvpHistoryData ToPvpHistoryData(PVP_TYPE type, PvPHistListItem item)
    {
        // The attacking line is the leader followed by four troops.
        TroopsData[] attackTroops = new TroopsData[] {
            ToPvpTroopsData(item.leaderTroopsNo, item.leaderTroopsLvl, item.leaderTroopsSpAttackLvl, item.leaderTroopsWeaponNo, item.leaderTroopsLimitBreakCnt),
            ToPvpTroopsData(item.troopsNo1, item.troopsLvl1, item.troopsSpAttackLvl1, item.troopsWeaponNo1, item.troopsLimitBreakCnt1),
            ToPvpTroopsData(item.troopsNo2, item.troopsLvl2, item.troopsSpAttackLvl2, item.troopsWeaponNo2, item.troopsLimitBreakCnt2),
            ToPvpTroopsData(item.troopsNo3, item.troopsLvl3, item.troopsSpAttackLvl3, item.troopsWeaponNo3, item.troopsLimitBreakCnt3),
            ToPvpTroopsData(item.troopsNo4, item.troopsLvl4, item.troopsSpAttackLvl4, item.troopsWeaponNo4, item.troopsLimitBreakCnt4) };
        int breakthroughCount = 0;
        int[] guardianSkills = new int[item.guardianSkillListCnt];
        for (int i = 0; i < guardianSkills.Length; i++)
            guardianSkills[i] = item.guardianSkillList(i).skillNo;
        PvpHistoryData.DefenseData[] defenses = new PvpHistoryData.DefenseData[item.waveListCnt];
        for (int i = 0; i < defenses.Length; i++)
        {
            // A type 1 wave with a guardian boss gets a guardian that uses troopsNo1 as its uid,
            // plus five empty troop slots. Any other wave lists its five troops.
            PvPWaveListItem wave = item.waveList(i);
            // ガーディアンのライン (種別 1) は、1枠目のガーディアンを履歴のガーディアンの値で示す
            GuardianData guardian = (wave.type == 1 && item.guardianBossNo != 0) ? ToGuardianData(wave.troopsNo1, item.guardianBossNo, item.guardianHp, item.guardianAttack, item.guardianSpeed, guardianSkills) : null;
            TroopsData[] troops = (guardian != null) ? new TroopsData[5] : new TroopsData[] {
                ToPvpTroopsData(wave.troopsNo1, wave.troopsLvl1, wave.spAttackLvl1, wave.weaponNo1, wave.troopsLimitBreakCnt1),
                ToPvpTroopsData(wave.troopsNo2, wave.troopsLvl2, wave.spAttackLvl2, wave.weaponNo2, wave.troopsLimitBreakCnt2),
                ToPvpTroopsData(wave.troopsNo3, wave.troopsLvl3, wave.spAttackLvl3, wave.weaponNo3, wave.troopsLimitBreakCnt3),
                ToPvpTroopsData(wave.troopsNo4, wave.troopsLvl4, wave.spAttackLvl4, wave.weaponNo4, wave.troopsLimitBreakCnt4),
                ToPvpTroopsData(wave.troopsNo5, wave.troopsLvl5, wave.spAttackLvl5, wave.weaponNo5, wave.troopsLimitBreakCnt5) };
            // Ratios are percentages, so attackRatio 45 becomes 0.45 at its unit type, and types
            // outside the rate array are ignored. Line power is the guardian's fixed attack, or
            // the sum of AttackWithWeapon over non-null troops.
            PvpHistoryData.AttackRate rate = new PvpHistoryData.AttackRate(0, 0, 0, 0, 0, 0, 0);
            for (int j = 0; j < wave.unitAttackRatioListCnt; j++)
            {
                PvPUnitAttackRatioListItem ratio = wave.unitAttackRatioList(j);
                if (0 <= ratio.unitType && ratio.unitType < rate.typeRates.Length)
                    rate.typeRates[ratio.unitType] = ratio.attackRatio / 100f;
            }
            // ラインの戦力は部隊の武器込みの攻撃力の合計 (フレンド・助っ人の一覧が部隊の戦力として示す値)
            defenses[i] = new PvpHistoryData.DefenseData(troops, guardian, wave.type, 0, (guardian != null) ? guardian.ParamInfo.ParamFixedAtk : troops.Where(t => t != null).Sum(t => t.AttackWithWeapon), 0, rate);
            defenses[i].obliterationTime = wave.wallBreakTime;
            defenses[i].spGuardCount = wave.spSkillCnt;
            // 攻撃側がウェーブに勝った = 防衛ラインを突破された
            if (wave.waveResult != 0)
                breakthroughCount++;
        }
        // Detail codes win when non-zero. Otherwise the plain result picks WINNING or LOSING, and
        // DEFENDER or ONE_STEP.
        PVP_ATTACK_RESULT attackResult = (item.offPvpResultDetail != 0) ? (PVP_ATTACK_RESULT)item.offPvpResultDetail : ((item.offPvpResult != 0) ? PVP_ATTACK_RESULT.WINNING : PVP_ATTACK_RESULT.LOSING);
        PVP_DEFENSE_RESULT defenseResult = (item.defPvpResultDetail != 0) ? (PVP_DEFENSE_RESULT)item.defPvpResultDetail : ((item.defPvpResult != 0) ? PVP_DEFENSE_RESULT.DEFENDER : PVP_DEFENSE_RESULT.ONE_STEP);
        // isWin reads the defense result for defense histories and the offense result for attack
        // histories.
        bool isWin = (type == PVP_TYPE.DEFENSE) ? item.defPvpResult != 0 : item.offPvpResult != 0;
        // 使った作戦 (1:全ての作戦 2:偵察 3:自軍強化 4:SPチャージ)
        bool[] plans = new bool[3];
        // Plan 1 sets all three flags, and plans 2, 3 and 4 set flags 0, 1 and 2 respectively.
        for (int i = 0; i < item.usePlanListCnt; i++)
            for (int j = 0; j < plans.Length; j++)
                plans[j] |= item.usePlanLis(i).planNo == 1 || item.usePlanLis(i).planNo == j + 2;
        PvpHistoryData data = new PvpHistoryData(type, item.isNew != 0, isWin, item.userName, defenseResult, attackResult, item.rankingPt, UnixTimeToSystemDate(item.date),
                                                 0, 0, 0, item.rankingPt, plans[0], plans[1], plans[2], 0, 0, 0, attackTroops, 0, defenses);
        // Integer percentage of broken lines: 2 of 3 waves gives 66, and no waves gives 0.
        data.destroyRate = (defenses.Length > 0) ? breakthroughCount * 100 / defenses.Length : 0;
        data.hpRate = item.kingHp;
        data.attackRank = item.offNationRank;
        data.defenseRank = item.defNationRank;
        data.attackRanking = item.offRankingRank;
        data.defenseRanking = item.defRankingRank;
        data.battleTime = item.elapseTime;
        data.breakthroughCount = breakthroughCount;
        return data;
    }

    // 対人戦の履歴 (防衛・攻撃) の取得
    public static IEnumerator PvP_GetHistories(Action<PvpHistoryData[], PvpHistoryData[], SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.getPvpHist(Instance), (code, result) => {
            if (code != 0)
            {
                callback(null, null, result);
                return;
            }
            PvPHistory hist = Battle.getPvpHistResult();
            // Defense and offense lists are converted separately, each with its own PVP_TYPE.
            PvpHistoryData[] defenses = new PvpHistoryData[hist.defenseHistListCnt];
            for (int i = 0; i < defenses.Length; i++)
                defenses[i] = ToPvpHistoryData(PVP_TYPE.DEFENSE, hist.defenseHistList(i));
            PvpHistoryData[] attacks = new PvpHistoryData[hist.offenseHistListCnt];
            for (int i = 0; i < attacks.Length; i++)
                attacks[i] = ToPvpHistoryData(PVP_TYPE.ATTACK, hist.offenseHistList(i));
            callback(defenses, attacks, result);
        }));
    }

    // 受け取ったフィルターのリストをフィルターにする
    private static PvpFilter[] ToPvpFilters(int count, Func<int, PvPFilterListItem> getItem)
    {
        PvpFilter[] filters = new PvpFilter[count];
        for (int i = 0; i < count; i++)
        {
            PvPFilterListItem item = getItem(i);
            filters[i] = new PvpFilter(item.type, item.dispName);
            // filterId is assigned after construction.
            filters[i].filterId = item.id;
        }
        return filters;
    }

    // 受け取ったランキング情報をランキング情報にする
    private static PvpRankingInformation ToPvpRankingInformation(PvPRanking ranking)
    {
        PvpRewardData[] rewards = new PvpRewardData[ranking.pointRewardListCnt];
        for (int i = 0; i < rewards.Length; i++)
        {
            PvPPointRewardListItem point = ranking.pointRewardList(i);
            PvpRewardItem[] items = new PvpRewardItem[point.rewardListCnt];
            for (int j = 0; j < items.Length; j++)
            {
                PvPRewardListItem reward = point.rewardList(j);
                // Each reward item takes its list position as the last constructor argument, and
                // crystalLv is then set from the reward level.
                items[j] = new PvpRewardItem((PVP_REWARD_TYPE)reward.type, reward.no, reward.cnt, j);
                items[j].crystalLv = reward.lvl;
            }
            rewards[i] = new PvpRewardData(point.point, items);
        }
        PvpRankingType[] types = new PvpRankingType[ranking.rankingTypeListCnt];
        for (int i = 0; i < types.Length; i++)
        {
            PvPRankingTypeListCntItem type = ranking.rankingTypeList(i);
            PvpRankingFilter[] rankFilters = new PvpRankingFilter[type.rankFilterListCnt];
            for (int j = 0; j < rankFilters.Length; j++)
            {
                PvPFilterListItem item = type.rankFilterList(j);
                // Rank filters always fetch around the player (SELF).
                rankFilters[j] = new PvpRankingFilter(PVP_FETCH_TYPE.SELF, item.type, item.dispName);
                rankFilters[j].filterId = item.id;
            }
            types[i] = new PvpRankingType(type.rankingType, type.rankingTypeName, type.defaultFilter, rankFilters,
                                          ToPvpFilters(type.filterList1Cnt, type.rankFilterList1), ToPvpFilters(type.filterList2Cnt, type.rankFilterList2),
                                          ToPvpFilters(type.filterList3Cnt, type.rankFilterList3), type.defaultFilter, type.defaultFilterId);
        }
        PvpRankingInformation info = new PvpRankingInformation(ranking.rankingId, ranking.isExec == 1, UnixTimeToSystemDate(ranking.startDate), UnixTimeToSystemDate(ranking.endDate), 0, string.Empty,
                                                               new PvpRewardInformation(ranking.rankingRewardUrl, rewards), types, ranking.rankingPoint, 0, ranking.defaultRankingType);
        info.lastResultUrl = ranking.lastResultUrl;
        info.rank = ranking.rank;
        // Also updates the static ranking-active flag and end time from the new info.
        pvpRankingActive = info.isActive;
        pvpRankingEndTime = info.rankingEndTime;
        return info;
    }

    // ランキング情報の取得 (開催中なら標準のランキング種別で自分の周りの順位も取得)
    public static IEnumerator PvP_GetPvpRankingInfo(Share.Action<PvpRankingInformation, PvpRankingData[], int, SERVER_PVP_CODE, SERVER_CODE> callback)
    {
        int serverCode = 0;
        SERVER_CODE serverResult = SERVER_CODE.OK;
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.getPvpRanking(Instance), (code, result) => { serverCode = code; serverResult = result; }));
        if (serverCode != 0)
        {
            // PVP_NOT_USER is passed with SERVER_CODE.OK, leaving the caller only the feature
            // code; other errors keep the server result. The self index is -1 on error.
            callback(null, null, -1, (SERVER_PVP_CODE)serverCode, (serverCode == (int)SERVER_PVP_CODE.PVP_NOT_USER) ? SERVER_CODE.OK : serverResult);
            yield break;
        }
        PvpRankingInformation info = ToPvpRankingInformation(Battle.getPvpRankingResult());
        // An inactive ranking, or one with no ranking types, returns the info with an empty list
        // and index 0, without a second request.
        if (!info.isActive || info.rankingType.Length == 0)
        {
            callback(info, new PvpRankingData[0], 0, SERVER_PVP_CODE.OK, serverResult);
            yield break;
        }
        PvpRankingType type = info.GetDefaultRankingType();
        PvpGetRankingPostData postData = new PvpGetRankingPostData();
        postData.rankingId = info.seasonId;
        postData.rankingType = type.rankingTypeId;
        postData.FilterType = type.defaultFilterCategory;
        postData.FilterId = type.defaultFilterId;
        postData.fetchType = PVP_FETCH_TYPE.SELF;
        // The default ranking type and filter fetch 100 entries around the player.
        postData.Paging = 100;
        // A null list becomes an empty array and a negative self index becomes 0.
        yield return Instance.StartCoroutine(PvP_GetPvpRankingData(postData, (list, startIdx, selfIdx, pvpCode, result) => callback(info, list ?? new PvpRankingData[0], Mathf.Max(0, selfIdx), pvpCode, result)));
    }

    // ランキングの取得 (フィルター/スクロール時)
    public static IEnumerator PvP_GetPvpRankingData(PvpGetRankingPostData postData, Share.Action<PvpRankingData[], int, int, SERVER_PVP_CODE, SERVER_CODE> callback)
    {
        yield return Instance.StartCoroutine(Request<Battle>(() => Battle.getPvpRankingDetail(Instance, postData.rankingId, postData.rankingType, postData.rankingFilterId, (int)postData.fetchType,
            postData.FilterType, postData.FilterId, postData.StartIdx, postData.Paging), (code, result) => {
            if (code != 0)
            {
                callback(null, -1, -1, (SERVER_PVP_CODE)code, (code == (int)SERVER_PVP_CODE.PVP_NOT_USER) ? SERVER_CODE.OK : result);
                return;
            }
            PvPRankingDetail detail = Battle.getPvpRankingDetailResult();
            PvpRankingData[] list = new PvpRankingData[detail.rankingListCnt];
            for (int i = 0; i < list.Length; i++)
            {
                PvPRankingDetailListItem item = detail.rankingList(i);
                list[i] = new PvpRankingData(item.publicUserId, item.ranking, item.rankingPoint, item.userName, item.nationRank, item.leaderTroopsNo, item.isSelf != 0);
            }
            // The player's index is searched for only on SELF fetches, taking the first entry
            // flagged as self; other fetches report 0.
            int selfIdx = (postData.fetchType == PVP_FETCH_TYPE.SELF) ? evrovel.unity.linq.kgLinq.kgIndexOf(list, (v) => v.viewFlag) : 0;
            callback(list, detail.startIdx, selfIdx, SERVER_PVP_CODE.OK, result);
        }));
    }
    #endregion
}
