using UnityEngine;
public class GUI_Title_Properties : MonoBehaviour
{
	#region serialize
	[SerializeField]GameObject	mNoticeObject;			//!< お知らせの周知に使用するオブジェクト
	[SerializeField]string		mNoticeFunctionName;	//!< お知らせの周知に使用する関数名

	//UIButtonGJKill 参考
	[SerializeField]GameObject	mRootObject;			//!< スクリーンタップで画面非表示にするルートのオブジェクト
	#endregion

	public bool bStarted;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// スクリーンをタップして任意の関数を実を呼び出す
	/// @param	go	タップしたオブジェクト
	/// </summary>
	void OnScreenTap( GameObject go )
	{
		// Taps are ignored until bStarted is set, so the screen cannot be dismissed before it has
		// started.
		if( !bStarted ) return;

		// The tapped object's collider is turned off first, so later taps cannot hide the root
		// again or resend the notice.
		go.collider.enabled = false;

		//ルートオブジェクトを非表示にする
		mRootObject.SetActive( false );

		//タップした時の挙動
		if( mNoticeObject != null && mNoticeFunctionName != string.Empty ) mNoticeObject.SendMessage( mNoticeFunctionName, SendMessageOptions.DontRequireReceiver );
	}
}
