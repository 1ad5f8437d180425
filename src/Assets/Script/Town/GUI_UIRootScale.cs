using UnityEngine;

/// <summary>
/// UIRootの拡大率の基準（画面の横幅）を保存しておくコンポーネント
/// </summary>
public class GUI_UIRootScale : MonoBehaviour {

	/// <summary>基準の横幅</summary>
	public int manualWidth = 640;
}
