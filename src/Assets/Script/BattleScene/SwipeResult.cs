/// <summary>
/// スワイプ(タッチ)判定の結果
/// </summary>
public enum SwipeResult
{
	NONE = 0,		// 何もしない
	IGNORE_HOLD,	// パーツをタッチ中(長押しを無視)
	GESTURE,		// 短いタッチを離した
	CAMERA_SWIPE,	// カメラのドラッグ
	DRAG,			// 長押しからのドラッグ
	HOLD,			// 長押し
}
