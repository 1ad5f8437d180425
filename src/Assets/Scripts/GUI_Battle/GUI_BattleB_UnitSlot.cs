/*
 * Drives one unit slot in battle: skill gauge fill, element/attack/status icons, a toggle that
 * picks the sortie unit, a skill button that grows or shrinks, and a one-shot skill-use effect.
 * The GUI_BattleB_Properties singleton is fetched lazily through _proFab and cached. Toggling on
 * makes this slot's index the sortie unit. Pressing the skill button while the effect is visible
 * records this slot as the selected skill. StartSkillUsingEffect stores a callback that
 * OnCompleteSkillUsingEffect later runs.
 */
using System;
using UnityEngine;

public partial class GUI_BattleB_UnitSlot : MonoBehaviour
{
	[SerializeField]
	private UISprite m_backSkillGuageSprite;

	[SerializeField]
	private UISprite elementTypeSprite;

	[SerializeField]
	private UISprite attackTypeSprite;

	[SerializeField]
	private UISprite debuffTypeSprite;

	[SerializeField]
	private int m_unitSlotIndex;

	[SerializeField]
	private Share.UNIT_SLOT_TYPE m_slotType;

	[SerializeField]
	private Transform m_buttonObject;

	[SerializeField]
	private UIToggle m_skillToggleButton;

	[SerializeField]
	private UIButton m_useSkillButton;

	[SerializeField]
	private Transform m_useSkillEffectObject;

	[SerializeField]
	private GameObject m_objectActiveEffect;

	[SerializeField]
	private GameObject m_goSkillUsingEffect;

	[SerializeField]
	private TweenScale m_tweenScale;

	[SerializeField]
	private TweenAlpha m_tweenAlpha;

	private GUI_BattleB_Properties m_battleProperties;

	[SerializeField]
	private BoxCollider m_boxCollider;

	public Share.TroopsData troopsData;

	public UISprite unitImage;

	public UISprite activeEffect;

	/// <summary>
	/// Holds begin minus end for the skill button position, filled in Awake and used as the
	/// interpolation span.
	/// </summary>
	private Vector3 m_useSKillButtonMovePos;

	/// <summary>
	/// Holds begin minus end for the skill button scale, also filled in Awake.
	/// </summary>
	private Vector3 m_useSkillButtonScale;

	[SerializeField]
	private float slotCoolTime;

	[SerializeField]
	private bool m_isVisibleEffect;

	[SerializeField]
	private Share.ELEMENT_TYPE m_elementType;

	[SerializeField]
	private Share.ATTACK_ICON_TYPE m_attackIconType;

	[SerializeField]
	private Share.SKILL_STATUS_ICON_TYPE m_skillStatusIconType;

	private Action m_actionOnSkillUsingEffect;

	private Vector3 m_beginUseSkillEffectPos = Vector3.zero;

	/// <summary>
	/// When the toggle is on, the button object shifts 30 units left to this position, and it
	/// returns to the origin when off.
	/// </summary>
	private Vector3 m_endUseSkillEffectPos = Vector3.left * 30f;

	private Vector3 m_beginUseSkillButtonPos = new Vector3(-110f, -1f, 0f);

	private Vector3 m_endUseSkillButtonPos = new Vector3(-80f, -1f, 0f);

	private Vector3 m_beginUseSkillButtonScale = Vector3.one;

	private Vector3 m_endUseSkillButtonScale = new Vector3(0.4f, 0.4f, 1f);

	[SerializeField]
	private bool m_enableTouchSkillButton = true;

	/// <summary>
	/// Fetches the singleton on first use and reuses it. The lookup repeats while the cached
	/// reference is still null.
	/// </summary>
	private GUI_BattleB_Properties _proFab
	{
		get
		{
			if (this.m_battleProperties == null)
			{
				this.m_battleProperties = SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance;
			}
			return this.m_battleProperties;
		}
	}

	private void Awake()
	{
		// Move span is (-110,-1,0)-(-80,-1,0) = (-30,0,0), and scale span is (1,1,1)-(0.4,0.4,1) =
		// (0.6,0.6,0).
		this.m_useSKillButtonMovePos = this.m_beginUseSkillButtonPos - this.m_endUseSkillButtonPos;
		this.m_useSkillButtonScale = this.m_beginUseSkillButtonScale - this.m_endUseSkillButtonScale;
	}

	private void Update()
	{
	}

	/// <summary>
	/// The stored value is also written to the gauge sprite's fillAmount, so the gauge and the
	/// getter always agree.
	/// </summary>
	public float buttonCollTimeProgress
	{
		set
		{
			this.slotCoolTime = value;
			this.m_backSkillGuageSprite.fillAmount = value;
		}
		get
		{
			return this.slotCoolTime;
		}
	}

	/// <summary>
	/// False greys the unit image and true restores white; the stored flag is what the getter
	/// returns.
	/// </summary>
	public bool setActiveButtonIcon
	{
		set
		{
			this.m_enableTouchSkillButton = value;
			this.unitImage.color = ((!value) ? Color.gray : Color.white);
		}
		get
		{
			return this.m_enableTouchSkillButton;
		}
	}

