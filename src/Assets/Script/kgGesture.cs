/*
 * Reads mouse button 0 every frame and turns pointer movement during a press into a sequence of
 * directions. A press starts a new sequence. While held, each move beyond threshold from the last
 * recorded point adds a direction if it differs from the previous one. On release, a one-direction
 * sequence raises swipeEvt, and every listener whose direction array equals the whole sequence is
 * called. Holding for judgementTime or longer cancels the sequence, so the release reports
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using evrovel;
using System;

/// <summary>
/// スワイプ
/// </summary>
public class kgGesture : MonoBehaviour {

	// スワイプと認識する移動量
	[Range(10f, 500f)] [SerializeField] private float threshold = 80f;
	// ジェスチャー成立までの最大時間
	[SerializeField] private float judgementTime = 3f;

	// ジェスチャー取得中か
	private bool observingGesture;

	public enum Direction {
		up = 0,
		right,
		down,
		left,
	}

	/// <summary>
	/// ジェスチャー
	/// </summary>
	private List<Direction> gestures;

	/// <summary>
	/// 現在のジェスチャー開始からの経過時間
	/// </summary>
	private float tGesture;

	/// <summary>
	/// ポインタ最終検出位置
	/// </summary>
	private Vector3 lastPosition;

	/// <summary>
	/// ジェスチャーに応じて実行するコールバックのリスト
	/// </summary>
	private List<Pair<Direction[], System.Action>> listGestureListener;

	/// <summary>
	/// スワイプイベント
	/// </summary>
	public event Action<Direction> swipeEvt {
		add { _swipeEvt += value; }
		remove { _swipeEvt -= value; }
	}
	/// <summary>
	/// The empty default delegate lets the event be invoked without a null check.
	/// </summary>
	System.Action<Direction> _swipeEvt = delegate { };


	/// <summary>
	/// ジェスチャーのリスナを追加する
	/// </summary>
	/// <returns>リスナのペア</returns>
	/// <param name="handler">ハンドラ.</param>
	/// <param name="directions">Directions.</param>
	public Pair<Direction[], System.Action> addListener (System.Action handler, params Direction[] directions) {
		// An empty pattern would match a release with no recorded movement, so it is rejected.
		if (null == directions || 0 == directions.Length) {
			throw new ArgumentException("ジェスチャーが指定されていません。");
		}

		var Listener = Pair.New(directions, handler);
		listGestureListener.Add(Listener);

		return Listener;
	}
	
	
	/// <summary>
	/// ジェスチャーのリスナを削除する
	/// </summary>
	/// <param name="handler">Handler.</param>
	/// <param name="diretions">Diretions.</param>
	public void removeListener (System.Action handler, params Direction[] diretions) {
		// Compares patterns element by element, so a different array with the same directions
		// matches. Only the first matching pair is removed.
		int index = listGestureListener.FindIndex(o =>
		                                           o.second == handler
		                                           && sameGesture(o.first, diretions)
		                                           );
		if (index < 0) {
			return;
		}

		listGestureListener.RemoveAt(index);
	}


	/// <summary>
	/// ジェスチャーのリスナを削除する
	/// </summary>
	/// <param name="pair">Pair.</param>
	public void removeListener (Pair<Direction[], System.Action> pair) {
		listGestureListener.Remove(pair);
	}


	/// <summary>
	/// ジェスチャーのリスナを削除する
	/// </summary>
	/// <param name="directions">ジェスチャー</param>
	public void removeListener (params Direction[] directions) {
		// Removes every listener with this pattern, whatever its handler, by building a new list.
		listGestureListener = listGestureListener.Where(o => ! sameGesture(o.first, directions)).ToList();
	}


	/// <summary>
	/// ジェスチャー中断
	/// </summary>
	public void cancel () {
		observingGesture = false;
		gestures.Clear();
	}
	
	
	void OnEnable () {
		// The sequence is reset on each enable. Listeners survive disable and enable.
		gestures = new List<Direction>();
		if (null == listGestureListener) {
			listGestureListener = new List<Pair<Direction[], System.Action>>();
		}
	}
	
	
	void Update () {
		if (Input.GetMouseButtonDown(0)) {
			gestures.Clear();
			observingGesture = true;
			// Starting at minus this frame's time means the addition below, in the same frame,
			// brings the count to zero.
			tGesture = -Time.deltaTime;
			lastPosition = Input.mousePosition;
		}else
		if (Input.GetMouseButtonUp(0)) {
			// The release is handled even after cancel(). The sequence is then empty, so only
			// listeners with an empty pattern could match, and addListener rejects those.
			observingGesture = false;
			notifyGesture();
			gestures.Clear();
		}

		// ジェスチャー取得中
		if (observingGesture) {
			tGesture += Time.deltaTime;

			// ジェスチャー成立まで時間内なら
			if (0f >= judgementTime || tGesture < judgementTime) {
				observeGesture();
			}else {
				cancel();
			}
		}
	}
	
	
	/// <summary>
	/// スワイプを監視する
	/// </summary>
	void observeGesture () {
		// Measured from the point where the last direction was recorded, not from the last frame,
		// so slow movement adds up until it passes threshold.
		Vector3 delta = Input.mousePosition - lastPosition;
		
		// スワイプしたか
		bool isGesture = false;
		
		
		// 左右
		// 移動量が十分か
		if (Mathf.Abs(delta.x) > threshold) {
			Direction direction = delta.x > 0f ? Direction.right : Direction.left; 
			
			// 直前と違う方向か
			if (0 == gestures.Count || gestures.Last() != direction) {
				gestures.Add(direction);
				lastPosition = Input.mousePosition;
				isGesture = true;
			}
		}
		
		
		// 上下
		// 左右でないかつ移動量が十分か
		if (! isGesture
		    && Mathf.Abs(delta.y) > threshold) {
			Direction direction = delta.y > 0f ? Direction.up : Direction.down; 
			
			// 直前と違う方向か
			if (0 == gestures.Count || gestures.Last() != direction) {
				gestures.Add(direction);
				lastPosition = Input.mousePosition;
			}
		}

	}
	
	
	/// <summary>
	/// ジェスチャーを処理する
	/// </summary>
	void notifyGesture () {
		if (1 == gestures.Count) {
			// For example, a sequence of just right raises swipeEvt(right) and also calls the
			// listeners registered for right.
			_swipeEvt(gestures[0]);
		}

		// Handlers iterate over a copy, so they can add or remove listeners while this loop runs.
		var listListeners = new List<Pair<Direction[], System.Action>>(listGestureListener);
		var _gestures = gestures.ToArray();

		foreach (var pair in listListeners.Where(o => sameGesture(o.first, _gestures))) {
			pair.second();
		}
	}


	/// <summary>
	/// ジェスチャーが同じか
	/// </summary>
	/// <returns><c>true</c>, if gesture was equaled, <c>false</c> otherwise.</returns>
	/// <param name="a">ジェスチャー</param>
	/// <param name="b">比較するジェスチャー</param>
	bool sameGesture (Direction[] a, Direction[] b) {
		// 同じものなら
		if (a == b) {
			// Identical references, including two nulls, count as the same gesture.
			return true;
		}
		if (null == a || null == b) {
			return false;
		}

		int length_a = a.Length;
		int length_b = b.Length;

		// ジェスチャーの長さが違うなら
		if (length_a != length_b) {
			return false;
		}

		// ジェスチャー毎
		for (int i = 0; i < length_a; i++) {
			// ジェスチャーが違うなら
			if (a[i] != b[i]) {
				return false;
			}
		}

		return true;
	}
}
