/*
 * Attached to a town character, this shows a clickable bonus icon over the character's head and
 * runs the claim flow, reporting each stage through four events. The owner calls Init, wires
 * onChlickBallon and the events, and then calls SetBonus, which either shows the balloon or, for a
 * running NORMAL bonus, only restarts the info countdown. A click normally leads to ShowWindow.
 * For NORMAL and FAIRY bonuses it removes the balloon and shows a reward window, going through the
 * server when RexOnlineProc is enabled, and finishes with GetBonusEvt. For a PEDDLER it opens the
 * shared peddler window, whose successful purchase or time-up later closes the balloon.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CityNpcBonus : MonoBehaviour
{
	/// <summary>
	/// Each accessor is synchronized. The constructor seeds each backing delegate with an empty
	/// handler, and the null checks before invoking cover the case where removals leave none.
	/// </summary>
	public event Action BonusAppealEvt
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.BonusAppealEventHandler = (Action)Delegate.Combine(this.BonusAppealEventHandler, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.BonusAppealEventHandler = (Action)Delegate.Remove(this.BonusAppealEventHandler, value);
		}
	}

	public event Action ShowWindowEvt
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.ShowWindowEventHandler = (Action)Delegate.Combine(this.ShowWindowEventHandler, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.ShowWindowEventHandler = (Action)Delegate.Remove(this.ShowWindowEventHandler, value);
		}
	}

	public event Action GetBonusEvt
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.GetBonusEventHandler = (Action)Delegate.Combine(this.GetBonusEventHandler, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.GetBonusEventHandler = (Action)Delegate.Remove(this.GetBonusEventHandler, value);
		}
	}

	public event Action TimeUpEvt
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.TimeUpHandler = (Action)Delegate.Combine(this.TimeUpHandler, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.TimeUpHandler = (Action)Delegate.Remove(this.TimeUpHandler, value);
		}
	}

	private CityCharBase _Npc;
	private Share.BonusNpcData _NpcInfo;
	private GUI_TownB_BalloonIcon _Balloon;
	/// <summary>
	/// The setter always tears down any existing balloon first, stopping the peddler countdown and
	/// unhooking the click handler. When the value is true, it creates an icon at the head
	/// position, so _NpcInfo must already be set.
	/// </summary>
	public bool _IsBalloon
	{
		get
		{
			return this._Balloon != null;
		}
		private set
		{
			if (this._Balloon != null)
			{
				if (this._NpcInfo != null && this._NpcInfo.bonusType == Share.BONUS_NPC_TYPE.PEDDLER)
				{
					this.StopTimeCount();
				}
				if (this.onChlickBallon != null)
				{
					this._Balloon.onClick -= this.onChlickBallon;
				}
				this._Balloon.Hide();
				this._Balloon = null;
			}
			if (value)
			{
				this._Balloon = (SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.AddBalloonIcon(this._BalloonPosition, this._BalloonType, this._BalloonTypeNo) as GUI_TownB_BalloonIcon);
				if (this.onChlickBallon != null)
				{
					this._Balloon.onClick += this.onChlickBallon;
				}
				if (this._NpcInfo.bonusType == Share.BONUS_NPC_TYPE.PEDDLER)
				{
					this.StartTimeCount();
				}
			}
		}
	}

	/// <summary>
	/// Attached to the balloon only when the balloon is created, so assigning it later does not
	/// affect a balloon already shown.
	/// </summary>
	public Action onChlickBallon;
	public CityNpcBonus.NpcStat _BonusNpcStat = CityNpcBonus.NpcStat.None;
	/// <summary>
	/// Falls back to this object's position when no CityCharBase was found.
	/// </summary>
	public Vector3 _BalloonPosition
	{
		get
		{
			Vector3 result;
			if (this._Npc != null)
			{
				result = this._Npc.HeadPosition;
			}
			else
			{
				result = base.transform.position;
			}
			return result;
		}
	}

	/// <summary>
	/// Missing info or an unlisted type gives the treasure box icon.
	/// </summary>
	private Share.BALLOON_ICON_TYPE _BalloonType
	{
		get
		{
			if (this._NpcInfo != null)
			{
				switch (this._NpcInfo.bonusType)
				{
				case Share.BONUS_NPC_TYPE.NORMAL:
					return Share.BALLOON_ICON_TYPE.TREASURE_BOX;
				case Share.BONUS_NPC_TYPE.FAIRY:
					return Share.BALLOON_ICON_TYPE.JEWEL;
				case Share.BONUS_NPC_TYPE.PEDDLER:
					return Share.BALLOON_ICON_TYPE.CRACKER;
				}
			}
			return Share.BALLOON_ICON_TYPE.TREASURE_BOX;
		}
	}

	private int _BalloonTypeNo
	{
		get
		{
			int result;
			if (this._Npc != null)
			{
				result = this._Npc.BalloonTypeNo;
			}
			else
			{
				result = 0;
			}
			return result;
		}
	}

	private Action BonusAppealEventHandler;
	private Action ShowWindowEventHandler;
	private Action GetBonusEventHandler;
	private Action TimeUpHandler;
	/// <summary>
	/// Must run before SetBonus. Only a CityPeddler subscribes to the shared peddler window. Both
	/// handlers check the current bonus type, and a purchase counts only when both the castle code
	/// and the server code are OK.
	/// </summary>
	public void Init()
	{
		this._Npc = (base.gameObject.GetComponent<CityCharBase>() as CityCharBase);
		bool flag = false;
		if (this._Npc as CityPeddler != null)
		{
			flag = true;
		}
		if (flag)
		{
			GUI_TownB_Peddler peddlerWindow = SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.GetPeddlerWindow();
			peddlerWindow.onTimeUp += delegate
			{
				if (this._NpcInfo.bonusType == Share.BONUS_NPC_TYPE.PEDDLER)
				{
					this.TimeUp();
				}
			};
			peddlerWindow.onBuy += delegate(Share.SERVER_CASTLE_CODE castle, Share.SERVER_CODE err)
			{
				if (this._NpcInfo.bonusType == Share.BONUS_NPC_TYPE.PEDDLER && castle == Share.SERVER_CASTLE_CODE.OK && err == Share.SERVER_CODE.OK)
				{
					this._IsBalloon = false;
					this.GetBonusCallback();
				}
			};
		}
	}

	/// <summary>
	/// A null bonus hides fairy and peddler characters but leaves any balloon alone. A NORMAL bonus
	/// already in DOING shows no balloon; for the rate-up and cut-plant kinds it only restarts the
	/// info countdown. Any other case raises the appeal event before the balloon is created.
	/// </summary>
	public void SetBonus(Share.BonusNpcData bonusData)
	{
		this._NpcInfo = bonusData;
		if (bonusData == null)
		{
			this.NpcVisivleOff();
			return;
		}
		if (bonusData.BonusStatus == Share.BONUS_STATUS.DOING)
		{
			Share.BONUS_NPC_TYPE bonusType = bonusData.bonusType;
			if (bonusType == Share.BONUS_NPC_TYPE.NORMAL)
			{
				switch (bonusData.KindOfBonus)
				{
				case Share.BONUS_TYPE.PRODUCTION_GRADE_RATE_UP:
				case Share.BONUS_TYPE.CUT_PLANT_TIME:
					this.ShowBonusInfomation();
					break;
				}
				return;
			}
		}
		if (this.BonusAppealEventHandler != null)
		{
			this.BonusAppealEventHandler();
		}
		this._IsBalloon = true;
	}

	private void StartTimeCount()
	{
		SingletonMonoBehaviour<CityNpcManager>.Instance.StartPeddlerBalloonTimeCount();
	}

	private void StopTimeCount()
	{
		SingletonMonoBehaviour<CityNpcManager>.Instance.StopPeddlerBalloonTimeCount();
	}

	public void TimeUp()
	{
		this.TimeUpCallback();
	}

	/// <summary>
	/// Does nothing while no balloon is shown.
	/// </summary>
	public void UpdateTimeCount(TimeSpan timeSpan)
	{
		if (!this._IsBalloon)
		{
			return;
		}
		this._Balloon.SetTimeSpan(timeSpan);
	}

	/// <summary>
	/// The show-window event is raised first, so the owner switches its animation before the window
	/// opens. A PEDDLER balloon stays up until a purchase or time-up.
	/// </summary>
	public void ShowWindow()
	{
		if (this.ShowWindowEventHandler != null)
		{
			this.ShowWindowEventHandler();
		}
		switch (this._NpcInfo.bonusType)
		{
		case Share.BONUS_NPC_TYPE.NORMAL:
		case Share.BONUS_NPC_TYPE.FAIRY:
			this._IsBalloon = false;
			this.ShowBonusWindow(new Action(this.GetBonusCallback));
			break;
		case Share.BONUS_NPC_TYPE.PEDDLER:
			this.ShowPedderWindow();
			break;
		}
	}

	private void GetBonusCallback()
	{
		if (this.GetBonusEventHandler != null)
		{
			this.GetBonusEventHandler();
		}
	}

	private void TimeUpCallback()
	{
		this._IsBalloon = false;
		if (this.TimeUpHandler != null)
		{
			this.TimeUpHandler();
		}
	}

	/// <summary>
	/// Characters that are neither fairy nor peddler are left unchanged.
	/// </summary>
	private void NpcVisivleOff()
	{
		CityFairy cityFairy = this._Npc as CityFairy;
		if (cityFairy != null)
		{
			cityFairy.AppearNo = -1;
			return;
		}
		CityPeddler cityPeddler = this._Npc as CityPeddler;
		if (cityPeddler != null)
		{
			cityPeddler.AppearNo = -1;
			return;
		}
	}

	/// <summary>
	/// With no bonus info, onFinished runs at once. When online, controls stay locked until
	/// NpcBonusExec ends.
	/// </summary>
	private void ShowBonusWindow(Action onFinished = null)
	{
		if (this._NpcInfo == null)
		{
			if (onFinished != null)
			{
				onFinished();
			}
			return;
		}
		if (RexOnlineProc.IsEnabled())
		{
			SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.lockControls = true;
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(this.NpcBonusExec(onFinished));
		}
		else
		{
			this.ShowBonusAndExec(onFinished);
		}
	}

	/// <summary>
	/// The communicating flag and the control lock are cleared after the request coroutine ends,
	/// whatever its result.
	/// </summary>
	private IEnumerator NpcBonusExec(Action onFinished)
	{
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
		yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Shop_GetBonusNpcBonus(this._NpcInfo, new Action<Share.SERVER_CASTLE_CODE, Share.SERVER_CODE, Action>(this.NpcBonusCallback), onFinished));
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
		SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.lockControls = false;
		yield break;
	}

	/// <summary>
	/// Only a castle code of OK shows the window; otherwise onFinished is never called, so
	/// GetBonusEvt is not raised. serverCode is not checked.
	/// </summary>
	private void NpcBonusCallback(Share.SERVER_CASTLE_CODE castleCode, Share.SERVER_CODE serverCode, Action onFinished)
	{
		if (castleCode == Share.SERVER_CASTLE_CODE.OK)
		{
			this.ShowBonusAndExec(onFinished);
		}
	}

	/// <summary>
	/// For NORMAL bonuses, the info panel is hidden and its countdown stopped before the window
	/// opens. Unknown kinds are treated as gold. The rate-up and cut-plant kinds start an effect
	/// ending at now plus BONUS_NPC_PLANT_TIME unless one is already running: if that span were 2
	/// hours, a claim would end 2 hours later. They then restart the info countdown. The PEDDLER
	/// case never calls onFinished.
	/// </summary>
	private void ShowBonusAndExec(Action onFinished)
	{
		Share.ACTION action = Share.ACTION.BUY;
		Share.BonusNpcData npcInfo = this._NpcInfo;
		switch (npcInfo.bonusType)
		{
		case Share.BONUS_NPC_TYPE.NORMAL:
			SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.hideBonusInfo();
			this.StopBonusInformationTimeCount();
			npcInfo.IsShowInfo = false;
			switch (npcInfo.KindOfBonus)
			{
			case Share.BONUS_TYPE.GOLD:
			default:
				SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.showGoldBonusWindow(npcInfo.Value1, onFinished);
				ShareAction.Instance.GameAction(Share.ACTION.BUY, null);
				break;
			case Share.BONUS_TYPE.PRODUCTION_GRADE_RATE_UP:
				if (npcInfo.BonusStatus != Share.BONUS_STATUS.DOING)
				{
					DateTime d = Share.ShareTime.Now;
					DateTime endDate = d.Add(CommonData.BONUS_NPC_PLANT_TIME);
					npcInfo.StartBonusEffect(endDate);
				}
				SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.showProductionGradeRateUpBonusWindow((float)npcInfo.Value2, onFinished);
				ShareAction.Instance.GameAction(Share.ACTION.BUY, null);
				this.ShowBonusInfomation();
				break;
			case Share.BONUS_TYPE.CUT_PLANT_TIME:
				if (npcInfo.BonusStatus != Share.BONUS_STATUS.DOING)
				{
					DateTime d2 = Share.ShareTime.Now;
					DateTime endDate2 = d2.Add(CommonData.BONUS_NPC_PLANT_TIME);
					npcInfo.StartBonusEffect(endDate2);
				}
				SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.showCutPlantTimeBonusWindow(npcInfo.Value1, onFinished);
				ShareAction.Instance.GameAction(Share.ACTION.BUY, null);
				this.ShowBonusInfomation();
				break;
			}
			break;
		case Share.BONUS_NPC_TYPE.FAIRY:
			SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.showJewelBonusWindow(npcInfo.Value1, onFinished);
			break;
		case Share.BONUS_NPC_TYPE.PEDDLER:
			this.ShowPedderWindow();
			ShareAction.Instance.GameAction(Share.ACTION.TAP, null);
			break;
		default:
			ShareAction.Instance.GameAction(action, null);
			if (onFinished != null)
			{
				onFinished();
			}
			break;
		}
	}

	/// <summary>
	/// Ignores missing info and any type other than PEDDLER.
	/// </summary>
	private void ShowPedderWindow()
	{
		if (this._NpcInfo == null)
		{
			return;
		}
		if (this._NpcInfo.bonusType != Share.BONUS_NPC_TYPE.PEDDLER)
		{
			return;
		}
		GUI_TownB_Peddler peddlerWindow = SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.GetPeddlerWindow();
		peddlerWindow.show(this._NpcInfo);
	}

	private void ShowBonusInfomation()
	{
		this.StartBonusInformationTimeCount();
	}

	private void StartBonusInformationTimeCount()
	{
		SingletonMonoBehaviour<CityNpcManager>.Instance.StartBonusInformationTimeCount();
	}

	private void StopBonusInformationTimeCount()
	{
		SingletonMonoBehaviour<CityNpcManager>.Instance.StopBonusInformationTimeCount();
	}

	public CityNpcBonus()
	{
		this.BonusAppealEventHandler = delegate()
		{
		};
		this.GetBonusEventHandler = delegate()
		{
		};
		this.ShowWindowEventHandler = delegate()
		{
		};
		this.TimeUpHandler = delegate()
		{
		};
	}

	/// <summary>
	/// None (-1) is the default, and it is also what CityNpc reports when it has no bonus
	/// component.
	/// </summary>
	public enum NpcStat
	{
		None = -1,
		Normal = 0,
		Pleased = 1,
		Disappear = 2
	}
}
