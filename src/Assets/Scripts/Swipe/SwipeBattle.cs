/*
 * Manages the battle-side state of the quest scene: a pool of troop objects built ahead of time,
 * the sortie gauge, win and lose checks, the continue and give-up flow, boss lookup, the shared
 * unit list, combo counting and special attacks. Pool requests collect per general and level in
 * AddPreInstancedList. CreatePreInstancedGenerals then builds hidden, disabled objects across
 * several frames, and CheckFreeTeamInstance and GetTeamInstance later claim them. AddSortie and
 * SetSortie keep the gauge, the sortie population and the GUI in step, and CalcMaxSortie and
 * CalcSortieRepair derive the limits. A special attack is recorded by OnClickSkillButton and
 * applied by OnCompleteSkillCutIn through StartSpecialAttackEffect, which picks targets per effect
 * parameter and runs each effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ionic.Zlib;
using Share;
using UnityEngine;

/// <summary>
/// スワイプバトル用のスクリプト.
/// クエストシーン専用.
/// </summary>
public partial class SwipeBattle : MonoBehaviour
{
    /// <summary>
    /// 出撃ゲージの回復率(最大値の20%).
    /// </summary>
    private const float SORTIE_REPAIR_RATE = 0.2f;

    /// <summary>
    /// 出撃ゲージの現在値と基礎最大値、溜められる上限の割合(0なら上限なし).
    /// </summary>
    private float sortieGauge = 0.0f;
    /// <summary>
    /// Base value that CalcMaxSortie adds and multiplies onto to get MaxSortie.
    /// </summary>
    private float baseMaxSortie = 0.0f;
    /// <summary>
    /// When above zero, AddSortie caps growth at MaxSortie times this rate, but never below the
    /// current gauge; zero or less means the full MaxSortie is the cap.
    /// </summary>
    private float sortieGaugeLimitRate = 0.0f;

    /// <summary>
    /// 出撃ゲージが満ちた時のコイン表示.
    /// </summary>
    private bool isShowSortieCoin = false;

    /// <summary>
    /// 出撃に要する最小コストと、出撃できなくなった時の敗北カウント.
    /// </summary>
    private float minSortieCost = 0.0f;
    /// <summary>
    /// Set to 10 by AddSortie when no population is left to sortie and no living player soldier
    /// remains; the rounded-up value is shown through GUI_Battle.
    /// </summary>
    private float lostPopulationCountdown = 0.0f;
    /// <summary>
    /// Built lazily on the first AddSortie that needs it: player 0 units that are soldiers, alive
    /// and not effect units.
    /// </summary>
    private Predicate<UnitBase> playerSoldierCondition = null;

    /// <summary>
    /// 倒すと勝利になるボスと、その禁止区間のオブジェクト.
    /// </summary>
    private SwipeCharBase bossUnit = null;
    /// <summary>
    /// Taken from the boss's GetForbiddenObj in InitBoss, only when the resolved boss returns a
    /// non-null object.
    /// </summary>
    private GameObject bossForbiddenObj = null;
    /// <summary>
    /// Built lazily in InitBoss as a fallback filter: PlayerNumber 1 units whose IsBoss is true.
    /// </summary>
    private Predicate<UnitBase> bossCondition = null;

    /// <summary>
    /// コンボ数(必殺技のリキャストに使う).
    /// </summary>
    private int m_Combos = 0;

    /// <summary>
    /// 必殺技ボタンが押せるか(カットイン中は押せない).
    /// </summary>
    private bool IsButtonActive = true;

    /// <summary>
    /// 兵隊のパラメータを設定する.
    /// </summary>
    /// <param name="tsb">Tsb.</param>
    /// <param name="param">Parameter.</param>
    private void InitSoldierParameter(ref SwipeTeam tsb, GameData.SoldierParameter param)
    {
        // A null parameter leaves every value on the team unchanged.
        if (param != null)
        {
            tsb.MaxMoveSpeed = param.MaxMoveSpeed;
            tsb.MoveVelocity = param.MoveVelocity;
            tsb.AttackDuration = param.AttackDuration;
            // Each radius is stored twice, plainly and squared, so any later change to one must
            // keep the other matching; for example an AttackRadius of 2 stores AttackRadiusSqr 4.
            tsb.AttackRadiusSqr = param.AttackRadius * param.AttackRadius;
            tsb.AttackRadius = param.AttackRadius;
            tsb.AttackRangeRadiusSqr = param.RangeAttackRadius * param.RangeAttackRadius;
            tsb.AttackRangeRadius = param.RangeAttackRadius;
            tsb.ActionCount = param.ActionCount;
            tsb.MoveInertiaDistSqr = param.MoveInertiaDist * param.MoveInertiaDist;
            tsb.MoveInertiaDist = param.MoveInertiaDist;
            tsb.MoveSpeedPenalty = param.MoveSpeedPenalty;
            tsb.UnitRadius = param.UnitRadius;
            tsb.UnitRadiusSqr = param.UnitRadius * param.UnitRadius;
            tsb.isPassObstacleAttack = param.isPassObstacleAttack;
            tsb.AttackSEName = param.AttackSEName;
            tsb.MoveSEName = param.MoveSEName;
            tsb.ShoutSEName = param.ShoutSEName;

            // 対人戦の場合、防衛チームはMove速度が変わるので再設定を行う.
            if(this.IsPvP() && tsb.PlayerNumber == 1)
            {
                // These two lines run after the common assignment and overwrite it, so in PvP the
                // defending side (PlayerNumber 1) ends up with the defense speeds.
                tsb.MaxMoveSpeed = param.DefenseMaxMoveSpeed;
                tsb.MoveVelocity = param.DefenseMoveVelocity;
            }
        }
    }

    /// <summary>
    /// 一般ボタンを更新する.
    /// </summary>
    void UpdateGeneralButton()
    {
        // 配置可能かどうかをチェック.
        PlayerGeneralData pData;
        // Each GUI slot reads PlayerData at the same index, so PlayerData needs at least as many
        // entries as there are slots.
        for (int i = 0; i < GUI_BattleB_UnitSlots.Length; i++)
        {
            pData = PlayerData[i];

            // The gauge is rounded up before the comparison, so a gauge of 2.1 counts as 3 and
            // activates a slot whose TownSortieGauge is 3; a slot with no troop data is always
            // inactive.
            if (pData.mTroopData != null && Mathf.Ceil(sortieGauge) >= pData.mTroopData.TownSortieGauge)
            {
                GUI_BattleB_UnitSlots[i].setActiveButtonIcon = true;
            }
            else
            {
                GUI_BattleB_UnitSlots[i].setActiveButtonIcon = false;
            }
        }
    }

    /// <summary>
    /// プレハブ生成された一般達からユニットを返却する.
    /// </summary>
    /// <returns>一般ユニット.</returns>
    /// <param name="generalParameter">一般パラメータ.</param>
    private GameObject GetTeamInstance(GameData.GeneralParameter generalParameter, int level, UnityEngine.Vector3 pos)
    {
        GameObject objectBase = null;

        // Only the first free entry for this general and level is claimed; if none is free, the
        // loop ends and null is returned.
        List<PreInstancedObject> preInstancedObjects = this.GetPreInstanedObjectList(generalParameter, level);

        for (int count = 0; count < preInstancedObjects.Count; count++)
        {
            if (preInstancedObjects[count].isFree)
            {
                // 召喚したらフラグを真にする.
                PreInstancedObject g = preInstancedObjects[count];
                g.isFree = false;
                // The element is copied out, its flag cleared, and the copy stored back, so the
                // claim lands in the list even when the element type is a struct.
                preInstancedObjects[count] = g;

                objectBase = preInstancedObjects[count].instance;

                // スクリプトを有効にし、Boxへの収集と全ての兵士を表示させる.
                SwipeTeam team = objectBase.GetComponent<SwipeTeam>();
                // Undoes the hiding done when the pool was built: team members first, then every
                // skinned and plain mesh renderer below the object.
                team.MemberSetEnabled(true);

                // メッシュ系のレンダラーを有効にする.
                SkinnedMeshRenderer[] skinnedMeshRendereres = objectBase.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < skinnedMeshRendereres.Length; i++)
                {
                    skinnedMeshRendereres[i].enabled = true;
                }

                // メッシュ系のレンダラーを有効にする.ATUT-282
                MeshRenderer[] meshRendererss = objectBase.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshRendererss.Length; i++)
                {
                    meshRendererss[i].enabled = true;
                }
              

                // The collider was disabled when the pool was built; it is turned back on here
                // before the object is moved to the requested spawn position.
                objectBase.GetComponent<SphereCollider>().enabled = true;
                objectBase.transform.position = pos;

                break;
            }
        }

        // Null when every pooled object for this general and level is already claimed.
        return objectBase;
    }

    /// <summary>
    /// プレハブ生成された一般達から、創生バッファが足りているか確認し、ユニットを返却する.
    /// </summary>
    /// <param name="general">一般パラメータ</param>
    /// <returns>タワー生成実行可否(生成で,true否で false)</returns>
    private bool CheckFreeTeamInstance(GameData.GeneralParameter general, int level)
    {
        bool result = false;
        // With pooling turned off there is nothing to run out of, so the check always passes.
        if (this.isUsePreInstancedObject == false)
        {
            return result = true;
        }

        List<PreInstancedObject> preInstancedObjects = GetPreInstanedObjectList(general, level);

        for (int count = 0; count < preInstancedObjects.Count; count++)
        {
            if (preInstancedObjects[count].isFree)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Merges pool requests by general number and level. The count comes from the soldier
    /// parameter's PreInstanceTeamCount unless predictObjCount is positive. Two calls for the same
    /// pair with counts 3 and 3 give one entry with Num 6. A later call keeps the Param stored by
    /// the first call, even if isDefenseTeam differs. A null general is ignored.
    /// </summary>
    private void AddPreInstancedList(GameData.GeneralParameter generalParam, int level, bool isDefenseTeam, int predictObjCount = 0)
    {
        if (generalParam == null)
        {
            return;
        }

        GameData.SoldierParameter param = gameData.GetSoldierParameter(generalParam.UnitType, level, isDefenseTeam, generalParam.ModelType);

        int instRequestCount = param.PreInstanceTeamCount;

        if (predictObjCount > 0)
        {
            instRequestCount = predictObjCount;
        }

        // 既にあったら足していく.(+=).
        if (this.preInstancedList.Exists(x => x.General.GeneralNo == generalParam.GeneralNo && x.Level == level))
        {
            for (int index = 0; index < this.preInstancedList.Count; index++)
            {
                if (this.preInstancedList[index].General.GeneralNo == generalParam.GeneralNo && this.preInstancedList[index].Level == level)
                {
                    this.preInstancedList[index].Num += instRequestCount;
                    break;
                }
            }
        }
        // なかったら新しく作る.
        else
        {
            PreInstancedObjectList instGeneral = new PreInstancedObjectList();
            instGeneral.General = generalParam;
            instGeneral.Param = param;
            instGeneral.Num = instRequestCount;
            instGeneral.Level = level;

            this.preInstancedList.Add(instGeneral);
        }
    }

    /// <summary>
    /// プレハブ生成された一般達.
    /// 重い処理の為、複数回フレーム分けをして実行する.
    /// </summary>
    /// <returns></returns>
    private IEnumerator CreatePreInstancedGenerals(bool keepPreInsanceObject)
    {
        // With pooling off, the coroutine only yields once and builds nothing.
        if (isUsePreInstancedObject == true)
        {
            LoadingCtrl.SetGage(1.0f);

            // 生成物の数をまず計算してから生成する.
            int objectCount = 0; 

            for (int i = 0; i < this.preInstancedList.Count; i++)
            {
                int generalNum = preInstancedList[i].Num;

                // The parameter's Object array is emptied once per entry before its objects are
                // created.
                this.preInstancedList[i].Param.Object = new string[] { };

                for (int n = 1; n <= generalNum; n++)
                {
                    GameObject obj = CreateTeamInstance(preInstancedList[i].General, preInstancedList[i].Param, Vector3.zero);
                    // Objects are spread out along z by 5 units per object created so far across
                    // all entries, so the third object created sits at z -10.
                    obj.transform.position += new Vector3(0.0f, 0.0f, objectCount * -5.0f);
                    obj.transform.localScale = new Vector3(0.006f, 0.006f, 0.006f);

                    LoadingCtrl.SetGage(4f);

                    // SkilledSwordIconを無効にする.
                    if (this.IsEnableFaceIcon() == false)
                    {
                        obj.GetComponent<SwipeTeam>().m_isEditSkilledSordIcon = true;
                    }

                    // Each pooled object starts inactive, with its renderers, SwipeTeam script and
                    // collider all disabled. GetTeamInstance re-enables the renderers and collider
                    // when it claims the object.
                    obj.SetActive(false);

                    // 通常の場合はMeshRedererを全て無効にしておく( クエスト上は無効を標準にしない).
                    SkinnedMeshRenderer[] skinnedMeshRenderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
                    for (int j = 0; j < skinnedMeshRenderers.Length; j++)
                    {
                        skinnedMeshRenderers[j].enabled = false;
                    }

                    MeshRenderer[] meshRenderers = obj.GetComponentsInChildren<MeshRenderer>();
                    for (int j = 0; j < meshRenderers.Length; j++)
                    {
                        meshRenderers[j].enabled = false;
                    }
                    LoadingCtrl.SetGage(4f/5f);

                    // SwipeTeamを動作させない.
                    obj.GetComponent<SwipeTeam>().enabled = false;
                    obj.GetComponent<SphereCollider>().enabled = false;
                    LoadingCtrl.SetGage(3f / 5f);
                    SwipeTeam team = obj.GetComponent<SwipeTeam>();

                    // Vitality is re-initialised from the team's own current value so the pooled
                    // copy starts from its configured amount.
                    team.InitVitality(obj.GetComponent<SwipeTeam>().GetVitality());
                    // Detached from any parent so it stays alive independently of the object that
                    // created it.
                    obj.transform.parent = null;

                    LoadingCtrl.SetGage(2f / 5f);

                    PreInstancedObject newObj = new PreInstancedObject();
                    newObj.instance = obj;
                    newObj.isFree = true;
                    preInstancedList[i].ObjectList.Add(newObj);

                    objectCount++;
                    LoadingCtrl.SetGage(1f/5f);
                    // Every object waits for the end of the frame. CheckBatchInstanceCount can add
                    // a further one-frame yield after each batch.
                    yield return new WaitForEndOfFrame();
                    LoadingCtrl.SetGage(0.0f);

                    if (CheckBatchInstanceCount() == true)
                    {
                        yield return 0; // 処理を一旦停止し、処理を次フレームへと送る.
                    }
                }
            }
        }

        yield return 0;
    }

    /// <summary>
    /// 1フレームで生成する数(PreInstanceCreateCount)に達したか.
    /// </summary>
    private bool CheckBatchInstanceCount()
    {
        // The counter is never reset here, so batches count across all entries. With
        // PreInstanceCreateCount 4 this returns true on the 4th, 8th, 12th call. A value of zero
        // or less never triggers the extra yield.
        mPreInstancedCount++;
        return PreInstanceCreateCount > 0 && mPreInstancedCount % PreInstanceCreateCount == 0;
    }

    /// <summary>
    /// 部隊に顔アイコンを出すか(シーンで設定).
    /// </summary>
    public bool EnableFaceIcon = false;

    private bool IsEnableFaceIcon()
    {
        return EnableFaceIcon;
    }

    // プレハブ生成された一般達から引数で設定された一般達のListを返す.
    private List<PreInstancedObject> GetPreInstanedObjectList(GameData.GeneralParameter general, int level)
    {
        // プレハブ生成された一般達から同じ一般達から引数で設定された 一般達を返す.
        foreach (PreInstancedObjectList generalObject in preInstancedList)
        {
            // Returns the object list of the first entry matching both the general number and the
            // level; null when no entry matches.
            if (generalObject.General.GeneralNo == general.GeneralNo)
            {
                // 要素の条件があるならそれも取れる
                if (generalObject.Level == level)
                {
                    return generalObject.ObjectList;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// ゲーム終了の判定.
    /// </summary>
    public void BattleEndCheck()
    {
        // An invasion battle is won once ActiveRampartNo reaches zero. A team battle is won once
        // every wave manager reports its wave ended.
        if (IsInvasionBattle() == true)
        {
            // 占領報告された数で判定.
            if (ActiveRampartNo == 0)
            {
                GameSet(GameStat.WinSeq);

                // キングが敵を倒し終わった後にWin演出をされる様にする.
                GetKing().StartMovePosition();
                // Both swipe effects are switched off as soon as the win is set.
                UpdateSwipeChargeEffect(false, Vector3.zero);
                UpdateSwipeEffect(false, Vector3.zero, false);
            }
        }
        else if (this.IsTeamBattle() == true)
        {
            // Waveが終了してたら勝利.
            bool endWave = true;
            // An empty waveManagers collection leaves endWave true, so the team battle counts as
            // won.
            foreach (WaveManager n in waveManagers)
            {
                if (n.IsWaveEnd() == false)
                {
                    endWave = false;
                    break;
                }
            }
            if (endWave == true)
            {
                GameSet(GameStat.WinSeq);

                // キングが敵を倒し終わった後にWin演出をされる様にする.
                GetKing().StartMovePosition();
                UpdateSwipeChargeEffect(false, Vector3.zero);
                UpdateSwipeEffect(false, Vector3.zero, false);
            }
        }

        // KingのHPが0になった=負け.
        if (this.IsBattleEnded() == false)
        {
            // Losing needs king vitality to be exactly 0.0; the check is skipped once a win was
            // already set in this call or earlier.
            if (swipeKing.GetVitality() == 0.0f)
            {
                GameSet(GameStat.Lose);
            }
        }

        // End parameters are written only for a win or a loss, and never during the defense test
        // preview.
        if ((StatusGame == GameStat.WinSeq || StatusGame == GameStat.Lose) && !StayBarrier._IsSetDefenseTest)   // 防衛プレビューは送らない
        {
            // 対人戦の場合
            if (IsPvP() == true)
            {
                int winner;
                if (StatusGame == GameStat.WinSeq)
                {
                    // PvP records winner 1 for a win and 2 for a loss. Outside PvP only a win
                    // records 0; a loss writes nothing here.
                    winner = 1;
                }
                else
                {
                    winner = 2;
                }

                BattleEndSetEndParam(winner);   // 終了パラメータを更新しておく.
            }
            // 通常の場合.
            else if (StatusGame == GameStat.WinSeq)
            {
                BattleEndSetEndParam(0);
            }
        }
    }

    /// <summary>
    /// 勝利・敗北時のSeq画像のアニメーションが再生完了時のコールバック関数.
    /// </summary>
    public void OnCompleteWinLoseAnim()
    {
        // Moves GameOver on to GameOverShowed when the animation ends; other states are left
        // unchanged.
        if (GetGameStat() == GameStat.GameOver)
        {
            GameSet(GameStat.GameOverShowed);
        }
    }

    /// <summary>
    /// コンティニュー選択画面表示.
    /// </summary>
    private void ShowContinueWindow()
    {
        // 対人戦中はオンラインの設定優先.
        if (RexOnlineProc.IsEnabled() == true && IsPvP() == false)
        {
            // 指定のJewel個数になっているかどうか.
            GUI_Battle.coninueJewelCost = RexOnlineProc.ContinueJewel;
        }
        else
        {
            // Offline, or in PvP, the continue cost is a fixed 10 jewels instead of the server's
            // ContinueJewel.
            GUI_Battle.coninueJewelCost = 10;
        }

        GUI_Battle.isContinueWindowVisible = true;

        // ラストシーンを隠して、コンティニューを表示.
        GUI_Battle.HideLoseAnim();
    }

    /// <summary>
    /// GUI_Battle_Continueからコンティニューボタンが押された時に呼ばれるコールバック.
    /// </summary>
    public void OnClickContinueButton()
    {
        GUI_Battle.isContinueWindowVisible = false;
        // Jewelを消費する.
        ContinueAsync(GUI_Battle.coninueJewelCost, BattleContinue);
    }

    public void OnClickGiveupButton()
    {
        BattleGiveup();
    }

    /// <summary>
    /// Jewel消費計算.
    /// </summary>
    /// <param name="cost">Jewel数.</param>
    /// <param name="callback">消費成功だった場合true、消費に失敗していた場合false.</param>
    public void ContinueAsync(int cost, System.Action<bool> callback)
    {
        // Three outcomes. Too few jewels calls back false at once. An online non-PvP battle hands
        // the continue to a RexOnlineProc coroutine, which gets the continue count and the
        // callback. Otherwise the jewels are deducted locally and the callback gets true.
        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();

        // Jewelが足りてるかどうか確認.
        if (playerData.IsLackJewel(cost))
        {
            callback(false);
            return;
        }
        else
        {
            if (RexOnlineProc.IsEnabled() == true && IsPvP() == false)
            {
                GUI_ServerCommunicate svComm = SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance;
                if (svComm != null)
                {
                    // Flags the server-communication GUI as busy; BattleContinue clears the flag
                    // again.
                    svComm.communicating = true;
                }
                SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Battle_ContinueBattle(mContinueCount, callback));
                return;
            }
            else
            {
                playerData.SetJewel(playerData.jewel - cost);

                callback(true);
            }
        }
    }

    /// <summary>
    /// ボスのHPがもとにもどったり、ジュエルを消費する.
    /// </summary>
    /// <param name="isOK">可能かどうか.</param>
    public void BattleContinue(bool isOK)
    {
        // オンラインを有効にしていて、対人戦ではない場合.
        if (RexOnlineProc.IsEnabled() == true && IsPvP() == false)
        {
            // Clears the communicating flag set by ContinueAsync before the result is acted on.
            GUI_ServerCommunicate svComm = SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance;
            if (svComm != null)
            {
                svComm.communicating = false;
            }
        }

        if (isOK == true)
        {
            // コンティニューが完了したら、開始からロードして、ボスのHPを100%にしてバトルを開始する.
            StartCoroutine("ContinueBattle", 1.0f);
        }
        else
        {
            // A refusal shows an alert whose OK handler closes it and reopens the continue window,
            // so the player can choose again.
            GUI_Battle.ShowAlertWindow("聖霊石が足りません", "聖霊石が足りないためコンティニューできません。", OnPushCantContinueOKButton);
        }
    }

    /// <summary>
    /// コンティニューが使用不可能かどうかした場合のWindowを閉じて、選択肢盤面を再出させる.
    /// </summary>
    private void OnPushCantContinueOKButton()
    {
        GUI_Battle.HideAlertWindow();
        ShowContinueWindow();
    }

    /// <summary>
    /// 戦闘を終える時、出撃で使った人口(残りの人口と出撃ゲージにない分)を消費した人口に加え、街の人口から引く.
    /// </summary>
    private void CalcLostPopulation()
    {
        // Population used in the battle is whatever is missing from population plus gauge. For
        // example, a start of 100 with 60 population and 15 in the gauge adds 25 to
        // mSpentPopulation.
        mSpentPopulation += mStartPopulation - (mPopulation + sortieGauge);
        if (!StayBarrier.IsTutorial && !StayBarrier._IsSetDefenseTest)   // 街の人口で戦った時
        {
            // Rounded to whole people and taken from the town only when the fight used the town's
            // population: not in the tutorial or the defense test.
            GameDataHolder.Instance.PopulationNum -= (long)System.Math.Round(mSpentPopulation);
        }
    }

    /// <summary>
    /// 降参選択のコールバック.
    /// </summary>
    private void BattleGiveup()
    {
        // 戦闘実行中だったら戦闘終了.
        if (StayBarrier && StayBarrier.IsDevelopmentMode() == false)
        {
            // 得られる人口カウントを送信する.
            CalcLostPopulation();

            GameDataHolder.Instance.isUseFreeGoldDoubleBell = false;

            SetEnableTacticsPowerUp(false);

            // Order: lost population is settled first, then the state changes, then end parameter
            // 2 is recorded, and finally the coroutine changes the scene.
            GameSet(GameStat.WaitLoading);

            BattleEndSetEndParam(2);

            StartCoroutine(BattleGiveupCo());
        }
    }

    private IEnumerator BattleGiveupCo()
    {
        // 指定の時間が来たら、次の画面に遷移させる.
        yield return new WaitForSeconds(0.0f);

        // 次のシーンへ移行するべき.
        if (IsPvP() == true)
        {
            yield return new WaitForEndOfFrame();

            // Both branches wait one frame end and return to the City scene with the same
            // arguments.
            StayBarrier.ChangeScene(RexStayProc.SceneType.City, 0, null);
        }
        else
        {
            yield return new WaitForEndOfFrame();

            StayBarrier.ChangeScene(RexStayProc.SceneType.City, 0, null);
        }
    }

    /// <summary>
    /// ボスから生成されるボスとは別の巨大なキングに対応するUnit情報を取得する.
    /// </summary>
    /// <returns></returns>
    public SwipeKing GetKing()
    {
        return swipeKing;
    }

    /// <summary>
    /// 倒したら敗北もしくはゲームクリアしたりする場合の対象となるボス.
    /// PlayerNumber 1 に対応した存在.
    /// </summary>
    /// <param name="boss">Boss base.</param>
    private void InitBoss(SwipeBossBase boss)
    {
        // Resolves the boss only once; a non-null bossUnit makes later calls do nothing.
        if (bossUnit == null)
        {
            SwipeCharBase character = null;

            SwipeBossBase swipeBoss = null;

            if (boss)
            {
                swipeBoss = boss;
            }
            else
            {
                swipeBoss = FindObjectOfType(typeof(SwipeBossBase)) as SwipeBossBase;
            }
            // bossBattle is set even when the found boss is editor-only. Such a boss is then not
            // used as bossUnit.
            bossBattle = swipeBoss;

            if (swipeBoss && !swipeBoss.isEditorOnly)
            {
                character = swipeBoss as SwipeCharBase;

                if (character)
                {
                    GameObject go = character.GetForbiddenObj();
                    if (go)
                    {
                        bossForbiddenObj = go;
                    }
                }
            }

            if (character == null)
            {
                if (bossCondition == null)
                {
                    bossCondition = x => (x.PlayerNumber == 1 && x.IsBoss() == true);
                }
                // Fallback when no usable boss object was found: the first PlayerNumber 1 unit
                // flagged as boss in the unit list.
                List<UnitBase> unitList = this.GetUnitList(bossCondition);

                foreach (UnitBase unit in unitList)
                {
                    SwipeCharBase charBase = (SwipeCharBase)unit;

                    if (charBase)
                    {
                        character = charBase;
                        break;
                    }
                }
            }

            bossUnit = character;
        }
    }

    // SwipeBattleから独立してBossのスクリプトを参照するための手段として、
    // SwipeCharBaseスクリプトが保管されたゲームオブジェクトを返す関数.
    public SwipeCharBase GetBoss(int roleTeam, bool force = false)
    {
        SwipeCharBase result = null;

        // 守護神側のDamage与える対象取得.
        if (roleTeam == 1)
        {
            if (bossUnit)
            {
                if (bossUnit.enabled || force == true)   // 通常ゲームオブジェクトの起動不可能状態.
                {
                    return bossUnit;
                }
            }
        }
        // 守護神側の玉座Object取得.
        else
        {
            result = GetKing();
        }

        return result;
    }
    /// <summary>
    /// ユニットリストを取得する.
    /// </summary>
    /// <returns>条件を満たすユニットリスト.</returns>
    /// <param name="condition">取得条件.</param>
    public List<UnitBase> GetUnitList(Predicate<UnitBase> condition = null)
    {
        // Without a condition the live unitList itself is returned, so callers that change it
        // change the battle's list. FindAll returns a new list.
        if (condition == null)
        {
            return unitList;
        }
        else
        {
            return unitList.FindAll(condition);
        }
    }

    /// <summary>
    /// ユニットをリストに追加する.
    /// </summary>
    /// <param name="unit">追加するユニット.</param>
    public void AddUnit(UnitBase unit)
    {
        unitList.Add(unit);
    }


    /// <summary>
    /// ユニットを削除する.
    /// </summary>
    /// <param name="unit">削除するユニット.</param>
    public void DestroyUnit(UnitBase unit)
    {
        // HPゲージを削除する.
        unit.DestroyHPGauge();

        // Removal and destruction happen at once, unlike MoveOutsideUnit.
        unitList.Remove(unit);
        UnityEngine.Object.Destroy(unit.gameObject);
    }

    /// <summary>
    /// ユニットを削除する.
    /// リストから除去し、画面外へ移動してから削除.
    /// </summary>
    /// <param name="unit">削除するユニット.</param>
    public void MoveOutsideUnit(UnitBase unit, float waitTime = 0.0f)
    {
        // HPゲージを削除する.
        unit.DestroyHPGauge();

        // The unit leaves the list at once but is only parked far above the field; its GameObject
        // is destroyed after waitTime by the coroutine below.
        unitList.Remove(unit);
        unit.baseTransform.position = new Vector3(0, 10000, 0); // ENEMYを上の方に非表示する感じ.
        DestroyEffectStruct des;
        des.obj = unit.gameObject;
        des.lifeTime = waitTime;
        StartCoroutine("MoveOutsideUnitRepeals", des);
    }

    /// <summary>
    /// ユニット削除を遅らせる.
    /// </summary>
    /// <param name="unit">Unit.</param>
    IEnumerator MoveOutsideUnitRepeals(DestroyEffectStruct unit)
    {
        // Destroys the parked object once the delay has passed.
        yield return new WaitForSeconds(unit.lifeTime);

        UnityEngine.Object.Destroy(unit.obj);
    }

    /// <summary>
    /// エフェクトを削除する.
    /// </summary>
    /// <param name="Obj">エフェクトのオブジェクト.</param>
    /// <param name="wasteness">削除にかかる時間.</param>
    public void DestroyEffectObject(GameObject Obj, float wasteness)
    {
        DestroyEffectStruct des;

        des.obj = Obj;
        des.lifeTime = wasteness;

        // Started by name with the object and its delay packed into one struct.
        StartCoroutine("DestroyEffect", des);
    }


    /// <summary>
    /// 経過時間を取得する.
    /// </summary>
    /// <returns>経過時間.</returns>
    public double GetElapsedTime()
    {
        // Combines seconds spent in the current wave with earlier wave time kept in milliseconds.
        // TimeLimit 180, 150 seconds remaining and wave_ClearTimeLong 20000 give (180000 - 150000
        // + 20000) / 1000 = 50.
        return ((TimeLimit * 1000 - remainingDeadLineSecond * 1000 + wave_ClearTimeLong) / 1000);
    }

    /// <summary>
    /// 残り時間に応じた表示色を取得する.
    /// </summary>
    /// <returns>色.</returns>
    /// <param name="timeLimit">残り時間.</param>
    private Color GetTimeLimitColor(float timeLimit)
    {
        // Ten seconds or less always shows red, whatever the target time.
        if (10.0f >= timeLimit)
        {
            return (Color.red);
        }
        else
        {
            //目標クリアタイムが設定されている場合、基準タイムを越していたら別の色になる（特別ルール）.
            if (this.IsPvP() == false && Tutorial == null && this.stageInfo.TargetTime > 0.0f)
            {
                // Elapsed time includes earlier waves. TimeLimit 180, 120 remaining and 30000 ms
                // of earlier waves give 60 + 30 = 90, which uses the special color if TargetTime
                // is 90 or more; otherwise the color is white.
                float elapsedTime = ((float)this.TimeLimit - timeLimit) + (this.wave_ClearTimeLong / 1000f);

                if (elapsedTime <= stageInfo.TargetTime)
                {
                    return new Color(0.46f, 0.99f, 0.99f);
                }
            }

            return (Color.white);
        }
    }

    /// <summary>
    /// コンボを追加する.
    /// </summary>
    public void AddCombo(GameObject dead, float dir, bool swirl, UnitBase pLast)
    {
        // A SwipeTeam as pLast adds its TotalCombo scaled by ComboCountRate and truncated; 7 at
        // rate 1.5 adds 10. A null pLast adds 1. Any other unit adds nothing but still restarts
        // the combo timer.
        int comboBonus = 0;

        int orgCombo = m_Combos;
        if (pLast)
        {
            SwipeTeam swc = pLast as SwipeTeam;
            if (swc)
            {
                if (swc.ComboCountRate != 1.0f)
                {
                    comboBonus = (int)((float)swc.TotalCombo * swc.ComboCountRate);
                }
                else
                {
                    comboBonus = swc.TotalCombo;
                }

                m_Combos += comboBonus;

                // 表示用.
                comboCount += comboBonus;
            }
        }
        else
        {
            comboBonus = 1;

            m_Combos += comboBonus;

            // 表示用.
            comboCount += comboBonus;
        }

        remainingComboSecond = ComboTime;
        // The tutorial check fires only on the call that carries the combo count from below 200 to
        // 200 or more.
        if (Tutorial != null && orgCombo < 200 && 200 <= m_Combos)
        {
            Tutorial.StartCheck_200Combo();
        }
        // The same bonus that raised the combo count is fed into the special attack recast.
        UpdateSpecialAttackRecast(comboBonus);
    }

    /// <summary>
    /// スキル利用可能化状態の確認を行う.
    /// </summary>
    public void UpdateSpecialAttackRecast(int addRecast)
    {
        // The first slot charges new_special_attack_recast_time and the last slot charges
        // new_generalindex_spawn_recast_time, each against its own troop's
        // SpecialAttackRecastComboCount. With a single player entry, sub is 0 and both counters
        // drive slot 0.
        if (Tutorial == null ||
           Tutorial.IsInvalidSpecialAttack() == false)
        {
            int sub = this.PlayerData.Count - 1;
            GameData.SpecialAttackParameter sub7gou = this.PlayerData[0].specialAttackParameter;
            GameData.SpecialAttackParameter sub8gou = this.PlayerData[sub].specialAttackParameter;

            int sub7gouCost = this.PlayerData[0].mTroopData.SpecialAttackRecastComboCount;

            // 7弾目コスト.
            if (sub7gou != null)
            {
                // まだ最大じゃない場合.
                if (new_special_attack_recast_time < sub7gouCost)
                {
                    // リキャスト増加.
                    new_special_attack_recast_time += addRecast;
                    // Progress is computed from the sum before the clamp below. With a cost of 50,
                    // a counter at 45 and 10 added, the sum is 55 before it is set back to 50.
                    GUI_BattleB_UnitSlots[0].buttonCollTimeProgress = (float)new_special_attack_recast_time / (float)sub7gouCost;

                    if (new_special_attack_recast_time >= sub7gouCost)
                    {
                        GUI_BattleB_UnitSlots[0].isVisibleEffect = true;

                        // Clamped to the cost; the ready sound and the tutorial check run only on
                        // the call that reaches the cost.
                        new_special_attack_recast_time = sub7gouCost;

                        SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_108", false, true);

                        if (Tutorial != null)
                        {
                            Tutorial.StartCheck_SkillEnabled();
                        }
                    }
                }
            }
            // The last slot is handled only if the GUI has a slot at that index and the last
            // player entry has a special attack.
            if (GUI_BattleB_UnitSlots.Length > sub && sub8gou != null)
            {
                int sub8gouCost = this.PlayerData[sub].mTroopData.SpecialAttackRecastComboCount;   // the last slot's, where it holds a troop
                // まだ最大じゃない場合.
                if (new_generalindex_spawn_recast_time < sub8gouCost)
                {
                    // リキャスト増加.
                    new_generalindex_spawn_recast_time += addRecast;
                    GUI_BattleB_UnitSlots[sub].buttonCollTimeProgress = (float)new_generalindex_spawn_recast_time / (float)sub8gouCost;

                    if (new_generalindex_spawn_recast_time >= sub8gouCost)
                    {
                        GUI_BattleB_UnitSlots[sub].isVisibleEffect = true;

                        new_generalindex_spawn_recast_time = sub8gouCost;

                        SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_108", false, true);

                        if (Tutorial != null)
                        {
                            Tutorial.StartCheck_SkillEnabled();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// コンボが0になった時のコンボ初期化するフラグ.
    /// </summary>
    public void OnComboEnd(int count)
    {
        // Clears the recast combo counter and the timer; the display counter comboCount is not
        // reset here.
        m_Combos = 0;
        remainingComboSecond = 0;
    }

    //　出撃ゲージ変更.
    private void SetSortie(float n)
    {
        // Clamps the gauge to 0..MaxSortie, and reaching the maximum turns on the coin display.
        // The bar shows the rounded-up value: with MaxSortie 50 a gauge of 24.2 shows 25/50 = 0.5.
        sortieGauge = n;
        if (sortieGauge >= MaxSortie)
        {
            sortieGauge = MaxSortie;

            // コイン表示を行う.
            isShowSortieCoin = true;
        }
        else if (sortieGauge < 0.0f)
        {
            sortieGauge = 0.0f;
        }

        GUI_Battle.sortieProgress = Mathf.Ceil(sortieGauge) / MaxSortie;
    }

    /// <summary>
    /// ゲージを増加させる.
    /// </summary>
    /// <param name="n">n.</param>
    private void AddSortie(float n)
    {
        // 最大参謀力ゲージで換算
        float maxLeftSortieGauge;
        // MaxSortie 100, limit rate 0.5 and gauge 40 give a cap of 50, so an add of 20 is cut to
        // 10. If the gauge were already 60, the cap becomes 60 and the add becomes 0.
        if (sortieGaugeLimitRate > 0.0f)
        {
            maxLeftSortieGauge = MaxSortie * sortieGaugeLimitRate;

            if (maxLeftSortieGauge < sortieGauge)
            {
                maxLeftSortieGauge = sortieGauge;
            }
        }
        else
        {
            maxLeftSortieGauge = MaxSortie;
        }

        // 最大値を超えない.
        if (n >= maxLeftSortieGauge - sortieGauge)
        {
            n = maxLeftSortieGauge - sortieGauge;

            // コイン表示を行う.
            isShowSortieCoin = true;
        }

        // 必要数を超えない.
        if (n > mSortiePopulation)
        {
            n = (float)mSortiePopulation;

            // コイン表示を行う.
            isShowSortieCoin = true;
        }

        // Only a positive amount is taken from the sortie population and the live population. A
        // negative amount skips this and only lowers the gauge through SetSortie.
        if (n > 0)
        {
            mSortiePopulation -= n;
            GUI_Battle.totalSortieNum = (long)System.Math.Round(mSortiePopulation);
            mPopulation -= n;
            GUI_Battle.liveNum = (long)mPopulation;
        }

        SetSortie(sortieGauge + n);

        // The lose countdown starts only when population plus the rounded-up gauge can no longer
        // pay the cheapest sortie, no countdown is already showing, buttons are unlocked, and no
        // living player soldier remains.
        if (mSortiePopulation + Mathf.Ceil(sortieGauge) < minSortieCost && GUI_Battle.lostPopulationLoseInfoHasEffect == false && GUI_Battle.lockButton == false)
        {
            if (playerSoldierCondition == null)
            {
                playerSoldierCondition = (x => (x.PlayerNumber == 0 && x.IsSoldier() == true && x.IsDead() == false && x.IsEffectUnit() == false));
            }
            List<UnitBase> unitList = this.GetUnitList(playerSoldierCondition);

            if (unitList.Count == 0)
            {
                lostPopulationCountdown = 10.0f;
                GUI_Battle.lostPopulationLoseCountValue = (int)System.Math.Ceiling(lostPopulationCountdown);
                GUI_Battle.lostPopulationLoseInfoHasEffect = true;
            }
        }
    }

    /// <summary>
    /// 参謀力ゲージの最大値を計算する.
    /// </summary>
    private void CalcMaxSortie()
    {
        // Additions come before the multiplier: base 100, +20, ×1.5 gives 180.
        float max = baseMaxSortie;    // 基礎値.
        max += sortieGaugeMax;             // 加算参謀力.
        max *= sortieGaugeMaxMul;             // 乗算乗算参謀力.

        MaxSortie = max;
    }

    /// <summary>
    /// ゲージの回復間隔を計算する.
    /// </summary>
    private void CalcSortieRepair()
    {
        // Starts at 20% of MaxSortie, so CalcMaxSortie must run first. MaxSortie 180 gives 36;
        // adding 4 gives 40, then the permanent multiplier, the temporary add and multiplier, and
        // the trap rate apply in that order.
        float repairbase = MaxSortie * SORTIE_REPAIR_RATE;	// 基礎値 * 20%(定数).
        repairbase += sortieGaugeRepair;                             // 加算回復値.
        repairbase *= sortieGaugeRepairMul;                             // 加算回復乗数.
        repairbase += specialAttackSortieRepairAdd;                         // 加算回復値(一時的).
        repairbase *= specialAttackSortieRepairMul;                         // 加算回復乗数(一時的).
        repairbase *= trapSortieRepairRate;                   // プレイヤーのHPでの回復倍率.

        SortieRepair = repairbase;
    }

    private void ChangeSortieSplit()
    {
        // The selected unit's sortie cost as a fraction of the full gauge; a cost of 30 with
        // MaxSortie 120 gives 0.25.
        PlayerGeneralData generalData = PlayerData[GUI_Battle.sortieUnit];

        GUI_Battle.totalSpawnLimit = generalData.mTroopData.TownSortieGauge / MaxSortie;
    }

    private void CheckSortieLimit()
    {
        // Hysteresis: once in LIMIT, the mode returns to NORMAL only when living player soldiers
        // fall to half of SortieLimitMax or fewer. With a max of 20 and an alert rate of 0.8, 16
        // soldiers give ALERT, 20 give LIMIT, and LIMIT holds until 10.
        List<UnitBase> unitList = this.GetUnitList(x => (!x.IsDead() && x.PlayerNumber == 0 && x.IsSoldier() && !x.IsEffectUnit()));

        // 現在の難易度が行軍・疲弊状態の場合はNORMALMODEに戻れるかチェック.
        if (this.IsSortieLimit() == true)
        {
            if (unitList.Count <= this.SortieLimitMax * 0.5f)
            {
                GUI_Battle.sortieMode = Share.SORTIE_MODE.NORMAL;
            }
        }
        // LIMITにするかチェック.
        else if (unitList.Count >= this.SortieLimitMax)
        {
            GUI_Battle.sortieMode = Share.SORTIE_MODE.LIMIT;
        }
        // ALERTにするかチェック.
        else if (unitList.Count >= this.SortieLimitMax * this.SortieLimitAlert)
        {
            GUI_Battle.sortieMode = Share.SORTIE_MODE.ALERT;
        }
        // NORMALかチェック.
        else
        {
            GUI_Battle.sortieMode = Share.SORTIE_MODE.NORMAL;
        }
    }

    /// <summary>
    /// 行軍・疲弊状態かどうか.行軍の場合はFalse
    /// </summary>
    public bool IsSortieLimit()
    {
        return (GUI_Battle.sortieMode == Share.SORTIE_MODE.LIMIT);
    }

    /// <summary>
    /// 必殺技ボタンがおされたときのコールバック.
    /// </summary>
    public void OnClickSkillButton()
    {
        // Ignored outside the Battle state or while a cut-in has the button locked.
        if (StatusGame == GameStat.Battle && IsButtonActive)
        {
            // クエストでの必殺技使用情報
            PlayerGeneralData pData = PlayerData[GUI_Battle.selectedSkillIndex];
            GUI_Battle.StartSkillAnimation(
                GUI_Battle.selectedSkillIndex,
                pData.mTroopData.TroopsInfo.SpecialAttack.name
            );

            // Both the GUI buttons and IsButtonActive stay off until OnCompleteSkillCutIn restores
            // them.
            SetButtonActive(false);

            // 使用した際に情報蓄積しておく.
            UseSpecialAttack spInfo = new UseSpecialAttack(GUI_Battle.selectedSkillIndex, pData.specialAttackParameter);
            // StartSpecialAttackEffect applies only the last entry of this list, so recording must
            // happen before the cut-in completes.
            UseSPAttacks.Add(spInfo);

            GUIPause();
            GameSet(GameStat.SpecialAttack);
            IsButtonActive = false;

            // 必殺技使用回数.
            if (GUI_Battle.selectedSkillIndex == 0)
            {
                if (this.IsPvP() == false)
                {
                    // WaveNumber is 1-based here. Slot 0 counts as the main skill in both modes.
                    // Other slots count as sub skills only outside PvP.
                    m_BattleEndParam.fWaveCharaHp[WaveNumber - 1].SkillNum++;
                }
                else
                {
                    m_PvPEndParam.fWaveCharaHp[WaveNumber - 1].SkillNum++;
                }
            }
            else if (this.IsPvP() == false)
            {
                m_BattleEndParam.fWaveCharaHp[WaveNumber - 1].SubSkillNum++;
            }

            SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_109", false, true);

            if (Tutorial != null)
            {
                Tutorial.ClearIconList();
            }
        }
    }

    /// <summary>
    /// 必殺技の演出終了時のコールバック.
    /// </summary>
    public void OnCompleteSkillCutIn()
    {
        // SP班Activate.
        StartSpecialAttackEffect();

        // Restores the buttons and resumes the GUI paused in OnClickSkillButton, after the effects
        // have been applied.
        SetButtonActive(true);
        GUIResume();

        IsButtonActive = true;
        // WaitAfterSpecialAttack is started with the short wait constant.
        StartCoroutine(WaitAfterSpecialAttack(WAIT_SECOND_SHORT));
    }

    /// <summary>
    /// 必殺技演出用.
    /// </summary>
    void StartSpecialAttackEffect()
    {
        // Only the most recently recorded special attack is applied; an empty list does nothing.
        int index = UseSPAttacks.Count - 1;
        if (index >= 0)
        {
            UseSpecialAttack useInfo = UseSPAttacks[index];
            for (int i = 0; i < useInfo.SpecialAttack.EffectParameter.Length; i++)
            {
                GameData.SpecialAttackEffectParameter effectParam = useInfo.SpecialAttack.EffectParameter[i];
                List<UnitBase> unitList = GetSpecialAttackTargetList(effectParam);

                // 対象にエフェクト実行.
                ExecSpecialAttackEffect(unitList, useInfo, effectParam, useInfo.SpecialAttack.EffectTime, i);

                // 対象にパーティクル追加.
                foreach (UnitBase unit in unitList)
                {
                    AddSpecialAttackParticle(unit, useInfo, effectParam, useInfo.SpecialAttack.EffectTime, i);
                }

                // BLOWN also spawns a wind effect at the camera's base z, removed one second after
                // the attack's effect time.
                switch (effectParam.Type)
                {
                    case GameData.SPECIAL_ATTACK_TYPE.BLOWN:
                        GameObject windEffect = (GameObject)GameObject.Instantiate(WindEffect);
                        Vector3 basePos = CameraScript.GetBasePos();
                        windEffect.transform.position = new Vector3(0, 0, basePos.z);
                        DestroyEffectObject(windEffect, useInfo.SpecialAttack.EffectTime + 1.0f);
                        break;
                }

                // キャラに状態異常アイコンを表示.
                if (effectParam.GetSkillStatusIcon() != SKILL_STATUS_ICON_TYPE.NONE
                    && effectParam.TargetUnitType == GameData.TARGET_UNIT_TYPE.SOLDIER)
                {
                    if (effectParam.Target == GameData.SPECIAL_ATTACK_TARGET.ALL
                        || effectParam.Target == GameData.SPECIAL_ATTACK_TARGET.PLAYER_ALL)
                    {
                        for (int count = 0; count < GUI_BattleB_UnitSlots.Length; count++)
                        {
                            if (this.PlayerData[count].mTroopData != null)
                            {
                                AddSkillStatusIcon(
                                    count,
                                    effectParam.GetSkillStatusIcon(),
                                    useInfo.SpecialAttack.EffectTime
                                );
                            }
                        }
                    }
                }
            }

            // Turns off the ready effect on the slot whose skill was just used.
            GUI_BattleB_UnitSlots[useInfo.SkillIndex].isVisibleEffect = false;
        }
    }

    /// <summary>
    /// 必殺技_効果実行.
    /// </summary>
	private void ExecSpecialAttackEffect(List<UnitBase> targetList, UseSpecialAttack useInfo, GameData.SpecialAttackEffectParameter spAttack, float effectTime, int effectIndex)
    {
        float cameraShakeTimer = 0.5f;
        switch (spAttack.Type)
        {
            case GameData.SPECIAL_ATTACK_TYPE.DAMAGE:
                // キングの位置.
                Vector3 oldPos = this.Forbarrier.transform.position;

                UnitBase isKillAtDamageUnit = null;

                // With EffectValue2 set, damage adds level and base attack scaling. EffectValue
                // 100, EffectValue2 0.5, AttackAdd 40 and Attack 200 give 100 + 20 + 100 = 220
                // before the element correction.
                float afterDamage = spAttack.EffectValue;

                // スキルレベルの補正.
                if (spAttack.EffectValue2 != 0.0f)
                {
                    PlayerGeneralData playerGeneralData = PlayerData[useInfo.SkillIndex];

                    float levelCorrection = playerGeneralData.generalLevelParameter.AttackAdd * spAttack.EffectValue2;                // レベル補正.

                    afterDamage += levelCorrection;
                    afterDamage += playerGeneralData.generalParameter.Attack * spAttack.EffectValue2;
                }

                // ターゲットグループにダメージを与える.
                foreach (UnitBase target in targetList)
                {
                    // Each target's damage is multiplied by its element correction against the
                    // attack's element.
                    float elementCorrection = target.GetElementRevision(spAttack.ElementType, target.ElementType);  // 属性補正.

                    float afterDamageResult = target.AddDamage(new UnitBase.DamageData(afterDamage * elementCorrection, 0, Vector3.zero, null, spAttack.ElementType, true, false, true, false));

                    // ダメージがあったか.
                    if ((target.IsDead() == true) || (afterDamageResult > 0.0f))
                    {
                        Vector3 hitPos = target.baseTransform.position;
                        ViewHitEffect(hitPos, 0.0f, (int)spAttack.ElementType + 1);
                    }

                    // 倒した対象の中で最もZ座標が小さい対象を確認.
                    if (target.IsDead() == true)
                    {
                        // Among the targets killed, the one with the smallest z is kept and passed
                        // to ChangeForbiddenPosition.
                        if (isKillAtDamageUnit == null
                            || (isKillAtDamageUnit.baseTransform.position.z > target.baseTransform.position.z)
                           )
                        {
                            isKillAtDamageUnit = target;
                        }
                    }
                }

                // The forbidden position is updated only when the damage moved the Forbarrier.
                if (oldPos != this.Forbarrier.transform.position)
                {
                    this.Forbarrier.ChangeForbiddenPosition(oldPos, isKillAtDamageUnit, true);
                }

                // 攻撃したら画面を揺らす.
                SwipeBossBase.CameraShakeParamData shakeParamData = new SwipeBossBase.CameraShakeParamData(0.0f, cameraShakeTimer, 0.5f, 0.5f);
                CameraScript.Shake(shakeParamData);
                break;

            case GameData.SPECIAL_ATTACK_TYPE.STUN:
                if (targetList != null && targetList.Count > 0)
                {
                    foreach (UnitBase target in targetList)
                    {
                        target.StartStun(effectTime);
                    }
                }
                break;

            case GameData.SPECIAL_ATTACK_TYPE.BLOWN:
                if (targetList != null && targetList.Count > 0)
                {
                    foreach (UnitBase target in targetList)
                    {
                        if (target.IsFixPosition() == true)
                        {
                            // 位置固定されてたら吹き飛ばさない.
                            continue;
                        }

                        // Strength is spread over the whole attack's effect time: EffectValue 10
                        // with EffectTime 2 passes 5. Units with a fixed position are skipped.
                        target.StartBlow(effectTime, spAttack.EffectValue / useInfo.SpecialAttack.EffectTime);
                    }
                }
                break;

            case GameData.SPECIAL_ATTACK_TYPE.REPAIR:
                if (targetList != null && targetList.Count > 0)
                {
                    foreach (UnitBase target in targetList)
                    {
                        // Heals twice: a flat EffectValue, then EffectValue2 of max vitality. 50
                        // and 0.1 on a 1000-HP unit heal 50 + 100.
                        target.RepairVitality(spAttack.EffectValue);

                        // 兵士上限HPの指定割合回復.
                        target.RepairVitality(spAttack.EffectValue2 * target.GetMaxVitality());
                    }
                }
                break;
            case GameData.SPECIAL_ATTACK_TYPE.POWER:
            case GameData.SPECIAL_ATTACK_TYPE.SPEED:
            case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_REVISION:
            case GameData.SPECIAL_ATTACK_TYPE.COMBO_COUNT:
            case GameData.SPECIAL_ATTACK_TYPE.DAMAGE_REDUCTION:
            case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_CHANGE:
            case GameData.SPECIAL_ATTACK_TYPE.MOVEVELOCITY:     // 移動速度上昇.
                if (targetList != null && targetList.Count > 0)
                {
                    foreach (UnitBase target in targetList)
                    {
                        // These buff types all go through the unit's own StartSpecialAttackEffect,
                        // which reads the effect parameter itself.
                        target.StartSpecialAttackEffect(spAttack);
                    }
                }
                break;

            case GameData.SPECIAL_ATTACK_TYPE.SORTIE_REPAIR:
                // The refill is clamped to the remaining sortie population; AddSortie also applies
                // the gauge cap.
                if (spAttack.EffectValue > mSortiePopulation)
                {
                    AddSortie((float)mSortiePopulation);
                }
                else
                {
                    AddSortie(spAttack.EffectValue);
                }

                // 行軍UIゲージ回復演出開始.
                GUI_Battle.sortieRecoveryHasEffect = true;
                // The gauge recovery effect is turned off after 0.4 seconds.
                StartCoroutine("StopSortieGaugeRecoveryEffect", 0.4f);
                break;

            case GameData.SPECIAL_ATTACK_TYPE.SORTIE_REPAIRSPEED:

                // 回復スピード.
                this.specialAttackSortieRepairAdd += spAttack.AddValue;

                // ゲージ回復速度の計算(ゲージ回復スピードを上げる計算).
                if (spAttack.MulValue != 0.0f)
                {
                    // Multipliers stack additively as MulValue - 1, so starting from 1.0, two
                    // casts of 1.2 make 1.4.
                    specialAttackSortieRepairMul += spAttack.MulValue - 1;
                    // 行軍UIゲージ回復演出開始.
                    GUI_Battle.sortieRecoveryHasEffect = true;
                }

                // The repair rate is recomputed at once so the new add and multiplier take effect.
                CalcSortieRepair(); // 回復計算.
                break;
        }
    }

    /// <summary>
    /// ゲージ回復演出を一定時間で停止させる.
    /// </summary>
    /// <param name="time">時間.</param>
    /// <returns>The sortie gauge recovery effect.</returns>
    IEnumerator StopSortieGaugeRecoveryEffect(float time)
    {
        yield return new WaitForSeconds(time);

        // 指定時間経過後に演出停止.
        GUI_Battle.sortieRecoveryHasEffect = false;
    }

    /// <summary>
    /// ターゲットリストを取得する.
    /// </summary>
    /// <returns>The special attack target list.</returns>
    List<UnitBase> GetSpecialAttackTargetList(GameData.SpecialAttackEffectParameter effect)
    {
        GameData.SpecialAttackEffectParameter effectParam = effect;

        // 探索結果.
        List<UnitBase> targetUnitList = new List<UnitBase>();

        // 全UNIT中からパラメータで指定されたターゲットに当てはまるUNIT郡を抽出する.
        if (effectParam.Target == GameData.SPECIAL_ATTACK_TARGET.ALL
            || (effectParam.Target == GameData.SPECIAL_ATTACK_TARGET.PLAYER_ALL)
            || (effectParam.Target == GameData.SPECIAL_ATTACK_TARGET.ENEMY_ALL))
        {
            // All three ALL targets share this filter; the unit decides its own eligibility
            // through IsSpecialAttackTargetUnit.
            targetUnitList = GetUnitList(x => x.IsSpecialAttackTargetUnit(effectParam) == true);
        }
        // 自軍の玉座に最も近い味方ターゲットをサーチし、1体に効果を発生させる.
        else if (effectParam.Target == GameData.SPECIAL_ATTACK_TARGET.PLAYER_NEAR_KING)
        {
            // Keeps only the eligible unit nearest the king by CalcDist2D. The strict comparison
            // keeps the first of equally near units, and units at 1000000 or more are never
            // picked.
            targetUnitList = GetUnitList(x => x.IsSpecialAttackTargetUnit(effectParam) == true);

            // カウントして距離を確認して最短を確認する.
            SwipeKing king = GetKing();

            UnitBase shortestUnit = null;
            float shortestDist = 1000000.0f;
            foreach (UnitBase unit in targetUnitList)
            {
                float dist = CalcDist2D(king.baseTransform.position, unit.baseTransform.position);

                if (shortestDist > dist)
                {
                    shortestDist = dist;
                    shortestUnit = unit;
                }
            }

            // ターゲットを入れ替える.
            targetUnitList.Clear();
            // An empty candidate list leaves the result empty, so the effect hits no one.
            if (shortestUnit != null)
            {
                targetUnitList.Add(shortestUnit);
            }
        }
        // 自軍の玉座に最も近い敵ターゲットをサーチし、1体に効果を発生させる.
        else if (effectParam.Target == GameData.SPECIAL_ATTACK_TARGET.ENEMY_NEAR_KING)
        {
            // Same nearest-to-king choice as above, with the effect parameter deciding which
            // side's units are eligible.
            targetUnitList = GetUnitList(x => x.IsSpecialAttackTargetUnit(effectParam) == true);

            // カウントして距離を確認して最短を確認する.
            SwipeKing king = GetKing();

            UnitBase shortestUnit = null;
            float shortestDist = 1000000.0f;
            foreach (UnitBase unit in targetUnitList)
            {
                float dist = CalcDist2D(king.baseTransform.position, unit.baseTransform.position);

                if (shortestDist > dist)
                {
                    shortestDist = dist;
                    shortestUnit = unit;
                }
            }

            // ターゲットを入れ替える.
            targetUnitList.Clear();
            if (shortestUnit != null)
            {
                targetUnitList.Add(shortestUnit);
            }
        }

        // Target kinds not handled above return an empty list.
        return targetUnitList;
    }
}		// クラスの締め.
