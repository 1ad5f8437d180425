using UnityEngine;

/// <summary>
/// タウンB フルスクリーンコンテンツ
/// </summary>
public class GUI_TownB_FullScreenContent : MonoBehaviour {
	/// <summary>
	/// Html表示用
	/// </summary>
	[SerializeField]
	private GameObject mHtmlView;

	/// <summary>
	/// Web View
	/// </summary>
	[SerializeField]
	private GameObject mWebView;
}
