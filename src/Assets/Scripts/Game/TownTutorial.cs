/*
 * Drives the town tutorial from CityMain's TipsIndex. StartCheck_TownStart picks the step, and the
 * other StartCheck_ methods run as the player reaches each point, mostly by replacing or clearing
 * _TapParam. At step 3 it asks for a kingdom name, then points at the gacha menu, the single gacha
 * button and its OK button in turn. At step 9 it asks whether to start the VS tutorial and points
 * at the defense facility. Steps before 9 finish through EndTownTutorial, and sending the defense
 * line at step 10 finishes through EndPvpTutorial. Touch input is switched on and off along the
 * way.
 */
using UnityEngine;

/// <summary>
/// 街のチュートリアル進行. CityMain の子に作られ、休憩ポイント（RexStayProc のチップス番号）ごとに進める.
/// 案内中はタップできる対象（TapParam）だけを CityMain に渡す.
/// </summary>
public class TownTutorial : MonoBehaviour
{
	/// <summary>
	/// 案内の対象
	/// </summary>
	public enum TARGET_LIST
	{
		NONE,
		SELECT_GAHA_MENU,
		SUB4_SLOT,
		COMBLINE_TROOPS_UNIT_SINPLE_VIEW1,
		TROOPS1_SLOT_IN_WALL,
		PARTY_COST,
		SORTIE_GAUGE,
		SP_SKILL,
		DEFAULT_TROOPS4,
		GACHA_GET_TROOPS,
		QUEST_GET_TROOPS_1,
		QUEST_GET_TROOPS_2,
		QUEST_GET_TROOPS_3,
		QUEST_GET_TROOPS_4,
		QUEST_GET_TROOPS_5,
		TROOPS_LIST_TOP,
		HELPER_LIST_TOP,
		PLANT_LEVEL_UP_REQUIRE_RANK,
		PLANT_LEVEL_UP_REQUIRE_GOLD,
		PLANT_NEXT_LEVEL_EFFECT,
		PLANT_LEVEL_UP_REQUIRE_TIME,
		CRYSTAL_LIST_TOP,
		WEAPON_RECIPE_TOP,
		WEAPON_LIST_TOP,
		PRODUCT_TIME,
		GET_MATERIALS,
		VS_MEDAL,
		GAURDIAN_SLOT,
		CASTLE_WALL_COST,
		KING_CATLE,
		BARRACKS,
		PLANT,
		DEFENSE,
		BACK_BUTTON,
		TOWN_BUTTON,
		HEADER_RANK,
		HEADER_POPULATION,
		HEADER_GOLD,
		HEADER_JEWEL,
		GACHA_MENU,
		ALEART_BASIC_OK_BUTTON,
		SHOP_MENU,
		OTER_MENU,
		BATTLE_MENU,
		SINGLE_GAHA_BUTTON,
		GACHA_OK_BUTTON,
		EDIT_PARTY_BUTTON,
		QUEST_MENU,
		QUEST_LIST_TOP,
		STAGE_LIST_TOP,
		SORTIE_MENU,
		TROOPS_COMBLINE_MENU,
		TROOPS_COMBLINE_POWERUP_BUTTON,
		COMBLINE_TROOPS_SELECT_BUTTON,
		COMBLINE_INFO_OK_BUTTON,
		START_COMBLINE_BUTTON,
		PLANT_LEVEL_UP_MENU,
		LEVEL_UP_WINDOW_LEVEL_UP_BUTTON,
		PLANT_LEVEL_UPPING_BUY_BUTTON,
		BUY_WINDOW_BUY_BUTTON,
		DISMANTLE_MENU,
		DISMANTLE_PRODUCT_MATERIALS_BUTTON,
		PRODUCT_MATERIALS_PRODUCT_BUTTON,
		DISMANTLING_BUY_BUTTON,
		DISMANTLE_COMPLETION_MENU,
		GET_ITEM_WINDOW_OK_BUTTON,
		FACTORY_SUB_MENU_CLOSE_BUTTON,
		WEAPON_COMBLINE_MENU,
		WEAPON_COMBLINE_PRODUCTION_BUTTON,
		PRODUCT_WEAPON_PRODUCTION_BUTTON,
		ANIMAITON_BACKGROUND,
		WEAPON_COMBLINE_EQUIPMENT_BUTTON,
		EQUIPMENT_WEAPON_PANEL,
		EQUIPMENT_WEAPON_EQUIPMENT_BUTTON,
		VERSUS_MENU,
		HISTORY_BUTTON,
		RANKING_BUTTON,
		GUERDON_BUTTON,
		SEARCH_BUTTON,
		EDIT_DEFENSE,
		CATLE_WALLS,
		CATLE_WALL1,
		CATLE_WALL2,
		CATLE_WALL3,
		NEXT_WALL_NAVI,
		EDIT_DEFENSE_AUTOSETTING_BUTTON,
		EXCHANGE_CATLE_WALL_BUTTON1,
		PREVIEW_BUTTON,
	}

