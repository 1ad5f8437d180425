/*
 * Switches between a confirmation window, which has register and cancel buttons, and a check area,
 * and opens a registration page in the browser.
 */
using UnityEngine;


using Share;

public partial class GUI_TownB_DataMoveConfirm : MonoBehaviour
{
	[SerializeField]
	private UIButton m_RegistButton	= null;

	[SerializeField]
	private UIButton m_CancelButton	= null;

	[SerializeField]
	private UIButton m_DataMoveCheckButton	= null;

	[SerializeField]
	private UIButton m_CloseButton	= null;

	[SerializeField]
	private Transform m_ConfirmWindow	= null;

	[SerializeField]
	private Transform m_DataMoveCheckArea	= null;

	//連携ページURL
	[SerializeField]
	private string m_GuideURL;

	//連携ページを開いた
	private bool	m_OpendRegistGuideFlag = false;
	public bool IsOpendRegistGuideFlag
	{
		get { return m_OpendRegistGuideFlag; }
		set { m_OpendRegistGuideFlag = value; }
	}


	// Use this for initialization
	void Awake()
	{

		// Sets the first label under each button, inactive children included, so each button must
		// contain at least one UILabel.
		m_RegistButton.GetComponentsInChildren<UILabel>(true)[0].text = "登録する";
		m_CancelButton.GetComponentsInChildren<UILabel>(true)[0].text = "やめる";

		this.observeEvt();
	}

	/// <summary>
	/// Swaps the two views rather than only hiding: true shows the confirm window and close button
	/// and hides the check area, false does the reverse, so hide brings up the check area.
	/// </summary>
	public void show( bool flag=true )
	{

		m_ConfirmWindow.gameObject.SetActive( flag );
		m_CloseButton.gameObject.SetActive( flag );
		m_DataMoveCheckArea.gameObject.SetActive( !flag );
	}

	public void hide()
	{
		this.show( false );
	}


	private void observeEvt()
	{
		
		UIEventListener.Get( m_RegistButton.gameObject ).onClick += ( ( go ) =>
		{
			this.m_OpendRegistGuideFlag = true;

			string url = m_GuideURL;
			// Uses the online sign-up URL only when that service is enabled and the URL is
			// non-empty; otherwise it falls back to the inspector URL.
			if ( RexOnlineProc.IsEnabled() && string.IsNullOrEmpty( RexOnlineProc.m_SignUpURL ) == false )
			{
				url = RexOnlineProc.m_SignUpURL;
			}

			Application.OpenURL( url );
		} );

		UIEventListener.Get( m_DataMoveCheckButton.gameObject ).onClick += ( ( go ) =>
		{
			this.hide();
		} );
		

		//やめる
		UIEventListener.Get( m_CancelButton.gameObject ).onClick += ( ( go ) => 
		{
			this.hide();
		} );

		UIEventListener.Get( m_CloseButton.gameObject ).onClick += ( ( go ) =>
		{
			ShareAction.Instance.GameAction( ACTION.CLOSE );
			this.hide();
		} );
	
	}

}
