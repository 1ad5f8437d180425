using System;
using UnityEngine;

public class GUI_Tutorial_SelectPlaceWindow : GUI_Tutorial_BaseWindow
{
	public Action<Share.AREA> act;

	[SerializeField]
	private UIButton[] _areaButtons;	// エリア番号 1 から順のボタン

	private void Awake()
	{
		for (int i = 0; i < _areaButtons.Length; i++)
		{
			Share.AREA area = (Share.AREA)(i + 1);
			UIEventListener.Get(_areaButtons[i].gameObject).onClick += (go) =>
			{
				if (act != null)
				{
					act(area);
				}
			};
		}
	}
}
