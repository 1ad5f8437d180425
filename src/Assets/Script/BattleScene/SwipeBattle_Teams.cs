/*
 * Manages the units on the battlefield and the pause, escape and drop-item UI around them.
 * CreateTeam either takes a pooled pre-instanced object or builds one through CreateTeamInstance.
 * It then configures the team, registers it, applies any special attacks still running, and counts
 * it in teamCount and stockNum. DestroyTeam clears targets, unregisters the team and either parks
 * a pooled object or destroys it. The pause and escape handlers switch GameStat through GameSet,
 * and StatusGamePast is restored on resume. BattleEndSetEndParam fills the PvP or normal
 * end-of-battle record for the current wave, then starts the server request when online.
 */
using UnityEngine;
using System.Collections.Generic;
using static GameData;
using System.IO;

public partial class SwipeBattle : MonoBehaviour
{
	/// <summary>
	/// DestroyTeam removes entries from this list; the queries in this file go through GetUnitList
	/// instead of reading it directly.
	/// </summary>
	private List<UnitBase> unitList = new List<UnitBase>();	// 戦場のユニット
	/// <summary>
	/// Incremented in CreateTeam for every spawned object, including the king and enemies, and
	/// decremented once per DestroyTeam call.
	/// </summary>
	private int teamCount = 0;				// 出現させた部隊数
	/// <summary>
	/// Incremented in CreateTeam only for player 0 teams that are not the king.
	/// </summary>
	private int stockNum = 0;				// 出撃中の自部隊数
	private bool isLockTeamControl = false;	// 部隊操作禁止
	/// <summary>
	/// IsTimeProgress needs this to be true. In PvP before it is set, the pause button opens the
	/// escape confirmation instead of pausing.
	/// </summary>
	private bool isFirstSwipe = false;		// 最初のスワイプ済み(時間が進む)
	private bool isPauseGUI = false;		// GUIのポーズ中
	private bool isEnableEscapeButton = false;	// 脱出ウィンドウ表示中
	private bool isEnableSoldierButton = true;	// 出撃分割ボタン有効
	/// <summary>
	/// Baseline for the per-wave time in BattleEndSetEndParam. Example: baseline 90000 with 60.5 s
	/// remaining gives fm_time 29500, and the baseline becomes 60500.
	/// </summary>
	private int battleTime_MAXMilliSecond;	// 前ウェーブ終了時の残り時間(ms)
	/// <summary>
	/// Added to fm_clear_time in the non-PvP record so time spent before a continue is included.
	/// </summary>
	private int wave_ClearTimeLong;			// コンティニュー前に経過した時間(ms)
	/// <summary>
	/// Baseline for per-wave castle damage. Example: 1000 with the king now at 850 records 150, and
	/// the baseline becomes 850.
	/// </summary>
	private int crystalMAXHp;				// 前ウェーブ終了時のキングの体力
	public int selectedArea = -1;			// 選んだ地域 (キングのモデル、-1 なら標準)
	/// <summary>
	/// Filled on the first GetFarTeam call and reused afterwards, so later calls do not create a
	/// new delegate.
	/// </summary>
	private System.Predicate<UnitBase> _GetFarFunction = null;
	public float adjustDropGold = 1f;		// ドロップした資金の倍率
	/// <summary>
	/// Fetched from SharePlayerDB on every access; it is not cached.
	/// </summary>
	private Share.SharePlayerData playerData { get { return SharePlayerDB.instance.GetPlayerData(); } }	// プレイヤーデータ

	// スワイプ時の線のエフェクトのアクティブ状態を変更する
	private void SetVisibleSwipeChargeEffect(CHARGE_COLOR_TYPE _type)
	{
        // In each effect array only the element at index (type - 1) is scaled to 1; every other
        // element is scaled to zero, which hides it while the object stays active. Example: a type
        // of value 2 shows element 1, and a type of value 0 hides them all.
        foreach (var AryObj in mSwipeChargeEffectList)
        {
            for (int n = 0; n < AryObj.Length; ++n)
            {
                if (n == ((int)_type - 1))
                {
                    AryObj[n].transform.localScale = new Vector3(1f, 1f, 1f);
                }
                else
                {
                    AryObj[n].transform.localScale = new Vector3(0f, 0f, 0f);
                }
            }
        }
	}

	// ポーズ設定
	public void SetPause(bool _bFlag)
	{
		// The guards stop a second pause request from reaching GameSet while already paused, and
		// ignore a resume when not paused. Resuming returns to StatusGamePast.
		if( _bFlag && StatusGame != GameStat.Pause ){
			GameSet( GameStat.Pause );
		}
		else if( !_bFlag && StatusGame == GameStat.Pause ){
			GameSet( StatusGamePast );
		}
	}
	
	
	// リストの中のターゲットを解除
	public void CheckRemoveAllTarget( UnitBase _target )
	{
		// This local list shadows the field of the same name, and null is passed as the filter.
		List<UnitBase> unitList = GetUnitList( null );
		
		foreach( UnitBase unit in unitList ){
			unit.CheckRemoveTarget( _target );
		}
	}
	
