/*
 * Runs a loading overlay in two layouts: showBasic shows a blinking note, and showProgress shows a
 * title with a counted progress bar that updateProgress advances. Both start with show, which
 * places the note area and fades the top panel in. Both end with hide, which blocks user actions,
 * fades out and calls onHide to restore actions, clear the one-shot options and deactivate every
 * part. Tips, when given, rotate on a timer and also advance when the dimmed background is tapped.
 */
using UnityEngine;

public partial class GUI_LoadB : MonoBehaviour
{
    [SerializeField] private UIPanel m_top;
	[SerializeField] private GUI_LoadB_ChangeText m_note;
	[SerializeField] private GUI_LoadB_ChangeText m_tips;
	[SerializeField] private GUI_LoadB_ChangeText m_count;
	[SerializeField] private UIProgressBar m_progressBar;
	[SerializeField] private GameObject m_bgNoteParts;
	[SerializeField] private GameObject m_updateInfo;
	[SerializeField] private UISprite m_EventReceiver;
	[SerializeField] private GameObject m_basicParts;
	[SerializeField] private GameObject m_progressParts;
	[SerializeField] private UILabel m_labelCount;
	
	private int m_basePriority;
	private int m_defBasePriority;
	/// <summary>
	/// Denominator for updateProgress: with 120, a current of 30 sets the bar to 0.25 and the label
	/// to "30 / 120".
	/// </summary>
	private int m_progressTotal;
	private Transform m_target;
	private Vector3 m_basePosition;
	private Vector3 m_updateInfoBasePosition;
	private Vector3 m_noteBasePosition;
	private bool m_isDisableUserAction;
	
	[SerializeField] private float m_tipsTopPositionY = 35.0f;
	
	// 表示 / 非表示オプション
	private bool m_isVisibleNote = true;
	
	// LoadGUI 用のBasePriority値。
	// 最前面に表示させたい時に使用して下さい。
	public int basePriority
	{
		get{ return m_basePriority; }
		set
		{
			m_basePriority = value;
			m_top.basePriority = m_basePriority;
		}
	}
	
	// 暗くしている半透明色
	public Color halfColor
	{
		get{ return m_EventReceiver.color; }
		set{ m_EventReceiver.color = value;	}
	}
	
	// このスクリプト用のAwake()
	void Awake()
	{
		m_target = m_progressParts.transform;
		m_basePosition = m_target.localPosition;
		// The note and update info positions are captured only when the background note parts
		// exist, which matches the check in show.
		if( m_bgNoteParts != null )
		{
			m_updateInfoBasePosition = m_updateInfo.transform.localPosition;
			m_noteBasePosition = m_note.transform.localPosition;
		}
		
		// イベント登録
		observeEvt();
	}
	
	// GameObjectが非表示になった時の処理
	void OnDisable()
	{
		reset();
	}
	
	public void DisableUserAction()
	{
		m_isDisableUserAction = true;
	}

    public void SetVisibleNote( bool isVisible )
    {
        m_isVisibleNote = isVisible;
    }
	
	// 基本的なロード画面を表示する
	// note = 指定のメッセージを点滅表示する
	public void showBasic(string title, string[] note, string[] tip = null)
	{
		// レイヤでキャッチした時用
		show();
		m_basicParts.gameObject.SetActive( true );
		// Note 表示
		m_note.show(title, note, false);

		// Tips 表示
		showTips( tip );
	}
	
	// 基本的なロード画面を非表示にする
	public void hideBasic()
	{
		hide();
	}
	
	// ロード画面をプログレスバー付きで表示する
	// title	= 指定のメッセージを固定表示する
	// note		= 指定のメッセージを点滅表示する
	// maxNumber	= 最大数
	public void showProgress(string title, string[] note, int maxNumber, string[] tip = null)
	{	
		// レイヤでキャッチした時用
		show();
		m_progressParts.gameObject.SetActive( true );
		// Title 表示
		m_count.show(title, note, false);
		// プログレス最大数指定
		m_progressTotal = maxNumber;
		// 0 からの表示
		updateProgress(0);

		// Without tips the progress parts return to their starting position; with tips they move
		// to m_tipsTopPositionY, keeping x and z, to leave room.
		if( tip == null || tip.Length == 0 )
		{
			m_target.localPosition = m_basePosition;
		}
		else
		{
			showTips( tip );
			Vector3 pos = m_target.localPosition;
			m_target.localPosition = new Vector3( pos.x, m_tipsTopPositionY, pos.z );
		}
	}
	
