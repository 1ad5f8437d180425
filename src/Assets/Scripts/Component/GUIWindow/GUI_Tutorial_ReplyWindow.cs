/*
 * Dialog window that passes accept and cancel clicks on to callbacks the caller assigns; a click
 * does nothing if its callback is unset.
 */
using System;
using UnityEngine;

public class GUI_Tutorial_ReplyWindow : GUI_Tutorial_BaseWindow
{
	public Action cancel;

	public Action accept;

	public void OnClickCancel()
	{
		if (cancel != null)
		{
			cancel();
		}
	}

	public void OnClickAccept()
	{
		if (accept != null)
		{
			accept();
		}
	}
}
