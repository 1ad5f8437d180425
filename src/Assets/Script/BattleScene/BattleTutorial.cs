/*
 * Runs the battle tutorial steps. Update waits for SwipeBattle to enter TutorialExplain with a
 * king present, then animates the king's HP gauge, blocks dragging and plays the explanation text;
 * EndExplain then moves the game to Battle. Each StartCheck_* method shows its hint only the first
 * time. _isExplaining also gates enemy movement and special attack charging through the IsInvalid*
 * queries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルのチュートリアル進行. チュートリアル時に SwipeBattle が作る.
/// 説明中(GameStat.TutorialExplain)はキングのHPゲージが減る様子を見せ、説明を読んで画面をタップしたらバトルを始める.
/// </summary>
public class BattleTutorial : MonoBehaviour
{
	private const string EXPLAIN_TEXT = "キングのHPが0になると負けです。\nキングを守りながら敵を倒しましょう！";

	public bool mbNoDragNow = false;	// 説明中はドラッグ(出撃・カメラ操作)させない

	private SwipeBattle _battle;
	private SwipeKing _king;
	private bool _isExplaining = false;
	private List<GUI_Tutorial_Object> _iconList = new List<GUI_Tutorial_Object>();	// 出している注目アイコン
	private bool _isItemDropChecked = false;
	private bool _isComboChecked = false;
	private bool _isSkillChecked = false;
	private const float INFO_WINDOW_TIME = 3.0f;	// 説明ウィンドウの表示時間

	void Start()
	{
		_battle = GameObject.Find("SwipeBattle").GetComponent<SwipeBattle>();
	}

	void Update()
	{
		// _isExplaining stops the sequence from restarting each frame while the text plays. Once
		// EndExplain switches to Battle, the state check keeps Update idle.
		if (_isExplaining || _battle == null || _battle.GetGameStat() != SwipeBattle.GameStat.TutorialExplain)
			return;

		// The king is looked up every frame until it exists.
		_king = _battle.GetKing();
		if (_king == null)
			return;

		// キングのHPゲージの説明.
		_isExplaining = true;
		mbNoDragNow = true;
		_king.StartTutorialHPGaugeAnim();
		GUI_Tutorial_Properties tutorial = SingletonMonoBehaviour<GUI_Tutorial_Properties>.Instance;
		if (tutorial != null)
		{
			tutorial.ShowTextWindow(() => tutorial.PlayText(EXPLAIN_TEXT, () => tutorial.HideTextWindow(EndExplain)));
		}
		else
		{
			// Without the tutorial UI, the explanation ends at once and the battle starts.
			EndExplain();
		}
	}

	// 説明終了でバトル開始.
	private void EndExplain()
	{
		_king.EndTutorialHPGaugeAnim();
		_battle.GameSet(SwipeBattle.GameStat.Battle);
		_isExplaining = false;
		mbNoDragNow = false;
	}

	// 偵察が終わったらドラッグを戻す.
	public void StartCheck_ScoutEnd()
	{
		// Dragging stays blocked if the HP explanation is still running when scouting ends.
		mbNoDragNow = _isExplaining;
	}

	// 初めてのドロップアイテムに注目アイコンを出す.
	public void StartCheck_ItemDrop(GUI_BattleB_DropItem dropItem, UnitBase unit)
	{
		GUI_Tutorial_Properties tutorial = SingletonMonoBehaviour<GUI_Tutorial_Properties>.Instance;
		if (_isItemDropChecked || tutorial == null || unit == null)
			return;

		_isItemDropChecked = true;
		// Only the first drop gets an icon, placed at the dropping unit's position.
		_iconList.Add(tutorial.AddLook(unit.transform.position));
	}

	// 200コンボに届いたらコンボの説明.
	public void StartCheck_200Combo()
	{
		if (_isComboChecked)
			return;

		_isComboChecked = true;
		StartCoroutine(ShowInfoWindow(GUI_Tutorial_Properties.WINDOW_TYPE.COMBO_INFO));
	}

	// 必殺技が使えるようになったら必殺技の説明.
	public void StartCheck_SkillEnabled()
	{
		if (_isSkillChecked)
			return;

		_isSkillChecked = true;
		StartCoroutine(ShowInfoWindow(GUI_Tutorial_Properties.WINDOW_TYPE.SP_SKILL_INFO));
	}

	// 説明ウィンドウをしばらく出す.
	private IEnumerator ShowInfoWindow(GUI_Tutorial_Properties.WINDOW_TYPE windowType)
	{
		GUI_Tutorial_Properties tutorial = SingletonMonoBehaviour<GUI_Tutorial_Properties>.Instance;
		if (tutorial == null)
			yield break;

		tutorial.ShowWindow(windowType, new Vector2(0.5f, 0.5f), true);
		// WaitForSeconds uses scaled time, so the window stays up longer while time is slowed, and
		// stays up while time is stopped.
		yield return new WaitForSeconds(INFO_WINDOW_TIME);
		tutorial.HideWindow(windowType);
	}

	// 説明中は敵を動かさない.
	public bool IsInvalidEnemyMove()
	{
		return _isExplaining;
	}

	// 説明中は必殺技のゲージを溜めない.
	public bool IsInvalidSpecialAttack()
	{
		return _isExplaining;
	}

	// 注目アイコンの表示/非表示 (ポーズ中は隠す).
	public void SetIconActive(bool isActive)
	{
		foreach (GUI_Tutorial_Object icon in _iconList)
		{
			icon.gameObject.SetActive(isActive);
		}
	}

	// 注目アイコンを消す.
	public void ClearIconList()
	{
		foreach (GUI_Tutorial_Object icon in _iconList)
		{
			icon.Hide();
		}
		// Icons are hidden before the list is emptied, so SetIconActive no longer reaches them.
		_iconList.Clear();
	}
}
