/*
 * Copies text to the Android clipboard through Unity's Java bridge: it gets the current activity
 * and, on that activity's UI thread, puts a plain-text ClipData labelled simple text into the
 * clipboard service.
 */
using UnityEngine;

public class ClipBoard {
	#region メソッド
	//*========================================
	// クリップボードにコピー
	//*========================================
	public static void Copy(string strText)
	{
		string str = strText;
		AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentactivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		// The lambda runs on the UI thread, so Copy can return before the clipboard changes.
		currentactivity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
			AndroidJavaObject clipBoardManager = currentactivity.Call<AndroidJavaObject>("getSystemService", "clipboard");
			
			AndroidJavaClass clipData = new AndroidJavaClass ("android.content.ClipData");
			AndroidJavaObject textData = clipData.CallStatic<AndroidJavaObject> ("newPlainText", "simple text", str);
			
			clipBoardManager.Call("setPrimaryClip", textData);
		}));
	}
	#endregion
}
