/*
 * Each frame turns this object to face targetCamera, which Start sets to Camera.main when the
 * inspector leaves it empty.
 */
using UnityEngine;

public class CameraBillboard : MonoBehaviour {

	/// <summary>
	/// 再生カメラへの参照です。
	/// インスペクターからこのスクリプトが使用するカメラを指定してください。
	/// </summary>
	public Camera targetCamera;
	
	// カメラへの参照を取得
	void Start () {
		if (targetCamera == null) {
			targetCamera = Camera.main;
		}
	}
	
	// オブジェクトをカメラに向ける
	void Update () {
		transform.LookAt (targetCamera.transform.position);
	}
}
