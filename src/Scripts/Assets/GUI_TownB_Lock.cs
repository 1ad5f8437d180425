/*
 * Drives a lock icon and a short-lived notice label. A tap on the icon runs the tap action and
 * passes the opposite of isLocked to onClickedEvt subscribers without changing any state. State
 * changes only through updateLockState, which sets the icon and starts the notice coroutine.
 * Update steps that coroutine through kgCoroutineDelay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using evrovel.unity;

public partial class GUI_TownB_Lock : MonoBehaviour
{
	[Serializable]
	class Text {
		public Color	color	= Color.green;		// ロックした時の色
		public string	str		= "保護しました";	// ロックした時の文字列
	}

	#region member variable
	[SerializeField] bool		ࠚ;		//!< 現在ロック状態かどうか
	[SerializeField] Text		ibo;	//!< ロックしている時のテキスト
	[SerializeField] Text		ࡂ;	//!< ロックしていない時のテキスト
	[SerializeField] float		ibp	= 2.0f;						//!< ロック案内表示時間
	[SerializeField] UISprite	ibq;	//!< ロックボタンのアイコン
	[SerializeField] UILabel	ࡎ;	//!< ロック案内のラベル

	private kgCoroutineDelay	labelDelay;

	private System.Action<bool>			onClicked;
	/// <summary>
	/// One shared no-op delegate is the starting value of onClicked, so the click handler can call
	/// it without a null check even with no subscribers.
	/// </summary>
	private static System.Action<bool>	emptyOnClicked;

	public event System.Action<bool>	onClickedEvt
	{
		add		{ onClicked	+= value;	}
		remove	{ onClicked	-= value;	}
	}
	#endregion	// member variable

	//------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------
	public GUI_TownB_Lock() : base()
	{
		if (emptyOnClicked==null) {
			emptyOnClicked = (locked)=>{};
		}
		onClicked		= emptyOnClicked;
	}

	public bool isLocked
	{
		get { return ࠚ; }
		set
		{
			ࠚ = value;
			ibq.spriteName = ࠚ ? "Lock_01" : "Lock_02";
		}
	}

	//------------------------------------------------------------
	// ラベルを非表示にする
	//------------------------------------------------------------
	public void hideLabel()
	{
		ࡎ.gameObject.SetActive( false );
		labelDelay = null;
	}

	//------------------------------------------------------------
	// ロック状態を切り替える
	//------------------------------------------------------------
	public void updateLockState( bool locked )
	{
		isLocked = locked;
		// A new delay replaces any running one, so the notice restarts from full opacity even if
		// the previous one was still fading.
		labelDelay = new kgCoroutineDelay( showLabelCoroutine, true );
	}

	private void Start()
	{
		observeEvt();
	}

	private void Update()
	{
		// The delay is cleared once next() returns false, so Update stops stepping a finished
		// notice.
		if( labelDelay != null && !labelDelay.next() ) {
			labelDelay = null;
		}
	}

	//------------------------------------------------------------
	// イベントを取得する
	//------------------------------------------------------------
	private void observeEvt()
	{
		UIEventListener.Get(ibq.gameObject).onClick += (UnityEngine.GameObject go) =>
		{
			ShareAction.Instance.GameAction(Share.ACTION.TAP);
			onClicked(!isLocked);
		};
	}

	//------------------------------------------------------------
	// ロック案内表示コルーチン
	//------------------------------------------------------------
	private System.Collections.IEnumerator showLabelCoroutine()
	{
		// Picks the text for the state that updateLockState has just set.
		var _in			= isLocked ? ibo : ࡂ;

		// ラベルを表示する
		ࡎ.text	= _in.str;
		ࡎ.color	= _in.color;
		ࡎ.alpha	= 1.0f;
		
		ࡎ.gameObject.SetActive( true );

		// 待ち
		yield return ibp;
		
		// フェードを取る
		const	float	_WAIT_TIME	= 0.5f;
		// After the wait on ibp, alpha falls linearly over 0.5 seconds, e.g. 0.25 s elapsed gives
		// 1 - 0.25/0.5 = 0.5.
		float	_localTime	= 0.0f;
		while( _localTime < _WAIT_TIME ) {
			float	value = 1.0f - _localTime / _WAIT_TIME;
			
			ࡎ.alpha = value;
			_localTime += Time.deltaTime;

			yield return null;
		}
		
		// The label is hidden and alpha reset to 1 so the next showing starts opaque.
		ࡎ.gameObject.SetActive( false );
		ࡎ.alpha = 1.0f;
	}
}
