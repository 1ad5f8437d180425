/*
 * Base for pop-up windows. On each enable the inner content scales from 90% to full size, and the
 * close box is shown and wired to OnClickCloseBox. The close box and OK handlers both go through
 * CloseWindow, which calls the virtual Closing hook and then deactivates the window, so subclasses
 * can run their own cleanup first.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GUI_TownB_BaseWindow : MonoBehaviour
{
	/// <summary>ウィンドウ内のトランスフォーム</summary>
	[SerializeField]
	protected Transform		tfInWindow	= null;
	
	[SerializeField]
	protected UIEventTrigger	closeBoxButton	;

	/// <summary>ウィンドウの枠</summary>
	[SerializeField]
	protected UIWidget		windowWidget	= null;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>有効化時処理</summary>
	void OnEnable()
	{
		// アニメーションを実行する
		this.tfInWindow.localScale	= Vector3.one * 0.9f;
		
		iTween.ScaleTo( this.tfInWindow.gameObject, iTween.Hash(
			"scale"					, Vector3.one,
			"islocal"				, true,
			"time"					, 0.2f,
			"easetype"				, iTween.EaseType.easeOutCubic
			));

		closeBoxButton.gameObject.SetActive(true);
		List<EventDelegate>		ld;
		ld = new List<EventDelegate>();
		// The listener list is replaced, not appended to, so repeated enables leave exactly one
		// handler.
		ld.Add(new EventDelegate(new EventDelegate.Callback(this.OnClickCloseBox)));
		this.closeBoxButton.onClick		= ld;

	}

	/// <summary>ウィンドウのサイズ</summary>
	public Vector2 WindowSize
	{
		get { return new Vector2(this.windowWidget.width, this.windowWidget.height); }
		set {
			// The casts drop fractions; e.g. a width of 120.7 becomes 120.
			this.windowWidget.width = (int)value.x;
			this.windowWidget.height = (int)value.y;
		}
	}
	/// <summary>×ボタンを押された時のイベント</summary>
	public void OnClickCloseBox()
	{
		this.CloseWindow();
		// The close box is hidden after closing; the next OnEnable shows it again.
		this.closeBoxButton.gameObject.SetActive(false);
	}

	/// <summary>OKボタンを押された時のイベント</summary>
	public void OnClickOkButton()
	{
		this.CloseWindow();
	}

	/// <summary>
	/// ウィンドウを閉じるときのイベント.
	/// 派生クラスでウィンドウを閉じるときの個別処理を実装するよう、この名前でメソッドを定義してください.
	/// </summary>
	protected virtual void Closing()
	{
	}

	/// <summary>ウィンドウを閉じる</summary>
	private void CloseWindow()
	{
		// Closing runs while the window is still active, before it is deactivated.
		this.Closing();
		gameObject.SetActive(false);
	}
}
