// Stand-in for the NGUI user-interface plug-in's toggle: a checked state, turned off for the others of its group when set; a
// click turns it on (or off, outside a group), and each change calls its onChange list.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mIsActive;

	public bool value
	{
		get => mIsActive;
		set
		{
			if (value && group != 0)
				foreach (var t in list.ToArray())
					if (t != this && t.group == group) t.value = false;
			if (mIsActive == value) return;
			mIsActive = value;
			EventDelegate.Execute(onChange);
		}
	}

	void OnClick() { if (group == 0 || !mIsActive) value = !mIsActive; }

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
