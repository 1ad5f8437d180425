/*
 * Holds a text field and a send button that stays disabled until the field has text. When the
 * field loses focus, the text is trimmed, reformatted if this is invitation input, and written to
 * the label. The button is then enabled if the input value is non-empty. A click on an enabled
 * button passes the input value to every onSubmit handler, and OnEnable clears the field and
 * disables the button again.
 */
using System;
using UnityEngine;
using evrovel.unity;

public partial class GUI_TownB_InputCode : MonoBehaviour
{
	[SerializeField]
	InputType inputType;
	[SerializeField]
	UIInput input;
	[SerializeField]
	UIButton buttonSend;
	[SerializeField]
	UIEventTrigger trigger;
	BtInfo bt;
	/// <summary>
	/// Starts with an empty handler, so invoking it works with no subscribers.
	/// </summary>
	Action<string> onSubmit_ = (_) => { };

	public event Action<string> onSubmit
	{
		add
		{
			this.onSubmit_ += value;
		}
		remove
		{
			this.onSubmit_ -= value;
		}
	}

	void Awake(
	)
	{
		this.bt = new BtInfo(buttonSend);
		this.bt.enableTouch = false;

		EventDelegate.Set(
			trigger.onDeselect,
			new EventDelegate.Callback(
				() => {
					string currentText = this.input.value.Trim();

					if (this.inputType == InputType.invitaion) {
						currentText = convertID(currentText);
					}

					this.input.label.text = currentText;
					this.bt.enableTouch = this.input.value != string.Empty;
				}
			)
		);

		UIEventListener.Get(bt.rootTransform.gameObject).onClick += (_) => {
			if (!this.bt.enableTouch) {
				return;
			}

			if (this.onSubmit_ == null) {
				return;
			}

			this.onSubmit_(this.input.value);
		};
	}

	void OnEnable(
	)
	{
		this.refresh();
	}

	public void refresh(
	)
	{
		this.input.value = string.Empty;
		this.bt.enableTouch = false;
	}

	string convertID(
		string id
	)
	{
		if (id.Length <= 0) {
			return id;
		}

		if (id.Length > 9) {
			id = id.Substring(0, 9);
		}

		int number;
		// At most nine characters remain, so the parsed value stays below int's maximum. Text that
		// still fails to parse is returned truncated but otherwise unchanged.
		if (!int.TryParse(id, System.Globalization.NumberStyles.AllowThousands, System.Globalization.NumberFormatInfo.CurrentInfo, out number)) {
			return id;
		}

		// Zero-pads to nine digits and groups by three, e.g. "12345" gives "000012345" and then
		// "000,012,345".
		string code = string.Format("{0:D9}", number);
		return code.Substring(0, 3) + "," + code.Substring(3, 3) + "," + code.Substring(6, 3);
	}

	partial class BtInfo
	{
		Color color_enable_;
		Color color_disable_;
		bool enableTouch_;
		UIButton bt_;
		Transform root_;
		UILabel titleLabel;

		public BtInfo(
			UIButton bt
		)
		{
			this.bt_ = bt;
			// Both colors are captured once here, and enableTouch switches the title label between
			// them.
			this.color_enable_ = bt.defaultColor;
			this.color_disable_ = bt.disabledColor;
			this.rootTransform = bt.transform;
			this.titleLabel = bt.transform.findComponentInChildren<UILabel>(false);
		}

		public Transform rootTransform
		{
			get
			{
				return this.root_;
			}
			set
			{
				this.root_ = value;
			}
		}

		public bool enableTouch
		{
			get
			{
				return this.enableTouch_;
			}

			set
			{
				this.enableTouch_ = value;
				this.bt_.collider.enabled = value;
				this.bt_.UpdateColor(this.enableTouch_, true);
				this.titleLabel.color = this.enableTouch_ ? this.color_enable_ : this.color_disable_;
				
				this.bt_.GetComponent<GUI_BasicButtonAnimation>().CacheColor();
			}
		}
	}

	enum InputType
	{
		privilege,
		invitaion,
	}
}
