/*
 * A compact guardian card that works in two modes. Stat mode fills a frame sprite, an element
 * sprite, an HP/attack label and a speed label from a guardian record. Name mode hides the stat
 * labels and shows only the guardian's name for a crystal entry. Callers can also tint the card
 * gray as locked, toggle a new marker and two slot icons, shift sprite depths, and show a short
 * info label with or without a background frame.
 */
using UnityEngine;
using System;


public partial class GUI_TownB_GuardianSimpleView : GUI_TownB_SimpleView
{
	public const int HIGH = 440;
	public const int WIDTH = 210;

	[SerializeField]
	Labels _labels;

	[SerializeField]
	InfoText _info;

	[SerializeField] UISprite _stars;
	[SerializeField] UISprite _left_border;
	[SerializeField] UISprite _rigth_border;
	[SerializeField] UISprite _slot1_icon;
	[SerializeField] UISprite _slot2_icon;
	[SerializeField] UILabel _no_data_info;
	[SerializeField] UISprite _new_icon;

	private bool				_fIsLocked;

	public bool					_fIsSlot1Visible;
	public bool					_fIsSlot2Visible;

	/// <summary>
	/// Setting this tints the stars, both borders and every UIWidget under the labels root gray
	/// when locked and white otherwise. GetComponentsInChildren is passed true, so widgets that are
	/// currently inactive are tinted too. The slot icons and the info label keep their colour.
	/// </summary>
	public bool					isLocked	{ get { return _fIsLocked; }  set {
		_fIsLocked = value;
		var color = _fIsLocked ? Color.gray : Color.white;

		_stars.color = color;
		_rigth_border.color = color;
		_left_border.color = color;
		
		var widgets = _labels._root.GetComponentsInChildren<UIWidget>(true);
		foreach(var widget in widgets)
		{
			widget.color = color;	
		}
		
	}}

	public bool					isNew	{ get { return _new_icon.gameObject.activeSelf; } set { _new_icon.gameObject.SetActive(value); } }

	public bool					slot1_visible	{ get { return _fIsSlot1Visible; } set {
		_fIsSlot1Visible = value;
		_slot1_icon.gameObject.SetActive(_fIsSlot1Visible);
	}}

	public bool					slot2_visible	{ get { return _fIsSlot2Visible; } set {
		_fIsSlot2Visible = value;
		// The second slot icon may be unassigned; in that case only the flag is stored.
		if(_slot2_icon != null)
		{
			_slot2_icon.gameObject.SetActive(_fIsSlot2Visible);
		}
	}}



	#region public functions

	/// <summary>
	/// Switches to stat mode before anything else and stores the record in the base's data. On
	/// null, showInImage(false) hides both borders and the labels root, leaving a blank card.
	/// Otherwise the left border shows the slot image for GuardianNo and the right border shows the
	/// element sprite. The left label shows the fixed HP and attack on two lines, and the right
	/// label shows speed from baseRUN.
	/// </summary>
	public void setDataFromGuardianData(Share.GuardianData data)
	{
		_no_data_info.gameObject.SetActive(false);
		_labels._root.gameObject.SetActive(true);

		

		this.data = data;

		if(data == null)
		{
			showInImage(false);
			return;
		}

		showInImage();

		_left_border.spriteName = GUI_SpriteName.instance.GetGuardianSlotImage(data.GuardianNo);
		_rigth_border.spriteName = GUI_SpriteName.instance.GetElementType(data.ParamInfo.Element);

		var at = data.ParamInfo;
		setHpAndAttack(at.ParamFixedHp, at.ParamFixedAtk);

		_labels._rightVal.text = getSpeedString(data.GuardianInfo.baseRUN);
	}

	/// <summary>
	/// Name mode: the stat labels are hidden and the no-data label shows the name. The borders are
	/// still set from the guardian number and element. data is not stored and showInImage is not
	/// called, so borders disabled by an earlier null call stay disabled.
	/// </summary>
	public void setCrystal(Share.CrystalParameterInformation data)
	{
		_no_data_info.gameObject.SetActive(true);
		_labels._root.gameObject.SetActive(false);
		
		_left_border.spriteName = GUI_SpriteName.instance.GetGuardianSlotImage(data.guardian);
		_rigth_border.spriteName = GUI_SpriteName.instance.GetElementType(data.guardianInfo.element);
		var title = data.guardianInfo;
		_no_data_info.text = string.Format("{0}", title.Name);
	}
	

	#endregion public functions



	void setHpAndAttack(int hp, int attack)
	{
		_labels._leftVal.text = string.Format("{0}\n{1}", hp, attack );
	}

	/// <summary>
	/// Scales by 100, rounds to the nearest int and caps at 9999. For example, 1.5 gives 150 and
	/// 150.0 gives 15000, which is capped to 9999.
	/// </summary>
	string getSpeedString(float   speed)
	{
		var val = Mathf.RoundToInt(speed * 100);
		if (val > 9999)
		{
			val = 9999;
		}

		return val.ToString();
	}

	void showInImage(bool isShow = true)
	{
		_left_border.enabled = isShow;
		_labels._root.gameObject.SetActive(isShow);
		_rigth_border.enabled = isShow;
	}

	void HideInImage()
	{
		showInImage(false);
	}

	#region Depth処理

	/// <summary>
	/// Only the listed sprites are raised here, each by the same amount, after the base has applied
	/// its own shift.
	/// </summary>
	override public void addDepth(int val)
	{
		base.addDepth(val);

		_left_border.depth += val;
		_rigth_border.depth += val;
		_info._bg.depth += val;
		_slot1_icon.depth += val;
	}

	#endregion


	#region Info

	public void	showInfoLabel(string s)
	{
		showInfoLabel(s, Color.white);
	}
	
	/// <summary>
	/// The plain variant disables the background sprite.
	/// </summary>
	public void	showInfoLabel(string s, Color color)
	{
		_info._bg.enabled  = false;
		
		_info._label.text = s;
		_info._label.color = color;
		_info._label.gameObject.SetActive(true);
	}
	
	public void	showInfoLabelWithFrame(string s, int r_width = 46)
	{
		showInfoLabelWithFrame(s, Color.white, r_width);
	}
	
	/// <summary>
	/// The framed variant enables the background and sets its width to r_width, which defaults to
	/// 46.
	/// </summary>
	public void	showInfoLabelWithFrame(string s, Color color, int r_width = 46)
	{
		_info._bg.enabled  = true;
		_info._bg.width = r_width;
		
		_info._label.text = s;
		_info._label.color = color;
		_info._label.gameObject.SetActive(true);
	}
	
	
	
	/// <summary>
	/// Hides both the background and the label.
	/// </summary>
	public void	hideInfoLabel()
	{
		_info._bg.enabled = false;
		_info._label.gameObject.SetActive(false);
	}

	#endregion Info



	#region private class members

	[System.Serializable]
	partial class Labels
	{
		public GameObject _root;
		public UILabel _leftVal;
		public UILabel _rightVal;
	}

	[System.Serializable]
	partial class InfoText
	{
		public UISprite _bg;
		public UILabel _label;
	}

	#endregion private class members
}
