/*
 * Runs the battle's state machine and the actions the player can take around it. GameSet is the
 * only place where StatusGame changes. It saves the previous state, enables the escape button's
 * collider only in StartProduction and Battle, and shuts windows and sound effects on GameOver.
 * Update advances a timer or a transition for the current state each frame. After a win it walks a
 * bonus chain (clear-time check, lost-population check, all-stage check) and then waits for the
 * server before the result screen. Scouting saves the camera, shows one rampart's defenders, and
 * restores the camera when it ends. A tactics purchase parks the game in WaitCallBack, and its
 * callback or animation coroutine puts it back in Battle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using static GameData;
using Share;

/// <summary>
/// スワイプバトル用クラス
/// ゲーム進行系を管理する
/// </summary>
public partial class SwipeBattle : MonoBehaviour
{
	/// <summary>
	/// True from StartScout until EndScout. UpdateScout moves the floating panels only while this
	/// is set or during the opening production.
	/// </summary>
	private bool mbScout = false;					// 偵察中
	/// <summary>
	/// StartScout saves this, and EndScout puts it back, because SetScoutRampart overwrites the
	/// camera's position and Z range for the rampart being viewed.
	/// </summary>
	private Vector3 mBasePos;						// 偵察前のカメラ位置
	private float mZMax;							// 偵察前のカメラ移動範囲(奥)
	private float mZMin;							// 偵察前のカメラ移動範囲(手前)
	/// <summary>
	/// Once one scout purchase has succeeded, later presses of the scout button start scouting
	/// again without charging.
	/// </summary>
	private bool mbUsedScoutTactics = false;		// 作戦「偵察」使用済み
	/// <summary>
	/// PvpMatchingDataCallback sets this on an OK reply, and PvPMachingCo polls it each frame
	/// before it changes scene.
	/// </summary>
	private bool mbMatchingReturn = false;			// 次の対戦相手のマッチング応答あり
	/// <summary>
	/// Five markers, one per general slot on a rampart. They are hidden by moving them to y =
	/// -1000, and the loops in EndScout and SetScoutRampart index all five.
	/// </summary>
	public GameObject[] mcPreviewDefenceGeneral = new GameObject[5];	// 防衛プレビュー: 城壁ごとの守備武将の表示
	public GameObject[] mcPreviewWallGeneral = new GameObject[5];		// 防衛プレビュー: 城壁ごとの罠武将の表示
	/// <summary>
	/// Filled by SpawnStandbyUnit with the units that did not exist before it spawned, and emptied
	/// by DestroyStandbyUnit.
	/// </summary>
	private List<UnitBase> mStandbyUnits = new List<UnitBase>();		// 偵察中に待機状態で出したユニット
	private bool mbSortieSplit = false;				// 出撃ゲージを部隊ごとに分けて使うか
	private int mnUnitListStatusMode = 0;			// 武将リストの表示モード(0:通常)
	/// <summary>
	/// SetBattleStartCount writes this and the GUI countdown together, and a successful scout
	/// purchase adds CommonData.BattleMoveReadySec to the current value.
	/// </summary>
	private int mSendBattleStart = 0;				// バトル開始までの残り秒数
	/// <summary>
	/// InitParty rebuilds this with one entry per PlayerData element, so index i here and
	/// PlayerData[i] refer to the same general.
	/// </summary>
	private SoldierSkillStatus[] mSoldierSkillStatus = new SoldierSkillStatus[0];	// 武将ごとのSPチャージ状態
	/// <summary>
	/// SetEnableSPCharge writes index 0's value here and every later index's value into
	/// mnDeckChargeRate, so the deck rate ends up holding the last general that has troop data.
	/// </summary>
	private int mnBenchChargeRate = 0;				// 指揮官のSPチャージ量
	private int mnDeckChargeRate = 0;				// 副官のSPチャージ量

	/// <summary>
	/// ゲーム状態を設定
	/// </summary>
	/// <param name="stat">設定する進行状態</param>
	public void GameSet(GameStat stat)
	{
		// Setting the current state again returns at once, so StatusGamePast keeps the real
		// previous state and the side effects below (such as stopping all SE) do not run again.
		if (StatusGame == stat)
		{
			//同じなら何もしない
			return;
		}
		StatusGamePast = StatusGame;
		//ほかの処理をする前にフラグをゲーム進行処理に変えておく
		StatusGame = stat;

		// The escape collider is enabled only in StartProduction and Battle, and each branch
		// writes to it only when the value actually changes.
		if(StatusGame != GameStat.Battle && StatusGame != GameStat.StartProduction)
		{
			if(EscapeButtonCol.enabled)
			{
				EscapeButtonCol.enabled = false;
			}
		}
		else
		{
			if(!EscapeButtonCol.enabled)
			{
				EscapeButtonCol.enabled = true;
			}
		}
		// On GameOver the pause and tactics windows are closed and every playing sound effect
		// stops.
		if(StatusGame == GameStat.GameOver)
		{
			GUI_Battle.isPauseWindowVisible = false;
			GUI_Battle.mbShowTacticsWindow = false;
			GUI_Battle.isPauseWindowVisible = false;

			SoundPlayer sp = SingletonMonoBehaviour<SoundPlayer>.Instance;
			sp.StopAllSE();

		}
		
		// Online, entering GameOver, GameOverShowed or WaitForEscape turns on the communicating
		// indicator, except in defense preview or when no GUI_ServerCommunicate instance exists.
		if(RexOnlineProc.IsEnabled())
		{
			if(StatusGame == GameStat.GameOver || StatusGame == GameStat.GameOverShowed || StatusGame == GameStat.WaitForEscape)
			{
				if(!StayBarrier._IsSetDefenseTest && SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance != null)
				{
					SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
				}
			}
		}
	}

	/// <summary>
	/// ゲーム状態を取得
	/// </summary>
	/// <returns>ゲーム状態を返す</returns>
	public GameStat GetGameStat()
	{
		return StatusGame;
	}

	/// <summary>
	/// ゲーム進行 (状態ごとの処理とタイマー、バトル中のタッチ)
	/// </summary>
	void Update()
	{
		// Nothing runs in BATTLE_INIT, not even the per-frame helpers below.
		if (StatusGame == GameStat.BATTLE_INIT)
		{
			return;
		}
		// These four helpers run every frame in every state other than BATTLE_INIT.
		UpdateHitEffectOrder();
		UpdateScout();
		UpdateSkillStatusIcon();
		UpdateSpecialAttackEffect();
		switch (StatusGame)
		{
		case GameStat.StartProduction:
			// Counts down from StartProductionTime, which Start sets. When it reaches zero,
			// GameSet moves the state away from StartProduction, so WaitBattleStart is started
			// only once.
			startProductionTimer -= Time.deltaTime;
			if (startProductionTimer <= 0f)
			{
				GameSet(GameStat.Start);
				StartCoroutine(WaitBattleStart(WAIT_SECOND_SHORT));
			}
			break;

		case GameStat.Battle:
			UpdateTrap();
			UpdateGeneralButton();
			// Refills the sortie gauge in proportion to frame time. With SortieRepair at 5 and a
			// 0.02 s frame, this adds 0.1.
			AddSortie(SortieRepair * Time.deltaTime);
			GUI_Battle.comboCount = m_Combos;
			// Time-based rules (starting spawned enemy teams, the combo window and the deadline)
			// advance only while IsTimeProgress allows it.
			if (IsTimeProgress())
			{
				// 出現して待機している敵の部隊は、最初の出撃から動き出す
				foreach (UnitBase unit in GetUnitList(unit => unit.PlayerNumber == ENEMY_TEAM && unit is SwipeTeam && ((SwipeTeam)unit).Stat == SwipeTeam.TeamStat.Spawned))
				{
					((SwipeTeam)unit).TeamActivated();
				}
				// OnComboEnd fires once per combo window, on the frame the timer crosses zero.
				// After that the value stays at or below zero and fails the > 0 guard.
				if (remainingComboSecond > 0f)
				{
					remainingComboSecond -= Time.deltaTime;
					if (remainingComboSecond <= 0f)
					{
						OnComboEnd(m_Combos);
					}
				}
				// Clamped so the display never goes negative. With 0.01 s left and a 0.016 s frame
				// it becomes 0, and the next line switches to TimeOver.
				remainingDeadLineSecond = Mathf.Max(remainingDeadLineSecond - Time.deltaTime, 0f);
				GUI_Battle.battleTimeLimit = remainingDeadLineSecond;
				GUI_Battle.battleTimeLimitColor = GetTimeLimitColor(remainingDeadLineSecond);
				if (remainingDeadLineSecond <= 0f)
				{
					GameSet(GameStat.TimeOver);
				}
			}
			// The label shows the countdown rounded up, so 2.3 s left shows 3. At zero the battle
			// is lost.
			if (GUI_Battle.lostPopulationLoseInfoHasEffect)
			{
				lostPopulationCountdown -= Time.deltaTime;
				GUI_Battle.lostPopulationLoseCountValue = (int)System.Math.Ceiling(lostPopulationCountdown);
				if (lostPopulationCountdown <= 0f)
				{
					GameSet(GameStat.Lose);
				}
			}
			// タッチを離した地面に、選択中の武将の部隊を出撃させる
			bool touching = IsTouching && !StandbyUnitTouching;
			// The touch state is captured before CheckTouching updates it, so the frame where the
			// finger lifts can be seen. The return value of CheckTouching is not used here; only
			// the flags it sets matter.
			CheckTouching();
			if (IsTouching && !StandbyUnitTouching)
			{
				// While the finger stays down on the field, the general chosen by the GUI's
				// sortieUnit index charges.
				StartCharge(PlayerData[GUI_Battle.sortieUnit]);
				UpdateCharge();
			}
			else if (touching)
			{
				// On release, the team sorties at LastTouchPos. CheckTouching records that point
				// on held frames after the first.
				SortieTeam(LastTouchPos);
			}
			break;

		case GameStat.WinSeq:
			// Although the name says "remaining", this counts up from its current value. Win is
			// entered once it reaches WAIT_SECOND_LONG.
			remainingWinTimeSecond += Time.deltaTime;
			if (remainingWinTimeSecond >= WAIT_SECOND_LONG)
			{
				GameSet(GameStat.Win);
			}
			break;

		case GameStat.Win:
			// The mIsWin guard makes the win setup run only once: reset the wait timer, work out
			// the lost population, and start the win animation with the elapsed time to two
			// decimals and the spent population with thousands separators.
			if (!mIsWin)
			{
				mIsWin = true;
				remainingWinTimeSecond = 0f;
				CalcLostPopulation();
				GUI_Battle.StartWinAnim(GetElapsedTime().ToString("F2"), mSpentPopulation.ToString("#,0"), GetWinLoseTargets()[0], GetWinLoseTargets()[1]);
			}
			remainingWinTimeSecond += Time.deltaTime;
			// After another WAIT_SECOND_LONG, defense preview goes to its result pause window and
			// other battles go into the bonus chain.
			if (remainingWinTimeSecond >= WAIT_SECOND_LONG)
			{
				if (StayBarrier._IsSetDefenseTest)
				{
					ShowPreviewResult();
				}
				else
				{
					GameSet(GameStat.ClearTimeBonusCheck);
				}
			}
			break;

		case GameStat.Lose:
		case GameStat.TimeOver:
			// Lose and TimeOver play the lose animation and move to GameOver in the same frame, so
			// this runs once. The lost-population figure is spent + start − current − sortieGauge,
			// so 100 + 1000 − 700 − 50 shows 350.
			mIsLose = true;
			GUI_Battle.StartLoseAnim(GetElapsedTime().ToString("F2"), (mSpentPopulation + mStartPopulation - mPopulation - sortieGauge).ToString("#,0"), GetWinLoseTargets()[0], GetWinLoseTargets()[1]);
			GameSet(GameStat.GameOver);
			break;

		case GameStat.GameOverShowed:
			// In preview, ShowPreviewResult changes the state to PreviewResult, and the break
			// skips the continue window.
			if (StayBarrier._IsSetDefenseTest)
			{
				ShowPreviewResult();
				break;
			}
			ShowContinueWindow();
			GameSet(GameStat.End);
			break;

		// Each check either shows its bonus and moves to that bonus state, which nothing here
		// leaves, or moves straight on to the next check.
		case GameStat.ClearTimeBonusCheck:
			if (CheckClearTimeBonus())
			{
				GameSet(GameStat.ClearTimeBonus);
				ShowClearTimeBonus();
			}
			else
			{
				GameSet(GameStat.LostPopulationBonusCheck);
			}
			break;

		case GameStat.LostPopulationBonusCheck:
			if (CheckLostPopulationBonus())
			{
				GameSet(GameStat.LostPopulationBonus);
				ShowLostPopulationBonus();
			}
			else
			{
				GameSet(GameStat.AllStageClearBonusCheck);
			}
			break;

		case GameStat.AllStageClearBonusCheck:
			// This branch does not change state for quests, so ShowAllStageClearBonus is called
			// again every frame while the state stays AllStageClearBonusCheck.
			if (IsPvP())
			{
				GameSet(GameStat.QuestClear);	// 対人戦にクエストの報酬はない
			}
			else
			{
				ShowAllStageClearBonus();
			}
			break;

		case GameStat.OpenTechnicalQuestCheck:
			GameSet(GameStat.QuestClear);
			break;

		case GameStat.Escape:
			// This waits frame by frame for the server's reply, then returns to the city after a
			// short delay and ends the state machine.
			if (isServerResponded)
			{
				StartCoroutine(ReturnToCity(WAIT_SECOND_SHORT));
				GameSet(GameStat.End);
			}
			break;

		case GameStat.QuestClear:
			if (isServerResponded)
			{
				// The result type depends on the mode. End has no case here, so Update then only
				// runs its per-frame helpers.
				ShowBattleResult(IsPvP() ? BattleRetPvP : BattleRetBattle);
				GameSet(GameStat.End);
			}
			break;

		case GameStat.FriendPoint:
			ShowFriendPoint();
			GameSet(GameStat.End);
			break;
		}
	}

	/// <summary>
	/// 防衛プレビューの終わり: プレビューのポーズ画面で、もう一度か町へ戻るかを選ぶ
	/// </summary>
	private void ShowPreviewResult()
	{
		// The state is changed first so that the Win and GameOverShowed branches in Update stop
		// calling this again.
		GameSet(GameStat.PreviewResult);
		GUI_Battle.isPauseWindowVisible = true;
	}

	/// <summary>
	/// 勝敗の演出に出す目標のクリアタイムと人口 (対人戦にはない)
	/// </summary>
	private string[] GetWinLoseTargets()
	{
		// PvP has no stage targets, so both values are "0". A quest shows the stage's target time
		// and its population with thousands separators.
		return IsPvP() ? new[] { "0", "0" } : new[] { stageInfo.TargetTime.ToString(), stageInfo.Population.ToString("#,0") };
	}

	/// <summary>
	/// 次サーチボタン押下イベント
	/// </summary>
	public void OnClickNextSearchButton()
	{
		if(Tutorial == null)
		{
			GUI_Battle.ShowNextSearchWidnow();
		}
	}

	/// <summary>
	///「次のサーチを進める」ボタン押下イベント
	/// </summary>
	public void OnClickAcceptNextSearchButton()
	{
		// In development mode the button does nothing.
		if(StayBarrier != null && !StayBarrier.IsDevelopmentMode())
		{
			GUI_Battle.HideNextSearchWidnow();
			GUI_Battle.showSearchWaitWindow(false);
			GUI_Battle.isTacticsIconC = false;
			GUI_Battle.HideNextSearchWidnow();
			//GameStat.WaitLoadingの間に、GUI_Battleからの悪さを防ぎたい
			GameSet(GameStat.WaitLoading);
			// A real matching request is made only when no dev PvP selection is set (a negative
			// value), online mode is on, and this is not defense preview. Otherwise the battle
			// scene reloads directly.
			if(SingletonMonoBehaviour<RexStayProc>.Instance.m_nDevPvPSelect < 0 && RexOnlineProc.IsEnabled() && !StayBarrier._IsSetDefenseTest)
			{
				StartCoroutine(PvPMachingCo());
			}
			else
			{
				StayBarrier.ChangeScene(RexStayProc.SceneType.Battle, 0);
			}
		}
	}

	/// <summary>
	/// This polls once per frame until the matching reply arrives. On a non-OK reply the flag stays
	/// false, so this loop keeps yielding while the callback takes care of leaving.
	/// </summary>
	private IEnumerator PvPMachingCo()
	{
		//マッチング相手を変えるために別枠で呼び出す
		RexOnlineProc.GetPvPMatchingData(PvpMatchingDataCallback);
		bool checkOn = true;
		while(checkOn)
		{
			yield return null;
			if(mbMatchingReturn)
			{
				checkOn = false;
			}
		}
		StayBarrier.ChangeScene(RexStayProc.SceneType.Battle, 0);
	}
	/// <summary>
	/// 相手コマンド確認ボタン押下イベント
	/// </summary>
	public void OnClickScoutButton()
	{
	}
	private void PvpMatchingDataCallback(VersusDefenseTeamData data, SERVER_BATTLE_CODE battleCode, SERVER_CODE returnCode)
	{
		// Only an OK reply lets PvPMachingCo go on to the scene change.
		if (returnCode == SERVER_CODE.OK)
		{
			mbMatchingReturn = true;
		}
		else if (!RexOnlineProc.IsFatalError((int)battleCode))	// 致命的なエラーはダイアログがタイトルへ戻す
		{
			StartCoroutine(ReturnToCity(0f));	// 相手なし・サーバーエラーは街へ戻る
		}
	}

    /// <summary>
    ///「戦況報告」ボタンを押下時イベント
    /// </summary>
    public void OnClickBattleCancelButton()
    {
		if(Tutorial == null)
		{
	        GUI_Battle.ShowEscapePvPWindow();
    	}

    }

	/// <summary>
	/// Retreating from PvP applies only while the battle has not ended. The lost population is
	/// computed first, tactics effects are switched off, progression is parked in WaitLoading, and
	/// end parameter 4 is recorded before the end data is sent.
	/// </summary>
	public void OnClickAcceptEscapePvP()
	{
		if(StayBarrier != null && !StayBarrier.IsDevelopmentMode())
		{
			GUI_Battle.HideEscapePvPWindow();
			GUI_Battle.mbMenuButtonEnable = false;
			if(!IsBattleEnded())
			{
				CalcLostPopulation();			//再起動や進行で生存判定が取れないので先に
				SetEnableTacticsPowerUp(false);	//戦術維持防止
				GameDataHolder.Instance.mSPReqreshDebuff = false;
				GameSet(GameStat.WaitLoading);
				BattleEndSetEndParam(4);
				StartCoroutine(PvPEscapeCo());
			}
		}
	}

	/// <summary>
	/// Waits for the end-of-battle data to finish through StockWaitEnd's callback, then clears
	/// isServerResponded and starts WaitReturnToCity by name.
	/// </summary>
	private IEnumerator PvPEscapeCo()
	{
	    BattleEndPlayerSetParameter prm = new BattleEndPlayerSetParameter();
	    prm.SetupBattleEndAsync();
	    bool waitEnd = false;
	    prm.StockWaitEnd( () => { waitEnd = true; } );
	    while(!waitEnd)
	    {
	        yield return null;
	    }
		isServerResponded = false;
		StartCoroutine("WaitReturnToCity");
	}

    #region 出撃部隊編成関係
    /// <summary>
    ///「出撃部隊編成」ボタン押下時イベント
    /// </summary>
    public void OnClickPartyChangeButton()
    {
		// Party change is allowed only when player 0 has no soldier units on the field (effect
		// units are ignored), the battle is still going on, and there is no tutorial.
		List<UnitBase> soldiers = GetUnitList(a => a.PlayerNumber == 0 && a.IsSoldier() && !a.IsEffectUnit());

		if (soldiers.Count == 0 && !IsBattleEnded() && Tutorial == null)
		{
			//変更
			ShareFactoryDB.Instance.GetCastleData().SelectedTroopsPartyIndex++;
			// Moves to the next party and wraps around. With three parties, index 2 becomes 3,
			// which is reset to 0. The GUI shows the index plus one.
			if(ShareFactoryDB.Instance.GetCastleData().SelectedTroopsPartyIndex >= ShareTroopsDB.inst.GetParties().Length)
			{
				ShareFactoryDB.Instance.GetCastleData().SelectedTroopsPartyIndex = 0;
			}
			GUI_Battle.nowPartyIndex = ShareFactoryDB.Instance.GetCastleData().SelectedTroopsPartyIndex+1;
			//再初期化
			InitParty();
			
			//再計算
			mPopulation = mStartPopulation;
			// The population goes back to its starting value, because the new party starts from
			// zero deployments.
			GUI_Battle.liveNum = (long)mPopulation;
			
			//部隊ひとつ分だけ配置
			mbSortieSplit = false;
			// The gauge is emptied and split mode is switched off before ChangeSortieSplit
			// recomputes it.
			SetSortie(0);
			ChangeSortieSplit();
			
			GUI_Battle.mbMenuButtonEnable = false;
			GUI_Battle.isCahngingParty = true;
			
			StartCoroutine(PartyChangeLoad());
		}
	}

	/// <summary>
	/// Finishes in a single step. It sends the party-change request and order, rebuilds the sortie
	/// order, and then ends with yield break.
	/// </summary>
	private IEnumerator PartyChangeLoad()
	{
        NetPlayStatument.I.ReqOrdrSkillChange( Share.STRATEGY_DEPLOY_CODE.PARTY_CHANGE );
		RefreshOrder();
	    SendOrderWindow sow = SendOrderWindow.Instance;
		sow.SendOrder(SENDORDER_TYPE.PARTY_CHANGE);

		yield break;
	}

	/// <summary>
	/// 選択中の出撃部隊から武将データと武将ボタンを作り直す
	/// </summary>
	private void InitParty()
	{
		// The selected party index is used without a bounds check, so it must be valid for
		// GetParties().
		TroopsPartyInformation party = ShareTroopsDB.inst.GetParties()[ShareFactoryDB.Instance.GetCastleData().SelectedTroopsPartyIndex];
		List<GUI_BattleB_Properties.TroopsSetData> troopsSetData = new List<GUI_BattleB_Properties.TroopsSetData>();
		PlayerData.Clear();
		List<TroopsData> troops = new List<TroopsData>();
		foreach (int uid in party.GetTroopsUids())
		{
			troops.Add(ShareTroopsDB.inst.GetTroopsDataByUid(uid));
		}
		// 助っ人は最後の枠
		HelperTroopsData helper = IsPvP() ? null : GameDataHolder.Instance.SelectedFriend;
		// The helper exists only outside PvP. It is added after the party's own troops, so it
		// always takes the last slot.
		if (helper != null)
		{
			troops.Add(helper.HelperTrpData);
		}
		foreach (TroopsData troop in troops)
		{
			PlayerGeneralData data = new PlayerGeneralData();
			// Index equals the position in PlayerData. RefreshOrder and the GUI's sortieUnit rely
			// on this.
			data.Index = PlayerData.Count;
			data.mTroopData = troop;
			// A null troop still gets a PlayerData entry, with its parameters unset, so the slots
			// stay aligned. RefreshOrder and the skill loops skip such entries.
			if (data.mTroopData != null)
			{
				data.generalParameter = gameData.GetGeneralParameter(data.mTroopData.No);
				gameData.GetGeneralLevelParameter(data.generalParameter.LevelType, data.mTroopData.Level, out data.generalLevelParameter, true);
				data.soldierParameter = gameData.GetSoldierParameter(data.generalParameter.UnitType, PLAYER_TEAM, false, data.generalParameter.ModelType);
				data.chargeSkillParameter = gameData.GetChargeSkillParameter(data.generalParameter.ChargeSkillNo);
				data.offenseSkillParameter = gameData.GetOffenseSkillParameter(troop.TroopsInfo.OffenseSkillNo);
				data.defenseSkillParameter = gameData.GetDefenseSkillParameter(data.generalParameter.DefenseSkillNo);
				data.specialAttackParameter = gameData.GetSpecialAttackParameter(troop.TroopsInfo.SpecialAttackNo);
				// 必殺技の効果ごとのパーティクル (なければ共通のエフェクト)
				data.mParticle = new GameObject[data.specialAttackParameter != null ? data.specialAttackParameter.EffectParameter.Length : 0];
				// Each special-attack effect gets one particle slot and one boss particle slot.
				// With no special attack both arrays are empty.
				data.mBossParticle = new GameObject[data.mParticle.Length];
			}
			// The helper's slot is found by reference equality with the troop object that was
			// added for it.
			if (helper != null && troop == helper.HelperTrpData)
			{
				data.mHelperTroopData = helper;
				data.helperPartyData.cvr = helper.HelperUid;
			}
			PlayerData.Add(data);
			troopsSetData.Add(new GUI_BattleB_Properties.TroopsSetData(data.mTroopData));
		}

		// Rebuilt to the new PlayerData length so the tactics loops can index both arrays in
		// parallel.
		mSoldierSkillStatus = new SoldierSkillStatus[PlayerData.Count];
		for (int i = 0; i < mSoldierSkillStatus.Length; i++)
		{
			mSoldierSkillStatus[i] = new SoldierSkillStatus();
		}
		GUI_BattleB_UnitSlots = GUI_Battle.SetTroopsData(troopsSetData.ToArray());
	}

	/// <summary>
	/// 出撃順(部隊のいる武将の並び)を作り直す
	/// </summary>
	private void RefreshOrder()
	{
		// Only generals with troop data take part, in party order. With troops at indexes 0 and 2,
		// the list becomes [0, 2].
		sortieOrderList.Clear();
		foreach (PlayerGeneralData data in PlayerData)
		{
			if (data.mTroopData != null)
			{
				sortieOrderList.Add(data.Index);
			}
		}
	}
    #endregion

	#region スカウト
	public void OnClickScoutFirstLine()
	{
		// The three line buttons map to rampart numbers 1, 2 and 3.
		SetScoutRampart(1);
	}

	public void OnClickScoutSecondLine()
	{
		SetScoutRampart(2);
	}

	public void OnClickScoutLastLine()
	{
		SetScoutRampart(3);
	}

	public void OnClickScoutCompleteButton()
	{
		EndScout();
	}

	private void StartScout()
	{
		if(StayBarrier != null && StayBarrier._IsSetDefenseTest)
		{
	        GUI_Battle.layoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PREVIEW_SCOUT;
		}
		else
		{
			GUI_Battle.layoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PvP_SCOUT;
		}
        GUI_Battle.layoutMode = GUI_Battle.layoutMode;

		// Manual camera control is not turned on during the TutorialExplain state.
		if (GetGameStat() != GameStat.TutorialExplain)
		{
			CameraScript.SetEnabled(true);
		}
		// The camera is saved before SetScoutRampart(1) moves it, so that EndScout can restore it.
		mBasePos = CameraScript.GetBasePos();
		mZMax = CameraScript.MoveMaxZ;
		mZMin = CameraScript.MoveMinZ;
		SetScoutRampart(1);

		mbScout = true;
	}

	private void UpdateScout()
	{
		// Runs during scouting and during the opening production, keeping the screen-space panels
		// attached to their world positions.
		if (mbScout || StatusGame == GameStat.StartProduction)
		{
			for (int i = 0; i < ScoutSweepView.Length; i++)
			{
				if (ScoutSweepView[i] != null)
				{
					ScoutSweepView[i].UpdatePosition();
				}
			}

			if(StayBarrier != null && StayBarrier._IsSetDefenseTest)
			{
                for (int i = 0; i < PreviewSafetyZoneInfo.Length; i++)
                {
					if (PreviewSafetyZoneInfo[i] != null)
					{
						PreviewSafetyZoneInfo[i].UpdatePosition();
					}
	            }

				if (PreviewSafetyWallInfo != null)
				{
					PreviewSafetyWallInfo.UpdatePosition();
				}
			}
		}
	}

	private void EndScout()
	{
		if(StayBarrier != null && StayBarrier._IsSetDefenseTest)
		{
	        GUI_Battle.layoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PREVIEW_READY;
		}
		else
		{
			GUI_Battle.layoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PvP_READY;
		}
        GUI_Battle.layoutMode = GUI_Battle.layoutMode;
		// The saved Z range and position are put back, and any touch in progress is forced to end,
		// so the camera does not carry a drag into battle.
		CameraScript.SetEnabled(false);
		CameraScript.MoveMaxZ = mZMax;
		CameraScript.MoveMinZ = mZMin;
		CameraScript.SetPos(mBasePos);
		CameraScript.ForceTouchEnd();
		HideScoutParamView();
		if(StayBarrier != null && StayBarrier._IsSetDefenseTest)
		{
			// Preview markers are parked at y = -1000 instead of being deactivated.
			for (int i = 0; i < 5; i++)
		    {
				mcPreviewDefenceGeneral[i].transform.position = new Vector3(0.0f, -1000.0f, 0.0f);
				mcPreviewWallGeneral[i].transform.position = new Vector3(0.0f, -1000.0f, 0.0f);
		    }
			HidePreviewProtectionInfo();
			HidePreviewWallInfo();
		}
		DestroyStandbyUnit();

		mnUnitListStatusMode = 0;
		// Clearing the target lets the next StartScout's SetScoutRampart(1) run even if rampart 1
		// was the last one viewed.
		targetRampart = null;

		mbScout = false;
		if(Tutorial != null)
		{
			Tutorial.StartCheck_ScoutEnd();
		}
	}

	private void SetScoutRampart(int rampartNo)
	{
		// Choosing the rampart that is already shown does nothing.
		if (targetRampart != null && targetRampart.RampartNo == rampartNo)
		{
			// 同じならなにもしない
			return;
		}

		List<SwipeRampart> rampartList = GetRampartList();
		foreach (SwipeRampart rampart in rampartList)
		{
			if (rampart.RampartNo == rampartNo)
			{
				targetRampart = rampart;
				break;
			}
		}

		// Standby units are spawned before the view is built, so the first wave of this line
		// appears on screen.
		SpawnStandbyUnit(rampartNo);

		targetRampart.SetStationUnitEnable(true);
		
		HideScoutParamView();
		// パラメータを取得・表示
		InitScoutParamView(rampartNo);
		
		// カメラ移動範囲・現在位置を調整する
		CameraScript.MoveMaxZ = targetRampart.baseTransform.position.z + GetRampartOffset(4);
		// The camera may move between the rampart's Z plus offset 0 and plus offset 4, and it
		// starts at the far end, plus offset 4.
		CameraScript.MoveMinZ = targetRampart.baseTransform.position.z + GetRampartOffset(0);
		Vector3 pos = CameraScript.GetBasePos();
		pos.z = CameraScript.MoveMaxZ;
		CameraScript.SetPos(pos);

		if(StayBarrier != null && StayBarrier._IsSetDefenseTest)
		{
		    for (int i = 0; i < 5; i++)
		    {
		    	mcPreviewDefenceGeneral[i].transform.position = new Vector3(0.0f, -1000.0f, 0.0f);
				mcPreviewWallGeneral[i].transform.position = new Vector3(0.0f, -1000.0f, 0.0f);
		        // PvPEnemyParameters is zero-based while rampart numbers start at 1, so rampart 2
		        // reads element 1.
		        if (i < PvPEnemyParameters[targetRampart.RampartNo - 1].RampartGenerals.Length)
		        {
					// A general counts as a wall general if any of its defense-skill effects is
					// MINE, CAPTURE or AMBUSH, and gets the wall marker. Otherwise it gets the
					// defence marker, placed at the rampart plus GetRampartOffset(slot).
					bool isWallGeneral = false;
		            ButtonParameter parame = PvPEnemyParameters[rampartNo - 1].RampartGenerals[i];
		            GameData.GeneralParameter generalParam = gameData.GetGeneralParameter(parame.GeneralNo);
		            if (generalParam != null)
		            {
		                DefenseSkillParameter skillParam = gameData.GetDefenseSkillParameter(generalParam.DefenseSkillNo);
		                if (skillParam != null)
		                {
		                    for (int j = 0; j < skillParam.EffectParameter.Length; j++)
		                    {
		                        switch (skillParam.EffectParameter[j].EffectType)
		                        {
		                        case DEFENSE_SKILL_EFFECT_TYPE.MINE:
		                        case DEFENSE_SKILL_EFFECT_TYPE.CAPTURE:
		                        case DEFENSE_SKILL_EFFECT_TYPE.AMBUSH:
		                            isWallGeneral = true;
		                            break;
		                        }
		                    }
		                }
		            }
					Vector3 mrPos = targetRampart.baseTransform.position;
					mrPos.z += GetRampartOffset(i);
					if(isWallGeneral)
					{
						mcPreviewWallGeneral[i].transform.position = mrPos;
					}
					else
					{
						mcPreviewDefenceGeneral[i].transform.position = mrPos;
					}
		        }
		    }
		    
		    // The protection and wall panels are hidden first, so that a rampart with fewer
		    // generals leaves no stale panels.
		    HidePreviewProtectionInfo();
		    InitPreviewProtectionInfo(rampartNo);
		    
			HidePreviewWallInfo();
			InitPreviewWallInfo(rampartNo);
		}
	}

	/// <summary>
	/// 偵察する城壁の最初のウェーブを待機状態で出す
	/// </summary>
	private void SpawnStandbyUnit(int rampartNo)
	{
		// Units from a previously scouted line are returned first, so only one line's standby
		// units exist at a time.
		DestroyStandbyUnit();
		if (waveManagers == null)
		{
			return;
		}
		// A snapshot taken before spawning. Afterwards, the units missing from it are exactly the
		// ones this call created.
		List<UnitBase> spawnedUnits = new List<UnitBase>(GetUnitList());
		foreach (WaveManager manager in waveManagers)
		{
			if (manager.RampartNo != rampartNo || manager == GetEnableWaveManager())	// 攻め中のラインの最初のウェーブは、もう出て待機している
			{
				continue;
			}
			// Only spawn points in wave 1 are spawned, as standby units.
			foreach (SwipeSpawnPoint spawnPoint in manager.GetSpawnPointList(1))
			{
				spawnPoint.SpawnStandbyUnit();
			}
		}
		mStandbyUnits = GetUnitList(unit => !spawnedUnits.Contains(unit));
	}

	/// <summary>
	/// 偵察で待機状態に出したユニットを消す
	/// </summary>
	private void DestroyStandbyUnit()
	{
		foreach (UnitBase unit in mStandbyUnits)
		{
			// Skips entries that have already been destroyed elsewhere.
			if (unit != null)
			{
				DestroyTeam(unit);	// 作り置きに戻し、そのラインのウェーブで出せるようにする
			}
		}
		mStandbyUnits.Clear();
	}

	/// <summary>
	/// For each general on the rampart, up to the number of panel slots, this shows a rarity and
	/// level panel 2 units above the rampart at that slot's Z offset. A panel is created on first
	/// use and reused afterwards.
	/// </summary>
	private void InitScoutParamView(int rampartNo)
	{
		SwipeRampart clOpRampart = null;
		List<SwipeRampart> oplist = GetRampartList();
		foreach (SwipeRampart poprampart in oplist)
		{
			if (poprampart.RampartNo == rampartNo)
			{
				clOpRampart = poprampart;
				break;
			}
		}

		for(int i = 0; i < ScoutSweepView.Length; i++)
		{
			if(i >= PvPEnemyParameters[rampartNo - 1].RampartGenerals.Length)
			{
				break;
			}

			// パラメータ取得
			ButtonParameter parame = PvPEnemyParameters[rampartNo - 1].RampartGenerals[i];
			GameData.GeneralParameter generalParam = gameData.GetGeneralParameter(parame.GeneralNo);
			// A general with no parameters leaves its slot as HideScoutParamView left it, hidden.
			if(generalParam == null)
			{
				continue;
			}

			// 表示座標決定
            // パラメータを表示
            Vector3 windowPos = clOpRampart.baseTransform.position + new Vector3(0.0f, 2.0f, GetRampartOffset(i));
            if (ScoutSweepView[i] == null)
            {
				ScoutSweepView[i] = GUI_Battle.AddScoutParamView(generalParam.Rarity, parame.Level, windowPos);
            }
            else
            {
				ScoutSweepView[i].gameObject.SetActive(true);
				ScoutSweepView[i].RaritySpriteRate = generalParam.Rarity;
				ScoutSweepView[i].ZoumeiCaptionText = parame.Level;
				ScoutSweepView[i].fromPosition = windowPos;
            }

			ScoutSweepView[i].UpdatePosition();
		}
	}

	private void HideScoutParamView()
	{
		for(int i = 0; i < ScoutSweepView.Length; i++)
		{
			if (ScoutSweepView[i] != null)
			{
				ScoutSweepView[i].Hide();
			}
		}
	}

    /// <summary>
    /// Places one protection panel per general, 15 units to the left of the rampart. It passes the
    /// slot number (i + 1) as the panel's lv, not the general's level.
    /// </summary>
    private void InitPreviewProtectionInfo(int rampartNo)
    {
        SwipeRampart clOpRampart = null;
        List<SwipeRampart> oplist = GetRampartList();
        foreach (SwipeRampart poprampart in oplist)
        {
            if (poprampart.RampartNo == rampartNo)
            {
                clOpRampart = poprampart;
                break;
            }
        }

        for (int i = 0; i < PreviewSafetyZoneInfo.Length; i++)
        {
            if (i >= PvPEnemyParameters[rampartNo - 1].RampartGenerals.Length)
            {
                break;
            }

            // パラメータ取得
            ButtonParameter parame = PvPEnemyParameters[rampartNo - 1].RampartGenerals[i];
            GameData.GeneralParameter generalParam = gameData.GetGeneralParameter(parame.GeneralNo);
            if (generalParam == null)
            {
                continue;
            }

            // 表示座標決定
            // パラメータを表示
            Vector3 windowPos = clOpRampart.baseTransform.position + new Vector3(-15.0f, 2.0f, GetRampartOffset(i));

            // A mini troop record (number, level, limit-exceed count) is turned into full
            // TroopsData for the panel.
            PlayerData.TroopsDataMini poptroops = new PlayerData.TroopsDataMini();
            poptroops.TroopsNo = parame.GeneralNo;
            poptroops.Level = parame.Level;
            poptroops.LimitExceedCount = parame.LimitExceedCount;
            TroopsData popdata = GameDataHolder.Instance.ConvertTroopsData(poptroops);

            if (PreviewSafetyZoneInfo[i] == null)
            {
                PreviewSafetyZoneInfo[i] = GUI_Battle.AddPreviewProtectionInfo(popdata, i + 1, windowPos);
            }
            else
            {
                PreviewSafetyZoneInfo[i].gameObject.SetActive(true);
				PreviewSafetyZoneInfo[i].troops = popdata;
                PreviewSafetyZoneInfo[i].lv = i + 1;
                PreviewSafetyZoneInfo[i].fromPosition = windowPos;
            }

            PreviewSafetyZoneInfo[i].UpdatePosition();
        }
    }

    private void HidePreviewProtectionInfo()
    {
        for (int i = 0; i < PreviewSafetyZoneInfo.Length; i++)
        {
            if (PreviewSafetyZoneInfo[i] != null)
            {
                PreviewSafetyZoneInfo[i].Hide();
            }
        }
    }

    /// <summary>
    /// Sorts the rampart's generals by their defense effects that target the rampart. STATION_UNIT
    /// effects put a general in the station list, and any other rampart effect puts it in the
    /// defense list, so one general can appear in both.
    /// </summary>
    private void InitPreviewWallInfo(int rampartNo)
    {
        SwipeRampart clOpRampart = null;
        List<SwipeRampart> oplist = GetRampartList();
        foreach (SwipeRampart poprampart in oplist)
        {
            if (poprampart.RampartNo == rampartNo)
            {
                clOpRampart = poprampart;
                break;
            }
        }

		List<TroopsData> defList = new List<TroopsData>();
		List<TroopsData> stationList = new List<TroopsData>();
        for (int i = 0; i < PvPEnemyParameters[rampartNo - 1].RampartGenerals.Length; i++)
        {
			bool def = false;//防衛
			bool stn = false;//駐留
            // パラメータ取得
            ButtonParameter parame = PvPEnemyParameters[rampartNo - 1].RampartGenerals[i];
            GameData.GeneralParameter generalParam = gameData.GetGeneralParameter(parame.GeneralNo);
            if (generalParam == null)
            {
                continue;
            }
			DefenseSkillParameter skillParam = gameData.GetDefenseSkillParameter(generalParam.DefenseSkillNo);
			if(skillParam == null)
			{
				continue;
			}
			foreach(DefenseSkillEffectParameter cell in skillParam.EffectParameter)
			{
				if(cell.Target == DEFENSE_SKILL_TARGET.RAMPART)
				{
					if(cell.EffectType == DEFENSE_SKILL_EFFECT_TYPE.STATION_UNIT)
					{
						stn = true;
					}
					else
					{
						def = true;
					}
				}
			}
            // 表示座標決定
            // パラメータを表示
			if(def || stn)
			{
	            PlayerData.TroopsDataMini poptroops = new PlayerData.TroopsDataMini();
	            poptroops.TroopsNo = parame.GeneralNo;
	            poptroops.Level = parame.Level;
				poptroops.LimitExceedCount = parame.LimitExceedCount;
	            TroopsData popdata = GameDataHolder.Instance.ConvertTroopsData(poptroops);
	            if (def)
				{
					defList.Add(popdata);
				}
				if (stn)
				{
					stationList.Add(popdata);
				}
	        }
		}

		// When both lists are empty no panel is shown, and SetScoutRampart has already hidden any
		// earlier one.
		if(defList.Count > 0 || stationList.Count > 0)
		{
	        Vector3 windowPos = clOpRampart.baseTransform.position + new Vector3(0.0f, 2.0f, 0.0f);
	
	        if (PreviewSafetyWallInfo == null)
	        {
	            PreviewSafetyWallInfo = GUI_Battle.AddPreviewWallInfo(defList.ToArray(), stationList.ToArray(), windowPos);
	        }
	        else
	        {
	            PreviewSafetyWallInfo.gameObject.SetActive(true);
				PreviewSafetyWallInfo.PlayerUnitsDatas = defList.ToArray();
	            PreviewSafetyWallInfo.EnemyUnitDatas = stationList.ToArray();
	            PreviewSafetyWallInfo.fromPosition = windowPos;
	        }
	
	        PreviewSafetyWallInfo.UpdatePosition();
	    }
    }

    private void HidePreviewWallInfo()
    {
		if (PreviewSafetyWallInfo != null)
        {
			PreviewSafetyWallInfo.Hide();
		}
	}

	#endregion

	#region 戦術関係
	/// <summary>
	/// 戦術ボタンの宝石数 (マッチングで届いた作戦プロダクト、番号は戦術種別)
	/// </summary>
	private void SetTacticsCost()
	{
		// Product numbers 1 to 4 match the kinds passed to BuyTacticsAsync by the all, scout,
		// power-up and SP-charge buttons.
		GUI_Battle.TotalTacticsCost = RexOnlineProc.getPvPPlanProduct(1).Num;
		GUI_Battle.ScoutCost = RexOnlineProc.getPvPPlanProduct(2).Num;
		GUI_Battle.PowerUpCost = RexOnlineProc.getPvPPlanProduct(3).Num;
		GUI_Battle.SpChargeCost = RexOnlineProc.getPvPPlanProduct(4).Num;
	}

	/// <summary>
	/// 一括戦術ボタン押下イベント
	/// </summary>
	public void OnClickTacticsAllButton()
	{
		// WaitCallBack has no Update case, so the battle pauses until the callback or the
		// animation coroutine sets Battle again.
		GameSet(GameStat.WaitCallBack);
		BuyTacticsAsync(1, GUI_Battle.TotalTacticsCost, BuyTacticsAllCallBack);
	}

	public void BuyTacticsAllCallBack(bool connected)
	{
		// Turns off the communicating indicator that BuyTacticsAsync turned on for the online
		// path. A failed purchase goes straight back to Battle.
		if(RexOnlineProc.IsEnabled() && !StayBarrier.IsDevelopmentMode() && SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance != null)
		{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
		}
		if(connected)
		{
			GUI_Battle.StartTacticsAnimation("自軍強化 / SPチャージ");
			StartCoroutine("AllTacticsAnimProc", 1.6f);	//戦術演出秒数
		}
		else
		{
			GameSet(GameStat.Battle);
		}
	}

	private IEnumerator AllTacticsAnimProc(float waitSec)
	{
		//ここで戦術入手情報送信する
		OrderInfo oi = new OrderInfo();
		// The ALL tactic is announced in the order window. After the 1.6 s animation, both the
		// power-up and SP charge are switched on and the battle resumes.
		oi.Index = (int)Share.TACTICS_TYPE.ALL;
		oi.Pow = waitSec;
		List<OrderInfo> myOrderList = new List<OrderInfo>();
		myOrderList.Add(oi);
		RefreshOrder();
		SendOrderWindow sow = SendOrderWindow.Instance;
		sow.SendOrder(SENDORDER_TYPE.USE_TACTICS, DIRECTION.LEFT_TO_RIGHT, myOrderList);//戦術を使った
		GUI_Battle.isAlreadyUsePowerUp = true;
		
		yield return new WaitForSeconds(waitSec);
		
		SetEnableTacticsPowerUp(true);
		SetEnableSPCharge(true);

		GameSet(GameStat.Battle);
	}

	/// <summary>
	/// 索敵戦術ボタン押下イベント
	/// </summary>
	public void OnClickTacticsScoutButton()
	{
		if(mbUsedScoutTactics)
		{
			StartScout();
		}
		else
		{
			GameSet(GameStat.WaitCallBack);
			BuyTacticsAsync(2, GUI_Battle.ScoutCost, BuyTacticsScoutCallBack);
		}
	}

	public void BuyTacticsScoutCallBack(bool connected)
	{
		if(RexOnlineProc.IsEnabled() && !StayBarrier.IsDevelopmentMode() && SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance != null)
		{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
		}
		// Battle is restored before scouting starts, whether or not the purchase succeeded.
		GameSet(GameStat.Battle);
		if(connected)
		{
			//スカウト可能にしてタイマー開始
			StartScout();

			mbUsedScoutTactics = true;

			GUI_Battle.mbBattleStartAllBuff = true;
			// A successful scout purchase adds the move-ready seconds to the current pre-battle
			// count. For example, 10 + 5 gives 15.
			SetBattleStartCount(mSendBattleStart + CommonData.BattleMoveReadySec);

		}
	}

	/// <summary>
	/// バトル開始までの残り秒数を設定する
	/// </summary>
	private void SetBattleStartCount(int count)
	{
		mSendBattleStart = count;
		GUI_Battle.battleStartCountDownLabelValue = count;
	}

	public void OnClickTacticsPowerUpButton()
	{
		GameSet(GameStat.WaitCallBack);
		BuyTacticsAsync(3, GUI_Battle.PowerUpCost, BuyTacticsPowerUpCallBack);
	}

	public void BuyTacticsPowerUpCallBack(bool connected)
	{
		if(RexOnlineProc.IsEnabled() && !StayBarrier.IsDevelopmentMode() && SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance != null)
		{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
		}
		if(connected)
		{
			GUI_Battle.StartTacticsAnimation("自軍強化");
			StartCoroutine("PowerUpTacticsAnimProc", 1.6f);	//戦術演出秒数
		}
		else
		{
			GameSet(GameStat.Battle);
		}
	}

	private IEnumerator PowerUpTacticsAnimProc(float waitSec)
	{
		//テーブルからこの戦術の移動状態と対応文字列を取得
		OrderInfo oi = new OrderInfo();
		oi.Index = (int)Share.TACTICS_TYPE.POWER_UP;
		oi.Pow = waitSec;

		List<OrderInfo> myOrderList = new List<OrderInfo>();
		myOrderList.Add(oi);

		RefreshOrder();

		SendOrderWindow sow = SendOrderWindow.Instance;
		sow.SendOrder(SENDORDER_TYPE.USE_TACTICS, DIRECTION.LEFT_TO_RIGHT, myOrderList);	//戦術を使った
		GUI_Battle.isAlreadyUsePowerUp = true;

		yield return new WaitForSeconds(waitSec);

		SetEnableTacticsPowerUp(true);
		GameSet(GameStat.Battle);
	}

	public void OnClickTacticsSPChargeButton()
	{
		GameSet(GameStat.WaitCallBack);
		BuyTacticsAsync(4, GUI_Battle.SpChargeCost, BuyTacticsSPChargeCallBack);
	}

	public void BuyTacticsSPChargeCallBack(bool connected)
	{
		if(RexOnlineProc.IsEnabled() && !StayBarrier.IsDevelopmentMode() && SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance != null)
		{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
		}
		if(connected)
		{
			GUI_Battle.StartTacticsAnimation("SPチャージ");
			StartCoroutine("SPChargeTacticsAnimProc", 1.6f);	//戦術演出秒数
		}
		else
		{
			GameSet(GameStat.Battle);
		}
	}

	private IEnumerator SPChargeTacticsAnimProc(float waitSec)
	{
		//テーブルからこの戦術の移動状態と対応文字列を取得
		OrderInfo oi = new OrderInfo();
		oi.Index = (int)Share.TACTICS_TYPE.SP_CHARGE;
		oi.Pow = waitSec;

		List<OrderInfo> myOrderList = new List<OrderInfo>();
		myOrderList.Add(oi);
		RefreshOrder();

		SendOrderWindow sow = SendOrderWindow.Instance;
		GUI_Battle.isAlreadyUseSPCharge = true;
		sow.SendOrder(SENDORDER_TYPE.USE_TACTICS, DIRECTION.LEFT_TO_RIGHT, myOrderList);//戦術を使った

		yield return new WaitForSeconds(waitSec);

		SetEnableSPCharge(true);

		GameSet(GameStat.Battle);
	}

	/// <summary>
	/// 戦術情報送信
	/// </summary>
	/// <param name="kind">戦術種別 StrategyDeployCodeに同じ</param>
	/// <param name="juwel">消費宝石数</param>
	/// <param name="callback">通信完了時コールバック</param>
	public void BuyTacticsAsync(int kind, int juwel, Action<bool> callback)
	{
		// There are three paths. Too few jewels calls back with false at once. Online and not in
		// development mode, a server coroutine does the purchase and calls back. Otherwise the
		// jewels are subtracted locally and the callback gets true.
		Share.SharePlayerData cPlayerData = SharePlayerDB.instance.GetPlayerData();
		
		// 宝石が足りているかチェック
		if (cPlayerData.IsLackJewel(juwel))
		{
			//宝石足りないのでキャンセル
			callback(false);
		}
		else if(RexOnlineProc.IsEnabled() && !StayBarrier.IsDevelopmentMode())
		{
			if(SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance != null)
			{
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
			}
			// The purchase coroutine runs on the RexOnlineProc singleton, so its lifetime follows
			// that object rather than this battle component.
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Battle_BuyStrategy(kind, callback));
		}
		else
		{
			// 宝石を引く
			cPlayerData.SetJewel(cPlayerData.jewel - juwel);
			
			callback(true);
		}
	}

	/// <summary>
	/// Acts only when the flag changes. Switching it on gives every general with troops an UP
	/// status icon with a duration of 1000.
	/// </summary>
	private void SetEnableTacticsPowerUp(bool flag)
	{
		if (GameDataHolder.Instance.mIsTacticsUsePowerUp != flag)
		{
			if (flag)
			{
				for(int i = 0; i < mSoldierSkillStatus.Length; i++)
				{
					if(PlayerData[i].mTroopData != null)
					{
						AddSkillStatusIcon(i, SKILL_STATUS_ICON_TYPE.UP, 1000.0f);
					}
				}
			}

			GameDataHolder.Instance.mIsTacticsUsePowerUp = flag;
		}
	}

	/// <summary>
	/// Damage is multiplied by TacticsMulPower only while the power-up tactic is active, and by 1
	/// otherwise.
	/// </summary>
	public float GetTacticsMulPower()
	{
		if (GameDataHolder.Instance.mIsTacticsUsePowerUp)
		{
			return TacticsMulPower;
		}
		return 1.0f;
	}

	/// <summary>
	/// When on, each general with troops charges at speed multiplier 1 and its charge rate is its
	/// special attack's recast combo count. When off, both are zero and charging stops.
	/// </summary>
	private void SetEnableSPCharge(bool flag)
	{
		GameDataHolder.Instance.mSPReqreshDebuff = flag;

		for(int i = 0; i < PlayerData.Count; i++)
		{
			if(PlayerData[i].mTroopData != null)
			{
				int value = 0;
				if(flag)
				{
					value = PlayerData[i].mTroopData.SpecialAttackRecastComboCount;
					mSoldierSkillStatus[i].mSpdMul = 1.0f;
					mSoldierSkillStatus[i].mEnableCostCharge = true;
				}
				else
				{
					value = 0;
					mSoldierSkillStatus[i].mSpdMul = 0.0f;//スピード補正
					mSoldierSkillStatus[i].mEnableCostCharge = false;
				}

				if(i == 0)
				{
					mnBenchChargeRate = value;
				}
				else
				{
					mnDeckChargeRate = value;
				}
			}
		}
	}
	#endregion

	public void OnClickPreviewWallButton()
	{
		StartScout();
	}

	/// <summary>
	/// Preview tactics skip the purchase and go straight to the animation coroutine, which ends by
	/// setting Battle.
	/// </summary>
	public void OnClickPreviewPowerUpButton()
	{
		GUI_Battle.StartTacticsAnimation("自軍強化");
		StartCoroutine("PowerUpTacticsAnimProc", 1.6f);	//戦術演出秒数
	}

	public void OnClickPreviewSPChargeButton()
	{
		GUI_Battle.StartTacticsAnimation("SPチャージ");
		StartCoroutine("SPChargeTacticsAnimProc", 1.6f);	//戦術演出秒数
	}

	public void OnClickPreviewEndButton()
	{
		GUI_Battle.showSearchWaitWindow(false);
		GUI_Battle.mbMenuButtonEnable = false;
		// The 0.3 s delay matters because touches are accepted during the effect.
		StartCoroutine("ReturnToCity", 0.3f);//演出中にタッチできるようにしたので遅らせる
	}

	public void OnClickPreviewScoutCompleteButton()
	{
		EndScout();
	}

	/// <summary>
	/// From the preview result window, retrying clears the tactics flags and reloads the battle
	/// scene. From anywhere else this button only resumes from pause.
	/// </summary>
	public void OnClickPreviewEndCancelButton()
	{
		//戦術維持を切って出る
		if(GetGameStat() == GameStat.PreviewResult)
		{
			GameDataHolder.Instance.mSPReqreshDebuff = false;
			GameDataHolder.Instance.mIsTacticsUsePowerUp = false;
			SetEnableTacticsPowerUp(false);//戦術維持防止
			StayBarrier.ChangeScene(RexStayProc.SceneType.Battle, 0);
			GameSet(GameStat.WaitLoading);
		}
		else
		{
			OnPauseWindowResumeButton();
		}
		GUI_Battle.isPauseWindowVisible = false;
	}

	public void OnClickPreviewEndAcceptButton()
	{
		GUI_Battle.showSearchWaitWindow(false);
        GUI_Battle.isPauseWindowVisible = false;
		GUI_Battle.mbMenuButtonEnable = false;
		StartCoroutine("ReturnToCity", 0.3f);//演出中にタッチできるようにしたので遅らせる
	}

	/// <summary>
	/// 武将ボタン(出撃・配置する武将)のパラメータ
	/// </summary>
	[Serializable]
	public class ButtonParameter
	{
		public int GeneralNo;
		public int Level;
		/// <summary>
		/// PvP enemy data built in Start does not set this, so it stays 0 there.
		/// </summary>
		public int LimitExceedCount;
	}

	/// <summary>
	/// 武将ごとのSPチャージ状態
	/// </summary>
	private class SoldierSkillStatus
	{
		/// <summary>
		/// 1 while SP charging runs normally, and 0 while SetEnableSPCharge has it switched off.
		/// </summary>
		public float mSpdMul = 1.0f;			// チャージ速度の倍率
		public bool mEnableCostCharge = true;	// チャージするか
	}

	/// <summary>
	/// PvP防衛側の城壁ごとの配置武将
	/// </summary>
	[Serializable]
	public class PvPDefenseParameter
	{
		/// <summary>
		/// Indexed by rampart number minus one. Each entry holds that line's generals in spawn
		/// order.
		/// </summary>
		public ButtonParameter[] RampartGenerals;
	}
}
