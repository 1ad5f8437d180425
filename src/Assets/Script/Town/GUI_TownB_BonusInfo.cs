/*
 * Shows a bonus panel with a state line and a countdown, scaled to fit the screen width. Awake
 * caches the window's GameObject, which show and hide then switch on and off, so neither should
 * run before Awake. Start fits the width once. The production and alchemy helpers format a rate or
 * a percentage into the state text and pass it to show.
 */
using UnityEngine;


public partial class GUI_TownB_BonusInfo : MonoBehaviour {

	/// <summary>キャンバス</summary>
	[SerializeField]
	private UIRoot _canvas;

	/// <summary>拡大率を保存しておくコンポーネント</summary>
	[SerializeField]
	private GUI_UIRootScale _uiRootScale;

	/// <summary>調整対象トランスフォーム</summary>
	[SerializeField]
	private Transform _adjustTransform;

	/// <summary>ウインドウ</summary>
	[SerializeField]
	private UIWidget _window;

	/// <summary>状態テキスト</summary>
	[SerializeField]
	private UILabel _stateLabel;

	/// <summary>残り時間</summary>
	[SerializeField]
	private UILabel _remainTimeLabel;

	/// <summary>表示を切り替えるGameObject</summary>
	private GameObject _gameObject;

	/// <summary>初期化前処理</summary>
	void Awake () {
		_gameObject = _window.gameObject;
	}

	/// <summary>開始時処理</summary>
	void Start(){
		// ウインドウのサイズを変更
		FitScreenWidth();
	}

	/// <summary>横幅を画面に合わせる</summary>
	void FitScreenWidth(){
		// Without the scale component no fitting happens, and the transform keeps its authored
		// scale.
		if(_uiRootScale == null)return;

		// 画面に合わせた拡大率を算出
		float scaleRate = (Screen.width * _canvas.pixelSizeAdjustment - 30f)/_uiRootScale.manualWidth;

		// 拡大率の設定
		_adjustTransform.localScale = new Vector3( scaleRate ,scaleRate, 1.0f);
		return;
	}

	/// <summary>ボーナス情報の詳細を表示</summary>
	/// <param name="stateText">状態テキスト</param>
	/// <param name="remainTime">残り時間</param>
	public void show(string stateText ,System.TimeSpan remainTime){
		_gameObject.gameObject.SetActive(true);
		_stateLabel.text 		= stateText;
		// TotalMinutes carries whole hours into the minute field; e.g. 1h05m07s shows 65:07, with
		// D2 padding each field to two digits.
		_remainTimeLabel.text 	= string.Format("残り時間 {0:D2}:{1:D2}", (int)remainTime.TotalMinutes, remainTime.Seconds);
	}

	/// <summary>生産表示</summary>
	/// <param name="rate">生産成功率の倍率</param>
	/// <param name="span">残り時間</param>
	public void showProductionGradeRate( float rate , System.TimeSpan span){
		show(string.Format("生産成功率 {0}倍", rate) ,span);
		return;
	}

	/// <summary>錬成表示</summary>
	/// <param name="cutTime">カット率</param>
	/// <param name="span">残り時間</param>
	public void showCutPlantTime(int cutTime ,System.TimeSpan span){
		show(string.Format("錬成時間 - {0}%",cutTime) ,span);
	}

	/// <summary>表示を隠す</summary>
	public void hide(){
		_gameObject.SetActive(false);
	}
}
