/*
 * Base for pop-up balloons placed over world objects. Each time a balloon is enabled it grows from
 * zero to full scale with a short tween. A click on its trigger is forwarded to the public onClick
 * callback. Setting localPosition turns a world point into a screen point scaled by the UI root's
 * pixel size adjustment, so the balloon lands in UI units.
 */
using UnityEngine;
using System.Collections;

public class GUI_TownB_Balloon : MonoBehaviour
{
	/// <summary>クリックトリガー</summary>
	[SerializeField]
	private UIEventTrigger	mClickTrigger = null;

	/// <summary>クリックで呼び出すコールバック</summary>
	public System.Action	onClick = null;

	/// <summary>トランスフォーム(キャッシュ)</summary>
	private Transform		mTransform = null;

	/// <summary>トウイーンに使用するパラメータ.情報表示はすぐに終わるのでプロパティは使用しない</summary>
	private Hashtable		mTweenInfo = null;

	/// <summary>トランスフォーム</summary>
	public Transform cachedTransform
	{
		get
		{
			// The transform is fetched once and then reused.
			if (this.mTransform == null) {
				this.mTransform = this.transform;
			}
			return this.mTransform;
		}
	}

	/// <summary>ローカルポジション</summary>
	public Vector3 localPosition
	{
		set {
			this.cachedTransform.localPosition = this.GetPixelSizeAdjustmentScreenPosition(value);
		}
	}

	/// <summary>初期化前処理</summary>
	void Awake()
	{
		// Built once in Awake, so every OnEnable reuses the same tween parameters.
		mTweenInfo = iTween.Hash(
			"scale"		, Vector3.one
		,	"time"		, 0.2f
		,	"easetype"	, iTween.EaseType.easeOutCubic
		);

		if (mClickTrigger != null) {
			// Set replaces the trigger's delegate list with this single handler.
			EventDelegate.Set(this.mClickTrigger.onClick, ()=>{
				this.OnClickEventTrigger();
			});
		}
	}

	/// <summary>イベントトリガー処理</summary>
	private void OnClickEventTrigger()
	{
		if(onClick != null){
			onClick();
		}
	}

	/// <summary>初期化</summary>
	void OnEnable()
	{
		// Reset to zero so the grow tween starts from nothing each time the balloon appears.
		this.cachedTransform.localScale = Vector3.zero;
		iTween.ScaleTo(gameObject, this.mTweenInfo);
	}

	/// <summary>有効化停止</summary>
	protected virtual void OnDisable()
	{
	}

	/// <summary>ワールド座標系からUI上に乗せたワールド座標系をかます</summary>
	/// <param name="worldPosition">計算したいワールド座標</param>
	/// <returns>座標計算の結果</returns>
	private Vector3 GetPixelSizeAdjustmentScreenPosition(Vector3 worldPosition)
	{
		// Needs the GUI_TownB_Properties singleton and a main camera to be present.
		var UIRoot			= SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.GetUIRoot();
		var ViewPosition	= Camera.main.WorldToScreenPoint(worldPosition);
		var CanvasScale		= UIRoot.pixelSizeAdjustment;

		// Only x and y are scaled; e.g. screen point (400, 300) with adjustment 2 becomes (800,
		// 600), and z is dropped to keep the balloon on the UI plane.
		ViewPosition.x *= CanvasScale;
		ViewPosition.y *= CanvasScale;
		ViewPosition.z = 0.0f;

		return ViewPosition;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
