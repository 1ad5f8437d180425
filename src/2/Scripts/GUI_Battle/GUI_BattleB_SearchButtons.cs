/*
 * Runs the search-phase button bar of the battle screen. It forwards clicks to the shared
 * GUI_BattleB_Properties singleton, and it swaps between a normal button group and a tactics
 * button group. CheckButtons runs on every OnEnable. It reads auto-battle, last-map and
 * already-used flags from the singleton, hides the next-search and cancel buttons, moves the group
 * anchor, and disables tactics buttons. Nothing in this class re-enables a button, so a button
 * disabled here stays disabled for the life of this instance.
 */
using UnityEngine;

public partial class GUI_BattleB_SearchButtons : MonoBehaviour
{
	[SerializeField]
	private GameObject m_goNextSearchButton;

	[SerializeField]
	private GameObject m_goBattleCancelButton;

	[SerializeField]
	private UIWidget m_goSearchButtonGroup;

	[SerializeField]
	private UILabel m_labelPowerUpDisableTacticsDependent;

	[SerializeField]
	private UILabel m_labelSPChargeDisableTacticsDependent;

	[SerializeField]
	private GameObject m_goTacticsButtons;

	[SerializeField]
	private GameObject m_goNormalButtons;

	[SerializeField]
	private UIButton m_buttonTacticsAll;

	[SerializeField]
	private UIButton m_buttonTacticsScout;

	[SerializeField]
	private UIButton m_buttonTacticsPowerUp;

	[SerializeField]
	private UIButton m_buttonTacticsSPCharge;

	private bool m_showTacticsButton;

	/// <summary>
	/// The setter keeps the two groups mutually exclusive: true shows only the tactics group, and
	/// false shows only the normal group.
	/// </summary>
	private bool showTacticsButton
	{
		get
		{
			return this.m_showTacticsButton;
		}
		set
		{
			this.m_showTacticsButton = value;
			this.m_goTacticsButtons.SetActive(value);
			this.m_goNormalButtons.SetActive(!value);
		}
	}

	private void Awake()
	{
	}

	private void OnEnable()
	{
		this.CheckButtons();
	}

	public void OnClickNextSearchButton()
	{
		EventDelegate.Execute(SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.OnClickNextSearchButton);
	}

	public void OnClickTacticsButton()
	{
		this.showTacticsButton = !this.showTacticsButton;
	}

	public void OnClickBattleCancelButton()
	{
		EventDelegate.Execute(SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.OnClickMenuBackButton);
	}

	/// <summary>
	/// Flips the same flag as OnClickTacticsButton, so either click swaps which group is visible.
	/// </summary>
	public void OnClickBackButton()
	{
		this.showTacticsButton = !this.showTacticsButton;
	}

	public void OnClickTacticsAllButton()
	{
		SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.ShowTacticsWindow(Share.TACTICS_TYPE.ALL, null);
	}

	/// <summary>
	/// On the last map, scouting is refused through the singleton's OnClickCouldNotUseScout
	/// handlers instead of opening the tactics window.
	/// </summary>
	public void OnClickTacticsScoutButton()
	{
		if (SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.isBattleLastMap)
		{
			EventDelegate.Execute(SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.OnClickCouldNotUseScout);
		}
		else
		{
			SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.ShowTacticsWindow(Share.TACTICS_TYPE.SCOUT, null);
		}
	}

	public void OnClickTacticsPowerUpButton()
	{
		SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.ShowTacticsWindow(Share.TACTICS_TYPE.POWER_UP, null);
	}

	public void OnClickTacticsSPChargeButton()
	{
		SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance.ShowTacticsWindow(Share.TACTICS_TYPE.SP_CHARGE, null);
	}

	/// <summary>
	/// Marks the button disabled and repaints each child widget with the button's defaultColor.
	/// When a label is given, it also shows that label as the explanation.
	/// </summary>
	private void DisableButton(UIButton p_button, UILabel p_tacticsDependentLabel = null)
	{
		p_button.isEnabled = false;
		UIWidget[] componentsInChildren = p_button.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			UIWidget uIWidget = componentsInChildren[i];
			uIWidget.color = p_button.defaultColor;
		}
		if (p_tacticsDependentLabel != null)
		{
			p_tacticsDependentLabel.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The next-search and cancel buttons show only when neither auto battle nor the last map
	/// applies; in that case the group's left anchor offset is 67, otherwise 15. Example: auto
	/// battle on a normal map hides both buttons and gives an offset of 15.
	/// </summary>
	public void CheckButtons()
	{
		GUI_BattleB_Properties instance = SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance;
		this.m_goNextSearchButton.gameObject.SetActive(!instance.isPlayingAutoBattle && !instance.isBattleLastMap);
		this.m_goBattleCancelButton.gameObject.SetActive(!instance.isPlayingAutoBattle && !instance.isBattleLastMap);
		int y;
		if (!instance.isPlayingAutoBattle && !instance.isBattleLastMap)
		{
			y = 67;
		}
		else
		{
			y = 15;
		}
		this.m_goSearchButtonGroup.leftAnchor.Set(0f, (float)y);
		// The first branch wins over the auto-battle branch. Example: auto battle plus an
		// already-used power-up disables only All here, then Power Up below, and SP Charge stays
		// enabled unless it was also used. Only the auto-battle branch returns early, and the
		// Scout button is never disabled by this method.
		if (instance.isBattleLastMap || instance.isAlreadyUsePowerUp || instance.isAlreadyUseSPCharge)
		{
			this.DisableButton(this.m_buttonTacticsAll, null);
		}
		else if (instance.isPlayingAutoBattle)
		{
			this.DisableButton(this.m_buttonTacticsAll, null);
			this.DisableButton(this.m_buttonTacticsPowerUp, this.m_labelPowerUpDisableTacticsDependent);
			this.DisableButton(this.m_buttonTacticsSPCharge, this.m_labelSPChargeDisableTacticsDependent);
			return;
		}
		if (instance.isAlreadyUsePowerUp)
		{
			this.DisableButton(this.m_buttonTacticsPowerUp, this.m_labelPowerUpDisableTacticsDependent);
		}
		if (instance.isAlreadyUseSPCharge)
		{
			this.DisableButton(this.m_buttonTacticsSPCharge, this.m_labelSPChargeDisableTacticsDependent);
		}
	}
}