	/// <summary>
	/// 案内中にタップさせる対象
	/// </summary>
	public class TapParam
	{
		public TARGET_LIST TapTarget = TARGET_LIST.NONE;
		public int TargetValue;			///< 施設の種類、部隊のUIDなど
		public bool IsFactory;			///< 対象が施設か
		public bool IsAuto;				///< 自動でタップするか
		public GameObject Obj;			///< 対象のオブジェクト
		public string MethodName;		///< 対象に送るメソッド名
	}

	/// <summary>
	/// 案内中のタップ対象（無ければ null）
	/// </summary>
	public TapParam _TapParam;

	/// <summary>
	/// Set only by SetTownTutorialMode; IsOpenTap needs it true as well as a target.
	/// </summary>
	private bool _isTutorialMode;

	/// <summary>
	/// 休憩ポイントから始めたか
	/// </summary>
	public bool IsTutorialStartRest { get; private set; }

	/// <summary>
	/// 休憩ポイントで止まっているか（シナリオ再生中など）
	/// </summary>
	public bool IsTutorialStopRest { get; private set; }

	/// <summary>
	/// タップ対象を案内中か
	/// </summary>
	public bool IsOpenTap
	{
		get { return _isTutorialMode && _TapParam != null; }
	}

	private CityMain City
	{
		// Looked up on every access, and null when the object has no CityMain parent.
		get { return GetComponentInParent<CityMain>(); }
	}

	/// <summary>
	/// チュートリアルの進行を始める/止める
	/// </summary>
	/// <param name="isEnable">進行させるか</param>
	/// <param name="isStartRest">休憩ポイントから始めるか</param>
	public void SetTownTutorialMode(bool isEnable, bool isStartRest)
	{
		_isTutorialMode = isEnable;
		IsTutorialStartRest = isStartRest;
		// IsTutorialStopRest is set only here, always as the inverse of isEnable; turning the mode
		// off also drops any tap target.
		IsTutorialStopRest = !isEnable;
		if (!isEnable)
		{
			_TapParam = null;
		}
	}

	/// <summary>
	/// 案内する部隊のUID
	/// </summary>
	public int GetTroopsUid(TARGET_LIST target)
	{
		Share.NewGameTutorialData tutorialData = ShareTutorial.NowInstance.GetNewGameTutorialData();
		// Slots are zero-based: DEFAULT_TROOPS4 reads slot 3 and QUEST_GET_TROOPS_n reads slot
		// n-1; every other target gives 0.
		switch (target)
		{
		case TARGET_LIST.DEFAULT_TROOPS4:	return tutorialData.DefaultTroopsUid(3);
		case TARGET_LIST.GACHA_GET_TROOPS:	return tutorialData.gachaTroopsNo;
		case TARGET_LIST.QUEST_GET_TROOPS_1:	return tutorialData.QuestGetTroopsUid(0);
		case TARGET_LIST.QUEST_GET_TROOPS_2:	return tutorialData.QuestGetTroopsUid(1);
		case TARGET_LIST.QUEST_GET_TROOPS_3:	return tutorialData.QuestGetTroopsUid(2);
		case TARGET_LIST.QUEST_GET_TROOPS_4:	return tutorialData.QuestGetTroopsUid(3);
		case TARGET_LIST.QUEST_GET_TROOPS_5:	return tutorialData.QuestGetTroopsUid(4);
		}
		return 0;
	}

