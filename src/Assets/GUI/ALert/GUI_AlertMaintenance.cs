/*
 * Shows a maintenance notice in a panel: show stores the text and activates the panel, and the
 * HTML view is filled with that text only when the bounding component reports completion. Pressing
 * the OK button runs every handler added through okEvt. Depth and local position are recorded at
 * wake and restored when this component is disabled, so changes made through panelIndex and
 * panelPos last only while it stays enabled.
 */
using System;
using UnityEngine;

public class GUI_AlertMaintenance : SingletonMonoBehaviour<GUI_AlertMaintenance>
{
	#region SERIALIZE

	[SerializeField]
	private UIPanel						_panel;

	[SerializeField]
	private GUI_TownB_ShowBounding		_bounding;

	[SerializeField]
	private kgHtmlView					_htmlView;
	
	[SerializeField]
	private UIButton					_okButton;
	
	#endregion

	#region VARIABLES

	private int							_cachePanelIndex;
	
	private Vector2						_cachePanelPos;

	private string						_contentText;

	/// <summary>
	/// Starts as an empty delegate, so the OK click can invoke it without a null check; clearEvt
	/// puts back that same empty state.
	/// </summary>
	private Action						_enableOkEvt			= () => {};

	#endregion

	#region EVENTS

	public event Action okEvt
	{
		add
		{
			_enableOkEvt += value;
		}
		remove
		{
			_enableOkEvt -= value;
		}
	}

	#endregion

	public string text
	{
		get
		{
			return _contentText;
		}
		set
		{
			_contentText = value;
		}
	}

	public int panelIndex
	{
		get
		{
			return _panel.depth;
		}
		set
		{
			_panel.depth = value;
		}
	}

	public Vector2 panelPos
	{
		get
		{
			return new Vector2(posX, posY);
		}
		set
		{
			// Fractions are truncated toward zero, e.g. (10.7, -3.2) becomes (10, -3).
			posX = (int)value.x;
			posY = (int)value.y;
		}
	}

	public int posX
	{
		get
		{
			return (int)transform.localPosition.x;
		}
		set
		{
			Vector3 pos = transform.localPosition;
			pos.x = value;
			transform.localPosition = pos;
		}
	}

	public int posY
	{
		get
		{
			return (int)transform.localPosition.y;
		}
		set
		{
			Vector3 pos = transform.localPosition;
			pos.y = value;
			transform.localPosition = pos;
		}
	}

	#region PUBLIC METHOD

	public void show(string text)
	{
		_contentText = text;
		_panel.gameObject.SetActive(true);
	}

	public void hide()
	{
		_htmlView.hide();
		_panel.gameObject.SetActive(false);
	}

	public void clearEvt()
	{
		_enableOkEvt = () => {};
	}

	#endregion

	#region OVERRIDE METHODS

	protected override void ChildAwake()
	{
		_cachePanelIndex = _panel.depth;
		_cachePanelPos = panelPos;
		observeEvt();
	}

	private void OnDisable()
	{
		_panel.depth = _cachePanelIndex;
		panelPos = _cachePanelPos;
	}
	
	#endregion

	#region PRIVATE METHOD

	private void observeEvt()
	{
		_bounding.onComplete += () =>
		{
			_htmlView.show(_contentText);
		};

		UIEventListener.Get(_okButton.gameObject).onClick += delegate(GameObject go) {
			_enableOkEvt();
		};
	}
	
	#endregion
}
