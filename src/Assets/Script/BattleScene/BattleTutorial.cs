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

	void Start()
	{
		_battle = GameObject.Find("SwipeBattle").GetComponent<SwipeBattle>();
	}

	void Update()
	{
		if (_isExplaining || _battle == null || _battle.GetGameStat() != SwipeBattle.GameStat.TutorialExplain)
			return;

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
		mbNoDragNow = _isExplaining;
	}
}
