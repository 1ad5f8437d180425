/*
 * A friend list row that adds delete and approval buttons and a long press on the character view
 * to the base row. The owner supplies a callback for each action through the setters. The handlers
 * registered in Awake invoke a callback only when it is set, so an unset action does nothing.
 * Setting ViewType shows the approval button only for APPROVAL.
 */
using Share;
using System;
using UnityEngine;

public class GUI_TownB_FriendInfoView : GUI_TownB_FriendInfoViewBase
{
	[SerializeField]
	private UIButton yDeleteButton;

	[SerializeField]
	private UIButton yApprovalButton;

	private Action mOnLongPressView;

	private Action mOnDeleteAction;

	private Action mOnApprovalAction;

	public GUI_TownB_FriendInfoView.FrinedInfoViewType ViewType
	{
		set
		{
			// Any value other than APPROVAL hides the approval button. There is no getter.
			this.yApprovalButton.gameObject.SetActive(value == GUI_TownB_FriendInfoView.FrinedInfoViewType.APPROVAL);
		}
	}

	public void setOnLongPressView(Action onClick)
	{
		this.mOnLongPressView = onClick;
	}

	public void setOnDelete(Action action)
	{
		this.mOnDeleteAction = action;
	}

	public void setOnApproval(Action action)
	{
		this.mOnApprovalAction = action;
	}

	private void Awake()
	{
		this.observeEvt();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void observeEvt()
	{
		GUI_TownB_FriendInfoView s = this;
		// The ShareAction instance is captured once in Awake and reused by the long-press handler.
		ShareAction instance = ShareAction.Instance;
		// Reading CharacterView here creates the character view if it does not exist yet, so the
		// long-press handler is attached to that new view.
		this.CharacterView.onLongPressed += delegate(GUI_TownB_SimpleView unitData)
		{
			// The LONG_PRESS game action is played even when no long-press callback is set.
			instance.GameAction(ACTION.LONG_PRESS, null);
			if (s.mOnLongPressView != null)
			{
				s.mOnLongPressView();
			}
		};
		UIEventListener uIEventListener = UIEventListener.Get(this.yDeleteButton.gameObject);
		uIEventListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(uIEventListener.onClick, new UIEventListener.VoidDelegate(delegate(GameObject go)
		{
			if (s.mOnDeleteAction != null)
			{
				s.mOnDeleteAction();
			}
		}));
		UIEventListener uIEventListener2 = UIEventListener.Get(this.yApprovalButton.gameObject);
		uIEventListener2.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(uIEventListener2.onClick, new UIEventListener.VoidDelegate(delegate(GameObject go)
		{
			if (s.mOnApprovalAction != null)
			{
				s.mOnApprovalAction();
			}
		}));
	}

	public enum FrinedInfoViewType
	{
		APPROVAL,
		DELETE
	}
}
