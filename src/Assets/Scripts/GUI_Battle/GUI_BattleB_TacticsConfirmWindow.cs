/*
 * Confirms buying a tactic with 聖霊石. Show sets the tactic type, and the property setter rebuilds
 * the dialog through ChangeTacticsType. That method reads the matching cost and the player's jewel
 * count from the GUI_BattleB_Properties singleton, writes the colour-tagged texts, and shows
 * Yes/No when the player can pay or the alert and Ok when not. Show then stores the accept and
 * cancel callbacks. The button handlers run the stored callback and then close the window.
 */
using System;
using UnityEngine;

public partial class GUI_BattleB_TacticsConfirmWindow : GUI_BattleB_BaseWindow
{
	[SerializeField]
	private UILabel m_labelTacticsTextTitle;

	[SerializeField]
	private UILabel m_labelTacticsEffectText;

	[SerializeField]
	private UILabel m_labelPlayerGold;

	[SerializeField]
	private UILabel m_labelTacticsNotEnoughAlerm;

	[SerializeField]
	private UILabel m_labelTacticsAmount;

	[SerializeField]
	private UISprite m_windowBase;

	/// <summary>
	/// Serialized so that OnValidate can rebuild the texts for the type chosen in the inspector.
	/// </summary>
	[SerializeField]
	private Share.TACTICS_TYPE m_tacticsType;

	[SerializeField]
	private UIButton m_buttonYes;

	[SerializeField]
	private UIButton m_buttonNo;

	[SerializeField]
	private UIButton m_buttonOk;

	[SerializeField]
	private GUI_BattleB_TacticsTipsWindow m_tacticsTips;

	private Action m_actionOnAccept;

	private Action m_actionOnCancel;

	/// <summary>
	/// Every assignment refreshes the dialog, even when the type does not change.
	/// </summary>
	private Share.TACTICS_TYPE _tacticsType
	{
		get
		{
			return this.m_tacticsType;
		}
		set
		{
			this.m_tacticsType = value;
			this.ChangeTacticsType();
		}
	}

	/// <summary>
	/// The texts are rebuilt before activation. Callbacks left out become null, which replaces any
	/// callbacks from an earlier Show.
	/// </summary>
	public void Show(Share.TACTICS_TYPE p_tacticsType, Action p_onAcceptAction = null, Action p_onCancelAction = null)
	{
		this._tacticsType = p_tacticsType;
		base.gameObject.SetActive(true);
		this.m_actionOnAccept = p_onAcceptAction;
		this.m_actionOnCancel = p_onCancelAction;
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Without the properties singleton, the method returns at once and leaves every label and
	/// button as it was.
	/// </summary>
	private void ChangeTacticsType()
	{
		int num = 0;
		if (SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance == null)
		{
			return;
		}
		int num2 = SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.playerData.jewel;
		switch (this.m_tacticsType)
		{
		case Share.TACTICS_TYPE.ALL:
			num = SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.TotalTacticsCost;
			// The "#,###0" format groups thousands, so 1500 gives "1,500" and 0 gives "0".
			this.m_labelTacticsTextTitle.text = this.ConvertDefaultColorTagText("[0066FF]聖霊石" + num.ToString("#,###0") + "個[-]で全ての軍略を発動しますか？");
			this.m_labelTacticsEffectText.text = this.ConvertDefaultColorTagText("バトル開始までの時間を[0066FF]100[-]秒延長できます。");
			break;
		case Share.TACTICS_TYPE.SCOUT:
			num = SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.ScoutCost;
			this.m_labelTacticsTextTitle.text = this.ConvertDefaultColorTagText("[0066FF]聖霊石" + num.ToString("#,###0") + "個[-]で偵察を発動しますか？");
			this.m_labelTacticsEffectText.text = this.ConvertDefaultColorTagText("バトル開始までの時間を[0066FF]100[-]秒延長できます。");
			break;
		case Share.TACTICS_TYPE.POWER_UP:
			num = SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.PowerUpCost;
			this.m_labelTacticsTextTitle.text = this.ConvertDefaultColorTagText("[0066FF]聖霊石" + num.ToString("#,###0") + "個[-]で自軍強化を発動しますか？");
			this.m_labelTacticsEffectText.text = string.Empty;
			break;
		case Share.TACTICS_TYPE.SP_CHARGE:
			num = SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.SpChargeCost;
			this.m_labelTacticsTextTitle.text = this.ConvertDefaultColorTagText("[0066FF]聖霊石" + num.ToString("#,###0") + "個[-]でSPチャージを発動しますか？");
			this.m_labelTacticsEffectText.text = string.Empty;
			break;
		}
		// Overwrites the effect text set in the switch: only ALL and SCOUT show the 100-second
		// extension line, and every other type gets an empty string.
		this.m_labelTacticsEffectText.text = ((this.m_tacticsType != Share.TACTICS_TYPE.ALL && this.m_tacticsType != Share.TACTICS_TYPE.SCOUT) ? string.Empty : this.ConvertDefaultColorTagText("バトル開始までの時間を[0066FF]100[-]秒延長できます。"));
		this.m_labelPlayerGold.text = this.ConvertDefaultColorTagText("聖霊石を[0066FF]" + num2.ToString("#,###0") + "[-]個所持しています。");
		// Affordable means cost is no more than the jewel count. Example: cost 30 with 25 jewels
		// shows the alert and Ok and hides Yes and No.
		bool flag = num <= SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.playerData.jewel;
		this.m_labelTacticsNotEnoughAlerm.gameObject.SetActive(!flag);
		this.m_buttonNo.gameObject.SetActive(flag);
		this.m_buttonYes.gameObject.SetActive(flag);
		this.m_buttonOk.gameObject.SetActive(!flag);
		this.m_labelTacticsAmount.text = "×" + num.ToString("#,###0");
		// The window height and position are reset on every rebuild, whatever the type.
		this.m_windowBase.height = 430;
		this.m_windowBase.transform.localPosition = new Vector3(0f, 0f, 0f);
	}

	/// <summary>
	/// The callback runs before Close, so anything it shows on this window is hidden again right
	/// away.
	/// </summary>
	public void OnClickCancelButton()
	{
		if (this.m_actionOnCancel != null)
		{
			this.m_actionOnCancel();
		}
		this.Close();
	}

	public void OnClickAcceptButton()
	{
		if (this.m_actionOnAccept != null)
		{
			this.m_actionOnAccept();
		}
		this.Close();
	}

	/// <summary>
	/// Wraps the text in a brown NGUI colour tag. Inner [0066FF]…[-] spans nest inside it and
	/// restore the brown when they close.
	/// </summary>
	private string ConvertDefaultColorTagText(string text)
	{
		return "[504020]" + text + "[-]";
	}

	private void OnValidate()
	{
		this._tacticsType = this.m_tacticsType;
	}
}
