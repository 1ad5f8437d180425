/*
 * Lets the player submit a campaign code and a friend invitation code, sends each to the server
 * and lays out the two input areas according to two flags. Start wires a submit handler on each
 * input. Each handler marks communication busy, calls the server, and in the callback either
 * reports an error through the shared alert window or shows a result window. Closing the result
 * window refreshes the input, then refresh decides which areas are active and restores or centres
 * their anchors. Error texts come from a table that getCodeErrorStr loads lazily and OnDisable
 * drops.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Share;

/// <summary>
/// 特典ヘッダ
/// </summary>
public class GUI_TownB_Privilege : GUI_TownB_Contents
{
	/// <summary>
	/// Holds the relative and absolute parts of a widget's four anchors, so a layout can be kept in
	/// the inspector and written back by setAnchors.
	/// </summary>
	[System.Serializable]
	private class Anchors
	{
		[System.Serializable]
		public class AnchorValue
		{
			public float relative;
			public int absolute;

			public void set(UIRect.AnchorPoint v)
			{
				this.relative = v.relative;
				this.absolute = v.absolute;
			}
		}

		public AnchorValue left;
		public AnchorValue right;
		public AnchorValue bottom;
		public AnchorValue top;

		public void set(UIWidget widget)
		{
			this.left.set(widget.leftAnchor);
			this.right.set(widget.rightAnchor);
			this.bottom.set(widget.bottomAnchor);
			this.top.set(widget.topAnchor);
		}
	}

	[SerializeField] private GUI_TownB_InputCode m_DraftInputCode;
	[SerializeField] private GUI_TownB_InputCode m_InvitationInputCode;
	[SerializeField] private GUI_TownB_PrivilegeCompletionWindow m_CompletionWindow;

	[SerializeField] private bool m_DraftFlag = true;
	[SerializeField] private bool m_InvitationFlag = true;
	[SerializeField] private Anchors m_DraftAreaDefaultAnchors;
	[SerializeField] private Anchors m_InvitationAreaDefaultAnchors;

	/// <summary>
	/// Set true only after an invitation succeeds and its completion window is closed. Nothing here
	/// resets it, so from then on refresh hides the invitation area and centres the draft area.
	/// </summary>
	private bool m_InvitationCodeRegisted = false;

	// 特典UIの設定 (サーバーの設定ブロック)
	public RS.GenericSetting privilegeInfo;

	/// <summary>
	/// Maps error codes to messages, keyed by the numeric code as a decimal string; null until
	/// getCodeErrorStr first needs it, and cleared again on disable.
	/// </summary>
	private Dictionary<string, string> m_CodeErrorTable;

	public bool draftFlag
	{
		get { return m_DraftFlag; }
		set { m_DraftFlag = value; }
	}

	public bool invitationFlag
	{
		get { return m_InvitationFlag; }
		set { m_InvitationFlag = value; }
	}

	private void Start()
	{
		this.observeEvt();
	}

	private void OnEnable()
	{
		refresh();
	}

	private void OnDisable()
	{
		m_CodeErrorTable = null;
	}

	private void observeEvt()
	{
		var windowManagere = GUI_TownB_AlertWindowEx.Instance.contents;
		var mainAlert = windowManagere.alertBasic;

		m_DraftInputCode.onSubmit += (code) =>
		{
			// The busy flag is set before the request and cleared first thing in the callback,
			// before any alert appears.
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;

			var shareItemDB = ShareItemDB.Instance;
			shareItemDB.CampaignCodeAsync(code, (tempItemInfo, fcode, ecode) =>
			{
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

				mainAlert.thisWindow.panelDepth = 651;

				// Server-level errors are checked before the code result, and the code value is
				// still passed to the common error alert as an int.
				if (ecode != SERVER_CODE.OK)
				{
					mainAlert.showServerCommonError((int)fcode, ecode);
					return;
				}

				if (fcode != SERVER_FRIEND_CODE.OK)
				{
					mainAlert.show("入力エラー", this.getCodeErrorStr(fcode));
					return;
				}

				var getItemWindow = GUI_TownB_AlertWindowEx.Instance.contents.alertLoginBonusItem;
				getItemWindow.thisWindow.panelDepth = 651;
				getItemWindow.show(
					RECEIVED_ITEM_VIEW_TYPE.CAMPAIGN,
					"送信完了",
					tempItemInfo,
					() =>
					{
						m_DraftInputCode.refresh();
						this.refresh();
					});
			});
		};

		m_InvitationInputCode.onSubmit += (code) =>
		{
			var fnum = System.Convert.ToInt32(code);

			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
			var shareFriendDB = ShareFriendDB.Instance;
			shareFriendDB.InviteinvaitAsync(fnum, (friendData, fcode, ecode) =>
			{
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

				mainAlert.thisWindow.panelDepth = 651;

				if (ecode != SERVER_CODE.OK)
				{
					mainAlert.showServerCommonError((int)fcode, ecode);
					return;
				}

				if (fcode != SERVER_FRIEND_CODE.OK)
				{
					mainAlert.show("入力エラー", this.getCodeErrorStr(fcode));
					return;
				}

				m_CompletionWindow.showInvitationWindow(
					friendData,
					() =>
					{
						// Recorded only when the completion window closes, so the refresh that
						// follows hides the invitation area.
						m_InvitationCodeRegisted = true;

						m_InvitationInputCode.refresh();
						this.refresh();
					});
			});
		};
	}

	private void refresh()
	{
		var draftArea = m_DraftInputCode.GetComponent<UIWidget>();
		var invitationArea = m_InvitationInputCode.GetComponent<UIWidget>();

		// With both flags on, an unused invitation area is shown and both areas get their saved
		// default anchors; after registration only the draft area stays, centred. With both flags
		// off no branch runs, and the areas keep their current active state.
		if (m_DraftFlag && m_InvitationFlag)
		{
			m_DraftInputCode.gameObject.SetActive(true);
			m_InvitationInputCode.gameObject.SetActive(!m_InvitationCodeRegisted);

			if (m_InvitationCodeRegisted)
			{
				this.setHorizontalCenterAnchors(draftArea);
			}
			else
			{
				this.setAnchors(draftArea, m_DraftAreaDefaultAnchors);
				this.setAnchors(invitationArea, m_InvitationAreaDefaultAnchors);
			}
		}
		else if (m_DraftFlag)
		{
			m_DraftInputCode.gameObject.SetActive(true);
			m_InvitationInputCode.gameObject.SetActive(false);
			this.setHorizontalCenterAnchors(draftArea);
		}
		else if (m_InvitationFlag)
		{
			m_DraftInputCode.gameObject.SetActive(false);
			m_InvitationInputCode.gameObject.SetActive(true);
			this.setHorizontalCenterAnchors(invitationArea);
		}
	}

	private void setAnchors(UIWidget widget, Anchors anchors)
	{
		widget.leftAnchor.relative = anchors.left.relative;
		widget.leftAnchor.absolute = anchors.left.absolute;

		widget.rightAnchor.relative = anchors.right.relative;
		widget.rightAnchor.absolute = anchors.right.absolute;

		widget.bottomAnchor.relative = anchors.bottom.relative;
		widget.bottomAnchor.absolute = anchors.bottom.absolute;

		widget.topAnchor.relative = anchors.top.relative;
		widget.topAnchor.absolute = anchors.top.absolute;
	}

	/// <summary>
	/// Only the left and right anchors change. Both are pinned to the horizontal middle with
	/// offsets of half the width, so the widget keeps its width and is centred; width 400 gives
	/// -200 and 200.
	/// </summary>
	private void setHorizontalCenterAnchors(UIWidget widget)
	{
		widget.leftAnchor.relative = 0.5f;
		widget.leftAnchor.absolute = -(widget.width / 2);

		widget.rightAnchor.relative = 0.5f;
		widget.rightAnchor.absolute = (widget.width / 2);
	}

	public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel parent)
	{
		var thisWidget = this.GetComponent<UIWidget>();

		thisWidget.leftAnchor.target = parent.transform;
		thisWidget.rightAnchor.target = parent.transform;

		thisWidget.topAnchor.target = layout.headerTransform;
	}

	/// <summary>
	/// A null load result is kept as null, so the next call tries loading again. The enum is
	/// printed as its int value, so a code of 12 looks up key "12". A failed load or an unknown key
	/// returns the generic retry message.
	/// </summary>
	public string getCodeErrorStr(SERVER_FRIEND_CODE code)
	{
		if (m_CodeErrorTable == null)
		{
			m_CodeErrorTable = ShareUtils.GenDicFromSimpleTabSpliteTextMultiLines("Information/CampaignCodeErrorHash");
			if (m_CodeErrorTable == null)
			{
				return "受付できませんでした。\n再確認して入力しなおしてください。";
			}
		}

		string value;
		if (m_CodeErrorTable.TryGetValue(((int)code).ToString(), out value))
		{
			return value;
		}

		return "受付できませんでした。\n再確認して入力しなおしてください。";
	}
}
