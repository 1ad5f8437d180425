/*
 * An alert window that shows a title and message and runs optional accept delegates. ShowDepth can
 * raise the parent UIPanel's depth for one showing. It saves the old depth so that Closing can put
 * it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUI_TownB_AlertWindow : GUI_TownB_BaseWindow
{
	[SerializeField]
	private UIButton yAcceptButton;

	[SerializeField]
	private UILabel yLabelTitle;

	[SerializeField]
	private UILabel yLabelMessages;

	private List<EventDelegate> mAcceptEvents;

	/// <summary>
	/// A value of -1 means no depth was saved. Closing uses this to tell whether ShowDepth was
	/// used.
	/// </summary>
	private int mOriginalPanelDepth = -1;

	public void Show(string title, string messages, List<EventDelegate> accceptEvents = null)
	{
		this.yLabelTitle.text = title;
		this.yLabelMessages.text = messages;
		base.gameObject.SetActive(true);
		// Each Show replaces the accept delegates from any earlier showing.
		this.mAcceptEvents = accceptEvents;
	}

	public void ShowDepth(string title, string messages, int depth, List<EventDelegate> accceptEvents = null)
	{
		UIPanel component = base.transform.parent.GetComponent<UIPanel>();
		// The depth is saved before it is overwritten, so Closing can restore exactly this value.
		this.mOriginalPanelDepth = component.depth;
		component.depth = depth;
		this.Show(title, messages, accceptEvents);
	}

	public void OnClickAccept()
	{
		EventDelegate.Execute(this.mAcceptEvents);
		// Accept runs the stored delegates first and only then closes the window.
		this.OnClickCloseBox();
	}

	protected override void Closing()
	{
		// The sentinel is reset after restoring, so a later plain Show will not restore a stale
		// depth.
		if (this.mOriginalPanelDepth >= 0)
		{
			UIPanel component = base.transform.parent.GetComponent<UIPanel>();
			component.depth = this.mOriginalPanelDepth;
			this.mOriginalPanelDepth = -1;
		}
	}
}