	/// <summary>
	/// True applies factor 1, which gives the begin scale and position; false applies factor 0,
	/// which gives the end values.
	/// </summary>
	public bool isVisibleEffect
	{
		get
		{
			return this.m_isVisibleEffect;
		}
		set
		{
			this.m_isVisibleEffect = value;
			this.activeEffect.gameObject.SetActive(value);
			if (value)
			{
				this.TweenUpdateSkillButton(1f);
			}
			else
			{
				this.TweenUpdateSkillButton(0f);
			}
		}
	}

	public Share.ELEMENT_TYPE elementType
	{
		set
		{
			this.m_elementType = value;
			this.elementTypeSprite.spriteName = GUI_SpriteName.instance.GetElementType(value);
		}
		get
		{
			return this.m_elementType;
		}
	}

	public Share.ATTACK_ICON_TYPE attackIconType
	{
		set
		{
			this.m_attackIconType = value;
			this.attackTypeSprite.spriteName = GUI_SpriteName.instance.GetAttackType(value);
		}
		get
		{
			return this.m_attackIconType;
		}
	}

	public Share.SKILL_STATUS_ICON_TYPE skillStatusIconType
	{
		set
		{
			this.m_skillStatusIconType = value;
			this.debuffTypeSprite.spriteName = GUI_SpriteName.instance.GetSkillStatusIconType(value);
		}
		get
		{
			return this.m_skillStatusIconType;
		}
	}

	/// <summary>
	/// Maps directly to the box collider, so false stops the slot from receiving touches.
	/// </summary>
	public bool touchSkillButton
	{
		get
		{
			return this.m_boxCollider.enabled;
		}
		set
		{
			this.m_boxCollider.enabled = value;
		}
	}

	public bool isUIButtonActive
	{
		get
		{
			return this.m_skillToggleButton.value;
		}
		set
		{
			// Writes to the toggle only when the value actually differs.
			if (this.m_skillToggleButton.value != value)
			{
				this.m_skillToggleButton.value = value;
			}
		}
	}

	/// <summary>
	/// Reads the toggle state after a change. When on, it shows the effect, shifts the button,
	/// makes this slot the sortie unit if it is not already, and plays the SELECT action; when off,
	/// it hides the effect and moves the button back.
	/// </summary>
	public void OnValueChange()
	{
		if (this.m_skillToggleButton.value)
		{
			this.activeEffect.gameObject.SetActive(true);
			this.m_buttonObject.localPosition = this.m_endUseSkillEffectPos;
			if (this._proFab.sortieUnit != this.m_unitSlotIndex)
			{
				this._proFab.sortieUnit = this.m_unitSlotIndex;
			}
			ShareAction.Instance.GameAction(Share.ACTION.SELECT, null);
		}
		else
		{
			this.activeEffect.gameObject.SetActive(false);
			this.m_buttonObject.localPosition = this.m_beginUseSkillEffectPos;
		}
	}

	/// <summary>
	/// Ignored unless the effect is visible. selectedSkillIndex is set before the compare-unit
	/// handlers run.
	/// </summary>
	public void OnClickSkillButton()
	{
		if (this.isVisibleEffect)
		{
			ShareAction.Instance.GameAction(Share.ACTION.TAP, null);
			this._proFab.selectedSkillIndex = this.m_unitSlotIndex;
			EventDelegate.Execute(this._proFab.OnClickCompareUnitButton);
		}
	}

	/// <summary>
	/// Restarts both tweens from their beginning, so each call replays the full effect.
	/// </summary>
	public void StartSkillUsingEffect(Action actionOnSkillUsingEffect)
	{
		this.activeEffect.gameObject.SetActive(false);
		this.m_actionOnSkillUsingEffect = actionOnSkillUsingEffect;
		this.m_tweenScale.ResetToBeginning();
		this.m_tweenScale.enabled = true;
		this.m_tweenAlpha.ResetToBeginning();
		this.m_tweenAlpha.enabled = true;
		this.m_goSkillUsingEffect.SetActive(true);
	}

	/// <summary>
	/// Calls the stored action with no null check, so a non-null action must have been stored by
	/// StartSkillUsingEffect first.
	/// </summary>
	public void OnCompleteSkillUsingEffect()
	{
		this.m_goSkillUsingEffect.SetActive(false);
		this.m_actionOnSkillUsingEffect();
	}

	/// <summary>
	/// Linear blend from the end values toward the begin values. Example: factor 0.5 gives scale
	/// 0.4+0.3 = 0.7 and x position -80-15 = -95.
	/// </summary>
	private void TweenUpdateSkillButton(float factor)
	{
		this.m_useSkillEffectObject.localScale = this.m_endUseSkillButtonScale + this.m_useSkillButtonScale * factor;
		this.m_useSkillEffectObject.localPosition = this.m_endUseSkillButtonPos + this.m_useSKillButtonMovePos * factor;
	}

	/// <summary>
	/// The getter reports only the gauge sprite's own active flag, even though the setter also
	/// toggles the skill button.
	/// </summary>
	public bool guiActive
	{
		set
		{
			this.m_backSkillGuageSprite.gameObject.SetActive(value);
			this.m_useSkillButton.gameObject.SetActive(value);
		}
		get
		{
			return this.m_backSkillGuageSprite.gameObject.activeSelf;
		}
	}
}
