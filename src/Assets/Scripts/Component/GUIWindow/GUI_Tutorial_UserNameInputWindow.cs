/*
 * Passes the input field's current text to Set on accept, when Set is assigned.
 */
using System;
using UnityEngine;

public class GUI_Tutorial_UserNameInputWindow : GUI_Tutorial_BaseWindow
{
	public Action<string> Set;

	[SerializeField]
	private UIInput _input;

	public void OnClickAccept()
	{
		if (Set != null)
		{
			Set(_input.value);
		}
	}
}
