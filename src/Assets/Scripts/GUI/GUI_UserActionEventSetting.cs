using UnityEngine;

/// <summary>
/// ユーザー操作の受付を切り替える。
/// </summary>
public class GUI_UserActionEventSetting : MonoBehaviour
{
	/// <summary>
	/// 演出が終わり、次へ進んでよいか
	/// </summary>
	public bool next = true;

	/// <summary>
	/// 通常の操作 (チュートリアルの誘導なし) か
	/// </summary>
	public bool isNomal = true;

	/// <summary>
	/// 街の操作を止めているか (ワールドマップ表示中など. UI のタッチは止めない)
	/// </summary>
	public bool lockControls
	{
		get { return m_lockControls; }
		set { m_lockControls = value; }
	}
	private bool m_lockControls;

	/// <summary>
	/// 操作を受け付けているか (lockControls の逆)
	/// </summary>
	public bool lockFlag
	{
		get { return !lockControls; }
		set { lockControls = !value; }
	}

	/// <summary>
	/// タッチの受付を切り替える。受け付けない間、UI カメラはイベントを送らない。
	/// </summary>
	public static void SetUseAction(bool isUse)
	{
		foreach (UICamera uiCamera in FindObjectsOfType<UICamera>())
		{
			uiCamera.enabled = isUse;
		}
	}

	/// <summary>
	/// タッチの受付を切り替えてから onSet を呼ぶ。
	/// </summary>
	public static void SetUseAction(bool isUse, System.Action onSet)
	{
		SetUseAction(isUse);
		if (onSet != null) onSet();
	}
}
