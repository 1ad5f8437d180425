using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タッチで反応する街のオブジェクト（施設、妖精、行商人）.
/// GetPrefabPaths の順に番号 1～ のボタンを生成し、番号で表示を切り替える.
/// </summary>
public class CityCharButton : CityCharBase
{
	private List<CityCharBase.ButtonProperties> _buttonProperties = new List<CityCharBase.ButtonProperties>();
	private int _appearNo = -1;
	private int _buttonPartsIndex = -1;

	/// <summary>
	/// 短押しした時のイベント
	/// </summary>
	public event Action ShortTouchedClickEvt;

	/// <summary>
	/// ボタン一覧
	/// </summary>
	public List<CityCharBase.ButtonProperties> ButtonProperties
	{
		get { return _buttonProperties; }
	}

	/// <summary>
	/// 開発モードの街を表示中か
	/// </summary>
	public bool isPreview
	{
		get { return GameDataHolder.Instance.IsDevelopTownMode; }
	}

	/// <summary>
	/// 開発モード
	/// </summary>
	public CityMain.DEVELOP_TOWN_MODE CharMode
	{
		get { return GameDataHolder.Instance.DevelopTownMode; }
	}

	/// <summary>
	/// 表示するボタンの番号（0～、-1 ならどれも表示しない）. 番号 AppearNo + 1 のボタンを表示する
	/// </summary>
	public int AppearNo
	{
		get { return _appearNo; }
		set
		{
			_appearNo = value;
			foreach (CityCharBase.ButtonProperties properties in _buttonProperties.FindAll(_ => _.No > 0))
			{
				properties.isActive = (properties.No == _appearNo + 1);
			}
		}
	}

	/// <summary>
	/// 街に出ている様子（None なら出ていない）. その様子のボタンを表示する
	/// </summary>
	public CityNpcBonus.NpcStat NpcStatus
	{
		get { return (CityNpcBonus.NpcStat)AppearNo; }
		set { AppearNo = (int)value; }
	}

	/// <summary>
	/// 消える時にフェードするか
	/// </summary>
	public bool Fade { get; set; }

	/// <summary>
	/// 最後に IsButtonParts で見つかったボタンの番号（見つからなければ -1）
	/// </summary>
	public int ButtonPartsIndex
	{
		get { return _buttonPartsIndex; }
		set { _buttonPartsIndex = value; }
	}

	/// <summary>
	/// ボタンの位置
	/// </summary>
	public virtual Vector3 ButtonPos
	{
		get { return transform.position; }
	}

	public override void ChildInit()
	{
		string[] paths = GetPrefabPaths();
		for (int i = 0; i < paths.Length; i++)
		{
			GameObject obj = SpawnPrefabInstance(paths[i], transform);
			if (obj != null)
			{
				AddButtonList(obj, i + 1);
			}
		}
		AppearNo = _appearNo;
	}

	/// <summary>
	/// ボタンを登録する
	/// </summary>
	public void AddButtonList(GameObject obj, int no = -1)
	{
		_buttonProperties.Add(new CityCharBase.ButtonProperties(obj, no));
	}

	/// <summary>
	/// ボタンのコンポーネントを確認する
	/// </summary>
	public void CheckButtonComponents()
	{
		foreach (CityCharBase.ButtonProperties properties in _buttonProperties)
		{
			properties.CheckComponents();
		}
	}

	/// <summary>
	/// obj がこのオブジェクトのボタンの一部か
	/// </summary>
	public bool IsButtonParts(GameObject obj)
	{
		ButtonPartsIndex = _buttonProperties.FindIndex(_ => _.isActive && _.IsParts(obj));
		return ButtonPartsIndex >= 0;
	}

	/// <summary>
	/// タッチした時の処理
	/// </summary>
	/// <param name="isLongTouch">長押しか</param>
	public void Click(bool isLongTouch)
	{
		if (isLongTouch)
		{
			if (LongTouchedClick()) { return; }
		}
		else
		{
			if (ShortTouchedClickEvt != null) { ShortTouchedClickEvt(); }
			if (ShortTouchedClick()) { return; }
		}
		ButtonChildClick();
	}

	/// <summary>
	/// 長押し時の処理. true なら ButtonChildClick を呼ばない
	/// </summary>
	public virtual bool LongTouchedClick()
	{
		return false;
	}

	/// <summary>
	/// 短押し時の処理. true なら ButtonChildClick を呼ばない
	/// </summary>
	public virtual bool ShortTouchedClick()
	{
		return false;
	}

	/// <summary>
	/// クリック時の処理
	/// </summary>
	public virtual void ButtonChildClick()
	{
	}

	/// <summary>
	/// 押した/離した時、表示中のボタンのピボットを縮める/戻す
	/// </summary>
	public virtual void OnPress(bool isPress)
	{
		foreach (CityCharBase.ButtonProperties properties in _buttonProperties.FindAll(_ => _.isActive && _.isNeedPressInit))
		{
			properties.OnPress(isPress);
		}
	}
}