	// ロード画面非表示
	public void hideProgress()
	{
		hide();
	}
	
	// プログレスバー更新
	public void updateProgress(int current)
	{
		// 100%基準にしたプログレス値を設定
		m_progressBar.value = (float)current / (float)m_progressTotal;

		// 現在の値表示
		// ex. (現在の値 / 最大値)
		m_labelCount.text = current +" / "+ m_progressTotal;
	}

	// 内部処理系

	// イベント登録
	void observeEvt()
	{
		UIEventListener.Get( m_EventReceiver.gameObject ).onClick +=
			(gameObject) =>
		{
			// Tips が表示されていたら。
			if( m_tips.gameObject.activeSelf )
			{
				// Tips の表示ワードを切り替える
				m_tips.showNextText();
			}
		};
	}

	// 共通表示系
	void show()
	{
        // Positions are restored before the optional 50-unit drop, so repeated shows never move
        // the labels down more than once.
        if( m_bgNoteParts != null )
        {
			m_bgNoteParts.SetActive( m_isVisibleNote );
			m_updateInfo.transform.localPosition = m_updateInfoBasePosition;
			m_note.transform.localPosition = m_noteBasePosition;
			if( m_isVisibleNote == false )
			{
				Vector3 pos = m_updateInfo.transform.localPosition;
				pos.y -= 50.0f;
				m_updateInfo.transform.localPosition = pos;
					
				pos = m_note.transform.localPosition;
				pos.y -= 50.0f;
				m_note.transform.localPosition = pos;
			}
		}
		m_EventReceiver.gameObject.SetActive( true );
		iTween.ValueTo
		(
			this.gameObject,
			iTween.Hash
			(
				"from", 0.0f,
				"to", 1.0f,
				"time", 0.5f,
				"onupdate", "onUpdateFade"
			)
		);
	}

	// 共通非表示系
	void hide()
	{
		// User actions stay blocked during the 0.5-second fade out, and onHide decides whether to
		// restore them.
		GUI_UserActionEventSetting.SetUseAction(false);

		iTween.ValueTo
		(
			gameObject,
			iTween.Hash
			(
				"from", 1.0f,
				"to", 0.0f,
				"time", 0.5f,
				"onupdate", "onUpdateFade",
				"oncomplete", "onHide"
			)
		);
	}
	
	void onUpdateFade(float alpha)
	{
		m_top.alpha = alpha;
	}
	
	// 非表示になったらした時。（実質Reset）
	void onHide()
	{
		// DisableUserAction keeps actions blocked after this one hide; the flag is then cleared so
		// later hides restore them.
		if( m_isDisableUserAction == false )
		{
			GUI_UserActionEventSetting.SetUseAction(true);
		}
		m_isDisableUserAction = false;
		// Note visibility returns to true, so SetVisibleNote must be called before each show it
		// should affect.
		m_isVisibleNote = true;
		reset();
		m_EventReceiver.gameObject.SetActive(false);
		m_basicParts.gameObject.SetActive( false );
		m_progressParts.gameObject.SetActive( false );
		m_tips.gameObject.SetActive( false );
	}

	/// <summary>
	/// Also runs from OnDisable, so depth and progress position revert even when the object is
	/// turned off without a hide.
	/// </summary>
	void reset()
	{
		// 深さを初期値に戻す
		basePriority = m_defBasePriority;
		// ポジションを最初のポジションに戻す
		m_target.localPosition = m_basePosition;
	}

	// Tips
	void showTips(string[] Tips)
	{
		// Tips 無かったら表示しない。
		if( Tips == null || Tips.Length == 0 )
			return;
		m_tips.gameObject.SetActive( true );
		m_tips.show( string.Empty, Tips, true );
	}
}
