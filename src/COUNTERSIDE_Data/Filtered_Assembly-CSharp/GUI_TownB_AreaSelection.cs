/*
 * An area picker. A button opens a ring scroll view listing the area names from ShareFactoryDB.
 * Clicking an entry moves the selection icon and updates the area label. After 0.1 seconds it
 * closes the picker and raises onSelected with the chosen AREA. Clicking the item root background
 * closes the picker without choosing. The AREA values index straight into the name array, so enum
 * order and name order must match.
 */
using Share;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GUI_TownB_AreaSelection : MonoBehaviour
{
	[SerializeField]
	private UIButton ySelectedIcon;

	[SerializeField]
	private kgRingScrollView yScrollview;

	[SerializeField]
	private UILabel yArea;

	[SerializeField]
	private UILabel yTitle;

	[SerializeField]
	private UIWidget yItemRoot;

	[SerializeField]
	private UISprite ySelectedArrow;

	[SerializeField]
	private string mTitleDescription;

	private AREA mSelectArea;

	private string[] mAreaNames;

	/// <summary>
	/// This starts as a no-op delegate, so mOnSelected can be invoked with no null check even when
	/// nobody has subscribed.
	/// </summary>
	private Action<AREA> mOnSelected = delegate(AREA obj)
	{
	};

	public event Action<AREA> onSelected
	{
		add
		{
			this.mOnSelected += value;
		}
		remove
		{
			this.mOnSelected -= value;
		}
	}

	public AREA SelectArea
	{
		get
		{
			return this.mSelectArea;
		}
		set
		{
			this.mSelectArea = value;
			// The AREA value is used as an index into mAreaNames. The names therefore have to be
			// loaded first, which OnEnable does.
			this.yArea.text = this.mAreaNames[(int)value];
		}
	}

	private void Awake()
	{
		this.yTitle.text = this.mTitleDescription;
		// Handlers are registered once in Awake. OnEnable runs every time the object is shown and
		// only refreshes the names and the count.
		this.observeEvt();
	}

	private void OnEnable()
	{
		this.mAreaNames = ShareFactoryDB.GetAreaNames();
		// Setting count sizes the ring to one entry per area.
		this.yScrollview.count = this.mAreaNames.Length;
	}

	private void observeEvt()
	{
		// Both scroll view closures share this local. It tracks the item whose selection icon is
		// currently shown, so a click can hide the old icon before showing the new one.
		GUI_TownB_AreaItem selectItem = null;
		this.yScrollview.updateWidgetsEvt += delegate(int startIndex, UIWidget[] widgets)
		{
			for (int i = 0; i < widgets.Length; i++)
			{
				UIWidget widget = widgets[i];
				GUI_TownB_AreaItem item = widget.GetComponent<GUI_TownB_AreaItem>();
				// Widgets are recycled, so their position in the array plus startIndex gives the
				// area index they display.
				int index = i + startIndex;
				item.nameLabel.text = this.mAreaNames[index];
				bool selected = index == (int)this.SelectArea;
				item.showIcon(selected);
				if (selected)
				{
					selectItem = item;
				}
			}
		};
		this.yScrollview.onClickEvt += delegate(int clickedIndex, UIWidget widget)
		{
			// The index comes from the scroll view's last hit, not from the clickedIndex
			// parameter. A negative value means nothing was hit, and the click is ignored.
			int hitIndex = -1;
			this.yScrollview.getWidgetOnLastHit(out hitIndex);
			if (hitIndex < 0)
			{
				return;
			}
			ShareAction.Instance.GameAction(ACTION.SELECT, null);
			selectItem.hideIcon();
			selectItem = widget.GetComponent<GUI_TownB_AreaItem>();
			selectItem.showIcon(true);
			this.SelectArea = (AREA)hitIndex;
			// Closing and raising onSelected wait 0.1 seconds, so the moved icon is visible
			// briefly before the picker hides.
			this.StartCoroutine(this.delay(0.1f, delegate
			{
				this.hideSelection();
				this.mOnSelected(this.SelectArea);
			}));
		};
		UIEventListener uIEventListener = UIEventListener.Get(this.ySelectedIcon.gameObject);
		uIEventListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(uIEventListener.onClick, new UIEventListener.VoidDelegate(delegate(GameObject go)
		{
			// The arrow is positioned against the sprite that is the parent of the clicked icon.
			this.showSelection(go.transform.parent.GetComponent<UISprite>());
		}));
		UIEventListener uIEventListener2 = UIEventListener.Get(this.yItemRoot.gameObject);
		uIEventListener2.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(uIEventListener2.onClick, new UIEventListener.VoidDelegate(delegate(GameObject go)
		{
			ShareAction.Instance.GameAction(ACTION.CLOSE, null);
			this.hideSelection();
		}));
	}

	private void showSelection(UISprite icon)
	{
		this.yItemRoot.gameObject.SetActive(true);
		this.ySelectedArrow.gameObject.SetActive(true);
		// The ring scrolls to the current selection each time the picker opens.
		this.yScrollview.updatePosition((int)this.mSelectArea);
		Vector3 localPosition = icon.transform.localPosition;
		// Worked example: a sprite at x 100 with width 40 gives 120. An arrow 20 wide is then
		// placed at x 110, and its y and z are kept.
		float num = localPosition.x + (float)(icon.width / 2);
		Vector3 localPosition2 = this.ySelectedArrow.transform.localPosition;
		this.ySelectedArrow.transform.localPosition = new Vector3(num - (float)(this.ySelectedArrow.width / 2), localPosition2.y, localPosition2.z);
	}

	private void hideSelection()
	{
		this.yItemRoot.gameObject.SetActive(false);
		this.ySelectedArrow.gameObject.SetActive(false);
	}

	private IEnumerator delay(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		if (action != null)
		{
			action();
		}
	}
}
