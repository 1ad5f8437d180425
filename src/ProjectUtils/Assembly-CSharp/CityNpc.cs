/*
 * Drives one town NPC: it walks between the move points in its parameters, shows a talk balloon
 * when clicked, and hands bonus handling to a CityNpcBonus component that Init adds. Init must run
 * first, because Update, Click and the properties use Parameter and Control without null checks.
 * Update applies at most one of three things each frame, in priority order: the wait after a bonus
 * is collected, the wait after a talk click, and patrol movement. Exhibition NPCs get no bonus
 * component and ignore Update and Click. The animation that NpcControl is playing decides which
 * effect object is shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

public class CityNpc : CityCharBase
{
	[SerializeField]
	private TownNpcData.NpcParameter _Parameter;
	public TownNpcData.NpcParameter Parameter
	{
		get
		{
			return this._Parameter;
		}
		protected set
		{
			this._Parameter = value;
		}
	}

	/// <summary>
	/// Returns 0 when no parameter has been assigned yet.
	/// </summary>
	public int No
	{
		get
		{
			int result;
			if (this.Parameter != null)
			{
				result = this.Parameter.No;
			}
			else
			{
				result = 0;
			}
			return result;
		}
	}

	/// <summary>
	/// Needs a Parameter from Init; there is no null guard here.
	/// </summary>
	public bool IsStay
	{
		get
		{
			return this.Parameter.MoveType == TownNpcData.NpcMoveType.None;
		}
	}

	public bool _IsBounus
	{
		get
		{
			return this.IsBonusActive;
		}
	}

	private NpcControl _NpcControl;
	public NpcControl Control
	{
		get
		{
			return this._NpcControl;
		}
		protected set
		{
			this._NpcControl = value;
		}
	}

	public NpcControl.NpcAnimNum _State
	{
		get
		{
			return this.Control.CurAnimNum;
		}
	}

	[SerializeField]
	private bool _IsExhibition;
	public bool IsExhibition
	{
		get
		{
			return this._IsExhibition;
		}
		private set
		{
			this._IsExhibition = value;
		}
	}

	/// <summary>
	/// True only when the move type is not None and the parameter reports move points.
	/// </summary>
	private bool _CanMove
	{
		get
		{
			return this.Parameter.MoveType != TownNpcData.NpcMoveType.None && this.Parameter.HasMovePoints;
		}
	}

	/// <summary>
	/// Caches the transform on first use and returns a point one unit above the pivot, so (3,0,5)
	/// gives (3,1,5); talk and bonus balloons are anchored here.
	/// </summary>
	public override Vector3 HeadPosition
	{
		get
		{
			if (this._CachedTransform == null)
			{
				this._CachedTransform = base.transform;
			}
			Transform cachedTransform = this._CachedTransform;
			Vector3 position = cachedTransform.position;
			position.y += 1f;
			return position;
		}
	}

	public override int BalloonTypeNo
	{
		get
		{
			return this.No;
		}
	}

	private GameObject _EffectObjectAppeal;
	private GameObject _EffectObjectHeart;
	public Transform[] MovePoints;
	private bool _Restart;
	private float _MoveWaitTime = 0f;
	private GUI_TownB_Balloon _TalkBalloon;

	/// <summary>
	/// Writing a non-empty string rebuilds the talk balloon with that text; writing null or empty
	/// hides it.
	/// </summary>
	private string _SpeechText
	{
		get
		{
			return this._Speech;
		}
		set
		{
			this._Speech = value;
			this.IsTalkBalloon = !string.IsNullOrEmpty(this._Speech);
		}
	}

	/// <summary>
	/// Zero means no talk. The value is forced to 0 while the manager has NPC text balloons turned
	/// off, which makes Click do nothing for an NPC with no bonus.
	/// </summary>
	private int _MessageTypeNo
	{
		get
		{
			int result;
			if (this.Parameter != null)
			{
				result = this.Parameter.MessageTypeNo;
			}
			else
			{
				result = 0;
			}
			int num = result;
			if (num != 0 && !SingletonMonoBehaviour<CityNpcManager>.Instance.ShowNpcTextBalloon)
			{
				num = 0;
			}
			return num;
		}
	}

	/// <summary>
	/// Reads true only when the current balloon is a GUI_TownB_BalloonText. The setter always hides
	/// the old balloon first, so setting true again rebuilds it at the current head position.
	/// </summary>
	public bool IsTalkBalloon
	{
		get
		{
			return this._TalkBalloon != null && (this._TalkBalloon as GUI_TownB_BalloonText) != null;
		}
		private set
		{
			if (this._TalkBalloon != null)
			{
				this._TalkBalloon.Hide();
				this._TalkBalloon = null;
			}
			if (value)
			{
				this._TalkBalloon = SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.AddBalloonText(this.HeadPosition, this._Speech, this.BalloonTypeNo);
			}
		}
	}

	private string _Speech = "異常なしであります";
	public float ClickAfterWaitTime = 5f;
	public float GetBonusAfterWaitTime = 2f;
	private CityNpcBonus _BonusNpcComponent;
	/// <summary>
	/// Reads None and ignores writes when there is no bonus component, as for exhibition NPCs.
	/// </summary>
	public CityNpcBonus.NpcStat BonusNpcStat
	{
		get
		{
			CityNpcBonus.NpcStat result;
			if (this._BonusNpcComponent != null)
			{
				result = this._BonusNpcComponent._BonusNpcStat;
			}
			else
			{
				result = CityNpcBonus.NpcStat.None;
			}
			return result;
		}
		set
		{
			if (this._BonusNpcComponent != null)
			{
				this._BonusNpcComponent._BonusNpcStat = value;
			}
		}
	}

	public bool IsBonusActive
	{
		get
		{
			return this._BonusNpcComponent != null && this._BonusNpcComponent._IsBalloon;
		}
	}

	private float _WaitTimeAfterClick = 0f;
	private float _WaitTimeAfterGetBonus = 0f;
	/// <summary>
	/// -1 means no move has started yet; the first StartMove raises it to 0.
	/// </summary>
	private int _MoveIndex = -1;

	/// <summary>
	/// The bonus wait has priority, and the click countdown is paused while it runs. For example,
	/// with GetBonusAfterWaitTime at 2, SetWait runs about 2 seconds after GetBonusEvt and resets
	/// the animation and the bonus state.
	/// </summary>
	public void Update()
	{
		if (this.IsExhibition)
		{
			return;
		}
		if (this._WaitTimeAfterGetBonus > 0f)
		{
			this._WaitTimeAfterGetBonus -= Time.deltaTime;
			if (this._WaitTimeAfterGetBonus <= 0f)
			{
				this.SetWait();
				this._WaitTimeAfterGetBonus = 0f;
			}
		}
		else if (this._WaitTimeAfterClick > 0f)
		{
			this._WaitTimeAfterClick -= Time.deltaTime;
			if (this._WaitTimeAfterClick <= 0f)
			{
				this.SetWait();
				this.IsTalkBalloon = false;
				this._WaitTimeAfterClick = 0f;
			}
		}
		else if (this._CanMove)
		{
			this.MoveProc();
		}
	}

	/// <summary>
	/// Returns while walking, so the wait set by StartMove counts down only after the NPC has
	/// stopped; it acts as the pause at each destination.
	/// </summary>
	private void MoveProc()
	{
		if (this.Control.State == NpcControl.NpcState.Walk)
		{
			return;
		}
		if (this._MoveWaitTime > 0f)
		{
			this._MoveWaitTime -= Time.deltaTime;
		}
		if (this._MoveIndex == -1 || this._MoveWaitTime <= 0f)
		{
			this.StartMove();
		}
	}

	/// <summary>
	/// Unknown wait types fall back to Standby2. Both effects are spawned hidden. The bonus
	/// handlers map appeal to Normal, the opened window to Pleased, and a collected bonus to
	/// Disappear plus a delayed SetWait. Time-up cancels that delay and returns to waiting at once.
	/// </summary>
	public void Init(TownNpcData.NpcParameter parameter, bool isExhibition = false)
	{
		this.Parameter = parameter;
		this.IsExhibition = isExhibition;
		if (this.Control == null)
		{
			this.Control = base.GetComponent<NpcControl>();
		}
		if (this.IsExhibition)
		{
			this.Control.WaitAnimNum = NpcControl.NpcAnimNum.Standby;
		}
		else if (this.Parameter != null)
		{
			switch (this.Parameter.WaitType)
			{
			case TownNpcData.NpcWaitType.StandBy:
			default:
				this.Control.WaitAnimNum = NpcControl.NpcAnimNum.Standby2;
				break;
			case TownNpcData.NpcWaitType.Sit:
				this.Control.WaitAnimNum = NpcControl.NpcAnimNum.Sit;
				break;
			}
		}
		this.SpawnAppealEffectObject();
		this.SpawnHeartEffectObject();
		if (!this.IsExhibition)
		{
			this._BonusNpcComponent = base.gameObject.AddComponent<CityNpcBonus>();
			this._BonusNpcComponent.Init();
			this._BonusNpcComponent.BonusAppealEvt += delegate
			{
				this.BonusNpcStat = CityNpcBonus.NpcStat.Normal;
				this.Control.SetAppeal();
				this.ChangeEffectActive();
			};
			this._BonusNpcComponent.ShowWindowEvt += delegate
			{
				this.BonusNpcStat = CityNpcBonus.NpcStat.Pleased;
				this.Control.SetPleased();
				this.ChangeEffectActive();
			};
			this._BonusNpcComponent.GetBonusEvt += delegate
			{
				this._WaitTimeAfterGetBonus = this.GetBonusAfterWaitTime;
				this.BonusNpcStat = CityNpcBonus.NpcStat.Disappear;
			};
			this._BonusNpcComponent.TimeUpEvt += delegate
			{
				this._WaitTimeAfterGetBonus = 0f;
				this.SetWait();
			};
			this._BonusNpcComponent.onChlickBallon = new Action(this.OnChlickBounusNpc);
		}
	}

	private IEnumerator GetBonusCoroutine()
	{
		yield return new WaitForSeconds(2f);
		this.SetWait();
	}

	/// <summary>
	/// The effects are refreshed after the animation changes, because ChangeEffectActive reads the
	/// current animation number.
	/// </summary>
	private void SetWait()
	{
		this.Control.SetWait();
		this.ChangeEffectActive();
		if (this.BonusNpcStat != CityNpcBonus.NpcStat.None)
		{
			this.BonusNpcStat = CityNpcBonus.NpcStat.None;
		}
	}

	private void SpawnAppealEffectObject()
	{
		string path = "Effects/System/E_Appeal01";
		this._EffectObjectAppeal = CityCharBase.SpawnPrefabInstance(path, base.transform);
		this._EffectObjectAppeal.SetActive(false);
	}

	private void SpawnHeartEffectObject()
	{
		string path = "Effects/System/E_Heart01";
		this._EffectObjectHeart = CityCharBase.SpawnPrefabInstance(path, base.transform);
		this._EffectObjectHeart.SetActive(false);
	}

	/// <summary>
	/// When _Restart is set by a click, the same point is sent again without advancing the index,
	/// and the remaining wait is kept. Otherwise the index wraps: with 3 points, index 2 becomes 3
	/// and then resets to 0. The target is the NPC's start Position unless the point is set and not
	/// flagged UseStartPositon. Speeds below 1 are raised to 1.
	/// </summary>
	private void StartMove()
	{
		if (!this._CanMove)
		{
			return;
		}
		if (!this._Restart)
		{
			this._MoveIndex++;
		}
		if (this._MoveIndex < 0 || this.Parameter.MovePoints.Length <= this._MoveIndex)
		{
			this._MoveIndex = 0;
		}
		Vector3 position = this.Parameter.Position;
		if (this.Parameter.MovePoints[this._MoveIndex].IsSet && !this.Parameter.MovePoints[this._MoveIndex].UseStartPositon)
		{
			position = this.Parameter.MovePoints[this._MoveIndex].Position;
		}
		float speed = this.Parameter.MoveSpeed;
		if (speed < 1f)
		{
			speed = 1f;
		}
		bool isRun = this.Parameter.MoveType == TownNpcData.NpcMoveType.Run;
		this.Control.StartMovePosition(position, speed, isRun);
		if (!this._Restart)
		{
			this._MoveWaitTime = this.Parameter.MovePoints[this._MoveIndex].MoveWaitTime;
		}
		else
		{
			this._Restart = false;
		}
	}

	/// <summary>
	/// A bonus balloon takes precedence over talk. Talking stops the standby animation, marks the
	/// walk for a restart toward the same point, and starts the ClickAfterWaitTime countdown, after
	/// which Update hides the balloon.
	/// </summary>
	public void Click(bool force = false)
	{
		if (this.IsExhibition)
		{
			return;
		}
		if (this._IsBounus)
		{
			this.OnChlickBounusNpc();
		}
		else if (this._MessageTypeNo > 0)
		{
			this.Control.SetStandby(false);
			this.ChangeEffectActive();
			this._SpeechText = this.CheckTalkText();
			this._Restart = true;
			this._WaitTimeAfterClick = this.ClickAfterWaitTime;
		}
	}

	private void OnChlickBounusNpc()
	{
		if (!this._IsBounus)
		{
			return;
		}
		this._BonusNpcComponent.ShowWindow();
	}

	/// <summary>
	/// Picks a text number from the table for the current message type, avoiding the one last shown
	/// when another exists. With nos {4,7} and last 4, it picks 7; with only {4}, it picks 4 again;
	/// with none, it keeps the previous id. If the lookup fails, it builds a placeholder text from
	/// the object name and message type and stores -1.
	/// </summary>
	public string CheckTalkText()
	{
		string text = string.Empty;
		int num = this.Control.GetTalkID();
		int npcTable = this.Parameter.NpcTable;
		int[] npcTextNos = NpcMessageData.GetNpcTextNos(npcTable, this._MessageTypeNo);
		if (npcTextNos.Length > 0)
		{
			if (npcTextNos.Count((int v) => v != num) > 0)
			{
				num = ShareUtils.GetAny<int>(npcTextNos.Where((int v) => v != num).ToArray<int>());
			}
			else
			{
				num = ShareUtils.GetAny<int>(npcTextNos);
			}
		}
		NpcMessageData.NpcTextParam npcTextParam = NpcMessageData.SafeGetNpcTextParamByNo(npcTable, num);
		if (npcTextParam != null)
		{
			num = npcTextParam.No;
			text = npcTextParam.Text;
		}
		else
		{
			num = -1;
			text = base.name + "\nMessageType:" + this.Parameter.MessageTypeNo;
		}
		this.Control.SetTalkID(num);
		return text;
	}
	/// <summary>
	/// Uses the manager's current bonus of the NORMAL type.
	/// </summary>
	public void SetBonus()
	{
		Share.BonusNpcData currentBonus = SingletonMonoBehaviour<CityNpcManager>.Instance.GetCurrentBonus(Share.BONUS_NPC_TYPE.NORMAL);
		this.SetBonus(currentBonus);
	}

	/// <summary>
	/// Ends any pending talk countdown and removes its balloon before the bonus component may
	/// create its own icon.
	/// </summary>
	private void SetBonus(Share.BonusNpcData bonusData)
	{
		if (this._WaitTimeAfterClick > 0f)
		{
			this.IsTalkBalloon = false;
			this._WaitTimeAfterClick = 0f;
		}
		base.StopCoroutine("GetBonusCoroutine");
		this._BonusNpcComponent.SetBonus(bonusData);
	}

	/// <summary>
	/// The appeal effect shows only in the Appeal animation, and the heart effect only in Pleased.
	/// </summary>
	private void ChangeEffectActive()
	{
		this.SetAppealEffectActive(this._State == NpcControl.NpcAnimNum.Appeal);
		this.SetHeartEffectActive(this._State == NpcControl.NpcAnimNum.Pleased);
	}

	/// <summary>
	/// When shown, the effect is placed 0.9 units above the pivot; the heart in the next method
	/// uses 1.0.
	/// </summary>
	private void SetAppealEffectActive(bool active)
	{
		if (this._EffectObjectAppeal == null)
		{
			return;
		}
		if (active)
		{
			Vector3 position = base.transform.position;
			position.y += 0.9f;
			this._EffectObjectAppeal.transform.position = position;
		}
		this._EffectObjectAppeal.SetActive(active);
	}

	private void SetHeartEffectActive(bool active)
	{
		if (this._EffectObjectHeart == null)
		{
			return;
		}
		if (active)
		{
			Vector3 position = base.transform.position;
			position.y += 1f;
			this._EffectObjectHeart.transform.position = position;
		}
		this._EffectObjectHeart.SetActive(active);
	}
}
