/*
 * An NGUI slider that snaps to stopCount+1 evenly spaced values from 0 to range. Awake builds two
 * parallel lists, valList for values and currentPosList for cursor x positions, where index i in
 * one matches index i in the other. Every input snaps to the nearest list entry and maps across by
 * index. The value setter clamps, snaps, moves the gauge and cursor, stores the value and raises
 * onChanged. Buttons step one index, a tap on the background jumps to the nearest stop, and a drag
 * moves the visuals, committing the value only on release.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// スライダー
/// </summary>
public partial class kgSlider : MonoBehaviour {

	/// <summary>
	/// 止まる位置の数
	/// </summary>
	[SerializeField] private int stopCount = 10;

	/// <summary>
	/// 最大値
	/// </summary>
	[SerializeField] private float range = 1f;

	/// <summary>
	/// 増加ボタン
	/// </summary>
	[SerializeField] private UIButton bakUp;

	/// <summary>
	/// 減少ボタン
	/// </summary>
	[SerializeField] private UIButton bakDown;

	/// <summary>
	/// スライダーの背景
	/// </summary>
	[SerializeField] private UISprite slider_BG;

	/// <summary>
	/// つまみ
	/// </summary>
	[SerializeField] private UISprite cursor;

	/// <summary>
	/// ゲージ
	/// </summary>
	[SerializeField] private UISlider slider_slider;

	
	/// <summary>
	/// 現在値
	/// </summary>
	private float val;

	/// <summary>
	/// スライダーのTransform
	/// </summary>
	private Transform slider;

	/// <summary>
	/// つまみのTransform
	/// </summary>
	private Transform bar;

	/// <summary>
	/// 止まる位置の値のリスト
	/// </summary>
	private List<float> valList;

	/// <summary>
	/// 止まる位置の座標のリスト
	/// </summary>
	private List<float> currentPosList;


	/// <summary>
	/// 変化した時に実行する
	/// </summary>
	public event Action<float> onChanged {
		add { onChanged_ += value; }
		remove { onChanged_ -= value; }
	}
	System.Action<float> onChanged_ = delegate { };
	
	
	/// <summary>
	/// 値.
	/// </summary>
	public float value {
		get { return val; }
		set {
			// 最大値より
			if (value > range) {
				// Clamps to the range from 0 to range before snapping.
				value = range;
			}

			// 最小値未満
			if (value < 0) {
				value = 0;
			}

			// 値を求める
			var v = getNearestVal(value, valList);
			
			// ゲージ拡大
			slider_slider.value = v / range;
			
			// カーソル移動
			var i = (int)currentPosList[ valList.IndexOf(v) ];
			Vector3 pos = bar.localPosition;
			bar.localPosition = new Vector3(i, pos.y, pos.z);
			
			// 値を保持
			val = v;

			// 変化したら
			onChanged_(val);
		}
	}

	
	void Awake () {
		slider = slider_BG.transform;
		bar = cursor.transform;

		valList = new List<float>();
		currentPosList = new List<float>();

		foreach (var i in Enumerable.Range(0, stopCount)) {
			// With stopCount 10 and range 1, this gives 0, 0.1 … 0.9. The end entries are appended
			// after the loop, so the last stop is exactly range and the last position is exactly
			// slider_slider.Y, for 11 entries in all.
			valList.Add((range / stopCount) * i);
			currentPosList.Add((slider_slider.Y / stopCount) * i);
		}

		valList.Add(range);
		currentPosList.Add(slider_slider.Y);

		// Must follow list construction, since every handler indexes these lists.
		observeEvt ();
	}

	/// <summary>
	/// イベントを監視する
	/// </summary>
	void observeEvt () {
		ShareAction share = ShareAction.Instance;

		// [+(BAKUP)] ボタン
		if (bakUp != null) {
			UIEventListener.Get(bakUp.gameObject).onClick += delegate {
				share.GameAction(Share.ACTION.TAP, null);
				
				// ボタンを押した時に１つ値を大きくする
				var currentIndex = valList.IndexOf(val) + 1;
				var max = valList.Count - 1;
				if (currentIndex > max) {
					currentIndex = max;
				}
				value = valList[currentIndex];
			};
		}
		
		// [-(KANDEN)] ボタン
		if (bakDown != null) {
			UIEventListener.Get(bakDown.gameObject).onClick += delegate {
				share.GameAction(Share.ACTION.TAP, null);
				
				// ボタンを押した時に１つ値を小さくする
				var currentIndex = valList.IndexOf(val) - 1;
				// At the first index the value stays at 0.
				if (currentIndex < 0) {
					currentIndex = 0;
				}
				value = valList[currentIndex];
			};
		}
		
		
		// スライダーをタップしたら
		UIEventListener.Get(slider_BG.gameObject).onClick += delegate(GameObject go) {
			share.GameAction(Share.ACTION.TAP, null);

			// Converts the hit point into the background's local space, snaps it to the nearest
			// stop position, and takes the value at the same index.
			Vector3 pos = go.transform.InverseTransformPoint(UICamera.lastHit.point);

			var x = getNearestVal(pos.x, currentPosList);
			value = valList[ currentPosList.IndexOf(x) ];
		};
		
		// つまみをドラッグしたら
		var isDrag = false;
		UIEventListener Cursor = UIEventListener.Get(cursor.gameObject);
		Cursor.onDrag += delegate(GameObject dragging, Vector2 delta) {
			isDrag = true;

			Vector3 point = Vector3.zero;
			
			// The first touch is used when there is one; otherwise the mouse position is used.
			if (0 == Input.touchCount) {
				point = Input.mousePosition;
			}else {
				point = Input.GetTouch(0).position;
			}

			// ポインタ位置をスライダー上の座標に変換する
			Vector3 vec = UICamera.mainCamera.ScreenToWorldPoint(point);
			
			Vector3 pos = slider.InverseTransformPoint(vec);
			
			var nearestPos = getNearestVal(pos.x, currentPosList);
			
			// 最も近い値
			var nearestVal = valList[ currentPosList.IndexOf(nearestPos) ];
			
			// ゲージ拡大
			slider_slider.value = nearestVal / range;
			
			// カーソル移動
			Vector3 currentPos = bar.localPosition;
			bar.localPosition = new Vector3((int)nearestPos, currentPos.y, currentPos.z);
		};
		
		// ドラッグを離したら
		Cursor.onPress += delegate(GameObject go, bool state) {
			// Only a release that ends a drag commits the value. Press-down events and plain taps
			// on the cursor are ignored.
			if (state) {
				return;
			}
			
			if (! isDrag) {
				return;
			}

			isDrag = false;	

			// The cursor x is a truncated stop position, so the nearest lookup recovers its index
			// and sets the matching value.
			value = valList[ currentPosList.IndexOf(getNearestVal(bar.localPosition.x, currentPosList)) ];
		};
	}


	/// <summary>
	/// 一番近い値を求める
	/// </summary>
	/// <returns>The nearest value.</returns>
	/// <param name="value">value.</param>
	/// <param name="list">List.</param>
	float getNearestVal (float value, List<float> list) {
		
		// 結果
		var result = 0f;

		// 一番小さい差
		var min = float.MaxValue;

		foreach (var i in list) {
			// 差
			var diff = Mathf.Abs(value - i);
			
			// 評価
			if (diff <= min) {
				min = diff;
				result = i;
			}
		}

		return result;		
	}

}
