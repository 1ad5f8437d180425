/*
 * Base for popup submenus. Enabling plays a scale-in, activates the background box and binds its
 * click to close. Disabling hides the box and resets any tab strip to the first tab. Awake and
 * OnEnable are virtual so subclasses can extend them, and Close deactivates both this object and
 * the box.
 */
using UnityEngine;
using System.Collections.Generic;
using Share;

public partial class GUI_TownB_SubMenu : MonoBehaviour {
	[SerializeField] protected Transform rootTransformForAnimation;
	[SerializeField] protected UIEventTrigger boxEventTrigger;
	[SerializeField] protected GUI_TownB_TabInfo tabInfo;

	private UISprite animationLayout;

	private Color _animationLayoutColor;

	public Color animationLayoutColor {
		get { return _animationLayoutColor; }
		private set { _animationLayoutColor = value; }
	}

	public Color color {
		set {
			animationLayout.color = value;
		}
	}

	/// <summary>
	/// The CLOSE action is reported only while the menu is active; Close runs either way.
	/// </summary>
	public void OnClickCloseBox() {
		if (this.gameObject.activeSelf) {
			ShareAction.Instance.GameAction(ACTION.CLOSE, null);
		}
		Close();
	}

	protected virtual void Awake() {
		// Takes the first UISprite under the box trigger, including inactive ones, and keeps its
		// colour as the default.
		animationLayout = boxEventTrigger.GetComponentsInChildren<UISprite>(true)[0];

		// デフォルトの色を覚えておく
		animationLayoutColor = animationLayout.color;
	}

	protected virtual void OnEnable () {
		// 開くときの動作
		rootTransformForAnimation.localScale = 0.9f * Vector3.one;
		iTween.ScaleTo( this.gameObject, iTween.Hash(
			"scale"     , Vector3.one     ,
			"islocal"   , true            ,
			"time"      , 0.2f            ,
			"easetype"  , iTween.EaseType.easeOutCubic
		) );
		
		// 閉じるイベントを付与する
		boxEventTrigger.gameObject.SetActive(true);
		// A new list replaces onClick on every enable, so repeated openings do not stack close
		// handlers.
		var onClickCloseButton = new List<EventDelegate>();
		// OnClickCloseBoxを登録する
		onClickCloseButton.Add(new EventDelegate(new EventDelegate.Callback(OnClickCloseBox)));
		boxEventTrigger.onClick = onClickCloseButton;
	}

	void OnDisable() {
		// 閉じれなくするボタン
		boxEventTrigger.gameObject.SetActive (false);
		
		// デフォルトの選択に戻す
		if (tabInfo != null) {
			tabInfo.selectedTabIndex = 0;
		}
	}

	public void Close() {
		// ポップアップを閉じる
		this.gameObject.SetActive(false);
		boxEventTrigger.gameObject.SetActive (false);
	}
}