	// 隊を死亡させる
	public void DestroyTeam( UnitBase _team, bool _bDisable = false )
	{
		// The team leaves the list before CheckSortieLimit and the wave end check run, so both see
		// the list without it.
		CheckRemoveAllTarget( _team );                      // 死んだユニットをターゲットしてるユニット全員のターゲットを解除
		unitList.Remove( _team );                           // ユニットリストから削除
		CheckSortieLimit();                                 // 出陣数を計算する
		DeleteAllSpecialAttackParticle( _team.gameObject ); // パーティクルシステムにより削除
		WaveManager waveManager = GetEnableWaveManager();
		if( waveManager ){
			waveManager.DestructionEndCheck();              // ウェーブ終了判定
		}
		bool bEnabled = false;
		// Pooled path, used unless _bDisable is set. _team is cast to SwipeTeam and used without a
		// check, so it must be a SwipeTeam here.
		if( isUsePreInstancedObject && !_bDisable ){        // 消さずに残しておく機能が有効な場合
			SwipeTeam team = _team as SwipeTeam;
			// チャージエフェクト開放
			team.DeleteChargeParticle();
			// HPゲージ開放
			team.DestroyHPGauge();
			
			// ミドルボスのトランスフォームを戻す
			if( team.IsMiddleBoss() ){
				team.ResetMiddleBossTransforms();
			}
			
			if( team.PlayerNumber == 0 ){           // PlayerNumber＝敵は除外
				stockNum--;
			}
			// リストの中から、使用中のＩＮＳＴＡＮＣＩＮＧを探し、データ上の使用中フラグを戻す
			List<PreInstancedObject> preInstancedList = GetPreInstanedObjectList( team.Param, team.PlayerNumber );
			if( preInstancedList != null ){
				for( int i = 0; i < preInstancedList.Count; i++ ){
					// The matching pool entry is found by GameObject identity. It is read, changed
					// and stored back, so the isFree change sticks if the entry is a value type.
					if( preInstancedList[i].instance == _team.gameObject ){
						PreInstancedObject instanceData = preInstancedList[i];
						instanceData.isFree  = true;
						preInstancedList[i] = instanceData;
						
						// The object is not destroyed. It is moved far off at y 100000, its
						// renderers, collider and member display are turned off, and its pool
						// entry is marked free.
						_team.transform.position = new Vector3( 0, 100000, 0 );     // 死んだ座標へ移動する
						
						SkinnedMeshRenderer[] skinnedMeshRendererList = _team.GetComponentsInChildren<SkinnedMeshRenderer>();
						for( int n = 0; n < skinnedMeshRendererList.Length; n++ ){
							skinnedMeshRendererList[n].enabled = false;                 // 非表示にする
						}
						
						MeshRenderer[] meshRendererList = _team.GetComponentsInChildren<MeshRenderer>();
						for( int n = 0; n < meshRendererList.Length; n++ ){
							meshRendererList[n].enabled = false;                        // 非表示にする
						}
						
						_team.GetComponent<SphereCollider>().enabled = false;           // 当たり判定無効
						team.MemberSetEnabled( false );                                 // 人数リストの人数表示無効
						
						bEnabled = true;
						break;
					}
				}
			}
		}
		// Reached when pooling is off, _bDisable is set, or no pool entry matched; the object is
		// destroyed outright.
		if( !bEnabled ){
			Destroy( _team.gameObject );                        // 完全消去
		}
		// Runs in both the pooled and destroyed paths.
		teamCount--;                                        // ここまでの終了処理は終わったよ印
	}
	
	// 味方の部隊を全員削除
	public void DestroyTeamAll()
	{
		// Targets are collected first because DestroyTeam removes from unitList, which would break
		// the foreach. Every unit with a SwipeTeam component is taken, whatever its PlayerNumber.
		List<UnitBase> deathList = new List<UnitBase>();
		foreach( UnitBase unit in unitList ){
			SwipeTeam team = unit.GetComponent<SwipeTeam>();
			if( team ){
				team.TeamDisactivated();
				deathList.Add( unit );
			}
		}
		while( deathList.Count > 0 ){
			DestroyTeam( deathList[0] );
			deathList.RemoveAt( 0 );
		}
		// Both swipe effects are switched off once no teams are left to control.
		UpdateSwipeEffect( false, Vector3.zero , false );// スワイプエフェクトを出す
		UpdateSwipeChargeEffect( false, Vector3.zero );// チャージエフェクトの表示処理

	}
	
	// ドロップアイテムのＵＩ表示開始
	public void ShowDropItem( Share.DropItemData _item, Vector3 _pos, UnitBase _unit )
	{
		if( _item == null )
			return;
		
		// Gold is the default. Flags are checked in order: material, then weapon, then troops,
		// then crystal. Example: an R item with both hasWeapon and hasTroops becomes
		// WEAPON_SILVER. A rarity outside the listed cases keeps GOLD.
		Share.DROP_ITEM itemType = Share.DROP_ITEM.GOLD;
		
		if( _item.hasEvolutionMaterial || _item.hasWeaponMaterial )
		{
			switch( _item.rarity )
			{
			case Share.RARITY.SR:
			case Share.RARITY.UR:
				itemType = Share.DROP_ITEM.MATERIAL_GORL;
				break;
			case Share.RARITY.R:
				itemType = Share.DROP_ITEM.MATERIAL_SILVER;
				break;
			case Share.RARITY.N:
			case Share.RARITY.HN:
				itemType = Share.DROP_ITEM.MATERIAL_NORMAL;
				break;
			}
		}
		else if( _item.hasWeapon )
		{
			switch( _item.rarity )
			{
			case Share.RARITY.SR:
			case Share.RARITY.UR:
				itemType = Share.DROP_ITEM.WEAPON_GOLD;
				break;
			case Share.RARITY.R:
				itemType = Share.DROP_ITEM.WEAPON_SILVER;
				break;
			case Share.RARITY.N:
			case Share.RARITY.HN:
				itemType = Share.DROP_ITEM.WEAPON_NOAMAL;
				break;
			}
		}
		else if( _item.hasTroops )
		{
			switch( _item.rarity )
			{
			case Share.RARITY.SR:
			case Share.RARITY.UR:
				itemType = Share.DROP_ITEM.TROOPS_GOLD;
				break;
			case Share.RARITY.R:
				itemType = Share.DROP_ITEM.TROOPS_SILVER;
				break;
			case Share.RARITY.N:
			case Share.RARITY.HN:
				itemType = Share.DROP_ITEM.TROOPS_NORMAL;
				break;
			}
		}
		else if( _item.hasCrystal )
		{
			itemType = Share.DROP_ITEM.CRYSTAL;
		}

		// The item is queued after the popup starts. DropAnimEnd consumes the queue from the
		// front, so popups are expected to finish in the order they were started.
		GUI_BattleB_DropItem dropItemUI = GUI_Battle.AddDropItemPopup( itemType, _pos, DropAnimEnd );
		DroppedItemDatas.Add( _item );
		
        if( Tutorial != null ) {
            Tutorial.StartCheck_ItemDrop( dropItemUI, _unit);
        }
	}
	
