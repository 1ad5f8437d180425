/*
 * Drags the camera along z with the pointer, clamped by SetPos, and overlays a timed random shake
 * in LateUpdate. The shake offset is removed at the start of each LateUpdate before a new one is
 * applied, so the dragged base position does not drift.
 */
using UnityEngine;

/// <summary>
/// バトルカメラ.
/// 画面のドラッグでカメラを奥行(Z)方向に動かす. 移動範囲は MoveMinZ～MoveMaxZ.
/// </summary>
public class SwipeCamera : MonoBehaviour
{
	public Camera ForegroundRenderCamera = null;	// 前景描画用カメラ(画角をメインカメラに合わせる)
	public float MoveMinZ = -100f;					// 移動範囲(手前)
	public float MoveMaxZ = 0f;						// 移動範囲(奥)
	public float DragSpeed = 0.05f;					// 1ピクセルあたりの移動量

	private bool _isEnabled = true;
	private bool _isTouching = false;
	private Vector3 _touchPos;
	private SwipeBossBase.CameraShakeParamData _shake = null;	// 揺れのリクエスト
	private float _shakeElapsed = 0f;
	private bool _isShakePaused = false;
	private Vector3 _shakeOffset = Vector3.zero;				// 今のフレームで揺らした分

	// ドラッグ操作の有効/無効.
	public void SetEnabled(bool isEnabled)
	{
		_isEnabled = isEnabled;
		if (!isEnabled)
		{
			ForceTouchEnd();
		}
	}

	// カメラの基準位置.
	public Vector3 GetBasePos()
	{
		return transform.position;
	}

	// カメラの基準位置を移動範囲内で設定する.
	public void SetPos(Vector3 pos)
	{
		pos.z = Mathf.Clamp(pos.z, MoveMinZ, MoveMaxZ);
		transform.position = pos;
	}

	// ドラッグ中の操作を打ち切る.
	public void ForceTouchEnd()
	{
		_isTouching = false;
	}

	// 画面を揺らす (DelayTime 後に ShakeTime の間、横 ShakeWidth・縦 ShakeHeight の幅で).
	public void Shake(SwipeBossBase.CameraShakeParamData param)
	{
		_shake = param;
		_shakeElapsed = 0f;
	}

	// 揺れの一時停止 (ポーズ中).
	public void PauseShake(bool isPause)
	{
		_isShakePaused = isPause;
	}

	// 揺れは基準位置からのずれとして毎フレーム付け直す.
	void LateUpdate()
	{
		transform.position -= _shakeOffset;
		_shakeOffset = Vector3.zero;
		if (_shake == null || _isShakePaused)
		{
			return;
		}

		_shakeElapsed += Time.deltaTime;
		// Example: DelayTime 0.5 and ShakeTime 1 shake the camera from 0.5 s to 1.5 s after Shake.
		// Pausing freezes the elapsed time and leaves the camera at its base.
		float time = _shakeElapsed - _shake.DelayTime;
		if (time >= _shake.ShakeTime)
		{
			_shake = null;
			return;
		}
		if (time >= 0f)
		{
			_shakeOffset = new Vector3(Random.Range(-1f, 1f) * _shake.ShakeWidth, Random.Range(-1f, 1f) * _shake.ShakeHeight, 0f);
			transform.position += _shakeOffset;
		}
	}

	// 更新.
	void Update()
	{
		if (!_isEnabled || !Input.GetMouseButton(0))
		{
			_isTouching = false;
			return;
		}

		Vector3 touchPos = Input.mousePosition;
		if (_isTouching)
		{
			// 上へのドラッグで手前へ、下へのドラッグで奥へ.
			Vector3 pos = GetBasePos();
			// Example: a 100 pixel upward drag at 0.05 moves z by -5 before clamping.
			pos.z -= (touchPos.y - _touchPos.y) * DragSpeed;
			SetPos(pos);
		}
		// The first pressed frame only records the touch, so the camera does not jump.
		_touchPos = touchPos;
		_isTouching = true;
	}
}
