/*
 * Draws up to three ropes from this object toward three target transforms, each first as an
 * animated shot and then as a straight range line. SetRope resets the LineRenderers under
 * Eff_Rope01 and moves the state machine to Start, and Update then runs RopeTeamProc every frame.
 * Ropes are only animated, through RopeUpdate, in the Wait and End states, and state changes
 * follow the IsRoping flag of the SwipeTeam on the same GameObject. RopeBreak fades a rope that
 * RopeUpdate collapses 0.1 seconds later, and StopRope tears everything down and returns the team
 * to Standby.
 */
using UnityEngine;
using System;

public class SwipeRope : MonoBehaviour
{
	private enum RopeTeamStat
	{
		None,
		Start,
		Wait,
		End,
		Finished
	}

	/// <summary>
	/// Stays None until SetRope, then goes Start, Wait, End, Finished as IsRoping flips; StopRope
	/// puts it back to None.
	/// </summary>
	private SwipeRope.RopeTeamStat ropeTeamStat;

	private float stateTime;

	private LineRenderer[] lineShotRenderer = new LineRenderer[3];

	private LineRenderer[] lineRangeRenderer = new LineRenderer[3];

	private Transform[] targetsTransform = new Transform[3];

	private GameObject[] ropeShotObject = new GameObject[3];

	/// <summary>
	/// These defaults are replaced in SetRope; each entry counts down to the moment its rope fires.
	/// </summary>
	private float[] shotDelayTime = new float[]
	{
		0f,
		0.1f,
		0.2f
	};

	/// <summary>
	/// Per-rope break countdown; zero or less means no break is pending.
	/// </summary>
	private float[] targetCheckTime = new float[3];

	/// <summary>
	/// Shot effects created when a rope fires; StopRope destroys them.
	/// </summary>
	private GameObject[] shotEffect = new GameObject[3];

	private SwipeTeam colorEmiterTeam;

	private void Start()
	{
		this.colorEmiterTeam = base.gameObject.GetComponent<SwipeTeam>();
	}

	private void Update()
	{
		this.RopeTeamProc();
	}

	public void SetRope(Transform tp0, Transform tp1, Transform tp2)
	{
		Color col = new Color(0f, 0f, 0f, 1f);
		for (int i = 0; i < 3; i++)
		{
			// ToString("00") builds child paths such as Eff_Rope01/Rope01_Shot01 for i = 0.
			this.lineShotRenderer[i] = base.transform.FindChild("Eff_Rope01/Rope" + (i + 1).ToString("00") + "_Shot" + (i + 1).ToString("00")).GetComponent<LineRenderer>();
			this.lineRangeRenderer[i] = base.transform.FindChild("Eff_Rope01/Rope" + (i + 1).ToString("00")).GetComponent<LineRenderer>();
			// Opaque black fill is the unbroken look; RopeBreak switches it to transparent white.
			this.lineRangeRenderer[i].material.SetColor("_FillCol", col);
			this.lineRangeRenderer[i].SetPosition(1, Vector3.zero);
			this.lineRangeRenderer[i].enabled = false;
			this.lineShotRenderer[i].enabled = false;
			this.targetCheckTime[i] = 0f;
			this.ropeShotObject[i] = base.transform.FindChild("Eff_Rope01/Rope@Shot" + (i + 1).ToString("00")).gameObject;
			// Gives delays of 0.1, 0.2 and 0.3 seconds, so the ropes fire one after another.
			this.shotDelayTime[i] = i * 0.1f + 0.1f;
		}
		this.targetsTransform[0] = tp0;
		this.targetsTransform[1] = tp1;
		this.targetsTransform[2] = tp2;
		this.ropeTeamStat = SwipeRope.RopeTeamStat.Start;
		this.stateTime = 0f;
	}

	public void StopRope()
	{
		for (int i = 0; i < 3; i++)
		{
			this.ropeShotObject[i].animation.Stop();
			this.lineShotRenderer[i].enabled = false;
			this.lineRangeRenderer[i].enabled = false;
			this.targetsTransform[i] = null;
			this.ropeShotObject[i].SetActive(false);
			UnityEngine.Object.Destroy(this.shotEffect[i]);
			this.shotEffect[i] = null;
		}
		this.colorEmiterTeam.IsRoping = false;
		this.ropeTeamStat = SwipeRope.RopeTeamStat.None;
		this.colorEmiterTeam.ChangeStat(SwipeTeam.TeamStat.Standby);
	}