	/// <summary>
	/// 街が動き出した. 案内する手順が無ければ、この休憩ポイントを終える
	/// </summary>
	public void StartCheck_TownStart()
	{
		// A target that is already set means this stop is in progress, so a repeated call does not
		// restart it.
		if (_TapParam != null)
		{
			return;
		}
		SetTownTutorialMode(true, IsTutorialStartRest);
		CityMain city = City;
		if (city == null)
		{
			return;
		}
		// Example: TipsIndex 3 with the gacha already drawn fails this test and lands in the next
		// branch, which ends the town tutorial.
		if (city.TipsIndex == 3 && !RexOnlineProc.gb_isTurnGacha)
		{
			// 3:部隊編成 まず王国の名前を決めさせ (ログインで決まっていれば聞かない)、チュートリアルのガチャを引かせる (引いていれば引いた後と同じく進める)
			StartCoroutine(InputUserName(city, RexOnlineProc.gb_isSetUserName));
		}
		else if (city.TipsIndex < 9)
		{
			EndTownTutorial(city);
		}
		else if (city.TipsIndex == 9)
		{
			// 9:VS説明 始めるか確かめる
			StartCoroutine(ConfirmStartPvpTutorial(city));
		}
		else
		{
			// Any TipsIndex above 9 closes the VS tutorial directly.
			EndPvpTutorial(city);
		}
	}

	/// <summary>
	/// VSチュートリアルを始めるか確かめる. 始めれば防衛施設へ案内し、やめれば街をそのまま遊ばせる (次に街に来た時にまた確かめる)
	/// </summary>
	System.Collections.IEnumerator ConfirmStartPvpTutorial(CityMain city)
	{
		yield return StartCoroutine(LoadTutorialGUI());
		GUI_Tutorial_Properties gui = SingletonMonoBehaviour<GUI_Tutorial_Properties>.Instance;
		// UI cameras send events again, so the confirmation buttons can be pressed.
		GUI_UserActionEventSetting.SetUseAction(true);
		gui.ShowConfirmStartTutorialWindow(() => {
			gui.HideConfirmStartTutorialWindow();
			// Accepting closes step 9, moves the stored step to 10 and points at the defense
			// facility by its factory type.
			city.EndTutorial(9);
			SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep = 10;
			city.ChangeDefensStanbyMode(false);
			_TapParam = new TapParam { TapTarget = TARGET_LIST.DEFENSE, IsFactory = true, TargetValue = (int)Share.FACTORY_TYPE.DEFENSE };
		}, () => {
			gui.HideConfirmStartTutorialWindow();
			gui.ShowReConfirmStartTutorialWindow(() => {
				gui.HideReConfirmStartTutorialWindow();
				// Declining twice cancels the tutorial and turns the mode off, which leaves the
				// town playable.
				city.CancelTutorial();
				SetTownTutorialMode(false, false);
				city.GUI_Town.townMapRoot = true;	// チュートリアルのGUIで始めた時に隠した街を戻す
				gui.ShowHowStartTutorialWindow(gui.HideHowStartTutorialWindow);
			}, () => {
				gui.HideReConfirmStartTutorialWindow();
				// Going back reruns the whole coroutine, which asks the first question again.
				StartCoroutine(ConfirmStartPvpTutorial(city));
			});
		});
	}

