/*
 * Shows an NGUI battle-result window with the helper who assisted and the friend points involved,
 * offering either accept/cancel buttons or a single button depending on the window type. Assigning
 * type rebuilds the layout, and OnValidate re-applies it in the editor. Show fills in content but
 * leaves the layout alone, so type should be set first. Each click handler runs a delegate list
 * held by the GUI_BattleB_Properties singleton, then sends OK or CANCEL to ShareAction.
 */
using UnityEngine;

public class GUI_BattleB_RegisterFriendWindow : GUI_BattleB_BaseWindow
{
	public enum FRIEDN_POINT_WINDOW_TYPE
	{
		REGISTER,
		REGISTERED,
	}
	[SerializeField]
	private UIPanel				m_MainPanel;
	[SerializeField]
	private UIButton			m_Non_Register;
	[SerializeField]
	private UIButton			m_Register_Accept;
	[SerializeField]
	private UIButton			m_Register_Cancel;
	[SerializeField]
	private FRIEDN_POINT_WINDOW_TYPE	m_WindowType;
	[SerializeField]
	private GUI_TownB_FriendInfoSimple	m_FriendInfoSimple;
	[SerializeField]
	private UIWidget			m_Window;
	[SerializeField]
	private UILabel				m_TextTitle;
	[SerializeField]
	private UILabel				m_TextFriendPoint;


	public FRIEDN_POINT_WINDOW_TYPE type
	{
		get	{ return m_WindowType; }
		// The setter applies the layout at once, so assigning the same value again still refreshes
		// the widgets.
		set	{ m_WindowType = value;	ChangeWindowType();	}
	}


	public void Show( Share.HelperTroopsData a_Helper, int a_nGetFriendPoint )
	{
		m_MainPanel.gameObject.SetActive( true );
		gameObject.SetActive( true );
		
		m_FriendInfoSimple.SetHelperData( a_Helper );
		m_FriendInfoSimple.CharacterView.removeButtionComponent();

		// Placeholder 0 takes CommonData.GetFriendPointFromHelper and placeholder 1 takes the
		// argument. "#,###0" renders 12345 as "12,345" and 0 as "0". The bracketed hex codes are
		// NGUI colour tags, each closed by [-].
		m_TextFriendPoint.text = string.Format( "[504020]フレンドポイント [0066FF]{0:#,###0}[-]を獲得しました！\n現在のフレンドポイント [0066FF]{1:#,###0}[-][-]", CommonData.GetFriendPointFromHelper, a_nGetFriendPoint );
	}


	public void Hide()
	{
		// Only this object is deactivated; m_MainPanel keeps the active state that Show gave it.
		gameObject.SetActive( false );
	}
	
	
	
	public void OnClickOKButton()
	{
		// The shared delegates run before the game action is sent.
		EventDelegate.Execute( SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.AlertNExclusion_OK_Button );
		ShareAction.Instance.GameAction( Share.ACTION.OK, null );
	}
	
	
	public void OnClickRegisterAcceptButton()
	{
		EventDelegate.Execute( SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.FriendNConvertible_AcceptButton );
		ShareAction.Instance.GameAction( Share.ACTION.OK, null );
	}
	
	
	public void OnClickRegisterCancelButton()
	{
		EventDelegate.Execute( SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.FriendNConvertible_RefuseButton );
		ShareAction.Instance.GameAction( Share.ACTION.CANCEL, null );
	}
	
	
	private void ChangeWindowType()
	{
		// REGISTER uses the taller 660 layout with the helper's info and accept/cancel. REGISTERED
		// shrinks to 540, hides the info and leaves only m_Non_Register.
		if ( type == FRIEDN_POINT_WINDOW_TYPE.REGISTER )
		{
			m_Window.height = 660;
			m_TextTitle.text = "今回協力してくれたユーザー";
			m_FriendInfoSimple.gameObject.SetActive( true );
			m_Non_Register.gameObject.SetActive( false );
			m_Register_Accept.gameObject.SetActive( true );
			m_Register_Cancel.gameObject.SetActive( true );
		}
		if ( type == FRIEDN_POINT_WINDOW_TYPE.REGISTERED )
		{
			m_Window.height = 540;
			m_TextTitle.text = "今回協力してくれたフレンド";
			m_FriendInfoSimple.gameObject.SetActive( false );
			m_Non_Register.gameObject.SetActive( true );
			m_Register_Accept.gameObject.SetActive( false );
			m_Register_Cancel.gameObject.SetActive( false );
		}
	}
	
	
	void OnValidate()
	{
		ChangeWindowType();
	}
}
