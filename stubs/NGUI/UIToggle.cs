// Stand-in for the NGUI user-interface plug-in's toggle: a checked state, turned off for the others of its group when set.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();
	public int group;
	bool mIsActive;

	public bool value
	{
		get => mIsActive;
		set
		{
			if (value && group != 0)
				foreach (var t in list)
					if (t != this && t.group == group) t.mIsActive = false;
			mIsActive = value;
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
