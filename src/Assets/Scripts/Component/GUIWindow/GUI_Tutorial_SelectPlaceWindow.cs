/*
 * Builds one button per area from a template that is then hidden, and reports the chosen area
 * through act.
 */
using System;
using UnityEngine;

public class GUI_Tutorial_SelectPlaceWindow : GUI_Tutorial_BaseWindow
{
	public Action<Share.AREA> act;

	[SerializeField]
	private UIButton _areaButton;	// 地域ボタンの雛形 (ShareFactoryDB.GetAreaNames の 1 番から順に並べる)

	private void Awake()
	{
		string[] areaNames = ShareFactoryDB.GetAreaNames();
		// Index 0 is skipped and each index i is cast straight to Share.AREA, so the name order
		// must follow the enum.
		for (int i = 1; i < areaNames.Length; i++)
		{
			GameObject button = NGUITools.AddChild(_areaButton.transform.parent.gameObject, _areaButton.gameObject);
			button.name = areaNames[i];
			Share.AREA area = (Share.AREA)i;
			UIEventListener.Get(button).onClick += (go) =>
			{
				if (act != null)
				{
					act(area);
				}
			};
		}
		_areaButton.gameObject.SetActive(false);
	}
}
