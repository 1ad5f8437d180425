/*
 * Fetches the message list from the server, shows it in a recycling scroll view, tracks which
 * messages were read and deletes messages on request. showInbox must run first: it fills
 * m_Messages and only then opens this content, whose Start or OnEnable calls refresh. readMsg
 * marks a message read locally and queues its id, and checkCloseAsync sends the queued ids to the
 * server when the content closes. deleteMsgAsync removes messages on the server and, once that
 * succeeds, from the local list and the read queue.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

using Share;

/// <summary>
/// 受信箱リスト
/// </summary>
public partial class GUI_TownB_Inbox : GUI_TownB_Contents
{

	[SerializeField]
	private kgRingScrollView m_Scroll;

	[SerializeField]
	private GUI_TownB_MsgBody m_MsgBody;

	[SerializeField]
	private UIButton m_AllDeleteButton;

	[SerializeField]
	private UIWidget m_ScrollPanelWidget;

	[SerializeField]
	private UILabel m_NoItemLabel;


	private List<MessageData> m_Messages;

	/// <summary>
	/// Holds ids of messages first read here, to be reported on close. Each id enters once, because
	/// readMsg adds it only when a message changes from unread to read.
	/// </summary>
	private List<int> m_ReadSendersMsgIds;

	//リストから開いた時は初回開く処理をスキップ
	private bool m_SkipFirstOnEnable = true;


	// 入出力
	public void showInbox()
	{
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;

		var shareMessageBox = ShareMessageBox.instance;
		shareMessageBox.GetMessageAsync( ( messageList, ecode ) =>
		{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

			if ( ecode != SERVER_CODE.OK )
			{
				GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alert.showServerCommonError( 0, ecode );
				return;
			}

			m_Messages = new List<MessageData>( messageList );

			controller.Open( GUIEnum.MainContents.Inbox );
		} );
	}

	private void Awake()
	{
		m_ReadSendersMsgIds = new List<int>();
		this.observeEvt();
	}

	// Use this for initialization
	void Start()
	{
		base.side.StoreInfo.show( true );
		this.refresh();
	}

	private void OnEnable()
	{
		// OnEnable runs before Start on first activation, and Start already refreshes, so the
		// first call is skipped to avoid doing the work twice.
		if ( m_SkipFirstOnEnable )
		{
			m_SkipFirstOnEnable = false;
			return;
		}

		base.side.StoreInfo.show( true );
		this.refresh();
	}

	void OnDisable()
	{
		side.hide();
	}

	/// <summary>
	/// When nothing was read it returns false without a server call and never invokes the callback.
	/// Otherwise it returns true and later calls the callback with true on success, or with false
	/// after showing an error.
	/// </summary>
	public override bool checkCloseAsync(Action<bool> callback)
	{
		var callback2 = callback;

		//Message管理
		if ( m_ReadSendersMsgIds.Count == 0 )
		{
			return false;
		}
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;

		var shareMessageBox = ShareMessageBox.instance;
		shareMessageBox.SetMessageReadAsync(m_ReadSendersMsgIds,(ecode2) =>
			{
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

				if (ecode2 != SERVER_CODE.OK)
				{
					GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
					alert.thisWindow.panelDepth = controller.panel.depth - 1;

					alert.showServerCommonError(0, ecode2);

					callback2(false);
					return;
				}

				callback2(true);
			});
		return true;
	}

	public void readMsg(int MsgID)
	{
		var messageID = MsgID;

		//リストから指定のメッセージを探す
		MessageData msg = m_Messages.FirstOrDefault(a => a.id == messageID);
		// Unknown ids are ignored.
		if (msg == null)
		{
			return;
		}

		//未読管理
		var isNew= false;
		if ( msg.IsRead== false )
		{
			isNew= true;
		}
		msg.IsRead= true;

		if ( isNew== true )
		{
			m_ReadSendersMsgIds.Add( messageID );
		}

		// Passes false so the scroll keeps its position while the read item is redrawn.
		refresh(false);
	}
	/// <summary>
	/// Local state changes only after the server reports success; on error the list and read queue
	/// stay as they were and an alert is shown. Ids missing from the local list are skipped.
	/// </summary>
	public void deleteMsgAsync(int[] deleteMessageIDs, Action OnDeleteCallback=null)
	{
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;

		var shareMessageBox = ShareMessageBox.instance;
		shareMessageBox.DeleteMessageAsync(deleteMessageIDs,(ecode) =>
			{
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

				if (ecode != SERVER_CODE.OK)
				{

					ShareAction.Instance.GameAction( ACTION.TAP );

					GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
					alert.thisWindow.panelDepth = controller.panel.depth - 1;

					alert.showServerCommonError(0, ecode);

					return;
				}

				//受信箱内のメッセージを削除
				foreach ( int delMessageID in deleteMessageIDs )
				{
					int messageID= delMessageID;
					var delMeg = m_Messages.FirstOrDefault( a => a.id == messageID );
					if ( delMeg == null )
					{
						continue;
					}

					//削除対象の既読記録を削除
					m_ReadSendersMsgIds.Remove( delMeg.id );

					//削除対象のメッセージを削除
					m_Messages.Remove( delMeg );
				}
                // 削除したら呼ぶ用コールバック
                if (OnDeleteCallback != null)
                {
                    OnDeleteCallback();
                }
                
                ShareAction.Instance.GameAction( ACTION.REMOVE );

				refresh();
			});
	}

	// ボタンの設定
	private void observeEvt()
	{
		// Called when the scroll rebinds its recycled widgets. Widget i shows message firstIndex +
		// i, so with firstIndex 7 the third widget shows message 9.
		m_Scroll.updateWidgetsEvt += (firstIndex, showingUIWidgets) =>
		{
			for( int i = 0 ; i < showingUIWidgets.Length ; i++ )
			{
				UIWidget elemUI = showingUIWidgets[ i ];
				int elementIndex = i + firstIndex;
			
				GUI_TownB_MsgItem msgItem = elemUI.GetComponentInChildren<GUI_TownB_MsgItem>();
				msgItem.set( this.m_Messages[ elementIndex ] );
			}
		};

		m_Scroll.onClickEvt += (i, w) => 
		{
			ShareAction.Instance.GameAction( ACTION.SELECT );

			//詳細情報表示
			m_MsgBody.show( this.m_Messages[ i ] );
		};

		UIEventListener.Get( m_AllDeleteButton.gameObject ).onClick += ( go ) =>
		{
			this.deleteAlreadyReadMsg();
		};
	}

	/// <summary>
	/// Shows either the list or the empty label, updates the count in the side info and sets the
	/// scroll count. By default it scrolls back to the top, then rebinds the visible widgets the
	/// same way the scroll event does.
	/// </summary>
	private void refresh( bool resetPos = true )
	{
		bool msgExist = m_Messages.Count > 0;
		m_ScrollPanelWidget.gameObject.SetActive( msgExist );
		m_NoItemLabel.gameObject.SetActive( msgExist == false );

		int data_num = m_Messages.Count;
		base.side.StoreInfo.set( "受信数", data_num, 60 );

		m_Scroll.count = m_Messages.Count;
		if ( resetPos )
		{
			m_Scroll.updatePosition( 0 );
		}

		//表示されているWidgetを検索して更新
		if ( msgExist == false )
		{
			return;
		}

		int firstIndex = 0;
		UISprite[] showingWidgets = null;
		m_Scroll.getAvailableWidget( out firstIndex, out showingWidgets );

		for ( int i = 0 ; i < showingWidgets.Length ; i++ )
		{
			UISprite elemUI = showingWidgets[ i ];
			int elementIndex = i + firstIndex;
			GUI_TownB_MsgItem msgItem = elemUI.GetComponentInChildren<GUI_TownB_MsgItem>();
			msgItem.set( this.m_Messages[ elementIndex ] );
		}
	}

	//既読メッセージを削除
	private void deleteAlreadyReadMsg()
	{
		//削除する対象を抽出
		List<int> delTargetList = new List<int>();

		// Collects only messages already marked read; if there are none, a plain alert is shown
		// instead of the confirmation.
		foreach ( MessageData msg in m_Messages )
		{
			if ( msg.IsRead )
			{
				delTargetList.Add( msg.id );
			}
		}

		GUI_TownB_AlertConfirmBasic alert1 = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBasic;
		alert1.thisWindow.panelDepth = 650;
		alert1.cancelbuttonColor = GUIEnum.ButtonColor.deepRed;
		alert1.closeOnly = false;

		string title = "削除の確認";
		if ( delTargetList.Count > 0 )
		{
			string text = delTargetList.Count + "件の確認済みメッセージをまとめて削除します。\r\n\t削除したメッセージは元に戻せませんが\r\n\t本当によろしいですか？";

			
			alert1.show(
				title,
				text,
				"削除する",
				"やめる",
				() =>
				{
					//サーバーに削除依頼
					deleteMsgAsync( delTargetList.ToArray() );

					// This runs right after the request is sent; the list shrinks only in the
					// deleteMsgAsync callback, which calls refresh again.
					refresh();
				},
				null);
		}
		else
		{
			string text = "削除出来る確認済みのメッセージはありません。";

			GUI_TownB_AlertWindowEx.Instance.contents.alertBasic.show(
				title,
				text,
				null );
		}
	}

	public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel parent)
	{
		m_ScrollPanelWidget.topAnchor.target= layout.middleTransform;
		m_ScrollPanelWidget.rightAnchor.target= layout.middleTransform;
		m_ScrollPanelWidget.bottomAnchor.target= layout.middleTransform;
		m_ScrollPanelWidget.leftAnchor.target= layout.middleTransform;

		m_NoItemLabel.rightAnchor.target= layout.middleTransform;
		m_NoItemLabel.bottomAnchor.target= layout.middleTransform;
		m_NoItemLabel.leftAnchor.target= layout.middleTransform;

		var allDeleteButton_widget = m_AllDeleteButton.GetComponent<UIWidget>();
		allDeleteButton_widget.rightAnchor.target= layout.footerTransform;
		allDeleteButton_widget.bottomAnchor.target= layout.footerTransform;
		allDeleteButton_widget.leftAnchor.target= layout.footerTransform;
	}

	public void showOtherWindowBefore()
	{
		m_MsgBody.showOtherWindowBefore();
	}

	public void closeOtherWindowAfter()
	{
		m_MsgBody.closeOtherWindowAfter();
	}
}
