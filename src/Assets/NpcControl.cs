/*
 * Drives a town NPC between standing and walking toward a target point, and plays its sprite
 * animations through a SprAnimControlTown on the same object. Callers change State and the
 * animation through the Set methods or StartMovePosition. Update calls MoveProc every frame, which
 * moves a walking NPC forward and switches it back to the wait animation when it arrives. Awake
 * must find the SprAnimControlTown component, because every animation change goes through it.
 */
using UnityEngine;

public class NpcControl : MonoBehaviour
{
	//-----------------------------------------------------
	// The public define
	public enum NpcState
	{
		None = 0,
		Standby,		// 待機.

		Walk,			// 移動.
	}

	public enum NpcAnimNum
	{
		/// <summary>
		/// Values from Standby upward index anim_label in order, so Standby plays "Action01" and
		/// Sit plays "Action07"; a new value needs a label at the same position.
		/// </summary>
		None = -1,
		Standby = 0,
		Standby2,
		Run,
		Walk,
		Pleased,
		Appeal,
		Sit
	}
	
	//-----------------------------------------------------
	// The private member
	private static string[] anim_label = new string[]{
		"Action01",
		"Action02",
		"Action03",
		"Action04",
		"Action05",
		"Action06",
		"Action07",
	};
	// 歩く速度.
	private float m_Speed = 1.0f;

	// 移動方向.
	private Vector3 m_MoveVector;

	private SprAnimControlTown m_spcon;
	private int m_TalkID = -1;

	//-----------------------------------------------------
	// The public member
	public NpcState State;
	public NpcAnimNum CurAnimNum = NpcAnimNum.None;
	public NpcAnimNum WaitAnimNum = NpcAnimNum.Standby2;
	
	//-----------------------------------------------------
	// The public member function
	public void SetPosition(Vector3 pos)
	{
		transform.position = pos;
		// Setting the target to the new position stops a leftover walk target from pulling the NPC
		// back.
		m_MoveVector = transform.position;
	}

	public void StartMovePosition(Vector3 pos, float ispeed = 1.0f, bool is_run = false)
	{
		m_MoveVector = pos;
		m_Speed = ispeed;
		// Facing the target is required because MoveProc moves along transform.forward, not
		// straight toward m_MoveVector.
		transform.LookAt(m_MoveVector);

		// 歩きステートをセットする.
		State = NpcState.Walk;

		if (is_run) ChangeAnimation(NpcAnimNum.Run);
		else ChangeAnimation(NpcAnimNum.Walk);

		m_spcon.RotBillboard();
	}

	public void SetWait()
	{
		m_MoveVector = transform.position;
		State = NpcState.Standby;
		ChangeAnimation(WaitAnimNum);
	}

	public void SetStandby(bool is_sub)
	{
		m_MoveVector = transform.position;
		State = NpcState.Standby;
		if (!is_sub) ChangeAnimation(NpcAnimNum.Standby);
		else ChangeAnimation(NpcAnimNum.Standby2);
	}

	public void SetPleased()
	{
		m_MoveVector = transform.position;
		State = NpcState.Standby;
		ChangeAnimation(NpcAnimNum.Pleased);
	}

	public void SetAppeal()
	{
		m_MoveVector = transform.position;
		State = NpcState.Standby;
		ChangeAnimation(NpcAnimNum.Appeal);
	}

	public void SetSit()
	{
		m_MoveVector = transform.position;
		State = NpcState.Standby;
		ChangeAnimation(NpcAnimNum.Sit);
	}
	
	private void ChangeAnimation(NpcAnimNum an_num)
	{
		// A request for the animation already playing is ignored, so that animation does not
		// restart from its first frame.
		if (CurAnimNum != an_num)
		{
			CurAnimNum = an_num;
			m_spcon.StartAnim(anim_label[(int)an_num]);
		}
	}

	public void SetTalkID(int id)
	{
		m_TalkID = id;
	}

	public int GetTalkID()
	{
		return m_TalkID;
	}

	//-----------------------------------------------------
	// The MonoBehaviour Member.
	void Awake()
	{
		m_spcon = this.GetComponent<SprAnimControlTown>();
	}
	
	// Use this for initialization
	void Start ()
	{
		State = NpcState.Standby;
		ChangeAnimation(WaitAnimNum);
	}
	
	// Update is called once per frame
	void Update ()
	{
		MoveProc();
	}

	public void MoveProc()
	{
		if (State != NpcState.Walk)
		{
			transform.Translate(Vector3.zero);
		}
		else
		{
			transform.Translate (transform.forward * m_Speed * Time.deltaTime, Space.World);
			// Snaps onto the target once it is within two frames of travel and ends the walk. For
			// example, speed 1 at 0.02 s per frame gives a threshold of 0.04.
			if (Vector3.Distance(transform.position, m_MoveVector) < m_Speed * Time.deltaTime * 2)
			{
				transform.position = m_MoveVector;
				State = NpcState.Standby;
				ChangeAnimation(WaitAnimNum);
			}
		}
	}
}
