/*
 * Drives the BattleB GUI in a standalone test scene that uses dummy data. Awake points the event
 * lists exposed by GUI_BattleB_Properties at the handlers below. Start puts the dummy data into
 * the shared troop and skill databases, builds the troop entries and picks the slots that show the
 * player's HP gauge and, optionally, the enemy's. Update spins a cylinder, aims any
 * world-to-screen views at one transform and eases those gauges from empty back to full. Most
 * handlers only log, though some toggle pause, switch the layout mode or start skill and tactics
 * animations, and keys A, S and D drive tutorial and result-animation checks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GUI_BattleB_SampleScript : MonoBehaviour
{
	/// <summary>
	/// Chooses the frame-rate value that OnValidate applies in the editor.
	/// </summary>
	[SerializeField]
	private bool _Unlimited;

	/// <summary>
	/// GUI_BattleB_UIの参照
	/// </summary>
	[SerializeField]
	private GUI_BattleB_Properties _BattleB_Properties;

	[SerializeField]
	private Transform _Cylinder;
	[SerializeField]
	private Transform _LookAtTransform;

	/// <summary>
	/// オープニングアニメーション終了フラグ
	/// </summary>
	[SerializeField]
	private bool _BattleStart;
	/// <summary>
	/// When true, Start builds six entries and also drives the enemy gauge from slot 5. When false,
	/// it builds five entries and drives only the player gauge.
	/// </summary>
	[SerializeField]
	private bool _HP_Move;

	/// <summary>
	/// ダミーデータ用ShareDB
	/// </summary>
	[SerializeField]
	private ShareDummyData _DammyDB;

	/// <summary>
	/// 自分のHPゲージ
	/// </summary>
	private GUI_BattleB_UnitSlot _HpGaugeUnit;

	/// <summary>
	/// 相手のHPゲージ
	/// </summary>
	private GUI_BattleB_UnitSlot _EnemyHpGaugeUnit;

	private GUI_BattleB_HPGauge _HPGauge;

	private GUI_BattleB_BulletIcon _BulletIcon;
	
	/// <summary>
	/// Entries passed to SetTroopsData. Their count, six or five, decides in Update whether the
	/// enemy gauge is eased.
	/// </summary>
	private GUI_BattleB_Properties.TroopsSetData[] _TroopsSetData;
	/// <summary>
	/// Slots returned by SetTroopsData, indexed like _TroopsSetData. Skill cut-ins and the sample
	/// result read them by index.
	/// </summary>
	private GUI_BattleB_UnitSlot[] _UnitSlots;

	/// <summary>
	/// 偵察UI
	/// </summary>
	private GUI_BattleB_ScoutParamView _GuiScoutParamView;

	private GUI_BattleB_PreviewProtectionInfo _PreviewProtectionInfo;

	private GUI_BattleB_PreviewWallInfo _PreviewWallInfo;

	/// <summary>
	/// ドロップリスト
	/// </summary>
	private List<GUI_BattleB_DropItem> _DropItems;

	[SerializeField]
	private GameObject _Tutoral;

	/// <summary>
	/// Set only when key A instantiates the tutorial prefab, and key S relies on it.
	/// </summary>
	private GUI_Tutorial_Properties _Tutoral_settings;

	private bool _Updating = true;
	
	/// <summary>
	/// Shared by every RandomEnumValue call.
	/// </summary>
	private static readonly System.Random _Random = new System.Random();

	/// <summary>
	/// Sets the frame rate and wires the GUI event lists to this object's handlers once per
	/// instance.
	/// </summary>
	void Awake()
	{
		// Sound setup is skipped when no SoundPlayer instance exists, and the rest of Awake still
		// runs.
		if (null != SoundPlayer.instance)
		{
			SoundPlayer.instance.Init(SoundPlayer.VOLUME_TYPE.BATTLE);
		}

		// Fixed at 30 here. OnValidate may change it again when inspector values are edited in the
		// editor.
		Application.targetFrameRate = 30;

		_DropItems = new List<GUI_BattleB_DropItem>();

		// EventDelegate.Set replaces what each list held with the single handler given, so any
		// handler added to the same list earlier is dropped.
		EventDelegate.Set( _BattleB_Properties.onClickAcceptNextSearch, OnClickAcceptNextSearch );
		EventDelegate.Set( _BattleB_Properties.onClickScoutButton, OnClickScoutButton );
		EventDelegate.Set( _BattleB_Properties.onClickBattleCancelButton, OnClickBattleCancelButton );
		
		EventDelegate.Set( _BattleB_Properties.onClickPauseButton, OnClickPauseButton );
		EventDelegate.Set( _BattleB_Properties.onClickResumeButton, OnClickResumeButton );
		EventDelegate.Set( _BattleB_Properties.onClickEscapeButton, OnClickEscapeButton );
		EventDelegate.Set( _BattleB_Properties.onClickContinueButton, OnClickContinueButton );
		EventDelegate.Set( _BattleB_Properties.onClickGiveupButton, OnClickGiveupButton );

		EventDelegate.Set( _BattleB_Properties.onChangeSelectedUnitRateSlider, OnValueChangeSelectedUnitIndex );
		EventDelegate.Set( _BattleB_Properties.onClickActivateSkillButton, OnClickSkillButton );

		EventDelegate.Set( _BattleB_Properties.onCompleteBattleStart, OnCompleteBattleStart );
		EventDelegate.Set( _BattleB_Properties.onCompleteNextBattle, OnCompleteNextBattle );
		EventDelegate.Set( _BattleB_Properties.onCompleteBossBattle, OnCompleteBossBattle );
		EventDelegate.Set( _BattleB_Properties.onCompleteFinalBattle, OnCompleteFinalBattle );
		EventDelegate.Set( _BattleB_Properties.onCompleteSkillCutIn, OnCompleteSkillCutIn );
		EventDelegate.Set( _BattleB_Properties.onCompleteWinLoseAnimation, OnCompleteWinLoseAnimation );

		EventDelegate.Set( _BattleB_Properties.onClickRegisteredFriendOKButton, OnClickRegisteredFriendOKButton );
		EventDelegate.Set( _BattleB_Properties.onClickRegisterFriendAcceptButton, OnClickRegisterFriendAcceptButton );
		EventDelegate.Set( _BattleB_Properties.onClickRegisterFriendCancelButton, OnClickRegisterFriendCancelButton );

		EventDelegate.Set( _BattleB_Properties.onCompleteResult, OnCompleteResult );

		EventDelegate.Set( _BattleB_Properties.onClickPartyChangeButton, OnClickPartyChangeButton );
		EventDelegate.Set( _BattleB_Properties.onClickTacticsAllButton, OnClickTacticsAllButton );
		EventDelegate.Set( _BattleB_Properties.onClickTacticsScoutButton, OnClickTacticsScoutButton );
		EventDelegate.Set( _BattleB_Properties.onClickTacticsPowerUpButton, OnClickTacticsPowerUpButton );
		EventDelegate.Set( _BattleB_Properties.onClickTacticsSPChargeButton, OnClickTacticsSPChargeButton );
		EventDelegate.Set( _BattleB_Properties.onClickScoutFirstLine, OnClickScoutFirstLine );
		EventDelegate.Set( _BattleB_Properties.onClickScoutSecondLine, OnClickScoutSecondLine );
		EventDelegate.Set( _BattleB_Properties.onClickScoutLastLine, OnClickScoutLastLine );
		EventDelegate.Set( _BattleB_Properties.onClickScoutCompleteButton, OnClickScoutCompleteButton );
		EventDelegate.Set( _BattleB_Properties.onClickPreviewWallButton, OnClickPreviewWallButton );
		EventDelegate.Set( _BattleB_Properties.onClickPreviewPowerUpButton, OnClickPreviewPowerUpButton );
		EventDelegate.Set( _BattleB_Properties.onClickPreviewSPChargeButton, OnClickPreviewSPChargeButton );
		EventDelegate.Set( _BattleB_Properties.onClickPreviewEndButton, OnClickPreviewEndButton );
		EventDelegate.Set( _BattleB_Properties.onClickPreviewScoutCompleteButton, OnClickPreviewScoutCompleteButton );
		EventDelegate.Set( _BattleB_Properties.onClickPreviewEndCancelButton, OnClickPreviewEndCancelButton );
		// The end-cancel list shares the preview-end-cancel handler, so both of them only unpause.
		EventDelegate.Set( _BattleB_Properties.onClickEndCancelButton, OnClickPreviewEndCancelButton );

		// End-accept reuses the next-search handler, which only logs, and the escape-accept list
		// goes to the PvP escape handler.
		EventDelegate.Set( _BattleB_Properties.onClickEndAcceptButton, OnClickAcceptNextSearch );
		EventDelegate.Set( _BattleB_Properties.onClickEscapeAcceptButton, onClickAcceptEscapePvP );
	}

	// Use this for initialization
	void Start ()
	{
		#region CreateDummyDB

		// Points the shared troop and skill databases at the inspector's dummy data before
		// anything reads them. The entries built below come from the same dummy set.
		ShareTroopsDB.instance.shareDB = _DammyDB;
		ShareSkillDB.instance.shareDammyDB = _DammyDB;

		Share.TroopsData[] dammyTroopsData;

		// Only indices 0 to 4 of the generated array are read below, so it must hold at least five
		// entries.
		dammyTroopsData = ShareDummyData.GenDummyTroopsData(
			ShareDummyData.GenDummyTroopsInfos(),
			6,
			null,
			null
			);

		#endregion

		_TroopsSetData = new GUI_BattleB_Properties.TroopsSetData[1];

		if (_HP_Move)
		{
			// Six entries: the fourth is null and the sixth repeats troop 0, so slot 5 can serve
			// as the enemy gauge.
			_TroopsSetData = new [] {
				new GUI_BattleB_Properties.TroopsSetData(dammyTroopsData[0], Share.SKILL_STATUS_ICON_TYPE.NONE),
				new GUI_BattleB_Properties.TroopsSetData(dammyTroopsData[1], Share.SKILL_STATUS_ICON_TYPE.NONE),
				new GUI_BattleB_Properties.TroopsSetData(dammyTroopsData[2], Share.SKILL_STATUS_ICON_TYPE.NONE),
				new GUI_BattleB_Properties.TroopsSetData(null, Share.SKILL_STATUS_ICON_TYPE.NONE),
				new GUI_BattleB_Properties.TroopsSetData(dammyTroopsData[4], Share.SKILL_STATUS_ICON_TYPE.NONE),
				new GUI_BattleB_Properties.TroopsSetData(dammyTroopsData[0], Share.SKILL_STATUS_ICON_TYPE.NONE)
			};

			// Slots are taken by the same index as the entries, so index 0 is the player gauge and
			// index 5 the enemy gauge.
			_UnitSlots = _BattleB_Properties.SetTroopsData(_TroopsSetData);

			_HpGaugeUnit = _UnitSlots[0];
			_EnemyHpGaugeUnit = _UnitSlots[5];

			// Both gauges start empty so that Update can animate them up to full.
			_HpGaugeUnit.HpRate = 0f;
			_EnemyHpGaugeUnit.HpRate = 0f;
		}
		else
		{
			// Five entries with no null. No enemy gauge is assigned in this branch, which the
			// length check in Update accounts for.
			_TroopsSetData = new [] {
				new GUI_BattleB_Properties.TroopsSetData(dammyTroopsData[0], Share.SKILL_STATUS_ICON_TYPE.NONE),
				new GUI_BattleB_Properties.TroopsSetData(dammyTroopsData[1], Share.SKILL_STATUS_ICON_TYPE.NONE),
				new GUI_BattleB_Properties.TroopsSetData(dammyTroopsData[2], Share.SKILL_STATUS_ICON_TYPE.NONE),
				new GUI_BattleB_Properties.TroopsSetData(dammyTroopsData[3], Share.SKILL_STATUS_ICON_TYPE.NONE),
				new GUI_BattleB_Properties.TroopsSetData(dammyTroopsData[4], Share.SKILL_STATUS_ICON_TYPE.NONE)
			};

			_UnitSlots = _BattleB_Properties.SetTroopsData(_TroopsSetData);

			_HpGaugeUnit = _UnitSlots[0];
			_HpGaugeUnit.HpRate = 0f;
		}

		_BattleB_Properties.HpEaseSpeed = 0.1f;
	}

	// Update is called once per frame
	void Update ()
	{
		UpdateInputKey();

		// Turns 20 degrees per second around the up axis, whatever the frame rate.
		_Cylinder.Rotate(Vector3.up * Time.deltaTime * 20f);

		// Each of these views is updated only while it is set, and all of them aim at the same
		// transform.
		if(null != _GuiScoutParamView)
		{
			_GuiScoutParamView.LookAtPos = _LookAtTransform.position;
		}

		if(null != _PreviewProtectionInfo)
		{
			_PreviewProtectionInfo.LookAtPos = _LookAtTransform.position;
		}

		if(null != _PreviewWallInfo)
		{
			_PreviewWallInfo.LookAtPos = _LookAtTransform.position;
		}

		// Eases the player gauge at half a unit per second. At 30 fps each frame adds about
		// 0.0167, so going from 0 to 1 takes about 60 frames, or two seconds. Once the rate
		// reaches 1, the next frame marks the ease finished, and the gauge stays idle until
		// something clears the flag, as OnCompleteSkillCutIn does.
		if (_HpGaugeUnit.IsHpEaseFinished == false)
		{
			if(_HpGaugeUnit.HpRate < 1f)
			{
				_HpGaugeUnit.HpRate += Time.deltaTime * 0.5f;
			}
			else
			{
				_HpGaugeUnit.IsHpEaseFinished = true;
			}
		}

		// With five entries, _EnemyHpGaugeUnit is not assigned in Start, so returning here keeps
		// it from being read.
		if (_TroopsSetData.Length < 6)
		{
			return;
		}

		// Uses the same half-per-second ease as the player gauge.
		if (_EnemyHpGaugeUnit.IsHpEaseFinished == false)
		{
            if (_EnemyHpGaugeUnit.HpRate < 1f)
            {
                _EnemyHpGaugeUnit.HpRate += Time.deltaTime * 0.5f;
			}
			else
			{
                _EnemyHpGaugeUnit.IsHpEaseFinished = true;
			}
		}
	}

	private void UpdateInputKey()
	{
		// A instantiates the tutorial prefab, keeps its properties component for S and turns off
		// the opening-animation flag.
		if(Input.GetKeyDown( KeyCode.A ))
		{
			var obj = Instantiate(_Tutoral) as GameObject;
			_Tutoral_settings = obj.GetComponent<GUI_Tutorial_Properties>();

			_BattleB_Properties._BeginOpeningAnimation = false;
		}
		// S needs A to have run first, because _Tutoral_settings is only set there. It shows the
		// combo info window at the origin and switches to the PvP scout layout.
		if(Input.GetKeyDown( KeyCode.S ))
		{
			_Tutoral_settings.ShowWindow(GUI_Tutorial_Properties.WINDOW_TYPE.COMBO_INFO, Vector2.zero, false);
			_BattleB_Properties._LayoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PvP_SCOUT;
		}

		if(Input.GetKeyDown( KeyCode.D ))
		{
            // D flips the direct result-animation flag on each press.
            _BattleB_Properties._DirectResultAnim = !_BattleB_Properties._DirectResultAnim;
		}
	}

	#region Button Events

	public void OnClickNextSearchButton()
	{
		Debug.Log("OnClickNextSearchButton");
		_BattleB_Properties.ShowNextSearchWidnow();
	}

	public void OnClickScoutButton()
	{
		Debug.Log("OnClickScoutButton");
	}

	public void OnClickBattleCancelButton()
	{
		Debug.Log("OnClickBattleCancelButton");
		_BattleB_Properties.ShowEscapePvPWindow();
	}

	public void OnClickPauseButton()
	{
		// Logs the value it is about to set, then flips pause.
		Debug.Log("OnClickPauseButton : " + !_BattleB_Properties._Paused );
		_BattleB_Properties._Paused = !_BattleB_Properties._Paused;
	}

	public void OnClickResumeButton()
	{
		Debug.Log("OnClickResumeButton");
		_BattleB_Properties._Paused = false;
	}

	public void OnClickEscapeButton()
	{
		Debug.Log("OnClickEscapeButton");
	}

	public void OnClickContinueButton()
	{
		Debug.Log("OnClickContinueButton");
	}

	public void OnClickGiveupButton()
	{
		Debug.Log("OnClickGiveupButton");
	}

	public void OnClickSkillButton()
	{
		Debug.Log("OnClickSkillButton | index to " + _BattleB_Properties.selectedSkillIndex);
		// Index 0 gets the player's skill caption, and any other index gets the friend's.
		int index = _BattleB_Properties.selectedSkillIndex;
		string skillName = index == 0 ? "プレイヤーの必殺技！" : "フレンドの必殺技！";
		_BattleB_Properties.StartSkillAnimation(index, skillName);
	}

	public void OnCompleteBattleStart()
	{
		_BattleStart = true;
		Debug.Log("OnCompleteBattleStart");
	}

	public void OnCompleteNextBattle()
	{
		_BattleStart = true;
		Debug.Log("OnCompleteNextBattle");
	}

	public void OnCompleteBossBattle()
	{
		_BattleStart = true;
		Debug.Log("OnCompleteBossBattle");
	}

	public void OnCompleteFinalBattle()
	{
		_BattleStart = true;
		Debug.Log("OnCompleteFinalBattle");
	}

	public void OnCompleteSkillCutIn()
	{
		Debug.Log("OnCompleteSkillCutIn");
		// Empties the gauge of the slot whose skill just played and clears its finished flag. The
		// index must be within _UnitSlots. Update only refills slot 0 and, with six entries, slot
		// 5, so any other slot stays empty.
		_UnitSlots[_BattleB_Properties.selectedSkillIndex].HpRate = 0f;
		_UnitSlots[_BattleB_Properties.selectedSkillIndex].IsHpEaseFinished = false;
	}

	public void OnCompleteWinLoseAnimation()
	{
		Debug.Log("OnCompleteWinLoseAnimation");
	}

	#endregion Button Events

	#region Action Events

	public void OnValueChangeSelectedUnitIndex()
	{
		// Maps each unit index from 0 to 5 to a fixed rate; for example, index 2 gives 0.6. Any
		// other index leaves the current rate as it was.
		switch(_BattleB_Properties.selectedUnitIndex)
		{
		case 0:
			_BattleB_Properties.selectedUnitRate = 0.05f;
			break;
		case 1:
			_BattleB_Properties.selectedUnitRate = 0.3f;
			break;
		case 2:
			_BattleB_Properties.selectedUnitRate = 0.6f;
			break;
		case 3:
			_BattleB_Properties.selectedUnitRate = 0.4f;
			break;
		case 4:
			_BattleB_Properties.selectedUnitRate = 0.1f;
			break;
		case 5:
			_BattleB_Properties.selectedUnitRate = 0.8f;
			break;
		default:
			break;
		}
	}

	#endregion Action Events
	
	#region Registered Friend
	public void OnClickRegisteredFriendOKButton()
	{
		Debug.Log("OnClickRegisteredFriendOKButton");
		_BattleB_Properties.HideRegisteredFriendWindow();
	}
	
	public void OnClickRegisterFriendAcceptButton()
	{
		Debug.Log("OnClickRegisterFriendAcceptButton");
		_BattleB_Properties.HideRegisterFriendWindow();
	}
	
	public void OnClickRegisterFriendCancelButton()
	{
		Debug.Log("OnClickRegisterFriendCancelButton");
		_BattleB_Properties.HideRegisterFriendWindow();
	}
	#endregion Registered Friend

	#region Result

	public void OnCompleteResult()
	{
		Debug.Log("OnCompleteResult");
	}
	#endregion //Result

	#region Tactics
	/// <summary>
	/// 偵察、確認画面の編成変更
	/// </summary>
	public void OnClickPartyChangeButton()
	{
		Debug.Log("パーティ変更押下");
	}
	
	/// <summary>
	/// 戦術を「実行する」ボタン
	/// </summary>
	public void OnClickTacticsAllButton()
	{
		Debug.Log("まとめて発動-確認押下");

		// Sets the all-tactics flag, plays the combined caption animation and then moves to the
		// PvP scout layout.
		_BattleB_Properties.oldTactics_All = true;
		_BattleB_Properties.StartTacticsAnimation("自軍強化＋SPチャージ");
		_BattleB_Properties._LayoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PvP_SCOUT;
	}
	
	/// <summary>
	/// 敵軍偵察実行ボタン
	/// </summary>
	public void OnClickTacticsScoutButton()
	{
		Debug.Log("偵察-確認押下");

		// Unlike the other tactics handlers, this starts no animation; only the flag and the
		// layout change.
		_BattleB_Properties.oldTactics_Scout = true;
		_BattleB_Properties._LayoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PvP_SCOUT;
	}
	
	public void OnClickTacticsPowerUpButton()
	{
		Debug.Log("自軍強化-確認押下");

		_BattleB_Properties.oldTactics_PowerUp = true;
		_BattleB_Properties.StartTacticsAnimation("自軍強化");
	}
	
	public void OnClickTacticsSPChargeButton()
	{
		Debug.Log("SPチャージ-確認押下");

		_BattleB_Properties.oldTactics_SPCharge = true;
		_BattleB_Properties.StartTacticsAnimation("SPチャージ");
	}
	
	#endregion Tactics

	#region Scout
	/// <summary>
	/// 城壁偵察中のライン選択ボタン押下時
	/// </summary>
	public void OnClickScoutFirstLine()
	{
		Debug.Log("ライン１押下");
	}
	
	/// <summary>
	/// 城壁偵察中のライン選択ボタン押下時
	/// </summary>
	public void OnClickScoutSecondLine()
	{
		Debug.Log("ライン２押下");
	}
	
	/// <summary>
	/// 城壁偵察中のライン選択ボタン押下時
	/// </summary>
	public void OnClickScoutLastLine()
	{
		Debug.Log("最終ライン押下");
	}

	/// <summary>
	/// 偵察、確認終了ボタン押下
	/// </summary>
	public void OnClickScoutCompleteButton()
	{
		Debug.Log("偵察、確認完了ボタン押下");
		// Leaving scout returns the layout to PvP ready. The preview flow uses PREVIEW_SCOUT and
		// PREVIEW_READY instead.
		_BattleB_Properties._LayoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PvP_READY;
	}

	#endregion Scout

	#region Tactics Preview

	public void OnClickPreviewWallButton()
	{
		Debug.Log("城壁確認押下");
		_BattleB_Properties._LayoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PREVIEW_SCOUT;
	}

	public void OnClickPreviewPowerUpButton()
	{
		Debug.Log("軍略テスト自軍強化押下");
		_BattleB_Properties.StartTacticsAnimation("自軍強化");
	}

	public void OnClickPreviewSPChargeButton()
	{
		Debug.Log("軍略テストSPチャージ押下");
		_BattleB_Properties.StartTacticsAnimation("SPチャージ");
	}

	public void OnClickPreviewEndButton()
	{
		Debug.Log("プレビューをやめる押下");
	}

	public void OnClickPreviewScoutCompleteButton()
	{
		Debug.Log("プレビュー城壁確認完了押下");
		_BattleB_Properties._LayoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PREVIEW_READY;
	}

	public void OnClickPreviewEndCancelButton()
	{
		Debug.Log("プレビュー終了-いいえ");
		// Shared by both end-cancel lists wired in Awake, and it only clears pause.
		_BattleB_Properties._Paused = false;
	}

	public void OnClickPreviewEndAcceptButton()
	{
		Debug.Log("プレビュー終了-はい");
	}

	public void OnClickAcceptNextSearch()
	{
		Debug.Log("PvP次の対戦相手へ - 次を探すボタン");
	}

	public void onClickAcceptEscapePvP()
	{
		Debug.Log("退却の確認 - 対戦をやめるボタン");
	}

	#endregion Tactics Preview

	private ShareBattleResult CreateSampleResultSetData()
	{
		// Builds a fixed battle result for result-screen testing, mixing hard-coded values with
		// random level-up info.
		var result = new ShareBattleResult();

		result.KillNum = 1000;
		result.GotKingdomExp = 2000;
		result.BattleContribution = 0.6f;
		result.KingdomRank = 23;
		result.KingdomExp = 123456;
		result.GottonPeople = 123456789;
		result.FoodRestraintRate = 0.4f;

		// Five player troop results. Entries 1 and 3 pass null level-up info, and the others get
		// random text from GetRandomLevelUpTroopsInfo.
		result.LvRangePlayerTroopsResult = new ShareBattleResult.TroopsResult[5] {
			                   new ShareBattleResult.TroopsResult(	GetRandomLevelUpTroopsInfo(),				110,  0.1f,   991 ),
			                   new ShareBattleResult.TroopsResult(	null,										120,  0.2f,   992 ),
			                   new ShareBattleResult.TroopsResult(	GetRandomLevelUpTroopsInfo(),				130,  0.3f,   993 ),
			                   new ShareBattleResult.TroopsResult(	null,										140,  0.4f,   994 ),
			                   new ShareBattleResult.TroopsResult(	GetRandomLevelUpTroopsInfo(),				150,  0.5f,   995 )
		                   };
		
		// Created with an empty message array, which the assignment below replaces with three
		// messages.
		var levelUpCaption = new ShareBattleResult.LevelUpKingdomRank("国家ランクが 1 → 2 になりました", new string[0]);
		
		result.LevelUpKingdomRank = levelUpCaption;
		result.LevelUpKingdomRank.Messages = new string[]
		{
			"最大人口が 123,456,789人 アップ！",
			"人口の増加スピードが 毎秒123,456,789人　アップ！",
			"フレンドの上限が 12人 アップ！"
		};

		result.EvolutionMaterials = new ShareBattleResult.GetEvolutionMaterials[3] {
			new ShareBattleResult.GetEvolutionMaterials(new Share.ItemMaterialParameterInformation(   1, "ItemNo1",   "hoge", Share.RARITY.N, Share.EVOLUTION_MATERIAL_TYPE.BODY ),   11),
			new ShareBattleResult.GetEvolutionMaterials(new Share.ItemMaterialParameterInformation(   2, "ItemNo2",   "hoge", Share.RARITY.HN, Share.EVOLUTION_MATERIAL_TYPE.SPIRIT ),   12),
			new ShareBattleResult.GetEvolutionMaterials(new Share.ItemMaterialParameterInformation( 101, "ItemNo3",     "hoge", Share.RARITY.R, string.Empty ),   13)                     
		};

		result.Weapons = new ShareBattleResult.GetWeapons[2] {
			new ShareBattleResult.GetWeapons(
				new Share.WeaponParameterInformation(	1,
														"WeaponNo1",
														"foo",
														Share.WEAPON_TYPE.ATTACK,
														Share.RARITY.N,
														Share.WEAPON_ADVANTAGE_TYPE.ATTACK,
														Share.SUCCESS_GRADE.GREAT,
														100,
														0,
														0,
														null
														),
				Share.SUCCESS_GRADE.GREAT,
				11),

			new ShareBattleResult.GetWeapons(
				new Share.WeaponParameterInformation(	2,
														"WeaponNo2",
														"foo",
														Share.WEAPON_TYPE.DEFENSE,
														Share.RARITY.HN,
														Share.WEAPON_ADVANTAGE_TYPE.SORTIE_GAUGE,
														Share.SUCCESS_GRADE.SUPER,
														200,
														0,
														0,
														null
														),
				Share.SUCCESS_GRADE.SUPER,
				12)
		};
		
		// Reads entries 11 to 20 of the dummy list, so that list must hold at least 21 items. Only
		// entry 18 passes true.
		result.getTroops = new ShareBattleResult.GetTroops[] {
			new ShareBattleResult.GetTroops(_DammyDB.ランダム兵器兵士データ[11], false),
			new ShareBattleResult.GetTroops(_DammyDB.ランダム兵器兵士データ[12], false),
			new ShareBattleResult.GetTroops(_DammyDB.ランダム兵器兵士データ[13], false),
			new ShareBattleResult.GetTroops(_DammyDB.ランダム兵器兵士データ[14], false),
			new ShareBattleResult.GetTroops(_DammyDB.ランダム兵器兵士データ[15], false),
			new ShareBattleResult.GetTroops(_DammyDB.ランダム兵器兵士データ[16], false),
			new ShareBattleResult.GetTroops(_DammyDB.ランダム兵器兵士データ[17], false),
			new ShareBattleResult.GetTroops(_DammyDB.ランダム兵器兵士データ[18], true),
			new ShareBattleResult.GetTroops(_DammyDB.ランダム兵器兵士データ[19], false),
			new ShareBattleResult.GetTroops(_DammyDB.ランダム兵器兵士データ[20], false)
		};

		result.GetCrystals = new ShareBattleResult.GetCrystal[2] {
			new ShareBattleResult.GetCrystal(
				new Share.GuardianInformation(			1,
														"CrystalNo1",
														Share.GUARDIAN_TYPE.GREAT_DRAGON,
														Share.ELEMENT_TYPE.FIRE,
														0,
														Share.RARITY.UR
														),
				10,
					11),

			new ShareBattleResult.GetCrystal(
				new Share.GuardianInformation(			2,
														"CrystalNo2",
														Share.GUARDIAN_TYPE.GREAT_DRAGON,
														Share.ELEMENT_TYPE.LEAF,
														0,
														Share.RARITY.UR
														),
				20,
					12)
		};
		
		// Reads slot 0, so Start must have filled _UnitSlots before this runs.
		result.VersusPoint = new ShareBattleResult.GetVersusPoint( "PLAYER_NAME", _UnitSlots[0].NumberText, 99999999, 99999999, 999 );

		return result;
	}

	private Rect GetGUIButton(int num)
	{
		// Returns a 200 by 30 rect to the right of centre, stepped 30 pixels down per num. On a
		// 1280 by 720 screen, num 2 gives x 840 and y 360 - 300 + 60 = 120.
		return new Rect(Screen.width / 2 + 200, Screen.height / 2 - 300 + 30 * num, 200, 30f);
	}

	private static T RandomEnumValue<T>()
	{
		// Orders all values of T by a random key and takes the first, which amounts to a random
		// pick. An enum with no values yields default(T), and a T that is not an enum makes
		// GetValues throw.
		var value = (T) (
				# region LINQ
				// do not miss the parenthesis above !!!
				from e in System.Enum.GetValues( typeof(T) ).Cast<T>()
				orderby _Random.Next()
				select e
				# endregion
			).FirstOrDefault();
		
		return value;
	}

	/// <summary>
	/// The int overloads of UnityEngine.Random.Range exclude the max, so Range(1,10) gives 1 to 9
	/// and LevelText looks like "3/45+7". The float Range used for GaugeRate includes both ends.
	/// </summary>
	private ShareBattleResult.LevelUpTroopsInfo GetRandomLevelUpTroopsInfo()
	{
		return new ShareBattleResult.LevelUpTroopsInfo()
		{
			LevelText		= UnityEngine.Random.Range(1,10) + "/" + UnityEngine.Random.Range(11,99) + "+" + UnityEngine.Random.Range(1,10),
			SkillLevelText	= UnityEngine.Random.Range(1,10) + "/" + UnityEngine.Random.Range(11,99),
			NumberText		= UnityEngine.Random.Range(100,1000) + "/" + UnityEngine.Random.Range(100,1000),
			AttackText		= UnityEngine.Random.Range(1000,10000) + "+" + UnityEngine.Random.Range(500,1000),
			GageExp			= UnityEngine.Random.Range(10000,100000).ToString(),
			GaugeRate		= UnityEngine.Random.Range(0f,1f)
		};
	}

	void OnValidate()
	{
		// In the editor this runs on inspector changes. _Unlimited true sets 30, and false sets
		// -1, which hands the rate back to the platform default.
		Application.targetFrameRate = _Unlimited ? 30 : -1;
	}
}