	private void RopeTeamProc()
	{
		switch (this.ropeTeamStat)
		{
		case SwipeRope.RopeTeamStat.None:
			break;
		// Moves on only once IsRoping is false, and then puts the team members into Attack.
		case SwipeRope.RopeTeamStat.Start:
			this.stateTime += Time.deltaTime;
			if (!this.colorEmiterTeam.IsRoping)
			{
				this.ropeTeamStat = SwipeRope.RopeTeamStat.Wait;
				this.colorEmiterTeam.ChangeMemberStat(SwipeTeam.TeamStat.Attack);
			}
			break;
		case SwipeRope.RopeTeamStat.Wait:
			this.RopeUpdate();
			// IsRoping turning true here ends the ropes, breaking each one whose range line is
			// showing.
			if (this.colorEmiterTeam.IsRoping)
			{
				this.ropeTeamStat = SwipeRope.RopeTeamStat.End;
				for (int i = 0; i < 3; i++)
				{
					if (this.lineRangeRenderer[i] && this.lineRangeRenderer[i].enabled)
					{
						this.RopeBreak(i);
					}
				}
			}
			break;
		case SwipeRope.RopeTeamStat.End:
			this.RopeUpdate();
			// End keeps animating breaking ropes until IsRoping clears again.
			if (!this.colorEmiterTeam.IsRoping)
			{
				this.ropeTeamStat = SwipeRope.RopeTeamStat.Finished;
			}
			break;
		case SwipeRope.RopeTeamStat.Finished:
			break;
		}
	}

	private void RopeUpdate()
	{
		for (int i = 0; i < 3; i++)
		{
			if (this.targetsTransform[i])
			{
				// A rope still waiting to fire; when its delay reaches zero it spawns its shot,
				// aimed at the target, and starts at zero scale.
				if (this.shotDelayTime[i] > 0f)
				{
					this.shotDelayTime[i] -= Time.deltaTime;
					if (this.shotDelayTime[i] <= 0f)
					{
						this.ropeShotObject[i].SetActive(true);
						this.ropeShotObject[i].animation.Stop();
						this.ropeShotObject[i].animation.Play("Shot01");
						Vector3 shotDirection = this.targetsTransform[i].position - this.ropeShotObject[i].transform.position;
						Quaternion rotation = Quaternion.LookRotation(shotDirection);
						this.shotEffect[i] = this.colorEmiterTeam.psbSwipeBattle.ViewRopeShotEffect(this.ropeShotObject[i].transform.position, rotation);
						this.lineShotRenderer[i].enabled = true;
						this.ropeShotObject[i].transform.localScale = Vector3.zero;
					}
					else
					{
						// This leaves the whole loop, so ropes with a higher index are not updated
						// until this one has fired.
						break;
					}
				}
				else
				{
					if (this.targetCheckTime[i] > 0f)
					{
						this.targetCheckTime[i] -= Time.deltaTime;
						// A pending break ends here: both lines collapse to the origin, the range
						// line hides and the break effect shows at the target.
						if (this.targetCheckTime[i] <= 0f)
						{
							this.lineRangeRenderer[i].SetPosition(1, Vector3.zero);
							// Positions 0 to 20 match the 21 bones sampled below.
							for (int j = 0; j <= 20; j++)
							{
								this.lineShotRenderer[i].SetPosition(j, Vector3.zero);
							}
							this.lineRangeRenderer[i].enabled = false;
							this.colorEmiterTeam.psbSwipeBattle.ViewRopeBreakEffect(this.targetsTransform[i].position);
						}
					}
					// Once the Shot01 animation ends, the rope hands over from the shot line to
					// the straight range line.
					if (this.lineShotRenderer[i].enabled && !this.ropeShotObject[i].animation.IsPlaying("Shot01") && !this.lineRangeRenderer[i].enabled)
					{
						this.lineRangeRenderer[i].enabled = true;
						this.lineShotRenderer[i].enabled = false;
						this.ropeShotObject[i].SetActive(false);
					}
				}
				if (this.lineShotRenderer[i].enabled)
				{
					for (int k = 0; k <= 20; k++)
					{
						// Bones Bone000 to Bone020 are turned into this object's local space
						// because the line points are local.
						Transform bone = this.ropeShotObject[i].transform.FindChild("Bone_Root/Bone" + k.ToString("000"));
						this.lineShotRenderer[i].SetPosition(k, base.transform.worldToLocalMatrix.MultiplyPoint3x4(bone.transform.position));
					}
					Vector3 targetDirection = this.targetsTransform[i].position - this.ropeShotObject[i].transform.position;
					Quaternion rotation2 = Quaternion.LookRotation(targetDirection);
					float distance = targetDirection.magnitude;
					this.ropeShotObject[i].transform.rotation = rotation2;
					// Scales uniformly by the distance to the target, e.g. a target 7 units away
					// gives (7, 7, 7).
					this.ropeShotObject[i].transform.localScale = new Vector3(distance, distance, distance);
				}
				else if (this.lineRangeRenderer[i].enabled)
				{
					// Position 0 stays at the origin; position 1 follows the target as it moves.
					this.lineRangeRenderer[i].SetPosition(1, base.transform.worldToLocalMatrix.MultiplyPoint3x4(this.targetsTransform[i].position));
				}
			}
		}
	}

	public void RopeBreak(int no)
	{
		// Only a visible range line with no break already pending starts a break, so repeated
		// calls do not restart the 0.1 second countdown.
		if (this.targetsTransform[no] && this.lineRangeRenderer[no] && this.lineRangeRenderer[no].enabled && this.targetCheckTime[no] <= 0f)
		{
			this.targetCheckTime[no] = 0.1f;
			Color col = new Color(1f, 1f, 1f, 0f);
			this.lineRangeRenderer[no].material.SetColor("_FillCol", col);
		}
	}
}