	// ドロップアイテムＵＩ表示終了
	private void DropAnimEnd()
	{
		// Takes the oldest queued item, so this must only run after a matching ShowDropItem has
		// queued one.
		Share.DropItemData _item = DroppedItemDatas[0];
		
		if( _item.dropGold > 0 ){
			// Example: dropGold 100 × adjustDropGold 1.25 × bonus 1.1 = 137.5, which the int cast
			// truncates to 137.
			float adjustedGold = _item.dropGold * adjustDropGold;
            if ( (GameDataHolder.Instance.QuestBonus != null) && 
                (GameDataHolder.Instance.QuestBonus.bonusType == Share.QUEST_BONUS_TYPE.GET_GOLD) )
            {
                adjustedGold *= GameDataHolder.Instance.QuestBonus.bonusValue;
            }
			GUI_Battle.getGold += (int)adjustedGold;
		}else{
			// Items that carry no gold raise the item counter instead.
			GUI_Battle.getItem++;				// 表示可能数を上げて
		}
			
		
		GameDataHolder dataTable = GameDataHolder.Instance;
		// Gold drops and item drops are both recorded in GameDataHolder before the entry is
		// dequeued.
		dataTable.AddDropItemDataList( _item );			// 持っていいよデータに入れる
		DroppedItemDatas.RemoveAt( 0 );						// 今データは消して
	}
	
	// ヒットエフェクト表示
	public void ViewHitEffect( Vector3 _pos, float _fHitStopTime = 0.0f, int _type = 0 )
	{
		// The effect object's own y is subtracted from the requested height before emitting.
		_pos.y -= HitEffect[_type].transform.position.y;
		// A positive hit-stop time queues the emission, and UpdateHitEffectOrder emits it once the
		// timer runs out; otherwise it is emitted at once.
		if( _fHitStopTime > 0.0f ){
			HitEffectList data;
			data.position = _pos;
			data.destroyTimer = _fHitStopTime;
            data.type = _type;
			HitEffectDelayList.Add( data );
		}else{
			HitEffect[_type].Emit( _pos, Vector3.zero, HitEffect[_type].startSize, HitEffect[_type].startLifetime, HitEffect[_type].startColor );
		}
	}
	
	private void UpdateHitEffectOrder()
	{
		// The loop runs backwards so RemoveAt does not skip the next entry. HitEffectList is a
		// struct, so the reduced timer has to be written back. The timers count down in scaled
		// frame time.
		for( int i = HitEffectDelayList.Count - 1; i >= 0; i-- ){
			HitEffectList data = HitEffectDelayList[i];
			data.destroyTimer -= Time.deltaTime;
			if( data.destroyTimer <= 0.0f ){
				HitEffect[data.type].Emit( data.position, Vector3.zero, HitEffect[data.type].startSize, HitEffect[data.type].startLifetime, HitEffect[data.type].startColor );
				HitEffectDelayList.RemoveAt( i );
			}else{
				HitEffectDelayList[i] = data;
			}
		}
	}
	
	public void OnPauseButton()
	{
		// Ignored while the escape window is open.
		if( !isEnableEscapeButton ){																		// 脱出ウィンドウ表示中でない場合
			// In PvP, before the first swipe and with no auto battle or tutorial, the button asks
			// about escaping instead of pausing.
			if( IsPvP() && !isFirstSwipe && !GUI_Battle.isPlayingAutoBattle && Tutorial == null ){			// マルチプレイ
				if( !GUI_Battle.IsEscapePvPWindowVisible() ){
					GUI_Battle.ShowEscapePvPWindow();													// 本当に脱出するかＧＵＩ
				}
			}else if( StatusGame != GameStat.Pause ){														// ポーズ開始
				GameSet( GameStat.Pause );
				GUI_Battle.isPauseWindowVisible = true;
				GUIPause();
				SoundPlayer.Instance.Pause();
				CameraScript.PauseShake( true );
				if( Tutorial != null ){
					Tutorial.SetIconActive( false );
				}
			}else{																							// ポーズ解除
				// Resume returns to the state saved before the pause and also undoes the sound,
				// camera shake and tutorial icon changes.
				SetButtonActive( true );
				GUI_Battle.isPauseWindowVisible = false;
				GameSet( StatusGamePast );
				GUIResume();
				SoundPlayer.Instance.Resume();
				CameraScript.PauseShake( false );
				if( Tutorial != null ){
					Tutorial.SetIconActive( true );
				}
			}
		}
	}
	
	public void SetApplicationPaused( bool isPaused )
	{
		// The isPaused argument is not read. Each call sends OnClick to the pause button at this
		// path if it exists, which goes through the same toggle as a press.
		Transform tf = GUI_Battle.transform.Find("Camera/Panel200/AnchorTopLeft/PauseButton");
		if( tf != null ){
			tf.gameObject.SendMessage("OnClick");
		}
	}
	
	/// <summary>
	/// Swaps the pause window for the escape window. Setting isEnableEscapeButton blocks
	/// OnPauseButton until the escape window is closed.
	/// </summary>
	public void OnPauseWindowEscapeButton()
	{
		GUI_Battle.isPauseWindowVisible = false;
		GUI_Battle.isEscapeWindowVisible = true;
		( EscapeButtonCol as BoxCollider ).enabled = false;			// 拡大防止
		isEnableEscapeButton = true;								// 戦闘終了脱出ボタン有効
	}
	
