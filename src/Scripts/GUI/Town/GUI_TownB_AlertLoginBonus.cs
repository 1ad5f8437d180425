/*
 * A login bonus dialog. On the first show, setBonusIconList clones one icon per entry of
 * rewardsList, five to a row; later shows reuse those icons and ignore a new rewardsList. Each
 * show numbers the icons, sets nonGetFlag on the icons up to today's position in the cycle and
 * plays the get animation on today's icon. During the animation buttons are locked and the close
 * button is hidden. The reward message is chosen from the amounts, and closing runs deleteIcons
 * and then onClose.
 */
using System;
using UnityEngine;

public partial class GUI_TownB_AlertLoginBonus : GUI_TownB_AlertContentBase
{
	private const int dfY = 0;

	private const int titleY_Up = -40;

	private const int contentsW = 880;

	private const int contentsH = 640;

	[SerializeField]
	private UIButton closeBtn;

	[SerializeField]
	private GUI_TownB_LoginBonusIcon iconBase;

	[SerializeField]
	private Transform iconsRoot;

	private Action onClose;

	private GUI_TownB_LoginBonusIcon[] icons;

	/// <summary>
	/// An NGUI colour tag built from the RGB values, used to open the message text colour.
	/// </summary>
	private string labelColorStart = evrovel.unity.Utils.UILabelColorText(new Color32(80, 64, 31, 255));

	private string labelColorDay = "[0066ff]";

	public GUI_TownB_AlertLoginBonus()
	{
	}

	private void Awake()
	{
		this.observeEvt();
	}

	private void setBonusIconList(params GUI_TownB_AlertLoginBonus.LoginBonusType[] typeList)
	{
		this.icons = new GUI_TownB_LoginBonusIcon[typeList.Length];
		for (int i = 0; i < typeList.Length; i++)
		{
			GameObject gameObject = NGUITools.AddChild(this.iconsRoot.gameObject, this.iconBase.gameObject);
			GUI_TownB_LoginBonusIcon component = gameObject.GetComponent<GUI_TownB_LoginBonusIcon>();
			this.icons[i] = component;
			component.loginType = typeList[i];
			// Columns step 145 from x=-290 and rows step 130 down from y=76. i/5 is integer
			// division, so for i=7 the position is x=-290+145*2=0 and y=76-130*1=-54.
			gameObject.transform.localPosition = new Vector3((float)(-290 + 145 * (i % 5)), 76f - (float)(130 * Mathf.Floor((float)(i / 5))), 0f);
		}
	}

	public void show(GUI_TownB_AlertLoginBonus.LoginBonusType[] rewardsList, int bonusDateNum, int getNumFriendPoint, int getNumGold, int getNumGem, Action onClose = null)
	{
		// The day index below is (bonusDateNum-1) mod the icon count, so a value of 0 or less
		// would give a negative array index.
		if (bonusDateNum <= 0)
		{
			throw new ArgumentException("1以上の値を指定して下さい。", "bonusDateNum");
		}
		this.onClose = onClose;
		this.titleText = "ログインボーナス";
		// For day 12 this shows the total-login text with 12 in the day colour; each [-] closes
		// one of the two colour tags.
		this.capacityMsg.text = string.Format("{0}通算ログイン {1}{2}[-]日目[-]", this.labelColorStart, this.labelColorDay, bonusDateNum);
		GUI_TownB_LoginBonusIcon[] bonusIcons = this.icons;
		// Icons are built only when none exist yet. An empty rewardsList leaves zero icons, and
		// the modulo below would then divide by zero.
		if (bonusIcons == null || bonusIcons.Length == 0)
		{
			this.setBonusIconList(rewardsList);
			bonusIcons = this.icons;
		}
		for (int i = 0; i < bonusIcons.Length; i++)
		{
			GUI_TownB_LoginBonusIcon bonusIcon = bonusIcons[i];
			bonusIcon.loginCount = i + 1;
			// The flag wraps with the cycle. With 7 icons and day 10, (10-1)%7=2, so icons 0 to 2
			// get true and the rest get false.
			bonusIcon.nonGetFlag = i <= (bonusDateNum - 1) % bonusIcons.Length;
		}
		// Buttons stay locked and close stays hidden until the callback of today's icon animation
		// restores them.
		SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse = false;
		this.closeBtn.gameObject.SetActive(false);
		bonusIcons[(bonusDateNum - 1) % bonusIcons.Length].PlayGetAnim(delegate
		{
			SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse = true;
			this.closeBtn.gameObject.SetActive(true);
		});
		string str = string.Empty;
		// Friend points and gold are checked before jewels, so jewels appear only when neither is
		// positive. If no amount is positive the format string stays empty and the message is
		// blank; the indices {0}, {1} and {2} pick friend points, gold and jewels from the
		// arguments.
		if (getNumFriendPoint > 0 && getNumGold > 0)
		{
			str = "フレンドポイント {0:#,###0}\nゴールド {1:#,###0}";
		}
		else if (getNumFriendPoint > 0)
		{
			str = "フレンドポイント {0:#,###0}";
		}
		else if (getNumGold > 0)
		{
			str = "ゴールド {1:#,###0}";
		}
		else if (getNumGem > 0)
		{
			str = "聖霊石 {2:#,###0}個";
		}
		this.infoMsg.text = string.Format(str, getNumFriendPoint, getNumGold, getNumGem);
		// The window is opened with an explicit rectangle instead of label size limits.
		this.show(new Rect(0f, -40f, 880f, 640f));
	}

	public override void closing()
	{
		base.closing();
		this.deleteIcons();
		if (this.onClose != null)
		{
			this.onClose();
		}
	}

	private void observeEvt()
	{
		UIEventListener.Get(this.closeBtn.gameObject).onClick += (GameObject go) =>
		{
			ShareAction.Instance.GameAction(Share.ACTION.CLOSE, null);
			this.hide();
		};
	}

	private void deleteIcons()
	{
	}

	/// <summary>
	/// Assigned to each cloned icon's loginType in the order of rewardsList.
	/// </summary>
	public enum LoginBonusType
	{
		friendPoint,
		gold,
		jewel,
		friendPointAndGold
	}
}
