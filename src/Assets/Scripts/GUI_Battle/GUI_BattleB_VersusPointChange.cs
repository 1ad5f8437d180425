/*
 * Animates the versus-point change window. Show fills the labels and starts the CountPoint
 * coroutine. After 0.2 s the coroutine enables skipping, adds one hundredth of the gain per frame
 * for 100 frames, and then snaps to the exact total. Skip has two stages: during the count it ends
 * the count early, and once the count is finished it closes the window. At that point it either
 * opens the reward alert or runs the completion callback.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class GUI_BattleB_VersusPointChange : GUI_BattleB_BaseWindow
{
	[SerializeField]
	private UIButton m_buttonSkip;

	[SerializeField]
	private UILabel m_labelBonusName;

	[SerializeField]
	private UILabel m_labelVersusPoint;

	[SerializeField]
	private UILabel m_labelPointFoot;

	[SerializeField]
	private GameObject m_goSimpleUnitView;

	[SerializeField]
	private Transform m_unitViewParent;

	[SerializeField]
	private GUI_BattleB_AlertWindow m_alertWindow_itemRecieve;

	private GUI_TownB_UnitSimpleView m_simpleView;

	private string m_changeText;

	private bool m_finishedAction;

	private int m_resultVersusPoint;

	private bool m_canSkip;

	private int m_recordBonusId;

	private Action m_onComplete;

	private int m_changedPoint;

	private int m_changeVersusPoint;

	private void Awake()
	{
		// Instantiates the unit view under the parent at 0.75 scale, raises its depth by 3 and
		// strips its button component.
		GameObject gameObject = NGUITools.AddChild(this.m_unitViewParent.gameObject, this.m_goSimpleUnitView);
		gameObject.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
		this.m_simpleView = gameObject.GetComponent<GUI_TownB_UnitSimpleView>();
		this.m_simpleView.addDepth(3);
		this.m_simpleView.ࡨ = GUIEnum.UnitSimpleViewType.lvOnly;
		this.m_simpleView.removeButtionComponent();
	}

	public void Show(ShareBattleResult.GetVersusPoint p_bonusResult, Action p_onAction)
	{
		base.gameObject.SetActive(true);
		this.m_simpleView.setTroopsData(p_bonusResult.troopsData, false);
		this.m_labelBonusName.text = p_bonusResult.name;
		this.changeVersusPoint = p_bonusResult.baseVersusPoint;
		// Non-negative gains get a "+". Negative values bring their own minus sign from the
		// format. This prefix must be set before point, whose setter uses it.
		this.m_changeText = "対戦ポイント " + ((p_bonusResult.getVersusBattlePoint < 0) ? string.Empty : "+");
		this.point = p_bonusResult.getVersusBattlePoint;
		// The final total is fixed here, before the coroutine starts changing changeVersusPoint.
		this.m_resultVersusPoint = this.changeVersusPoint + this.point;
		this.m_recordBonusId = p_bonusResult.recordBonusId;
		this.m_onComplete = p_onAction;
		// Started by name so that Skip can stop it with StopCoroutine using the same name.
		base.StartCoroutine("CountPoint");
	}

	private int point
	{
		set
		{
			this.m_changedPoint = value;
			this.m_labelVersusPoint.text = this.m_changeText + string.Format("{0:#,###0}", value);
		}
		get
		{
			return this.m_changedPoint;
		}
	}

	private int changeVersusPoint
	{
		set
		{
			this.m_changeVersusPoint = value;
			this.m_labelPointFoot.text = "対戦ポイント " + string.Format("{0:#,###0}", value);
		}
		get
		{
			return this.m_changeVersusPoint;
		}
	}

	private IEnumerator CountPoint()
	{
		yield return new WaitForSeconds(0.2f);
		this.m_canSkip = true;
		this.m_buttonSkip.enabled = true;
		// Each frame adds a step truncated to an integer. Example: a gain of 250 gives a step of
		// 2.5, so 2 is added per frame and 200 arrives after 100 frames; Result then adds the
		// missing 50. A gain of -250 steps by -2.
		float step = (float)this.point * 0.01f;
		for (int i = 0; i < 100; i++)
		{
			this.changeVersusPoint += (int)step;
			yield return null;
		}
		this.Result();
	}

	private void Result()
	{
		this.changeVersusPoint = this.m_resultVersusPoint;
		this.m_finishedAction = true;
	}

	/// <summary>
	/// Before the 0.2 s delay ends, Skip does nothing. During the count it stops the coroutine and
	/// snaps to the total. After that, when a reward id is positive and the alert is hidden, it
	/// opens the alert instead of completing. Otherwise, for example when the alert is already
	/// open, it hides the alert, disables the skip button and runs the completion callback.
	/// </summary>
	public void Skip()
	{
		if (!this.m_finishedAction)
		{
			if (!this.m_canSkip)
			{
				return;
			}
			base.StopCoroutine("CountPoint");
			this.Result();
		}
		else
		{
			base.gameObject.SetActive(false);
			if (this.m_recordBonusId > 0 && !this.m_alertWindow_itemRecieve.gameObject.activeSelf)
			{
				this.m_alertWindow_itemRecieve.Show("対戦ポイント報酬を獲得しました", "対戦ポイント報酬を獲得しました！\n受信ボックスより報酬を受け取ってください。", null);
			}
			else
			{
				this.m_alertWindow_itemRecieve.Hide();
				this.m_buttonSkip.enabled = false;
				if (this.m_onComplete != null)
				{
					this.m_onComplete();
				}
			}
		}
	}
}