	/// <summary>
	/// Re-enables the escape collider and restores the state that was active before the pause.
	/// </summary>
	public void OnPauseWindowResumeButton()
	{
		( EscapeButtonCol as BoxCollider ).enabled = true;
		SetButtonActive( true );
		GameSet( StatusGamePast );
		GUI_Battle.isPauseWindowVisible = false;
		GUIResume();
		SoundPlayer.Instance.Resume();
		if( Tutorial != null ){
			Tutorial.SetIconActive( true );
		}
	}
	
	public void OnEscapeWindowEscapeButton()
	{
		GUI_Battle.isEscapeWindowVisible = false;
		isEnableEscapeButton = false;
		// Nothing is recorded if the battle has already ended. Otherwise the result code is 3 for
		// PvP and 1 for other battles.
		if( !IsBattleEnded() ){
			CalcLostPopulation();
			GameSet( GameStat.Escape );
			if( IsPvP() ){
				BattleEndSetEndParam( 3 );
			}else{
				BattleEndSetEndParam( 1 );
			}
		}
	}
	
	/// <summary>
	/// Returns to the pause window and re-enables the escape collider and the pause button.
	/// </summary>
	public void OnEscapeWindowCloseButton()
	{
		GUI_Battle.isEscapeWindowVisible = false;
		GUI_Battle.isPauseWindowVisible = true;
		isEnableEscapeButton = false;
		( EscapeButtonCol as BoxCollider ).enabled = true;
	}

	public void OnClickSoldierButton()
	{
		if( isEnableSoldierButton )
		{
			ChangeSortieSplit();
		}
	}
	
	// 指定された座標に一番近い自部隊を
	public UnitBase GetNearestTeam( Vector3 _spawn, int _playerNumber, out float _fOutDist )
	{
		// Only living soldiers of the given player are candidates. The distance comes from
		// CalcDist2D, so it is squared.
		List<UnitBase> nearArray = GetUnitList( delegate (UnitBase _unit) {
			return _unit.IsSoldier() && !_unit.IsDead() && _unit.PlayerNumber == _playerNumber;
		} );
		// The 1,000,000 sentinel is a squared distance. Example: a unit 1001 units away gives
		// 1,002,001, never wins, and the method returns null.
		_fOutDist = 1000000.0f;
		if( nearArray.Count > 0 ){									// 見つけた
			float fNearDist = 1000000.0f;
			int nNearNo = -1;
			for( int i = 0; i < nearArray.Count; i++ ){
				float fDist = CalcDist2D( _spawn, nearArray[i].transform.position );
				if( fDist < fNearDist){
					nNearNo = i;
					fNearDist = fDist;
				}
			}
			if( nNearNo != -1 ){
				_fOutDist = fNearDist;
				return nearArray[nNearNo];
			}
		}
		return null;
	}
	
	// 指定された座標に一番自部隊を
	public UnitBase GetFarTeam( Vector3 _spawn )
	{
		// The filter is built once and kept in _GetFarFunction. It keeps any soldier, whatever its
		// side or whether it is dead.
		if( _GetFarFunction == null ){
			_GetFarFunction = delegate( UnitBase _unit ) {
				return _unit.IsSoldier();
			};
		}
		List<UnitBase> nearArray = GetUnitList( _GetFarFunction );
		if( nearArray.Count > 0 ){									// 見つけた
			// Squared distances are never negative, so the first candidate always beats the start
			// value; null is returned only when no soldier exists.
			float fNearDist = -1000000.0f;
			int nNearNo = -1;
			for( int i = 0; i < nearArray.Count; i++ ){
				float fDist = CalcDist2D( _spawn, nearArray[i].transform.position );
				if( fDist > fNearDist){
					nNearNo = i;
					fNearDist = fDist;
				}
			}
			if( nNearNo != -1 ){
				return nearArray[nNearNo];
			}
		}
		return null;
	}
	
	// ２Ｄ距離を取得
	public float CalcDist2D( Vector3 _pos1, Vector3 _pos2 )
	{
		// Measures on the XZ plane, ignores y and skips the square root. Example: offsets 3 and 4
		// give 25.
		float fX = _pos2.x - _pos1.x;
		float fZ = _pos2.z - _pos1.z;
		return ( fX * fX + fZ * fZ );
	}
	
	
	public void ViewRopeBreakEffect( Vector3 _position )
	{
        // Raised by 0.5 before emitting.
        _position.y += 0.5f;
        RopeBreakEffect.Emit( _position, Vector3.zero, RopeBreakEffect.startSize, RopeBreakEffect.startLifetime, RopeBreakEffect.startColor );
	}
	
	public GameObject ViewRopeShotEffect( Vector3 _position, Quaternion _rot )
	{
        // Each call creates a new object that the caller must destroy.
        return Instantiate( RopeShotEffect, _position, _rot ) as GameObject;
	}
	
	// 城に一隊追加する
	public GameObject SpawnStripTeam( Vector3 _pos, int _rampartCount = 0 )
	{
		// Spawns a player 0 team from PlayerData[_rampartCount] with isKing set. It therefore gets
		// the king model and general parameter 1, is never pooled and is not added to stockNum.
		return CreateTeam( 0, false, PlayerData[_rampartCount], _pos, true );
	}
	
	public void SetLockTeamControl( bool _bFlag )
	{
		isLockTeamControl = _bFlag;
	}
	
	public bool IsLockTeamControl()
	{
		return isLockTeamControl;
	}
	
	// 残り時間を取得
	public float GetTimeRemain()
	{
		// Returns remainingDeadLineSecond as a float.
		return (float)remainingDeadLineSecond;
	}
	
	// ウェーブの城壁の残り体力
	private int GetRampartVitality( int rampartNo )
	{
		int vitality = 0;
		// Sums the vitality of the SwipeRampart units with this rampartNo, truncating each value
		// before adding. Example: 10.7 and 5.6 give 15.
		foreach( UnitBase unit in GetUnitList( x => x is SwipeRampart && x.RampartNo == rampartNo ) ){
			vitality += (int)unit.GetVitality();
		}
		return vitality;
	}
	