	System.Collections.IEnumerator LoadTutorialGUI()
	{
		// Loads the bundle and instantiates the prefab only while no instance exists yet.
		if (SingletonMonoBehaviour<GUI_Tutorial_Properties>.Instance == null)
		{
			// 街のチュートリアルのGUIはウインドウを出す時に作る
			yield return StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset("Tutorial/GUI_Tutorial_Prefab", "Tutorial", null, null, false, false, false, false));
			Instantiate(RexAssetBundle.Load("Tutorial/GUI_Tutorial_Prefab"));
		}
	}

	/// <summary>
	/// 王国の名前を入力させ、使えない言葉が無ければ名前にする (使えなければ知らせて入力し直させる). 決まったらガチャへ案内する
	/// </summary>
	System.Collections.IEnumerator InputUserName(CityMain city, bool isSet)
	{
		yield return StartCoroutine(LoadTutorialGUI());
		GUI_Tutorial_Properties gui = SingletonMonoBehaviour<GUI_Tutorial_Properties>.Instance;
		GUI_UserActionEventSetting.SetUseAction(true);
		// Skipped entirely when the name is already set, which goes straight to the gacha target.
		while (!isSet)
		{
			string userName = null;
			gui.ShowUserNameInputWindow(name => userName = name);
			// Polled once per frame until the window callback hands back a name.
			while (userName == null)
			{
				yield return null;
			}
			gui.HideUserNameInputWindow();
			// isSet becomes true only when the server replies with title code OK; any other reply
			// leads to the error window and another round.
			yield return StartCoroutine(RexOnlineProc.Tutorial_SetUserName(userName, (titleCode, serverCode) => isSet = titleCode == Share.SERVER_TITLE_CODE.OK));
			if (!isSet)
			{
				bool accepted = false;
				gui.ShowUserNameErrorWindow(() => accepted = true);
				while (!accepted)
				{
					yield return null;
				}
				gui.HideUserNameErrorWindow();
			}
		}
		// Touches go off again once the name is settled, before the gacha menu becomes the target.
		GUI_UserActionEventSetting.SetUseAction(false);
		SetTap(TARGET_LIST.GACHA_MENU, city.TutorialContents._GachaMenu);
	}

	/// <summary>
	/// 防衛ラインを送った (10 → 11:VS終了). VSチュートリアルを終え、進行ステップを12にする
	/// </summary>
	public void StartCheck_ApplyDefense()
	{
		CityMain city = City;
		// Acts only at step 10; any other step ignores the call.
		if (city != null && city.TipsIndex == 10)
		{
			SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep = 11;
			EndPvpTutorial(city);
		}
	}

	void EndPvpTutorial(CityMain city)
	{
		_TapParam = null;
		// Ends at 11 and turns townMapRoot back on, as the decline path does.
		city.EndTutorial(11);
		city.GUI_Town.townMapRoot = true;
	}

	/// <summary>
	/// 案内する対象を決める
	/// </summary>
	void SetTap(TARGET_LIST target, GameObject obj, string method = "OnClick")
	{
		// Replaces any earlier target; MethodName defaults to OnClick.
		_TapParam = new TapParam { TapTarget = target, Obj = obj, MethodName = method };
	}

	/// <summary>
	/// 最初のチュートリアル(9:VS説明 より前)の街の案内を終え、チュートリアル終了時の休憩ポイント(7)から次のダウンロードへ進む
	/// (部隊編成から素材確認までのクエストは案内するデータが無い)
	/// </summary>
	void EndTownTutorial(CityMain city)
	{
		_TapParam = null;
		// The stored step and CityMain's end call both use 7.
		SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep = 7;
		city.EndTutorial(7);
	}

	/// <summary>
	/// やめていたVSチュートリアルを再開する
	/// </summary>
	public void StartCheck_PvpTutorial()
	{
		CityMain city = City;
		if (city != null)
		{
			// No tap target is set here, so the early return does not block a later
			// StartCheck_TownStart.
			city.RestartTutorial();
			SetTownTutorialMode(true, true);
		}
	}

	/// <summary>
	/// 案内した対象がタップされた
	/// </summary>
	public void StartCheck_ClickContents()
	{
		// Expects a target to be set; it is cleared before the next target is chosen.
		TARGET_LIST tapped = _TapParam.TapTarget;
		_TapParam = null;
		if (tapped == TARGET_LIST.DEFENSE)
		{
			// 防衛施設のメニューからは、防衛ラインの編成をそのまま触らせる
			GUI_UserActionEventSetting.SetUseAction(true);
		}
		// Example: tapping SINGLE_GAHA_BUTTON clears that target and immediately sets
		// GACHA_OK_BUTTON.
		if (tapped == TARGET_LIST.SINGLE_GAHA_BUTTON)
		{
			// ガチャの確認ウインドウのOK
			SetTap(TARGET_LIST.GACHA_OK_BUTTON, City.TutorialContents._ConfirmGacha_OkButton);
		}
	}

	public void StartCheck_OpenGacha()
	{
		// Expects a CityMain parent, since City is dereferenced directly.
		SetTap(TARGET_LIST.SINGLE_GAHA_BUTTON, City.TutorialContents._SingleGachaButton);
	}

	public void StartCheck_GachaStart()
	{
		// ガチャの演出と結果は案内せず、そのままタッチさせる
		_TapParam = null;
		GUI_UserActionEventSetting.SetUseAction(true);
	}

	public void StartCheck_GachaResultClose()
	{
		_TapParam = null;
		// After the first gacha result, steps before 9 end the town tutorial; from 9 on only the
		// target is dropped.
		if (City.TipsIndex < 9)
		{
			EndTownTutorial(City);
		}
	}

	public void StartCheck_TroopsCombineComplete()
	{
		// Only the target is dropped; the tutorial step stays as it is.
		_TapParam = null;
	}

	public void StartCheck_WeaponProductCombineComplete()
	{
		_TapParam = null;
	}
}
