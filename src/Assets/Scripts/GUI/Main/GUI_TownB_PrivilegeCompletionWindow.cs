/*
 * Shows one of two result areas, a privilege area or an invitation area holding the invited
 * friend's info, and runs a stored callback when it is closed. Each show call hides the area shown
 * before, activates this object and the new area, and replaces the stored callback. hide
 * deactivates this object and then invokes that callback.
 */
using UnityEngine;

using System;

using Share;

public partial class GUI_TownB_PrivilegeCompletionWindow : MonoBehaviour
{
	[SerializeField] private UIButton m_CloseButton;
	[SerializeField] private UIButton m_CloseButton2;
	[SerializeField] private UIButton m_CheckVillageButton;
	[SerializeField] private GameObject m_PrivilegeArea;
	[SerializeField] private GameObject m_InvitationArea;
	[SerializeField] private GUI_TownB_FriendInfoSimple m_FriendInfoForInvitation;
	[SerializeField] private Transform m_InvitationFriendInfoParent;

	private GameObject m_ShowingWindow;
	private Action m_OnCloseCallback;

	private void Awake()
	{
		this.observeEvt();
	}

	public void showPrivilegeWindow(Action onCloseCallback)
	{
		//非表示処理
		if (m_ShowingWindow != null)
		{
			m_ShowingWindow.SetActive(false);
		}

		this.gameObject.SetActive(true);
		m_PrivilegeArea.SetActive(true);

		m_OnCloseCallback = onCloseCallback;

		m_ShowingWindow = m_PrivilegeArea;
	}

	public void showInvitationWindow(FriendData data, Action onCloseCallback)
	{
		//非表示処理
		if (m_ShowingWindow != null)
		{
			m_ShowingWindow.SetActive(false);
		}

		this.gameObject.SetActive(true);
		m_InvitationArea.SetActive(true);


		m_OnCloseCallback = onCloseCallback;

		// Reuses a friend info view already under the parent; the prefab is instantiated only the
		// first time, so later invitations update the same view.
		var infoUI = m_InvitationFriendInfoParent.GetComponentInChildren<GUI_TownB_FriendInfoSimple>();
		if (infoUI == null)
		{
			var infoUIObj = NGUITools.AddChild(
				m_InvitationFriendInfoParent.gameObject,
				m_FriendInfoForInvitation.gameObject);
			infoUI = infoUIObj.GetComponent<GUI_TownB_FriendInfoSimple>();

			infoUI.SpriteDepth = 2;
			infoUI.CharacterView.collider.enabled = false;
		}
		infoUI.SetFriendData(data);
		// The character collider is disabled again after every data update, not only when the view
		// is created.
		infoUI.CharacterView.collider.enabled = false;

		m_ShowingWindow = m_InvitationArea;
	}

	private void observeEvt()
	{
		UIEventListener.Get(m_CloseButton.gameObject).onClick += this.HandleonClick;

		UIEventListener.Get(m_CloseButton2.gameObject).onClick += this.onClick;

		// Sends the close game action before hiding, whereas the two close buttons only hide.
		UIEventListener.Get(m_CheckVillageButton.gameObject).onClick += (go) =>
		{
			ShareAction.Instance.GameAction(ACTION.CLOSE);
			this.hide();
		};
	}

	private void hide()
	{
		//引っ込める処理
		this.gameObject.SetActive(false);

		if (m_OnCloseCallback == null)
		{
			return;
		}

		m_OnCloseCallback();
	}

	private void HandleonClick(GameObject go)
	{
		this.hide();
	}
    private void onClick(GameObject go)
    {
        this.hide();
    }
}
