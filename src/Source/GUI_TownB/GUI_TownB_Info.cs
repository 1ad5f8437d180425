/*
 * Cycles a list of info strings through two UILabels that take turns, sliding the outgoing label
 * off to the left and the incoming one in from the right, while indexLabel shows the position as
 * "n/total". Assigning texts (Start also does this after a few frames) resets the index and raises
 * textChanged. Update then calls nextText and starts textChangeCoroutnie inside a
 * kgCoroutineDelay, which it steps every frame. The coroutine holds the text, scrolls the current
 * label left when needed, holds again and calls nextText, and a click on the collision does the
 * same early. isAnimating is shared by nextText's tween callbacks, the coroutine and the click
 * handler, and keeps a new switch from starting mid-transition.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public partial class GUI_TownB_Info : MonoBehaviour {

	//============================================================================
	//	SerializeField
	//============================================================================

	[SerializeField]	private	float			changeInterval = 4.0f;		//文字の移動間隔(秒指定)
	[SerializeField]	private	float			moveSpeed = 5.0f;		//文字の移動速度

	[SerializeField]	private	bool			noMoveWhenSingle		= true;				// テキストが１つの時は文字の移動なし
	[SerializeField]	private	string[]		文字;					//表示させたい文字というか情報
	[SerializeField]	private	BoxCollider	infoIconCollider;					//インフォメーションアイコン部分
	[SerializeField]	private	BoxCollider	collision;					//コリジョン
	[SerializeField]	private	bool			isEventText;				//イベント限定文言指定
	[SerializeField]	private	UILabel[]		labels;						//情報を表示するラベル
	[SerializeField]	private	UILabel			indexLabel;					//番号
	[SerializeField]	private	UISprite		arrow;						//矢印
	[SerializeField]	private	UIWidget		collisionWidget;			//コリジョンの範囲
	/// <summary>
	/// Set by the texts setter; Update consumes it on the next frame to show the first text and
	/// start the cycle.
	/// </summary>
	private	bool			textChanged;					//表示文　変
	/// <summary>
	/// Drives textChangeCoroutnie, which Update steps each frame; replacing it (setter, click)
	/// abandons the running cycle, and null means no cycle runs.
	/// </summary>
	private	evrovel.unity.kgCoroutineDelay	coroutineDelay;
	private	int		textIndex;							//文字のインデックス
	/// <summary>
	/// Holds only 0 or 1 when written through currentLabelIndex, choosing which of the two labels
	/// is in front.
	/// </summary>
	private	int		labelIndex;						//文字のindex ラベル取得になってるよね
	private	bool			isAnimating;					//アニメーション中フラグ

	//============================================================================
	//	public property
	//============================================================================

	public string[]	texts {
		get {
			return 文字.ToArray();
		}
		set {
			if ( value == null ) {
				// A null assignment is treated as an empty list, which hides the whole object
				// below.
				value = new string[0];
			}
			文字 = value.ToArray();
			textIndex = 0;
			// With nothing to show, the object is deactivated and the cycle is dropped, so an
			// inactive object's Update never reaches nextText with a zero length.
			if ( 文字.Length == 0 ) {
				base.gameObject.SetActive( false );
				coroutineDelay = null;
				return;
			}
			if ( 文字.Length == 1 ) {
				indexLabel.rightAnchor.absolute = 0;

			}else {
				indexLabel.rightAnchor.absolute = 135;
			}

			textIndex = 0;
			updateIndicator();
			// Hides the label in front so the first transition has nothing visible to slide out.
			labels[currentLabelIndex].gameObject.SetActive( false );
			// Set to the last index so that nextText's increment wraps to 0: with 3 texts, 2 + 1 =
			// 3 and 3 % 3 = 0 shows the first text.
			textIndex = 文字.Length - 1;
			textChanged = true;
			base.gameObject.SetActive( true );
		}
	}

	public float		interval {
		get {
			return changeInterval;
		}
		set {
			changeInterval = value;
		}
	}

	public bool			collisionEnabled {
		get {
			return collision.enabled;
		}
		set {
			collision.enabled = value;
		}
	}

	//============================================================================
	//	private method
	//============================================================================

	private	int		currentLabelIndex {
		get {
			return labelIndex;
		}
		set {
			// Wraps on write, so currentLabelIndex += 1 toggles between the two labels: 1 + 1 = 2
			// stores 0.
			labelIndex = value % 2;
		}
	}

	private	int		nextLabelIndex {
		get {
			return ( currentLabelIndex + 1 ) % 2;
		}
	}

	private	float	textStartX {
		get {
			// Where the text area begins: the index label's x plus its width times this object's x
			// scale, e.g. x 10, width 60, scale 1 gives 70.
			return indexLabel.transform.localPosition.x + indexLabel.width * base.transform.localScale.x;
		}
	}

	void Awake () {
		observeEvt();
		labels[nextLabelIndex].gameObject.SetActive( false );
		labels[currentLabelIndex].enabled = false;
		indexLabel.enabled = false;
	}

	//infoiconの中のlabel処理
	IEnumerator	Start ()
	{
		// Five frames pass before the labels are enabled and the serialized 文字 goes through the
		// texts setter, which starts the first transition.
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		indexLabel.enabled	= true;
		labels[currentLabelIndex].enabled		= true;
		labels[nextLabelIndex].enabled		= true;

		texts = 文字;
		yield break;
	}

	void Update () {
		if ( textChanged ) {
			// The first text of a new list is switched in at once and a fresh cycle starts behind
			// it; the coroutine's opening loop waits until this transition ends.
			nextText();
			coroutineDelay = new evrovel.unity.kgCoroutineDelay( textChangeCoroutnie, false );
			textChanged = false;
		}

		if ( coroutineDelay != null ) {
			coroutineDelay.next();
		}
	}

	// メッセージが流れてるやつの掴む部分もここに....
	void observeEvt () {

		// A click advances only when no transition is running, and it also restarts the cycle so a
		// full interval passes before the next automatic switch.
		UIEventListener.Get( collision.gameObject ).onClick += delegate ( GameObject obj ) {
			if ( isAnimating ) {
				return;
			}
			coroutineDelay = new evrovel.unity.kgCoroutineDelay( textChangeCoroutnie, false );
			nextText();
		};
	}

	//文字の切り替わったら切れ目なく流れていくやつ気持ち悪くなるからいじん
	IEnumerator	textChangeCoroutnie () {
		while ( isAnimating ) {
			yield return 0.0f;
		}
		yield return changeInterval;

		UILabel lbl = labels[currentLabelIndex];
		int	w = lbl.width;
		float	targetX = 0.0f;
		// targetX is how far the label must move left: for event text its whole width plus 40,
		// otherwise how far its end passes the arrow, e.g. start 70, width 300, arrow at 250 gives
		// 120.
		if ( isEventText ) {
			targetX = lbl.width + 40;
		}else {
			targetX = textStartX + w - arrow.transform.localPosition.x;
		}
		// A negative value means the text already ends before the arrow, so it switches without
		// scrolling.
		if ( targetX < 0 ) {
			nextText();
			yield return 0.0f;
			yield break;
		}

		Transform trans = lbl.transform;
		Vector3 dis = trans.localPosition;
		// The step is fixed once from this frame's deltaTime: deltaTime 0.02 and moveSpeed 5 give
		// 1 unit, which becomes 2 at 320 dpi.
		float distance = Time.deltaTime * moveSpeed * 10;
		//Androidだと何も設定されてないのでdpiが0になる
		if ( Screen.dpi != 0 ) {
			distance = distance * ( Screen.dpi / 160.0f );
		}
		// Moves by the step each frame until the remaining distance is 0 or below; 120 units at a
		// step of 2 take 60 frames.
		while ( targetX > 0 ) {
			dis.x -= distance;
			trans.localPosition = dis;
			targetX -= distance;
			yield return null;
		}

		// Event text switches right after scrolling; other text holds at its end for another
		// interval.
		if ( !isEventText ) {
			yield return changeInterval;
		}
		nextText();
		yield return 0.0f;
	}

	//文字のINDEX部分作成
	void	updateIndicator () {
		// Shows a 1-based position, e.g. textIndex 0 of 3 texts reads 1/3.
		indexLabel.text = string.Format( "{0}/{1}：", textIndex + 1, texts.Length );
	}

	// 文字列切り替え
	void nextText () {
		// Stays set until the incoming tween's callback clears it.
		isAnimating = true;
		UILabel	prev = labels[currentLabelIndex];
		UILabel	next = labels[nextLabelIndex];

		textIndex += 1;
		textIndex %= texts.Length;

		next.text = texts[textIndex];

		next.gameObject.SetActive( true );

		float	arrowX = arrow.transform.localPosition.x;
		// Each offset is the label's width or the distance from the text start to the arrow,
		// whichever is larger, so a short text still travels the full width.
		float	target = Mathf.Max( (float)next.width, arrowX - textStartX ) + 10;
		float	prevTarget = Mathf.Max( (float)prev.width, arrowX - textStartX );

		// Stops tweens still running on either label so the new moves begin from the positions set
		// here.
		iTween.Stop( next.gameObject );
		iTween.Stop( prev.gameObject );
		moveX( next, textStartX + target, 0 );
		moveX( prev, textStartX - prevTarget - 40, 0.5f, 0, delegate () {
			prev.gameObject.SetActive( false );
		} );
		// Slides in after a 0.25 s delay, overlapping the second half of the outgoing slide; only
		// its completion updates the indicator and ends the transition.
		moveX( next, textStartX, 0.5f, 0.25f, () => {
			updateIndicator();
			isAnimating = false;
		} );

		// The labels trade roles now, while the tweens run, so the next call moves the incoming
		// label out.
		currentLabelIndex += 1;
	}

	//指定時間止まっててから移動させないとNGUIのレイアウトシステムがおかしくなる
	IEnumerator	delayAction ( float time, System.Action fp ) {
		yield return new WaitForSeconds( time );
		fp();
	}

	/// <summary>
	/// Label part
	/// </summary>
	/// <param name="component">Label.</param>
	/// <param name="x">ラベルのｘ座標</param>
	/// <param name="time">指定秒数で移動する　0だと一瞬</param>
	/// <param name="delayTime">iTweenの前に止める時間</param>
	/// <param name="onComplete">終了イベント</param>
	void	moveX ( Component component, float x, float time, float delayTime = 0, System.Action onComplete = null ) {
		// A null callback becomes a no-op; with a time of 0 the local x is set at once and
		// onComplete is never called.
		if ( onComplete == null ) {
			onComplete = delegate () {};
		}
		if ( time == 0 ) {
			Transform trans = component.transform;
			Vector3 dis = trans.localPosition;
			dis.x = x;
			trans.localPosition = dis;
			return;
		}
		iTween.MoveTo(
			component.gameObject,
			iTween.Hash(
				"x", x,
				"isLocal", true,
				"time", time,
				"delay", delayTime,
				"easetype", iTween.EaseType.easeOutQuad,
				"oncomplete", onComplete
			)
		);
	}

	//============================================================================
	//	public method
	//============================================================================

	//コリジョンがNGUIのAnchorで設定されてるので拡張したいというわけ
	public void	setupLayout ( GUI_TownB_ContentsLayout contentsLayout ) {
		// All four anchors of the collision widget follow the footer, so its area is laid out from
		// the footer.
		collisionWidget.leftAnchor.target = contentsLayout.footerTransform;
		collisionWidget.rightAnchor.target = contentsLayout.footerTransform;
		collisionWidget.bottomAnchor.target = contentsLayout.footerTransform;
		collisionWidget.topAnchor.target = contentsLayout.footerTransform;
	}
}