	// 戦闘終了時の引数をチェック
	public void BattleEndSetEndParam( int _result )
	{
		// 手動開始時は戦闘終了時専用データ更新を無効にしてチート対策する。
		if( StayBarrier && !StayBarrier.IsDevelopmentMode() )
		{
			// 味方隊数分回す
			for( int i = 0; i < PlayerData.Count; i++ ){
				// 残り体力を取得する
				if( PlayerData[i].mTroopData != null ){
					// Reached only when StayBarrier exists and is not in development mode.
					// Otherwise nothing is recorded or sent, and isServerResponded is left
					// unchanged. Slots without troop data are skipped.
					if( IsPvP() ){
						m_PvPEndParam.SetTroops( i, PlayerData[i].mTroopData.Uid,
												PlayerData[i].partyData.virId,
												PlayerData[i].partyData.vir,
                                                PlayerData[i].partyData.unitCost,
		                                        (PlayerData[i].partyData.helperData == null ? 0 : PlayerData[i].partyData.helperData.lastHpRate),
                                            PlayerData[i].partyData.removeCnt );
					}else{
						m_BattleEndParam.SetTroops( i, PlayerData[i].mTroopData.Uid,
												PlayerData[i].partyData.virId,
												PlayerData[i].partyData.vir,
                                            PlayerData[i].partyData.unitCost,
		                                        (PlayerData[i].partyData.helperData == null ? 0 : PlayerData[i].partyData.helperData.lastHpRate),
                                            PlayerData[i].partyData.removeCnt );
					}
				}
			}
			if( IsPvP() ){
				// 一番最後に着せ替え兵士を記録する
				if( RexOnlineProc.IsEnabled() && !GUI_Battle.isPlayingAutoBattle && !StayBarrier.IsDevelopmentMode() ){
					m_PvPEndParam.gdgId = playerData.fourGdgId;
				}
				m_PvPEndParam.plvId = GameDataHolder.Instance.pvp_plvId;
			}else{
				// The last PlayerData slot is treated as the helper slot. Its helper fields are
				// copied only when it holds helper troop data.
				if( PlayerData[PlayerData.Count-1].mHelperTroopData != null ){
					Share.HelperTroopsData helperData = GameDataHolder.Instance.SelectedFriend;
					m_BattleEndParam.helpid = helperData.HelperUid;
			        // 助っ人が最初から元気な（HPが100%以上な）時にハイスコアの更新判定が行われないことへの対処
					m_BattleEndParam.rest = PlayerData[PlayerData.Count-1].helperPartyData.cvr;
					m_BattleEndParam.vir = PlayerData[PlayerData.Count-1].partyData.virId;
			        m_BattleEndParam.vm = PlayerData[PlayerData.Count-1].partyData.vir;
					// 素材加護武器を助っ人に装備させた場合正しくログが送信されていなかった対処
					m_BattleEndParam.gdgId = PlayerData[PlayerData.Count-1].helperPartyData.GdgId;
                    m_BattleEndParam.lastHpRate = (PlayerData[PlayerData.Count-1].partyData.helperData == null ? 0 : PlayerData[PlayerData.Count-1].partyData.helperData.lastHpRate);

					// A rate of 0, which includes the case of no helperData, is stored as -1.
					if( m_BattleEndParam.lastHpRate == 0 ){
						m_BattleEndParam.lastHpRate = -1;
					}
					m_BattleEndParam.plvId = PlayerData[PlayerData.Count-1].helperPartyData.plvId;
				}
			}

			if( IsPvP() ){
				for( int i = 0; i < PlayerData.Count; i++ ){
					if( PlayerData[i].mTroopData != null ){
						// Per-wave entries are indexed by WaveNumber - 1, so WaveNumber must be at
						// least 1 and within the array.
						m_PvPEndParam.fWaveCharaHp[WaveNumber-1].fm_chara[i].fm_trpId = PlayerData[i].mTroopData.Uid;
					}else{
						m_PvPEndParam.fWaveCharaHp[WaveNumber-1].fm_chara[i].fm_trpId = 0;
					}
				}
				// Records the HP lost during this wave, then moves the baseline to the current HP.
				m_PvPEndParam.fWaveCharaHp[WaveNumber-1].fm_castle_gauge = crystalMAXHp - (int)GetKing().GetVitality();
				crystalMAXHp = (int)GetKing().GetVitality();
				// Milliseconds spent on this wave, measured from the previous baseline. The
				// baseline is reset two lines later.
				m_PvPEndParam.fWaveCharaHp[WaveNumber-1].fm_time = battleTime_MAXMilliSecond - (int)(remainingDeadLineSecond*1000);
				// Stores 1 when _result is 1 and 2 for any other result.
				m_PvPEndParam.fWaveCharaHp[WaveNumber-1].fm_result = ( _result == 1 ? 1 : 2 );
				battleTime_MAXMilliSecond = (int)(remainingDeadLineSecond*1000);
				m_PvPEndParam.fWaveCharaHp[WaveNumber-1].fm_rampart_vitality = GetRampartVitality( WaveNumber );
				// Example: a TimeLimit of 180 s with 120.25 s remaining gives 180000 - 120250 =
				// 59750.
				m_PvPEndParam.fm_clear_time = (int)(TimeLimit*1000) - (int)(remainingDeadLineSecond*1000);
				m_PvPEndParam.fm_result = _result;
				m_PvPEndParam.fm_castle_damage = (int)(GetKing().GetMaxVitality() - GetKing().GetVitality());
				if( _result == 1 ){
					m_PvPEndParam.fm_win_count++;
				}
				if( !GUI_Battle.isPlayingAutoBattle && RexOnlineProc.IsEnabled() && !StayBarrier.IsDevelopmentMode() ){	// サーバー接続するので
					// isServerResponded is cleared before the request starts. When no request is
					// made, it is set true directly.
					isServerResponded = false;
					// Result 4 zeroes the win count and sends a cancel; any other result sends the
					// normal end.
					if( _result == 4 ){
						m_PvPEndParam.fm_win_count = 0;
						RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.PvP_CancelBattle( playerData, m_PvPEndParam, PvpEndResultCallback ));	// 戦闘中止送信
					}else{
						RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.PvP_EndBattle( playerData, m_PvPEndParam, PvpEndResultCallback ));	// 戦闘終了送信
					}
				}else{
					isServerResponded = true;
				}
			}else{
				// Non-last slots store the troop Uid. The last slot stores the helper cvr when a
				// helper troop is present, and a slot without troop data stores 0.
				for( int i = 0; i < PlayerData.Count; i++ ){
					int cvr = 0;
					if( PlayerData[i].mTroopData != null ){
						if( i == PlayerData.Count - 1 ){
							if( PlayerData[i].mHelperTroopData != null ){
								cvr = PlayerData[i].helperPartyData.cvr;
							} else {
								cvr = 0;
							}
						} else {
							cvr = PlayerData[i].mTroopData.Uid;
						}
					}else{
						cvr = 0;
					}
					m_BattleEndParam.fWaveCharaHp[WaveNumber-1].fm_chara[i].fm_hp = cvr;
				}
				m_BattleEndParam.fWaveCharaHp[WaveNumber-1].fm_castle_gauge = crystalMAXHp - (int)GetKing().GetVitality(); 
				crystalMAXHp =(int)GetKing().GetVitality();
				m_BattleEndParam.fWaveCharaHp[WaveNumber-1].fm_time = battleTime_MAXMilliSecond - (int)(remainingDeadLineSecond*1000); 
				battleTime_MAXMilliSecond = (int)(remainingDeadLineSecond*1000);
				Debug.Log( "wave time " + m_BattleEndParam.fWaveCharaHp[WaveNumber-1].fm_time + " " + (int)(TimeLimit*1000) + " " + (int)(remainingDeadLineSecond*1000) );
				
				// Example: TimeLimit 120 s, 30 s remaining and 15000 ms before a continue give
				// 90000 + 15000 = 105000.
				m_BattleEndParam.fm_clear_time = (int)(TimeLimit*1000) - (int)(remainingDeadLineSecond*1000) + wave_ClearTimeLong;
				Debug.Log("clear time "+m_BattleEndParam.fm_clear_time + " "+(int)(TimeLimit*1000) +" "+(int)(remainingDeadLineSecond*1000) + " "+wave_ClearTimeLong);
				m_BattleEndParam.fm_result = _result;

				if( RexOnlineProc.IsEnabled() ){							// サーバー接続するので
					isServerResponded = false;
					RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Battle_EndBattle( m_BattleEndParam, BattleEndResultCallback ));	// 戦闘終了送信
				}else{
					isServerResponded = true;
				}
			}
		}	
	}
	
	// ダメージを加算
	public void SetUnitDamage( int _team, int _val )
	{
		// Always adds to the PvP record of the current wave at slot _team, whatever the battle
		// mode.
		m_PvPEndParam.fWaveCharaHp[WaveNumber-1].fm_chara[_team].fm_damage += _val;
	}
	
	// 時間が進行中かどうか
	public bool IsTimeProgress()
	{
		// Time runs only in the Battle state, after the first swipe, and while team control is not
		// locked.
		if( StatusGame == GameStat.Battle && isFirstSwipe && !isLockTeamControl ){
			return true;
		}
		return false;
	}
	
	// GUIのポーズ設定
	public void GUIPause()
	{
		// Only sets the flag; the sound and camera pausing happen in the callers.
		isPauseGUI = true;
	}
	
	public void GUIResume()
	{
		isPauseGUI = false;
	}
	
	// ボスを生成
	public GameObject CreateBoss( int _bossID, Vector3 _position )
	{
		// Returns null for an unknown boss ID. The ID is set on the component before InitBoss
		// runs.
		BossData.BossParam param = bossData.GetBossParam( _bossID );
		if( param != null ){
			
            GameObject bossObject = Instantiate(RexAssetBundle.Load(param.Model)) as GameObject;
			bossObject.transform.position = _position;
			SwipeBossBase swipeBossBase = bossObject.GetComponent<SwipeBossBase>();
			swipeBossBase.SetBossID( _bossID );
			InitBoss( swipeBossBase );
			return bossObject;
		}
		return null;
	}
	
	// ボスのリソース名取得
	public string[] GetBossResourceName( int _bossID )
	{
		// Returns the model path followed by its two element material names, or null for an
		// unknown ID.
		List<string> resourceList = new List<string>();
		BossData.BossParam param = bossData.GetBossParam( _bossID );
		if( param != null ){
			resourceList.Add( param.Model );
			resourceList.AddRange( GetBossElementMaterialAssetNameList( param.Model, param.ElementType, param.Variation ) );
			return resourceList.ToArray();
		}
		return null;
	}
	
	// ボスの属性毎のマテリアル取得
	public string[] GetBossElementMaterialAssetNameList( string _modelPath, Share.ELEMENT_TYPE _element, int _variation )
	{
		List<string> aryList = new List<string>();
		// Uses the first four characters of the file name, so a name shorter than four characters
		// throws.
		_modelPath = Path.GetFileName( _modelPath ).Substring(0,4);			// ボスＩＤ
		// エフェクト側でアルベドを取得しない。モデル側でアルベドの表示を切り替える。
		for( int i = 0; i < 2; i++ ){
			// Two names are built, ending in _01 and _02. They embed a table entry chosen by the
			// element value plus one, followed by the variation plus one as two digits. Example:
			// variation 2 gives 03.
			string resourceName = "Models/3D/ElmMat/M_" + _modelPath + "_" + random_text_table[(int)_element+1] + (_variation+1).ToString("D2") + "_" + (i+1).ToString("D2");
			aryList.Add( resourceName );
		}
		return aryList.ToArray();
	}
	
	// 自部隊を生成( PlayerNumber==0でＦＡＬＳＥフラグのときは、カウンターに反映する )
	public GameObject CreateTeam( int _nPlayerNo, bool _isSlave, PlayerGeneralData _generalData, Vector3 _pos, bool isKing = false, int rampartNo = 0 )
	{
		// 生成の引数を探す
		GameData.GeneralParameter inGeneral = _generalData.generalParameter;
		// For the king only the general parameter is replaced by entry 1; the level parameter
		// still comes from _generalData.
		if( isKing ){
			inGeneral = this.gameData.GetGeneralParameter(1);
		}
		GameData.GeneralLevelParameter inGeneralLevel = _generalData.generalLevelParameter;
		GameData.SoldierParameter inSoldier = this.gameData.GetSoldierParameter( inGeneral.UnitType, _nPlayerNo, _isSlave, inGeneral.ModelType );
		GameObject spawnObject;
		// Pooled objects are used unless the unit is the king, which is always freshly
		// instantiated.
		if( isUsePreInstancedObject && !isKing ){
			spawnObject = GetTeamInstance( inGeneral, _nPlayerNo, _pos );
		}else{
			spawnObject = CreateTeamInstance( inGeneral, inSoldier, _pos, isKing );
		}
		if( spawnObject != null ){
			// Counted only when an object was produced.
			teamCount++;											// 一応出現させた
			if( _nPlayerNo == 0 && !isKing ){
				stockNum++;
			}
            
			SwipeTeam spawnTeam = spawnObject.GetComponent<SwipeTeam>();
			spawnTeam.UnitType = inGeneral.UnitType;
			spawnTeam.PlayerNumber = _nPlayerNo;
			spawnTeam.UnitIndex = _generalData.Index;				// 武将の並び順( ダメージ集計・スキル対象に使う )
			spawnTeam.TeamIndex = _generalData.Index;

            InitSoldierParameter(ref spawnTeam, inSoldier);
			// Level bonuses add to the base stats. Example: base MaxVitality 500 with an add of
			// 120 gives 620. On the defending side in PvP, DefenseMaxVitalityAdd is added on top.
			if( inGeneralLevel != null ){							// ボスの場合は代入しない
				spawnTeam.Param = inGeneral;								// 武将情報を入れる
				spawnTeam.UnitLevel = inGeneralLevel.Level;				// 武将のレベル( スキルの種類を決める )
				spawnTeam.MaxVitality = inGeneral.MaxVitality + inGeneralLevel.MaxVitalityAdd;
				spawnTeam.AttackPower = inGeneral.Attack + inGeneralLevel.AttackAdd;
				spawnTeam.RangeAttackPower = inGeneral.RangeAttack + inGeneralLevel.RangeAttackAdd;
				spawnTeam.SetMemberCount( inGeneralLevel.SoldierCount );
				spawnTeam.TargetType = inGeneral.TargetType;
				spawnTeam.ElementType = inGeneral.ElementType;
                if (IsPvP() && _nPlayerNo == 1) {   // マルチバトル攻めのとき防衛側の武将一人で兵士が居るときに、兵士も珠璣も体力増引き継ぎでＨＰが増えてしまっていた
                    spawnTeam.MaxVitality += inGeneralLevel.DefenseMaxVitalityAdd;
                }
			}

			// Runs after the level setup, so a slave team has one member regardless of
			// SoldierCount.
			if( _isSlave ){
				spawnTeam.SetMemberCount( 1 );							// 隊人数を１人にする
			}
			// In a tutorial that disables enemy movement, enemy teams are frozen.
			if( _nPlayerNo == 1 && Tutorial != null && Tutorial.IsInvalidEnemyMove() ){	// 敵側 and ラストバトル and 敵移動無効
				spawnTeam.MaxMoveSpeed = 0.0f;
				spawnTeam.MoveVelocity = 0.0f;
			}
			// The spawn state and RampartNo are set before InitStat.
			spawnTeam.SpawnStat = SwipeTeam.TeamStat.Spawned;
			spawnTeam.RampartNo = rampartNo;						// 場面担当の部隊かを入れる（マルチ戦の時判断材料になる）
			spawnTeam.InitStat();									// リストの情報を初期化する

			// The team is registered before its charge starts and before running special attacks
			// are applied.
			AddUnit( spawnTeam );
						
			if( spawnTeam.PlayerNumber == 0 ){										// チャージパーティクル生成処理をＣＯＲに渡す。
				spawnTeam.StartCharge( mChargeTime, chargeSkillParam );	// チャージエフェクト
			}
			
			///////////////////////////////////////////////////
			// 作成すると同時に、常時付加効果が有効なら、付加させる
			foreach( UseSpecialAttack attack in UseSPAttacks ){
				// Every special attack still running is applied to the new team, skipping those
				// that target near the king. attack.Time is passed as the lost time of the effect.
				if( attack.IsEnd() ){
					continue;
				}
				for( int j = 0; j < attack.SpecialAttack.EffectParameter.Length; j++ ){
					GameData.SpecialAttackEffectParameter effect = attack.SpecialAttack.EffectParameter[j];
					if( effect.Target == GameData.SPECIAL_ATTACK_TARGET.PLAYER_NEAR_KING || effect.Target == GameData.SPECIAL_ATTACK_TARGET.ENEMY_NEAR_KING ){
						continue;
					}
					if( spawnTeam.IsSpecialAttackTargetUnit( effect ) ){
						List<UnitBase> targetList = new List<UnitBase>();
						targetList.Add( spawnTeam );
						
						float fEffectLostTime = attack.Time;
						ExecSpecialAttackEffect( targetList, attack, effect, fEffectLostTime, j );
						AddSpecialAttackParticle( spawnTeam, attack, effect, fEffectLostTime, j );
						
					}
				}
			}
			
		}
		// Runs even when no object was produced. It applies to an enemy spawn while time is not
		// running, except during the tutorial explanation: the forbidden area moves to the sortie
		// target and the king resets its position.
		if( _nPlayerNo == 1 && Forbarrier && !IsTimeProgress() && GetGameStat() != SwipeBattle.GameStat.TutorialExplain ){	// 敵を召喚した始めて
			Forbarrier.ChangeForbiddenPosition( Forbarrier.m_sortieTgtObj.position, null, true );		// カメラの場所を変更
			GetKing().InitPosition();								// 君の元に飛んで帰る
		}
		// ユニットの総数を計算する
		if( _nPlayerNo == 0 ){
			// The sortie limit is recalculated only for player 0 spawns.
			CheckSortieLimit();
		}

        return spawnObject;
	}
	
	// 指定した武将、兵士ＩＤでゲームオブジェクトを作る
	public GameObject CreateTeamInstance( GameData.GeneralParameter _generalData, GameData.SoldierParameter _soldierData, Vector3 _pos, bool _isKing = false )
	{
		GameObject spawnObject = null;
		SwipeTeam spawnTeam = null;
		// Returns null when either parameter is missing, and nothing is instantiated.
		if( _generalData == null || _soldierData == null ){		// 生成失敗
			return null;
		}
		
		if( _isKing ){						// 君！
			string _modelPath;
			// Example: selectedArea 3 gives "Models/2D/0231_Knight_Mu", and -1 gives the default
			// path.
			if( selectedArea != -1 ){
				_modelPath = "Models/2D/02" + selectedArea.ToString() + "1_Knight_Mu";
			} else {
				_modelPath = "Models/2D/0201_Knight_Mu";
			}
			spawnObject = (GameObject)Instantiate( RexAssetBundle.Load( _modelPath ) );
		}else if( DebugKnightPref != null && _generalData.UnitType == Share.UNIT_TYPE.KNIGHT ){
			spawnObject = (GameObject)Instantiate( DebugKnightPref );			// DEBUG！！ボタンを押したときは、別モデルを選択
		}else if( DebugArcherPref != null && _generalData.UnitType == Share.UNIT_TYPE.ARCHER ){
			spawnObject = (GameObject)Instantiate( DebugArcherPref );			// DEBUG！！ボタンを押したときは、別モデルを選択
		}else if( DebugCavalryPref != null && _generalData.UnitType == Share.UNIT_TYPE.CAVALRY ){
			spawnObject = (GameObject)Instantiate( DebugCavalryPref );			// DEBUG！！ボタンを押したときは、別モデルを選択
		}else if( DebugTankPref != null && _generalData.UnitType == Share.UNIT_TYPE.TANK ){
			spawnObject = (GameObject)Instantiate( DebugTankPref );			// DEBUG！！ボタンを押したときは、別モデルを選択
		}else if( DebugHeavyTankPref != null && _generalData.UnitType == Share.UNIT_TYPE.HEAVY_TANK ){
			spawnObject = (GameObject)Instantiate( DebugHeavyTankPref );			// DEBUG！！ボタンを押したときは、別モデルを選択
		}else if( DebugBomberPref != null && _generalData.UnitType == Share.UNIT_TYPE.BOMBER ){
			spawnObject = (GameObject)Instantiate( DebugBomberPref );			// DEBUG！！ボタンを押したときは、別モデルを選択
		}else if( DebugWizardPref != null && _generalData.UnitType == Share.UNIT_TYPE.WIZARD ){
			spawnObject = (GameObject)Instantiate( DebugWizardPref );			// DEBUG！！ボタンを押したときは、別モデルを選択
		}else if( DebugGunnerPref != null && _generalData.UnitType == Share.UNIT_TYPE.GUNNER ){
			spawnObject = (GameObject)Instantiate( DebugGunnerPref );			// DEBUG！！ボタンを押したときは、別モデルを選択
		}else{															// 通常は、指定したモデル番号で生成する
		    // The normal model name depends on the general's element type.
		    spawnObject = (GameObject)Instantiate(RexAssetBundle.Load("Models/2D/" + _soldierData.GetModelName(_generalData.ElementType)));
		}

		// A component matching the unit type is added. For other unit types nothing is added and
		// the object is returned without position or type set.
		switch( _generalData.UnitType ){
		case Share.UNIT_TYPE.KNIGHT:	spawnTeam = spawnObject.AddComponent<SwipeTeam_Knight>();break;
		case Share.UNIT_TYPE.ARCHER:	spawnTeam = spawnObject.AddComponent<SwipeTeam_Archer>();break;
		case Share.UNIT_TYPE.CAVALRY:	spawnTeam = spawnObject.AddComponent<SwipeTeam_Cavalry>();break;
		case Share.UNIT_TYPE.TANK:	spawnTeam = spawnObject.AddComponent<SwipeTeam_Tank>();break;
		case Share.UNIT_TYPE.HEAVY_TANK:	spawnTeam = spawnObject.AddComponent<SwipeTeam_HeavyTank>();break;
		case Share.UNIT_TYPE.BOMBER:	spawnTeam = spawnObject.AddComponent<SwipeTeam_Bomber>();break;
		case Share.UNIT_TYPE.WIZARD:	spawnTeam = spawnObject.AddComponent<SwipeTeam_Wizard>();break;
		case Share.UNIT_TYPE.GUNNER:	spawnTeam = spawnObject.AddComponent<SwipeTeam_Gunner>();break;
		}

		if( spawnTeam != null ){			// 生成
			spawnTeam.transform.position = _pos;
			spawnTeam.transform.rotation = Quaternion.identity;
			spawnTeam.UnitType = _generalData.UnitType;
			// PlayerNumber here comes from the soldier data. CreateTeam then overwrites it with
			// its own player number.
			spawnTeam.PlayerNumber = _soldierData.PlayerNumber;
		}
		return spawnObject;
	}

}
