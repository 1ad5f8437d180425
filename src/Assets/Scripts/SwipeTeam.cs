/*
 * Runs one squad of soldiers in a battle. Each frame, Update reads the battle state from
 * psbSwipeBattle and ticks the charge, poison, attack, stun and blow timers. It then turns the
 * squad toward a target and walks, attacks, or drifts under knockback and inertia. SearchTarget
 * filters the battle's unit list and picks a target by TargetType, while SearchAttackObstacle and
 * the trigger-filled goalAreaManagedList can switch it to obstacles in the way. Attack power,
 * speed, vitality and radii are rebuilt from base values through add/mul pairs set by passive,
 * defense, special-attack and charge skills, which InitStat resets first. ChildAwake must run
 * before InitStat, because it wires the SprAnimControl that ChangeStat and ChangeMemberStat drive,
 * the formation list and the physics components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using evrovel.unity;

/// <summary>
/// A UnitBase subclass that leaves virtual hooks (AttackProc, MoveProc, CalcUnitAttackPower,
/// CalcUnitMoveSpeed, InitStatAfter, IsAttacking, GetShotPosOffset, GetHitEffectDelayTime) for
/// unit-specific subclasses to override.
/// </summary>
public class SwipeTeam : UnitBase
{
	/// <summary>
	/// Squad state held in Stat. ChangeStat maps each value to a member animation, and Update
	/// branches on Spawned, Vanish and Attack. Hit has no case in ChangeStat, so switching to it
	/// changes Stat alone and starts no animation.
	/// </summary>
	public enum TeamStat
	{
		None = 0,
		Spawned,
		Standby,
		Walk,
		Attack,
		Hit,
		Down,
		Vanish,
		Stun,
		Strip,
	};
	/// <summary>
	/// Selects how SearchTarget picks a target. Each *_SEARCH value picks exactly like its plain
	/// counterpart, but it also makes IsPeriodicalSearch return true, so the search repeats on
	/// searchTimer_. FAR_TO_NEAR searches like FAR until TargetDead turns it into NEAR.
	/// </summary>
	public enum TARGET_TYPE
	{
		NEAR = 0,
		NEAR_SPECIFIC,
		NEAR_MAINUNIT,
		FAR,
		FAR_SPECIFIC,
		MAINUNIT_ONLY,
		FAR_TO_NEAR,
		NEAR_SEARCH,
		NEAR_SPECIFIC_SEARCH,
		NEAR_MAINUNIT_SEARCH,
		FAR_SEARCH,
		FAR_SPECIFIC_SEARCH,
		MAINUNIT_ONLY_SEARCH,
	};
	/// <summary>
	/// Step of the parts-collecting mini-game run by StripTeamProc. Only Start does work there; it
	/// moves to Wait once no set move is pending.
	/// </summary>
	private enum StripTeamStat
	{
		None = 0,
		Start,
		Wait,
		End,
		Finished,
	};

	/// <summary>
	/// Extra radius handed to IsInAttackRadius while heading to a set point. Once the squad is
	/// within it, Update ends the set move and switches to Standby.
	/// </summary>
	private const float SET_MOVE_STOP_RADIUS = 0.5f;
	/// <summary>
	/// Largest z gap at which RotationForKing turns the squad toward an enemy king instead of the
	/// plain lane direction.
	/// </summary>
	private const float KING_CHECK_DIST = 10f;

	/// <summary>
	/// Inspector base values. AttackPower feeds GetAttackPower and MaxMoveSpeed feeds
	/// CalcMaxMoveSpeed. MoveVelocity feeds CalcMoveVelocity, whose result MoveProc uses as the
	/// acceleration per second.
	/// </summary>
	public float AttackPower = 10;
	public float MaxMoveSpeed = 50;
	public float MoveVelocity = 25;

	public float RotationSpeed = 5;
	/// <summary>
	/// Base attack interval. CalcAttackDuration turns it into attackDuration_, which
	/// GetAttackDuration returns.
	/// </summary>
	public float AttackDuration;
	private float attackDuration_;
	/// <summary>
	/// Base MaxVitality captured in InitStat. CalcMaxVitality writes MaxVitality, so it rebuilds
	/// from this copy; working from its own output would compound the modifiers each time it ran.
	/// </summary>
	private float maxVitality_;
	/// <summary>
	/// Base copies of AttackRadius, AttackRangeRadius and ActionCount taken in InitStat.
	/// CalcAttackRadius, CalcRangeAttackRadius and the ACTION_COUNT charge effect recompute from
	/// them.
	/// </summary>
	private float attackRadius_;
	private float attackRangeRadiusBase_;
	private int actionCount_;

	/// <summary>
	/// maxMoveSpeed_ caps the current speed moveSpeed_. MoveProc raises moveSpeed_ by moveVelocity_
	/// each second and MoveInertiaProc decays it.
	/// </summary>
	private float maxMoveSpeed_;
	private float moveVelocity_;
	private float moveSpeed_;
	/// <summary>
	/// Material slot indices into which SetChargeColor writes the _FillCol tint on every skinned
	/// renderer. The loop there reads five entries.
	/// </summary>
	private int[] materialID_ = new int [5];

	private string[] animationNameList_ = new string[5]
	                                          {
	                                              "Attack01",
	                                              "Run01",
	                                              "Standby01",
	                                              "Strip01",
	                                              "Vanish01"
	                                          };

	/// <summary>
	/// While true, Update steers toward moveToPos_ at setMoveSpeed_ and ignores targets. It also
	/// lets Update keep running outside the Battle state or while team control is locked.
	/// </summary>
	public bool bSetMove;
	private float setMoveSpeed_;
	private List<UnityEngine.Transform> senbonzakuraTs_;
	/// <summary>
	/// One SwipeFormation per BoneSet child, added in ChildAwake. The parts-collect routines and
	/// MemberSetEnabled drive them as a group.
	/// </summary>
	private List<SwipeFormation> swipeTeamFormation_;
	/// <summary>
	/// Countdown to the next SearchTarget. It is only decremented while IsPeriodicalSearch holds,
	/// and SearchTarget refills it.
	/// </summary>
	private float searchTimer_;
	public SwipeTeam.TeamStat Stat;

	protected float attackTimer_;

	/// <summary>
	/// After an accepted hit, AddDamage ignores further hits until this runs out, unless the
	/// incoming DamageData sets isAcceptDamage.
	/// </summary>
	private float damageCountTimer_;
	/// <summary>
	/// Knockback velocity per second, derived in SetKnockBack. Update moves by it while
	/// knockbackTime_ is positive.
	/// </summary>
	private Vector3 addvec_;
	private float knockbackTime_;
	/// <summary>
	/// Set to 2 seconds on entering Vanish. Update calls DestroyTeam once it reaches zero and no
	/// thrown rock is still in flight.
	/// </summary>
	private float vanishTimer_;
	/// <summary>
	/// The state InitStat enters at its end. SetMoveToPos overwrites it with Walk.
	/// </summary>
	public TeamStat SpawnStat;
	private SkinnedMeshRenderer smr_;
	private Mesh mesh_;
	private List<Mesh> cloneMesh_;
	private List<SkinnedMeshRenderer> memberSMR_;
	/// <summary>
	/// While true, IsCharge is false, Update skips attack and approach movement, and IsEffectUnit
	/// reports true.
	/// </summary>
	public bool bPartsCollecting;
	private int stripTeamMax_;
	/// <summary>
	/// Remaining glide time in MoveInertiaProc. MoveProc clears it when it retargets an obstacle.
	/// </summary>
	private float teamInertiaTime_;
	/// <summary>
	/// False means the next MoveInertiaProc call starts a new glide. Walking and set moves clear it
	/// so each stop gets its own glide.
	/// </summary>
	private bool bTeamMoved_;
	private float inertiaAccel_;
	private float teamMovedTime_;
	private int memberCount_;
	/// <summary>
	/// Seconds of stun left. While positive, Update only refreshes the HUD and runs UpdateStun.
	/// </summary>
	private float stunTime_;
	private ParticleSystem stunEffect_;
	/// <summary>
	/// Blow push length in seconds and speed along the reverse lane direction, set by StartBlow and
	/// consumed in UpdateBlow.
	/// </summary>
	private float blowTime_;
	private float blowSpeed_;
	/// <summary>
	/// blinkTime_ is one half of the charge tint blink, blinkTimer_ the time into it, and
	/// chargeRelease_ picks whether the tint fades toward the color or back to white.
	/// </summary>
	private float blinkTime_;
	private float blinkTimer_;
	private bool chargeRelease_;
	private Color blinkColor_;
	/// <summary>
	/// Active charge skill. A non-null value (while not parts collecting) is what IsCharge tests,
	/// and EndCharge clears it.
	/// </summary>
	private GameData.ChargeSkillParameter chargeSkill_;
	/// <summary>
	/// Last charge stage whose modifiers were applied. UpdateCharge compares it with the stage for
	/// the current time to detect a change.
	/// </summary>
	private int curChargeNo_;
	/// <summary>
	/// Each stat is rebuilt as (base + add) * mul per skill source, in a fixed order. A mul starts
	/// at 1 and each multiplier m is folded in as mul += m - 1, so two ×1.5 effects give ×2.0, not
	/// ×2.25.
	/// </summary>
	private float addChargePower_;
	private float mulChargePower_;
	private float addPassivePower_;
	private float mulPassivePower_;
	private float addDefensePower_;
	private float mulDefensePower_;
	private float addSpecialPower_;
	private float mulSpecialPower_;
	private float addAttackDuration_;
	private float mulAttackDuration_;
	private float addChargeAttackRadius_;
	private float mulChargeAttackRadius_;
	private float addPassiveAttackRadius_;
	private float mulPassiveAttackRadius_;
	private float addChargeSpeed_;
	private float mulChargeSpeed_;
	private float addPassiveSpeed_;
	private float mulPassiveSpeed_;
	private float addDefenseSpeed_;
	private float mulDefenseSpeed_;
	private float addSpecialSpeed_;
	private float mulSpecialSpeed_;
	private float addChargeVelocity_;
	private float mulChargeVelocity_;
	private float addPassiveVelocity_;
	private float mulPassiveVelocity_;
	private float addSpecialVelocity_;
	private float mulSpecialVelocity_;
	private float addChargeVitality_;
	private float mulChargeVitality_;
	private float addPassiveVitality_;
	private float mulPassiveVitality_;
	private float addDefenseVitality_;
	private float mulDefenseVitality_;
	/// <summary>
	/// Fractions subtracted from 1 in AddDamage. The resulting damage factor is clamped to the
	/// range 0..1.
	/// </summary>
	private float chargeDamageReduction_;
	private float specialDamageReduction_;
	/// <summary>
	/// Set by the DAMAGE_REDUCTION charge effect. While true, SetKnockBack does nothing.
	/// </summary>
	private bool bNoKnockback_;
	/// <summary>
	/// When non-zero, GetAttackPower and GetRangeAttackPower return it directly and skip every
	/// modifier and element revision.
	/// </summary>
	private float fixed_;
	/// <summary>
	/// Applied through CalcSPElementRevision to the element factor in both attack power methods.
	/// </summary>
	private float addElementRevision_;
	private float mulElementRevision_;
	/// <summary>
	/// When true, GetAttackElement swaps the squad's element for the one GetGoodElement returns
	/// against the target.
	/// </summary>
	private bool bElementChenge_;
	private float addChargeRangeSize_;
	private float mulChargeRangeSize_;
	private float addPassiveRangeSize_;
	private float mulPassiveRangeSize_;
	/// <summary>
	/// Shield particle created by AddChargeParticle and parented to the squad. DeleteChargeParticle
	/// destroys it.
	/// </summary>
	private ParticleSystem effectInstance_;
	private ParticleSystem rampartEffectInstance_;
	/// <summary>
	/// Effect kind forwarded to ViewHitEffect from AnimChangedAttack. InitStat resets it to 0.
	/// </summary>
	public int HitEffectType = 0;
	public bool m_isEditSkilledSordIcon;	// 熟練の剣アイコンを無効にしたか

	private SwipeTeam.StripTeamStat stripTeamStat_;
	public string AttackSEName;
	public string MoveSEName;
	public string ShoutSEName;
	public bool isPassObstacleAttack;	// 障害物を越えて攻撃できるか
	public int TotalCombo = 1;				// 撃破1回で入るコンボ数
	/// <summary>
	/// Seconds until the last thrown rock lands, set by EmitRock. While it is positive, a vanished
	/// squad waits before DestroyTeam.
	/// </summary>
	protected float rockFlightTime_;
	/// <summary>
	/// poisonTime_ is used as the damage dealt per tick, and poisonInterval_ as the seconds between
	/// ticks. poisonTimer_ accumulates toward the next tick.
	/// </summary>
	private float poisonTime_;
	private float poisonInterval_;
	private float poisonTimer_;
	private SprAnimControl sprAnimCtrl_;
	/// <summary>
	/// Smoke emitter stepped once per Update through next(). A null value means no smoke is
	/// running, which is also how DeleteSmokeRunParticle stops it.
	/// </summary>
	private kgCoroutineDelay coDelay_;
	/// <summary>
	/// Records that Update paused the animation controller, so the matching unpause happens exactly
	/// once.
	/// </summary>
	private bool bPaused_;
	private TARGET_TYPE targetType_;
	private GameData.GeneralParameter param_;
	private int unitId_;
	private int unitLevel_;
	private float comboCountRate_;
	private float rangeAttackPower_;
	private float attackRangeRadius_;
	/// <summary>
	/// Squared range radius, kept alongside AttackRangeRadius so splash checks can compare it with
	/// squared distances without a square root.
	/// </summary>
	private float attackRangeRadiusSqr_;
	private bool isLockBreaking_;
	private float speedRate_;
	private bool isDefenseSoldier_;
	private bool isRoping_;
	private Vector3 throwPos_;
	private float throwPosRange_;
	private int teamIndex_;
	private bool destroyWaiting_;
	/// <summary>
	/// Point the squad faces and heads for: the set-move goal, or the live target's position
	/// refreshed each frame. MoveInertiaProc and AnimChangedAttack also measure from it.
	/// </summary>
	private Vector3 moveToPos_;
	private Vector3 oldPosition_;
	/// <summary>
	/// Holds Pos01's local position from before MiddleBossInitStat zeroes it.
	/// </summary>
	private Vector3 characterLocalScale_;
	private float laneDuration;
	/// <summary>
	/// Units whose colliders are inside this squad's trigger sphere. OnTriggerEnter adds them;
	/// OnTriggerExit and CheckRemoveTarget remove them. MoveProc retargets to enemy obstacles found
	/// here.
	/// </summary>
	private List<UnitBase> goalAreaManagedList = new List<UnitBase>();

	public SwipeTeam.TARGET_TYPE TargetType {
		get { return targetType_; }
		set { targetType_ = value; }
	}

	public GameData.GeneralParameter Param {
		get { return param_; }
		set { param_ = value; }
	}

	public int UnitId {
		get { return unitId_; }
		set { unitId_ = value; }
	}

	public int UnitLevel {
		get { return unitLevel_; }
		set { unitLevel_ = value; }
	}

	public float ComboCountRate {
		get { return comboCountRate_; }
		set { comboCountRate_ = value; }
	}

	public float RangeAttackPower {
		get { return rangeAttackPower_; }
		set { rangeAttackPower_ = value; }
	}

	public float AttackRangeRadius {
		get { return attackRangeRadius_; }
		set { attackRangeRadius_ = value; }
	}

	public float AttackRangeRadiusSqr {
		get { return attackRangeRadiusSqr_; }
		set { attackRangeRadiusSqr_ = value; }
	}

	public bool IsLockBreaking {
		get { return isLockBreaking_; }
		set { isLockBreaking_ = value; }
	}

	public float SpeedRate {
		get { return speedRate_; }
		set { speedRate_ = value; }
	}

	public bool IsDefenseSoldier {
		get { return isDefenseSoldier_; }
		set { isDefenseSoldier_ = value; }
	}

	public bool IsRoping {
		get { return isRoping_; }
		set { isRoping_ = value; }
	}

	public Vector3 ThrowPos {
		get { return throwPos_; }
		set { throwPos_ = value; }
	}

	public float ThrowPosRange {
		get { return throwPosRange_; }
		set { throwPosRange_ = value; }
	}

	public int TeamIndex {
		get { return teamIndex_; }
		set { teamIndex_ = value; }
	}

	/// <summary>
	/// Set true on entering Spawned and cleared on activation, on death and in the action-count
	/// check. UpdateStun reads it to decide whether a stun ends in Spawned or in Walk.
	/// </summary>
	public bool IsDestroyWaiting {
		get { return destroyWaiting_; }
		private set { destroyWaiting_ = value; }
	}

	/// <summary>
	/// Hooks AnimChangedAttack into SprAnimControl, adds a SwipeFormation to every BoneSet child,
	/// and adds a kinematic Rigidbody and a trigger SphereCollider if they are missing. UnitRadius
	/// is only set when the collider is created here; with a prefab collider, UnitRadius keeps its
	/// existing value and InitStat later copies that value into the collider radius.
	/// </summary>
	protected override void ChildAwake()
	{
		sprAnimCtrl_ = transform.GetComponent<SprAnimControl>();
		if (sprAnimCtrl_) {
			sprAnimCtrl_.AnimChangeFunc = AnimChangedAttack;
		}

		swipeTeamFormation_ = new List<SwipeFormation>();

		Transform boneParent = baseTransform.FindChild("BoneSet");
		// The member count starts as the full BoneSet child count. SetMemberCount can lower it
		// later.
		memberCount_ = boneParent.childCount;
		for (int i = 0; i < boneParent.childCount; i++) {
			Transform child = boneParent.GetChild (i);
			GameObject obj = child.gameObject;
			SwipeFormation formation = obj.AddComponent<SwipeFormation>();
			formation.BattleScript = psbSwipeBattle;

			swipeTeamFormation_.Add(formation);
		}

		if(null == gameObject.GetComponent<Rigidbody>()) {
			Rigidbody rigidbody = gameObject.AddComponent<Rigidbody>();
			// The body is kinematic, so Translate calls move the squad, not forces. Unity needs a
			// Rigidbody on one side of a contact for the trigger callbacks that fill
			// goalAreaManagedList.
			rigidbody.mass = 10000;
			rigidbody.drag = 1.0f;
			rigidbody.angularDrag = 1.0f;
			rigidbody.useGravity = true;
			rigidbody.freezeRotation = true;
			rigidbody.constraints = RigidbodyConstraints.FreezePositionY;
			rigidbody.isKinematic = true;
		}
		if(null == gameObject.GetComponent<SphereCollider>()) {
			SphereCollider collider = gameObject.AddComponent<SphereCollider>();
			collider.center = new Vector3(0, 0, 0);
			collider.radius = 3;
			collider.isTrigger = true;

			// With radius 3, UnitRadiusSqr becomes 9, the squared form compared with squared
			// distances.
			UnitRadiusSqr = collider.radius * collider.radius;
			UnitRadius = collider.radius;
		}
	}

	/// <summary>
	/// Hook for subclasses, called near the end of InitStat after the targeting and facing setup
	/// and before the speed and duration recalculations.
	/// </summary>
	public virtual void InitStatAfter()
	{
	}

	/// <summary>
	/// Resets the squad for a new life: it clears timers and every skill modifier, recaptures base
	/// stats, applies side-specific skills, starts animation, enters SpawnStat, picks an initial
	/// facing and target, then derives speeds and attack duration.
	/// </summary>
	public void InitStat()
	{
		IsMiddleBossFlag = false;
		bPartsCollecting = false;
		teamInertiaTime_ = 0;
		bTeamMoved_ = false;
		moveSpeed_ = 0;
		attackTimer_ = 0;
		damageCountTimer_ = 0;
		bSetMove = false;
		knockbackTime_ = 0;
		vanishTimer_ = 0;
		
		ClrHate();
		curChargeNo_ = 0;
		// Every add goes to 0 and every mul to 1, the identity for (base + add) * mul, so
		// modifiers from a previous use of this squad don't carry over.
		addChargePower_ = 0;
		mulChargePower_ = 1;
		addPassivePower_ = 0;
		mulPassivePower_ = 1;
		addDefensePower_ = 0;
		mulDefensePower_ = 1;
		addSpecialPower_ = 0;
		mulSpecialPower_ = 1;
		addAttackDuration_ = 0;
		mulAttackDuration_ = 1;
		addChargeAttackRadius_ = 0;
		mulChargeAttackRadius_ = 1;
		addPassiveAttackRadius_ = 0;
		mulPassiveAttackRadius_ = 1;
		addChargeSpeed_ = 0;
		mulChargeSpeed_ = 1;
		addPassiveSpeed_ = 0;
		mulPassiveSpeed_ = 1;
		addDefenseSpeed_ = 0;
		mulDefenseSpeed_ = 1;
		addSpecialSpeed_ = 0;
		mulSpecialSpeed_ = 1;
		addChargeVelocity_ = 0;
		mulChargeVelocity_ = 1;
		addPassiveVelocity_ = 0;
		mulPassiveVelocity_ = 1;
		addSpecialVelocity_ = 0;
		mulSpecialVelocity_ = 1;
		addChargeVitality_ = 0;
		mulChargeVitality_ = 1;
		addPassiveVitality_ = 0;
		mulPassiveVitality_ = 1;
		addDefenseVitality_ = 0;
		mulDefenseVitality_ = 1;
		chargeDamageReduction_ = 0;
		specialDamageReduction_ = 0;
		bNoKnockback_ = false;
		fixed_ = 0;
		addElementRevision_ = 0;
		mulElementRevision_ = 1;
		bElementChenge_ = false;
		addChargeRangeSize_ = 0;
		mulChargeRangeSize_ = 1;
		addPassiveRangeSize_ = 0;
		mulPassiveRangeSize_ = 1;
		DeleteSmokeRunParticle();
		SpeedRate = 1;
		poisonTime_ = 0;
		poisonInterval_ = 0;
		poisonTimer_ = 0;
		IsDefenseSoldier = false;
		blowTime_ = 0;
		blowSpeed_ = 0;
		ComboCountRate = 1;
		IsDestroyWaiting = false;
		laneDuration = 0;
		ItemData = null;

		// GetComponent here assumes ChildAwake's collider exists. The radius is rewritten from
		// UnitRadius so a scaled or changed UnitRadius reaches the trigger.
		SphereCollider collider = gameObject.GetComponent<SphereCollider>();
		collider.radius = UnitRadius;

		// Base values are captured before each Calc call. Each Calc rebuilds the public value from
		// these copies, so calling it repeatedly doesn't stack modifiers.
		vitality = MaxVitality;
		maxVitality_ = MaxVitality;
		CalcMaxVitality();

		attackRadius_ = AttackRadius;
		CalcAttackRadius();

		attackRangeRadiusBase_ = AttackRangeRadius;
		CalcRangeAttackRadius();

		actionCount_ = ActionCount;

		// Player 0 gets its passive offense skills. The other side gets defense skills, but only
		// in PvP.
		if (PlayerNumber == 0) {
			RefPassiveSkillEffect();
		} else {
			if (psbSwipeBattle.IsPvP()) {
				RefDefenseSkillEffect();
			}
		}
		if (PlayerNumber == 1)
		{
			SetHPGauge();
		}

		if (PlayerNumber == 0) {
			SetBulletIcon(baseTransform.position);
		}

		// MemberInit has to come before ChangeStat: ChangeStat only acts when the state differs,
		// and its animation start relies on the billboard setup.
		MemberInit();			// ここでメンバーのアニメを再生している
		ChangeStat(SpawnStat);	// メンバーのアニメを変更しているので、MemberInitのあとに持ってくる

		// Vector3.Angle is unsigned (0 to 180 degrees), so the yaw always turns by that angle in
		// the positive direction. Facing +z with a lane direction of -z gives a 180-degree turn.
		if(psbSwipeBattle.isStraightAI) {
			float angle = Vector3.Angle(baseTransform.forward, GetNoTargetDir());
			baseTransform.Rotate(0, angle, 0);

			SetNewTarget(null);
		} else {
			// Initial facing: toward moveToPos_ when a target was found, otherwise toward a living
			// enemy boss, otherwise along the lane direction.
			SearchTarget();
			if(TargetScript) {
				baseTransform.LookAt(moveToPos_);
			} else {
				UnitBase boss = psbSwipeBattle.GetBoss(GetEnemyPlayerNumber(), false);
				if(boss && boss.IsBoss()) {
					baseTransform.LookAt(boss.baseTransform.position);
				} else {
					float angle = Vector3.Angle(baseTransform.forward, GetNoTargetDir());
					baseTransform.Rotate(0, angle, 0);
				}
			}
		}

		HitEffectType = 0;

		goalAreaManagedList.Clear();
		rockFlightTime_ = 0;

		// Passing false sets the destroy wait time to 0.
		SetActionCountDestroy (false);

		InitStatAfter();

		// メンバーの位置を更新する前にスピードやベロシティを更新しておく
		CalcMaxMoveSpeed();
		// CalcMaxMoveSpeed runs first because CalcMoveSpeed clamps to maxMoveSpeed_. Since
		// moveSpeed_ was zeroed above, CalcMoveSpeed starts from 0, so any starting speed comes
		// from CalcUnitMoveSpeed or the lane bonus.
		CalcMoveSpeed();
		CalcMoveVelocity();
		CalcAttackDuration();

		oldPosition_ = baseTransform.position;
	}

	/// <summary>
	/// Forces a defense squad to 10 vitality and Standby. Defense soldiers also lose random attack
	/// variation in the animation controller.
	/// </summary>
	public void DefenseTeamInitStat()
	{
		MaxVitality = 10;
		vitality = MaxVitality;
		maxVitality_ = MaxVitality;

		ChangeStat (SwipeTeam.TeamStat.Standby);
		if(IsDefenseSoldier) {
			sprAnimCtrl_.bEnableAttackRandom = false;
		}
	}

	/// <summary>
	/// Enlarges the model 2.5× (2.0× for HEAVY_TANK), saves and then zeroes Pos01's offset, and
	/// removes the animation delay. The flag set here changes the attack animations in
	/// ChangeMemberStat.
	/// </summary>
	public void MiddleBossInitStat()
	{
		IsMiddleBossFlag = true;

		float scale = 2.5f;
		if(UnitType == Share.UNIT_TYPE.HEAVY_TANK) {
			scale = 2.0f;
		}
		transform.Find("BoneSet").localScale = new Vector3(scale, scale, scale);

		Transform posT = transform.Find("BoneSet/Pos01");
		characterLocalScale_ = posT.localPosition;
		posT.localPosition = Vector3.zero;

		if(psbSwipeBattle != null && psbSwipeBattle.bPvpTest) {
			SetHPGauge();
		}

		if(sprAnimCtrl_ != null) {
			sprAnimCtrl_.DelayMax = 0;
		}
	}

	/// <summary>
	/// Per-frame driver. Outside the Battle state or under a team lock, a squad not on a set move
	/// only handles pause and resume, the win-sequence vanish countdown and the HUD. Otherwise
	/// timers tick, early exits handle action-count destruction, Spawned and stun, steering runs,
	/// and then one movement branch runs in priority order: vanish, knockback, set move, approach,
	/// attack.
	/// </summary>
	void Update()
	{
		UpdateBillboards();
		StripTeamProc();

		// Stays zero unless a steering branch below fills it. The set-move arrival test and
		// TargetHitCheck's radius test both read it.
		Vector3 backVec = new Vector3(0, 0, 0);

		if(psbSwipeBattle.GetGameStat() != SwipeBattle.GameStat.Battle || psbSwipeBattle.IsLockTeamControl()) {
			if(bSetMove == false) {
				// In the win sequence, survivors unpause and drop to Standby, while a vanishing
				// squad keeps counting down toward removal.
				if(psbSwipeBattle.GetGameStat() == SwipeBattle.GameStat.WinSeq) {
					if(bPaused_) {
						sprAnimCtrl_.SetPaused(false);
						bPaused_ = false;
						if(Stat != SwipeTeam.TeamStat.Vanish) {
							ChangeStat(SwipeTeam.TeamStat.Standby);
						}
					}

					if(Stat == SwipeTeam.TeamStat.Vanish) {
						vanishTimer_ -= Time.deltaTime;
						if(vanishTimer_ <= 0) {
							if(rockFlightTime_ <= 0) {
								psbSwipeBattle.DestroyTeam(this, false);
							}
						}
					}
				} else if(psbSwipeBattle.GetGameStat() == SwipeBattle.GameStat.Pause) {
					sprAnimCtrl_.SetPaused(true);
					bPaused_ = true;
				} else if(!bPartsCollecting) {
					if(psbSwipeBattle.bPvpTest) {
						sprAnimCtrl_.SetPaused(true);
						bPaused_ = true;
					}
				}

				UpdateHPGauge();
				UpdateBulletIcon(baseTransform.position);
				return;
			}
		}

		// Reaching here means play resumed, so animation that one of the branches above paused is
		// restarted.
		if(bPaused_) {
			bPaused_ = false;
			sprAnimCtrl_.SetPaused(false);
		}

		UpdateCharge(psbSwipeBattle.ChargeTime);
		UpdatePoison();
		UpdateAttackDuration();

		// When the action-count check reports destruction, the rest of the frame is skipped.
		if(CheckActionCountDestroy()) {
			IsDestroyWaiting = false;
			return;
		}

		// A Spawned squad stands still with its HUD live until TeamActivated switches it to Walk.
		if(Stat == SwipeTeam.TeamStat.Spawned) {
			UpdateHPGauge();
			UpdateBulletIcon(baseTransform.position);
			return;
		} else if(stunTime_ > 0) {
			UpdateHPGauge();
			UpdateBulletIcon(baseTransform.position);
			UpdateStun();
			return;
		}

		// Blow runs before steering and movement, so a blown squad can still walk or attack in the
		// same frame.
		UpdateBlow();

		// Defense soldiers do no steering or walking here; they still reach the vanish, knockback
		// and attack branches below.
		if (IsDefenseSoldier == false) {
			if(bSetMove) {
				// Lerp by RotationSpeed * deltaTime closes a share of the remaining turn each
				// frame: 5 * 0.016 covers about 8% of it per frame at 60 fps.
				backVec = moveToPos_ - baseTransform.position;
				Quaternion rotationPos = Quaternion.LookRotation(backVec);
				baseTransform.rotation = Quaternion.Lerp(baseTransform.rotation, rotationPos, RotationSpeed * Time.deltaTime);
			} else if(TargetScript && !TargetScript.IsDead()) {
				moveToPos_ = TargetScript.baseTransform.position;
				backVec = moveToPos_ - baseTransform.position;
				if(!IsDead()) {
					Quaternion rotationPos = Quaternion.LookRotation(backVec);
					baseTransform.rotation = Quaternion.Lerp(baseTransform.rotation, rotationPos, RotationSpeed * Time.deltaTime);
				}
			} else if (psbSwipeBattle.isStraightAI) {
				if(!IsDead()) {
					MoveProc();
					if(!SearchRangeEnemy()) {
						// 敵がいなければ直進ルートに乗る
						Quaternion rotationPos = Quaternion.LookRotation(GetNoTargetDir());
						baseTransform.rotation = Quaternion.Lerp(baseTransform.rotation, rotationPos, RotationSpeed * Time.deltaTime);
					}
				}
			} else {
				if(!IsDead()) {
					// ターゲットがいない時の向きはプレイヤーのキングの方角
					if(TargetScript == null) {
						RotationForKing();
					}

					MoveProc();
				}
			}
		}

		// Vanish wins over every other movement. After the 2-second timer, removal still waits for
		// any thrown rock to land.
		if(Stat == SwipeTeam.TeamStat.Vanish) {
			vanishTimer_ -= Time.deltaTime;
			if(vanishTimer_ <= 0) {
				if(rockFlightTime_ <= 0) {
					psbSwipeBattle.DestroyTeam(this, false);
				}
			}
		} else if(knockbackTime_ > 0) {
			knockbackTime_ -= Time.deltaTime;
			baseTransform.Translate(addvec_ * Time.deltaTime, Space.World);

		} else if(bSetMove) {
			// Arrival is judged from the squared distance to moveToPos_ together with
			// SET_MOVE_STOP_RADIUS. Each frame of travel clears bTeamMoved_, so the inertia glide
			// starts fresh after the move.
			if(!IsInAttackRadius(backVec.sqrMagnitude, SET_MOVE_STOP_RADIUS)) {
				baseTransform.Translate(baseTransform.forward * setMoveSpeed_ * Time.deltaTime, Space.World);
				bTeamMoved_ = false;
			} else {
				bSetMove = false;
				ChangeStat (SwipeTeam.TeamStat.Standby);
			}

		} else if(TargetScript && !TargetHitCheck(backVec) && !bPartsCollecting) {
			MoveProc();
			bTeamMoved_ = false;
		} else if(TargetScript) {
			// Stat == Attack keeps the attack going even if the target drifts just out of reach.
			if(TargetHitCheck(backVec) || Stat == SwipeTeam.TeamStat.Attack) {
				if(!bPartsCollecting) {
					// Unless lock-breaking, the squad prefers an obstacle or piece of defense
					// equipment within attack radius that blocks the line to the target. This
					// check is skipped when the target already is one.
					if(!IsLockBreaking) {
						if (TargetScript == null || (!TargetScript.IsObstacle() && !TargetScript.IsDefenseEquipment())) {
							UnitBase targetBox = SearchAttackObstacle();
							if (targetBox && targetBox != GetTarget()) {
								SetNewTarget(targetBox);
							}
						}
					}
					// The squad glides on its leftover speed while attacking.
					AttackProc();
					MoveInertiaProc();
				}
			}
		}

		MapOutCheck();

		if(rockFlightTime_ > 0) {
			rockFlightTime_ -= Time.deltaTime;
		}

		UpdateHPGauge();
		UpdateBulletIcon(baseTransform.position);

		if(damageCountTimer_ > 0) {
			damageCountTimer_ -= Time.deltaTime;
		}

		// Periodic search only runs for *_SEARCH target types with a non-structure target.
		// SearchTarget refills searchTimer_.
		if(IsPeriodicalSearch()) {
			searchTimer_ -= Time.deltaTime;
			if(searchTimer_ <= 0) {
				SearchTarget();
			}
		}

		// Stepping the smoke emitter here means it stops as soon as coDelay_ is nulled.
		if(coDelay_ != null) {
			coDelay_.next();
		}
	}

	//
	// 攻撃
	public virtual void AttackProc ()
	{
		ChangeStat (SwipeTeam.TeamStat.Attack);
	}

	//
	// 移動
	public virtual void MoveProc ()
	{
		// A running charge holds the squad in place. Otherwise it moves at the current speed, then
		// accelerates by velocity × dt, capped at the maximum. Speed 10, velocity 25 and max 50
		// reach the cap after (50 − 10) / 25 = 1.6 s.
		if(!IsCharge()) {
			ChangeStat (SwipeTeam.TeamStat.Walk);
			baseTransform.Translate(baseTransform.forward * GetMoveSpeed() * Time.deltaTime, Space.World);

			moveSpeed_ = GetMoveSpeed() + GetMoveVelocity() * Time.deltaTime;
			float maxSpeed = GetMaxMoveSpeed();
			if(moveSpeed_ > maxSpeed) moveSpeed_ = maxSpeed;

			// ターゲットが障害物じゃない時
			if(TargetScript == null || !TargetScript.IsObstacle()) {
				if(goalAreaManagedList.Count > 0) {
					foreach (UnitBase unit in goalAreaManagedList) {
						if(unit.IsAliveEnemy(PlayerNumber)) {
							if(unit.IsObstacle() || unit.IsDefenseEquipment()) {
								// The glide is cancelled so the new obstacle target starts from a
								// clean inertia state.
								teamInertiaTime_ = 0;
								SetNewTarget(unit);
								goalAreaManagedList.Remove(unit);

								break;
							}
						}
					}
				}
			}
		}
	}

	private void MoveInertiaProc ()
	{
		// Lane battles give player 0 no glide.
		if(psbSwipeBattle.isLaneBattle && PlayerNumber == 0) {
			return;
		}

		// Inertia glide after stopping. The glide time is T = sqrt(MoveInertiaDist) * 3 / speed
		// and the deceleration term is speed / T². The speed is then term × (time left)², falling
		// to 0. With MoveInertiaDist 4 and speed 12: T = 0.5 s, term 48, so speed drops from 12 at
		// t = 0.5 to 0 at t = 0.
		if(GetMoveSpeed() > 0) {
			if(bTeamMoved_ == false) {
				bTeamMoved_ = true;

				//慣性時間＝√慣性移動距離＊３／移動速度
				teamMovedTime_ = Mathf.Sqrt(MoveInertiaDist) * 3 / GetMoveSpeed();
				//慣性加速度＝移動速度／慣性時間の２乗
				inertiaAccel_ = GetMoveSpeed() / (teamMovedTime_ * teamMovedTime_);
				teamInertiaTime_ = teamMovedTime_;
			}

			if(teamInertiaTime_ > 0) {
				teamInertiaTime_ -= Time.deltaTime;

				if(teamInertiaTime_ <= 0) {
					teamInertiaTime_ = 0;
				}

				//移動速度＝慣性加速度＊（慣性時間×慣性時間）
				moveSpeed_ = inertiaAccel_ * (teamInertiaTime_ * teamInertiaTime_);
				float moveLen = GetMoveSpeed() * Time.deltaTime;

				// A step is skipped if it would bring the squad within UnitRadius of moveToPos_,
				// so the glide doesn't push into the target.
				if(moveLen < Vector3.Distance(moveToPos_, baseTransform.position) - UnitRadius) {
					baseTransform.Translate(baseTransform.forward * moveLen, Space.World);
				}
			}
		}
	}

	public void ChangeStat(SwipeTeam.TeamStat stat)
	{
		// Setting the current state again does nothing. Leaving Walk fades the move sound and
		// stops the smoke; leaving Stun tears down the stun effect before the new state starts.
		if(Stat != stat) {
			if(Stat == SwipeTeam.TeamStat.Walk) {
				SingletonMonoBehaviour<SoundPlayer>.Instance.FadeOutSE(GetMoveSEName(), 0.5f, false);
				DeleteSmokeRunParticle();
			} else if(Stat == SwipeTeam.TeamStat.Stun) {
				EndStun();
			}
			Stat = stat;

			switch(Stat) {
			case SwipeTeam.TeamStat.Walk:
				SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE(GetMoveSEName(), true, false);
				AddSmokeRunParticle();
				ChangeMemberStat (SwipeTeam.TeamStat.Walk);
				break;
			case SwipeTeam.TeamStat.Attack:
				ChangeMemberStat (SwipeTeam.TeamStat.Attack);
				break;
			case SwipeTeam.TeamStat.Standby:
				ChangeMemberStat (SwipeTeam.TeamStat.Standby);
				break;
			case SwipeTeam.TeamStat.None:
				ChangeMemberStat (SwipeTeam.TeamStat.None);
				break;
			case SwipeTeam.TeamStat.Down:
				ChangeMemberStat (SwipeTeam.TeamStat.Down);
				break;
			// Vanish starts the 2-second removal timer, applies the charge stage for time 0 and
			// drops the charge, clears special attack particles, and lets the wave manager check
			// for destruction end. Player 1 squads also update the forbidden barrier.
			case SwipeTeam.TeamStat.Vanish:
				vanishTimer_ = 2.0f;
				EndCharge(0);

				psbSwipeBattle.DeleteAllSpecialAttackParticle(gameObject);
				ChangeMemberStat (SwipeTeam.TeamStat.Vanish);

				WaveManager wm = psbSwipeBattle.GetEnableWaveManager();
				if(wm) {
					wm.DestructionEndCheck();

					if(psbSwipeBattle.Forbarrier && PlayerNumber == 1) {
						psbSwipeBattle.Forbarrier.ChangeForbiddenPosition(psbSwipeBattle.Forbarrier.transform.position, this, true);
					}
				}
				break;
			// Spawned marks the squad as waiting and shows the idle animation. UpdateStun reads
			// IsDestroyWaiting to return here after a stun.
			case SwipeTeam.TeamStat.Spawned:
				IsDestroyWaiting = true;
				ChangeMemberStat (SwipeTeam.TeamStat.Standby);
				break;
			// A stunned squad shows the idle animation while Update stops its movement.
			case SwipeTeam.TeamStat.Stun:
				ChangeMemberStat (SwipeTeam.TeamStat.Standby);
				break;
			case SwipeTeam.TeamStat.Strip:
				ChangeMemberStat (SwipeTeam.TeamStat.Strip);
				break;
			}
		}
	}
	
	/// <summary>
	/// None stops animation. Every other state maps to an animation name, and anything unlisted
	/// (Stun passes Standby; Strip and Down fall through) plays Standby01. Names joined with + are
	/// passed to StartAnim unchanged.
	/// </summary>
	public void ChangeMemberStat(SwipeTeam.TeamStat stat)
	{
		if(stat == SwipeTeam.TeamStat.None) {
			sprAnimCtrl_.StopAnim();
		} else {
			string animName;
			switch(stat) {
				case(SwipeTeam.TeamStat.Standby):
				animName = "Standby01";
				break;

				case(SwipeTeam.TeamStat.Walk):
				animName = "Run01";
				break;

				case(SwipeTeam.TeamStat.Attack):
				// Attack animation picks: defense soldiers and middle bosses get unit-type
				// variants ahead of Attack01; everything else plays Attack01.
				if(IsDefenseSoldier) {
					if(UnitType == Share.UNIT_TYPE.KNIGHT) {
						animName = "Attack04+Attack01";
					}
					else {
						animName = "Attack02+Attack01";
					}
				} else if(IsMiddleBoss()) {
					if(UnitType == Share.UNIT_TYPE.KNIGHT) {
						animName = "Attack05+Attack01";
					} else if(UnitType == Share.UNIT_TYPE.CAVALRY) {
						animName = "Attack03+Attack01";
					} else {
						animName = "Attack01";
					}
				} else {
					animName = "Attack01";
				}
				break;

				case(SwipeTeam.TeamStat.Vanish):
				animName = "Vanish01";
				break;

				default:
				animName = "Standby01";
				break;
			}

			sprAnimCtrl_.StartAnim(animName);
		}
	}
	
	private void MemberInit()
	{
		sprAnimCtrl_.InitBillboard();
	}

	/// <summary>
	/// Turning a squad off stops its animation, its formations and this component, which also halts
	/// Update.
	/// </summary>
	public void MemberSetEnabled(bool enabled)
	{
		if(!enabled) {
			sprAnimCtrl_.StopAnim();
		}
		sprAnimCtrl_.SetEnableAnim(enabled);
		sprAnimCtrl_.enabled = enabled;

		for (int i = 0; i < swipeTeamFormation_.Count; i++) {
			swipeTeamFormation_[i].enabled = enabled;
		}
		this.enabled = enabled;
	}

	/// <summary>
	/// アニメ再生しなおし
	/// </summary>
	public void PlayAnimAgan()
	{
		sprAnimCtrl_.PlayAnimAgain();
	}

	/// ---------------------------------------
	/// <summary>
	/// 部隊の攻撃力
	/// </summary>
	public override float GetAttackPower()
	{
		// Calculation order: the unit hook, then defense, passive, special and charge (add, then
		// multiply, for each), then tactics for player 0, then the element factor against the
		// current target. Base 10 with passive +2 ×1.5 and charge ×2 gives ((10 + 2) × 1.5) × 2 =
		// 36 before tactics and element.
		float attack = AttackPower;

		if(fixed_ != 0) {
			attack = fixed_;
		} else {
			CalcUnitAttackPower (ref attack);

			attack += addDefensePower_;
			attack *= mulDefensePower_;
			attack += addPassivePower_;
			attack *= mulPassivePower_;
			attack += addSpecialPower_;
			attack *= mulSpecialPower_;
			attack += addChargePower_;
			attack *= mulChargePower_;

			if(PlayerNumber == 0) {
				attack *= psbSwipeBattle.GetTacticsMulPower ();
			}

			if(TargetScript) {
				float eleAttack = GetElementRevision( GetAttackElement(TargetScript), TargetScript.ElementType );
				eleAttack = CalcSPElementRevision( eleAttack, addElementRevision_, mulElementRevision_ );
				attack *= eleAttack;
			}
		}
		return attack;
	}

	/// ----------------------------------------
	/// <summary>
	/// 部隊の遠隔攻撃力
	/// </summary>
	public override float GetRangeAttackPower(UnitBase battleTarget)
	{
		// Same chain as GetAttackPower, but the element factor is taken against battleTarget,
		// since a splash hits many units besides TargetScript.
		float attack = RangeAttackPower;

		if(fixed_ != 0) {
			attack = fixed_;
		} else {
			CalcUnitAttackPower (ref attack);

			attack += addDefensePower_;
			attack *= mulDefensePower_;
			attack += addPassivePower_;
			attack *= mulPassivePower_;
			attack += addSpecialPower_;
			attack *= mulSpecialPower_;
			attack += addChargePower_;
			attack *= mulChargePower_;

			if(PlayerNumber == 0) {
				attack *= psbSwipeBattle.GetTacticsMulPower ();
			}

			if(battleTarget) {
				float eleAttack = GetElementRevision( GetAttackElement(battleTarget), battleTarget.ElementType );
				eleAttack = CalcSPElementRevision( eleAttack, addElementRevision_, mulElementRevision_ );
				attack *= eleAttack;
			}
		}
		return attack;
	}

	/// <summary>
	/// Hook for subclasses to adjust Power in place before any skill modifier is applied.
	/// </summary>
	public virtual void CalcUnitAttackPower(ref float Power)
	{
		//
		//	ここでUnit毎の攻撃力を設定する
		//
	}

	/// <summary>
	/// Base 1.0 with a defense mul of 0.8 gives an attack interval of 0.8. InitStat and the
	/// UNIT_ATTACKINTERVAL defense skill call this.
	/// </summary>
	private void CalcAttackDuration() {
		float duration = AttackDuration;
		duration += addAttackDuration_;
		duration *= mulAttackDuration_;

		attackDuration_ = duration;
	}

	public override float GetAttackDuration()
	{
		return attackDuration_;
	}

	/// <summary>
	/// attackTimer_ only ever counts down here; it stops once it is no longer positive.
	/// </summary>
	private void UpdateAttackDuration ()
	{
		if(attackTimer_ > 0) {
			attackTimer_ -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Passive modifiers apply before charge modifiers. The squared radius is refreshed so the hit
	/// checks comparing squared distances stay in step.
	/// </summary>
	private void CalcAttackRadius() {
		AttackRadius = attackRadius_;
		AttackRadius += addPassiveAttackRadius_;
		AttackRadius *= mulPassiveAttackRadius_;
		AttackRadius += addChargeAttackRadius_;
		AttackRadius *= mulChargeAttackRadius_;

		AttackRadiusSqr = AttackRadius * AttackRadius;
	}

	/// <summary>
	/// Same passive-then-charge order for the splash radius used by StartExplosion.
	/// </summary>
	private void CalcRangeAttackRadius() {
		AttackRangeRadius = attackRangeRadiusBase_;
		AttackRangeRadius += addPassiveRangeSize_;
		AttackRangeRadius *= mulPassiveRangeSize_;
		AttackRangeRadius += addChargeRangeSize_;
		AttackRangeRadius *= mulChargeRangeSize_;

		AttackRangeRadiusSqr = AttackRangeRadius * AttackRangeRadius;
	}
	
	public override float AddDamage(UnitBase.DamageData damageData)
	{
		// Return values: vitality unchanged once the battle has ended, 0 when the squad is
		// vanishing, dead or not on the active rampart, otherwise the vitality after the hit.
		if(psbSwipeBattle.IsBattleEnded()) {
			return GetVitality();
		}

		if(Stat == SwipeTeam.TeamStat.Vanish
			|| !IsActiveRampartNo(psbSwipeBattle.ActiveRampartNo)
			|| IsDead()
		) {
			return 0;
		}
		
		float oldVitality = vitality;

		// A hit inside the throttle window is dropped unless isAcceptDamage is set. Each accepted
		// hit restarts the window at damageData.timeOut.
		if(damageCountTimer_ <= 0 || damageData.isAcceptDamage) {
			damageCountTimer_ = damageData.timeOut;

			if(damageData.isShowDamagePop) {
				AddDamagePop(damageData);
			}

			if(PlayerNumber == 1 && psbSwipeBattle.waveSmokeManager_ != null) {
				psbSwipeBattle.waveSmokeManager_.StartCheck_SoldierAttack();
			}

			if(vitality > 0) {
				// The reductions combine additively: 0.3 charge and 0.2 special leave a factor of
				// 0.5, so 40 damage removes 20. A total above 1 clamps to no damage.
				float damage = Mathf.Clamp(1 - chargeDamageReduction_ - specialDamageReduction_, 0, 1);

				if(psbSwipeBattle.captainManager_ != null && psbSwipeBattle.captainManager_.ownSkill_ != null)
				{
					// 守りのスキル発動中はダメージを受けない
					if((PlayerNumber == 0 && psbSwipeBattle.captainManager_.ownSkill_.bGuardPlayer)
					   || (PlayerNumber == 1 && psbSwipeBattle.captainManager_.ownSkill_.bGuardEnemy))
					{
						// An active guard skill for this side zeroes the damage, but the hit still
						// counts for the throttle, the pop-up and the combo.
						damageData.addDamage = 0;
					}
				}

				vitality -= damageData.addDamage * damage;

				// Death order: clamp, switch to Vanish, drop the HUD, clear this squad from
				// others' targets, check for battle end, then drop items.
				if(vitality <= 0) {
					vitality = 0;
					IsDestroyWaiting = false;

					ChangeStat (SwipeTeam.TeamStat.Vanish);

					DestroyHPGauge();
					DestroyBulletIcon();

					psbSwipeBattle.CheckRemoveAllTarget(this);
					psbSwipeBattle.BattleEndCheck();

					psbSwipeBattle.ShowDropItem(ItemData, baseTransform.position, this);

					// A defeated middle boss hands its gauge role to the first rampart in invasion
					// battles. Otherwise it hides the boss gauge if the battle is still going.
					if(IsMiddleBoss()) {
						if(psbSwipeBattle.IsInvasionBattle()) {
							List<SwipeRampart> ramparts = psbSwipeBattle.GetRampartList();
							if (ramparts.Count > 0)
							{
								ramparts[0].SetHPGauge ();
							}
						}
						else {
							if(!psbSwipeBattle.IsBattleEnded()) {
								psbSwipeBattle.ShowBossLifeGauge(false, () => { });
							}
						}
					}
				} else {
					// A surviving squad is pushed by the hit's addCenter vector over the battle's
					// knockback time.
					SetKnockBack(psbSwipeBattle.KnockbackTime, damageData.addCenter);
				}

				// Only accepted hits on player 1 squads feed the combo, with the vitality from
				// before the hit and the death result.
				if(PlayerNumber == 1) {
					if(damageData.isAcceptDamage) {
						psbSwipeBattle.AddCombo(gameObject, oldVitality, IsDead(), damageData.attaker);
					}
				}
			}
		}

		return vitality;
	}

	public override Share.ELEMENT_TYPE GetAttackElement(UnitBase targetUnit = null)
	{
		Share.ELEMENT_TYPE elementType = ElementType;

		// Without a target, or without the element-change effect, the squad's own element is used.
		if(targetUnit != null) {
			if(bElementChenge_) {
				elementType = GetGoodElement(targetUnit.ElementType);
			}
		}

		return elementType;
	}

	/// <summary>
	/// ノックバック情報設定
	/// </summary>
	public void SetKnockBack(float knockbackTime, Vector3 knockbackVec)
	{
		// knockbackVec is the total displacement, spread over the time given: (0, 0, 3) over 0.5 s
		// moves 6 units per second.
		if(!bNoKnockback_) {
			knockbackTime_ = knockbackTime;
			addvec_ = knockbackVec / knockbackTime_;
		}
	}
	
	/// <summary>
	/// 範囲攻撃
	/// </summary>
	protected virtual void StartExplosion(Vector3 bulletPos)
	{
		// Splash damage around bulletPos to every living enemy, using a box test or a range-area
		// test per unit. The barrier position is recorded before the loop. If it changed while
		// damage was applied, the barrier is re-placed relative to the killed unit with the
		// smallest z.
		List<UnitBase> unitList = psbSwipeBattle.GetUnitList(
			(UnitBase battleUnit) => {
				return battleUnit.IsAliveEnemy(PlayerNumber);
			}
		);

		Vector3 nearGoalAreaPos = psbSwipeBattle.Forbarrier.transform.position;
		UnitBase nearUnit = null;
		foreach (UnitBase unit in unitList)
		{
			bool isChange = false;
			if(unit.IsBoxCollider()) {
				isChange = unit.BoxHitCheck(bulletPos, AttackRangeRadiusSqr);
			} else {
				isChange = unit.CheckRangeAttackArea(bulletPos, AttackRangeRadiusSqr, unit);
			}
			
			if(isChange)
			{
				float damage = GetRangeAttackPower(unit);
				if(damage > 0) {
					unit.AddDamage(new UnitBase.DamageData(
						damage,
						0,
						Vector3.zero,
						this,
						GetAttackElement(unit),
						true,
						true,
						unit.IsShowDamagePop(),
						false
					));
					// In PvP, player 0's splash damage is recorded per unit index.
					if(PlayerNumber == 0) {
						if(psbSwipeBattle.IsPvP()) {
							psbSwipeBattle.SetUnitDamage(UnitIndex, (int)damage);
						}
					}
				}

				if (unit.IsDead())
				{
					if(nearUnit == null || nearUnit.baseTransform.position.z > unit.baseTransform.position.z) {
						nearUnit = unit;
					}
				}
			}
		}

		if(nearGoalAreaPos != psbSwipeBattle.Forbarrier.transform.position) {
			psbSwipeBattle.Forbarrier.ChangeForbiddenPosition(nearGoalAreaPos, nearUnit, true);
		}

		// The explosion effect is chosen by splash size: radius up to 5 is small, up to 10 is
		// medium, larger is big. Wizards use magic effects instead.
		ParticleSystem expPS;
		if (UnitType == Share.UNIT_TYPE.WIZARD)
		{
			if (AttackRangeRadius <= 5)
				expPS = psbSwipeBattle.MagicHit01EffectSize1;
			else if (AttackRangeRadius <= 10)
				expPS = psbSwipeBattle.MagicHit01EffectSize2;
			else
				expPS = psbSwipeBattle.MagicHit01EffectSize3;
		}
		else
		{
			if (AttackRangeRadius <= 5)
				expPS = psbSwipeBattle.Explosion01Effect;
			else if (AttackRangeRadius <= 10)
				expPS = psbSwipeBattle.Explosion02Effect;
			else
				expPS = psbSwipeBattle.Explosion03Effect;
		}

		// For a non-boss target, the effect moves from the bullet toward the squad by 0.4 × the
		// target radius (radius 5 gives 2 units) and keeps the bullet's height.
		Vector3 hitPos = bulletPos;
		if(TargetScript != null && !TargetScript.IsBoss())
		{
			hitPos = baseTransform.position - bulletPos;
			hitPos = Vector3.Normalize(hitPos) * GetTargetUnitRadius() * 0.4f;
			hitPos = hitPos + bulletPos;
			
			hitPos.y = bulletPos.y;
		}

		expPS.Emit(hitPos, Vector3.zero, expPS.startSize, expPS.startLifetime, expPS.startColor);
	}
	
	void OnDestroy()
	{
		DestroyHPGauge();
		DestroyBulletIcon();
	}

	//----------

	public void TeamActivated()
	{
		// Ending the charge at the battle's current ChargeTime keeps that stage's modifiers after
		// release, because EndCharge recomputes them and then only drops chargeSkill_.
		EndCharge(psbSwipeBattle.ChargeTime);
		IsDestroyWaiting = false;
		if(Stat == SwipeTeam.TeamStat.Spawned) {
			ChangeStat(SwipeTeam.TeamStat.Walk);
		}
	}

	public void TeamDisactivated()
	{
		// Stopping animation and removing the HUD leaves the object in place; removal is handled
		// elsewhere.
		ChangeStat (SwipeTeam.TeamStat.None);

		DestroyHPGauge();
		DestroyBulletIcon();
	}

	//---------------
	private void UpdateBillboards()
	{
		// Billboards are re-aimed every frame by the animation controller.
		sprAnimCtrl_.SetAutoDirection(true);
	}

	public virtual float GetHitEffectDelayTime()
	{
		// Default hit effect delay for subclasses to override.
		return 0;
	}

	// ミニゲーム
	void StripTeamProc()
	{
		// Start waits for any set move to finish, then sends every formation along the target's
		// parts-collect nodes and moves to Wait. The other steps do nothing here.
		switch(stripTeamStat_)
		{
		case StripTeamStat.None:
			break;

		case StripTeamStat.Start:
			if(!bSetMove) {
				Transform[] itemNodes = TargetScript.GetPartsCollectPosition(stripTeamMax_);
				if(itemNodes != null) {
					for (int i = 0; i < swipeTeamFormation_.Count; i++) {
						swipeTeamFormation_[i].SetRouteMove(true, itemNodes);
					}
				}
				stripTeamStat_ = StripTeamStat.Wait;
			}
			break;

		case StripTeamStat.Wait:
			break;

		case StripTeamStat.End:
			break;

		case StripTeamStat.Finished:
			break;

		default:
			break;
		}
	}

	// ミニゲームの失敗
	public void PartsCollectBreakFree()
	{
		// Each formation is told to break free.
		for (int i = 0; i < swipeTeamFormation_.Count; i++) {
			swipeTeamFormation_ [i].SetBreakFree ();
		}
	}

	// ミニゲーム終了(後の処理)
	public void PartsCollectEnd()
	{
		// Formations stop route-following before the HUD is removed and the squad is handed to
		// DestroyTeam.
		for (int i = 0; i < swipeTeamFormation_.Count; i++) {
			swipeTeamFormation_[i].SetRouteMove (false, null);
		}

		bPartsCollecting = false;

		DestroyHPGauge ();
		DestroyBulletIcon ();

		psbSwipeBattle.DestroyTeam (this, false);
	}

	public virtual void AnimChangedAttack ( Vector3 HitPosition, float delayTime, string animationName)
	{
		// Animation callback. For attack animations it places the hit effect on the target's
		// surface: the direction from moveToPos_ toward the hit point, scaled by the target
		// radius, at height 2 plus GetHitEffectOffset. An offset of −3 gives height −1, which
		// suppresses the effect.
		if(IsAttacking() && animationName.IndexOf("Attack") != -1) {
			Vector3 adjustPosition;
			float hitEffDelayTime = 0;
			bool showHitEffet = true;
			// エフェクトを命中するモデルのサイズに合わせて調整
			Vector3 dist = HitPosition - moveToPos_;
			adjustPosition = dist.normalized;
			adjustPosition = adjustPosition * GetTargetUnitRadius() + moveToPos_;
			adjustPosition.y = 2;

			adjustPosition.y += GetHitEffectOffset ();
			if (adjustPosition.y < 0) {
				showHitEffet = false;
			} else {
				hitEffDelayTime = delayTime;
			}

			if (showHitEffet) {
				psbSwipeBattle.ViewHitEffect (adjustPosition, hitEffDelayTime, HitEffectType);
			}
		}
	}
	
	// 攻撃中かどうか
	public virtual bool IsAttacking()
	{
		// Default for subclasses: always attacking, so every attack animation event shows a hit
		// effect.
		return true;
	}
	
	public override void SetActionCountDestroy(bool bImmediately)
	{
		// True gives a 1-second destroy wait; false gives 0.
		if(bImmediately) {
			SetWaitForDestroyTime(1.0f);
		} else {
			SetWaitForDestroyTime(0);
		}
	}

	/// <summary>
	/// 指定位置に向かって移動する
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="teamMoveSpeed">Team move speed.</param>
	public void SetMoveToPos(Vector3 pos, float teamMoveSpeed)
	{
		// SpawnStat also becomes Walk, so a later InitStat starts this squad walking. ChangeStat
		// runs before bSetMove is set, so the Walk sound and smoke start right away.
		SpawnStat = SwipeTeam.TeamStat.Walk;
		ChangeStat (SwipeTeam.TeamStat.Walk);

		moveToPos_ = pos;
		bSetMove = true;
		setMoveSpeed_ = teamMoveSpeed;
	}
	
	/// <summary>
	/// 部隊表示人数を変化させる
	/// </summary>
	public void SetMemberCount(int count)
	{
		// Members past count are deactivated and parked at y 100000. Shown members are put back at
		// y 0 with their x and z kept.
		Transform boneParent = transform.FindChild("BoneSet");
		
		memberCount_ = count;
		
		for (int i = 0; i < boneParent.childCount; i++)
		{
			Transform child = boneParent.GetChild(i);
			if(i < memberCount_) {
				child.localPosition = new Vector3(child.localPosition.x, 0, child.localPosition.z);
				child.gameObject.SetActive(true);
			}
			else {
				child.localPosition = new Vector3(child.localPosition.x, 100000, child.localPosition.z);
				child.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 部隊表示人数を取得する
	/// </summary>
	public int GetMemberCount()
	{
		return memberCount_;
	}
	
	/// <summary>
	/// メンバーの位置を設定する
	/// </summary>
	public void SetMemberPosition(int no, Vector3 pos)
	{
		// no is a BoneSet child index; an index outside 0..childCount−1 fails in GetChild.
		Transform boneSet = baseTransform.FindChild("BoneSet");
		Transform child = boneSet.GetChild(no);
		
		child.localPosition = pos;
	}

	/// <summary>
	/// メンバーの位置を取得する
	/// </summary>
	public Vector3 GetMemberPosition(int no)
	{
		Transform boneSet = baseTransform.FindChild("BoneSet");
		Transform child = boneSet.GetChild(no);

		return child.localPosition;
	}

	/// <summary>
	/// ターゲット検索
	/// </summary>
	protected UnitBase SearchTarget()
	{
		// Straight AI returns without touching the current target; SearchRangeEnemy handles
		// targeting there.
		if(psbSwipeBattle.isStraightAI) {
			return null;
		}

		UnitBase boss = psbSwipeBattle.GetBoss(GetEnemyPlayerNumber(), false);
		List<UnitBase> enemyList;
		Vector3 curPos = baseTransform.position;
		UnitBase nearUnit = null;

		// A dead boss is ignored for every target type and for the fallbacks below.
		if(boss != null && boss.IsDead()) {
			boss = null;
		}

		// Player 1 considers soldiers and batteries. Player 0 considers soldiers, batteries,
		// dragons and kings, but only on the active rampart.
		if(PlayerNumber == 1) {
			enemyList = psbSwipeBattle.GetUnitList(
				(UnitBase unit) => {
					return unit.IsAliveEnemy(PlayerNumber) && (unit.IsSoldier() || unit.IsBattery());
				}
			);
		} else {
			enemyList = psbSwipeBattle.GetUnitList(
				(UnitBase unit) => {
					return unit.IsAliveEnemy(PlayerNumber) && psbSwipeBattle.ActiveRampartNo == unit.RampartNo && (unit.IsSoldier() || unit.IsBattery() || unit.IsDragon() || unit.IsKing());
				}
			);
		}

		switch(TargetType)
		{
		case(TARGET_TYPE.NEAR):
		case(TARGET_TYPE.NEAR_SEARCH):
			nearUnit = SearchNearTarget(enemyList, curPos);
			break;

		case(TARGET_TYPE.NEAR_SPECIFIC):
		case(TARGET_TYPE.NEAR_SPECIFIC_SEARCH):
			// With UNIT_TYPE.NONE, SearchNearTarget applies no type filter, so this picks the
			// nearest unit just as NEAR does. The FAR_SPECIFIC case works the same way.
			nearUnit = SearchNearTarget(enemyList, curPos, Share.UNIT_TYPE.NONE);
			if(nearUnit == null)
				nearUnit = SearchNearTarget(enemyList, curPos, Share.UNIT_TYPE.NONE);
			break;

		case(TARGET_TYPE.NEAR_MAINUNIT):
		case(TARGET_TYPE.NEAR_MAINUNIT_SEARCH):
			nearUnit = SearchNearTarget(enemyList, curPos);
			
			if(boss) {
				if(nearUnit) {
					// Both values are squared 2D distances, so the comparison still ranks
					// correctly. The boss wins ties.
					if(CalcDist2D(curPos, boss.baseTransform.position) <= CalcDist2D(curPos, nearUnit.baseTransform.position))
						nearUnit = boss;
				} else {
					nearUnit = boss;
				}
			}
			break;

		case(TARGET_TYPE.FAR):
		case(TARGET_TYPE.FAR_TO_NEAR):
		case(TARGET_TYPE.FAR_SEARCH):
			nearUnit = SearchFarTarget(enemyList, curPos);
			break;
			
		case(TARGET_TYPE.FAR_SPECIFIC):
		case(TARGET_TYPE.FAR_SPECIFIC_SEARCH):
			nearUnit = SearchFarTarget(enemyList, curPos, Share.UNIT_TYPE.NONE);
			if(nearUnit == null)
				nearUnit = SearchFarTarget(enemyList, curPos, Share.UNIT_TYPE.NONE);
			break;
			
		case(TARGET_TYPE.MAINUNIT_ONLY):
		case(TARGET_TYPE.MAINUNIT_ONLY_SEARCH):
			nearUnit = boss;
			break;
		}
		
		// If nothing else was found, the boss is the fallback: for player 1 only when it is within
		// attack reach or not ahead in z, for player 0 always.
		if(nearUnit == null && boss != null) {
			if(PlayerNumber == 1) {
				Vector3 vec = boss.baseTransform.position - baseTransform.position;

				if(vec.sqrMagnitude <= AttackRadiusSqr + boss.UnitRadiusSqr || boss.baseTransform.position.z <= baseTransform.position.z) {
					nearUnit = boss;
				}
			}
			else {
				nearUnit = boss;
			}
		}

		// 敵ユニットがいなければ城壁を対象にする
		if(nearUnit == null && PlayerNumber == 0)
		{
			List<SwipeRampart> ramparts = psbSwipeBattle.GetRampartList();
			
			if(ramparts.Count > 0 && ramparts[0].RampartNo == psbSwipeBattle.ActiveRampartNo)
			{
				nearUnit = ramparts[0];
			}
		}

		// SetNewTarget is called even with null, clearing the old target when nothing qualifies.
		SetNewTarget(nearUnit);

		if(IsPeriodicalSearch()) {
			searchTimer_ = psbSwipeBattle.NextTargetSearchIntervalTime;
		}

		return nearUnit;
	}
	
	/// ターゲット検索
	private UnitBase SearchNearTarget(List<UnitBase> unitList, Vector3 curPos, Share.UNIT_TYPE unitType = Share.UNIT_TYPE.NONE)
	{
		// The seed 1000000 is a squared distance, so units more than 1000 units away in x and z
		// are never picked. Ties keep the earlier unit in the list.
		float nearDist = 1000000.0f;
		UnitBase nearUnit = null;
		
		foreach (UnitBase unit in unitList)
		{
			if(unitType != Share.UNIT_TYPE.NONE && unit.UnitType != unitType) {
				continue;
			}

			float dist = CalcDist2D(curPos, unit.baseTransform.position);
			if(nearDist > dist)
			{
				nearUnit = unit;
				nearDist = dist;
			}
		}
		
		return nearUnit;
	}

	/// ターゲット検索
	private UnitBase SearchFarTarget(List<UnitBase> unitList, Vector3 curPos, Share.UNIT_TYPE unitType = Share.UNIT_TYPE.NONE)
	{
		// Starting from 0 means a unit at exactly the same x and z is never picked. Ties keep the
		// earlier unit.
		float nearDist = 0.0f;
		UnitBase nearUnit = null;
		
		foreach (UnitBase unit in unitList)
		{
			if(unitType != Share.UNIT_TYPE.NONE && unit.UnitType != unitType) {
				continue;
			}

			float dist = CalcDist2D(curPos, unit.baseTransform.position);
			if(nearDist < dist)
			{
				nearUnit = unit;
				nearDist = dist;
			}
		}
		
		return nearUnit;
	}

	/// <summary>
	/// Two stages. First collect enemy obstacles and defense equipment whose box is within attack
	/// radius. Then keep those that block the segment to the current target (or the boss when there
	/// is none), or that touch the squad itself, and pick the closest. The &lt;= makes a later
	/// equally close box win.
	/// </summary>
	protected UnitBase SearchAttackObstacle()
	{
		List<UnitBase> unitList = psbSwipeBattle.GetUnitList(
			(UnitBase battleUnit) => {
				return battleUnit.PlayerNumber != PlayerNumber && (battleUnit.IsObstacle() || battleUnit.IsDefenseEquipment());
			});
		
		List<UnitBase> boxList = new List<UnitBase> ();
		Vector3 curPos = baseTransform.position;
		
		foreach (UnitBase unit in unitList)
		{
			if(unit.BoxHitCheck (curPos, AttackRadiusSqr))
			{
				boxList.Add (unit);
			}
		}
		
		if (boxList.Count > 0)
		{
			UnitBase battleTarget = GetTarget();
			if(battleTarget == null) {
				battleTarget = psbSwipeBattle.GetBoss(GetEnemyPlayerNumber(), false);
			}

			UnitBase targetBox = null;
			float nearDist = 100000;
			Vector3 tgtPos = battleTarget.baseTransform.position;
			
			foreach (UnitBase unit in boxList)
			{
				if(unit.LineSegmentAndBoxHitCheck(curPos, tgtPos) || unit.BoxHitCheck(curPos, UnitRadiusSqr)) {

					float dist = (unit.baseTransform.position-curPos).magnitude;			
				
					if(targetBox == null || dist <= nearDist)
					{
						targetBox = unit;
						nearDist = dist;
					}
				}
			}
			
			return targetBox;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Squared distance in the x–z plane, with height ignored and no square root: (0, 0, 0) to (3,
	/// 5, 4) gives 25.
	/// </summary>
	private float CalcDist2D(Vector3 pos1, Vector3 pos2)
	{
		float selfdist = pos2.x - pos1.x;
		float selfdist2 = pos2.z - pos1.z;
		
		return selfdist * selfdist + selfdist2 * selfdist2;
	}

	/// <summary>
	/// プレイヤー側から見て最前列のキングの方向を向く
	/// </summary>
	private void RotationForKing()
	{
		// Faces the lane direction unless an enemy king lies within KING_CHECK_DIST in z, and then
		// faces the king. The turn is eased with the same Lerp as the other steering.
		SwipeKing king = psbSwipeBattle.GetKing();
		Vector3 vec = GetNoTargetDir();

		if(king) {
			if(king.PlayerNumber != PlayerNumber && Mathf.Abs(baseTransform.position.z - king.baseTransform.position.z) < KING_CHECK_DIST) {
				// 近くに敵のキングがいるならその方向を向く
				vec = king.baseTransform.position - baseTransform.position;
			}
		}

		Quaternion rotationPosDef = Quaternion.LookRotation(vec);
		baseTransform.rotation = Quaternion.Lerp(baseTransform.rotation, rotationPosDef, RotationSpeed * Time.deltaTime);
		return;
	}

	/// <summary>
	/// 定期的にターゲット検索を行うかどうか
	/// </summary>
	protected bool IsPeriodicalSearch()
	{
		// Structures (obstacles, defense equipment, ramparts) are kept as targets without
		// re-searching; only *_SEARCH target types re-search.
		if(psbSwipeBattle.isStraightAI) {
			return false;
		}

		if(TargetScript) {
			if(TargetScript.IsObstacle() ||
			   TargetScript.IsDefenseEquipment() ||
			   TargetScript.IsRampart() ) {
				return false;
			}
		}

		switch(TargetType)
		{
		case(TARGET_TYPE.NEAR_SEARCH):
		case(TARGET_TYPE.NEAR_SPECIFIC_SEARCH):
		case(TARGET_TYPE.NEAR_MAINUNIT_SEARCH):
		case(TARGET_TYPE.FAR_SEARCH):
		case(TARGET_TYPE.FAR_SPECIFIC_SEARCH):
		case(TARGET_TYPE.MAINUNIT_ONLY_SEARCH):
			return true;

		default: return false;
		}
	}

	/// <summary>
	/// 攻撃範囲内の敵を探す
	/// </summary>
	private bool SearchRangeEnemy()
	{
		// The boss is checked first. After that the first enemy in list order within reach is
		// taken, not the nearest one.
		SwipeCharBase boss = null;
		boss = psbSwipeBattle.GetBoss(GetEnemyPlayerNumber(), false);

		if(boss) {
			Vector3 dist = boss.baseTransform.position - baseTransform.position;

			if(IsInAttackRadius(dist.sqrMagnitude, boss.UnitRadiusSqr)) {
				SetNewTarget(boss);
				return true;
			}
		}

		List<UnitBase> unitList = psbSwipeBattle.GetUnitList (
			(UnitBase unit) => {
			return unit.IsAliveEnemy(PlayerNumber);
		});

		foreach (UnitBase unit in unitList)
		{
			Vector3 dist = unit.baseTransform.position - baseTransform.position ;
			if (IsInAttackRadius(dist.sqrMagnitude, unit.UnitRadiusSqr))
			{
				SetNewTarget (unit);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// ターゲットとのヒットチェック
	/// </summary>
	protected bool TargetHitCheck(Vector3 distVec)
	{
		// Box targets are tested from the squad's position against the squared attack radius.
		// Other targets use distVec, so they depend on Update having filled backVec that frame.
		if(TargetScript == null) {
			return false;
		}

		if(TargetScript.IsBoxCollider()) {
			return TargetScript.BoxHitCheck(baseTransform.position, AttackRadiusSqr);
		} else {
			return IsInAttackRadius(distVec.sqrMagnitude, GetTargetUnitRadiusSqr());
		}
	}

	public override void SpawnEnemyTargetCheck(UnitBase unit)
	{
		// A newly spawned enemy only triggers a re-search when this squad has no target or is
		// aiming at a rampart or king.
		if(unit == null) { return; }
		if(unit.PlayerNumber == PlayerNumber) {
			return;
		}

		if(TargetScript == null || TargetScript.IsRampart() || TargetScript.IsKing()) {
			SearchTarget();
		}
	}

	public void SearchTargetChangeWave()
	{
		// The target is cleared first, so SearchTarget doesn't keep a target from the previous
		// wave.
		SetNewTarget(null);
		SearchTarget();
	}

	public override void CheckRemoveTarget(UnitBase unit)
	{
		// A dead squad doesn't re-search. The unit is dropped from the trigger list either way.
		if(TargetScript == unit && !IsDead()) {
			TargetDead();
		}
		goalAreaManagedList.Remove(unit);
	}

	/// <summary>
	/// ターゲット死亡 再索敵
	/// </summary>
	protected override void TargetDead()
	{
		// FAR_TO_NEAR becomes NEAR permanently after the first target dies, so later searches pick
		// the nearest unit.
		if(TargetType == TARGET_TYPE.FAR_TO_NEAR) {
			TargetType = TARGET_TYPE.NEAR;
		}
		SetNewTarget(null);
		SearchTarget();
	}
	
	public override bool IsDead() {
		// Vanish counts as dead even with vitality left, which keeps AddDamage and targeting away
		// from fading squads.
		if(Stat == SwipeTeam.TeamStat.Vanish || vitality <= 0) {
			return true;
		}
		return false;
	}

	//----------

	/// <summary>
	/// 移動速度取得
	/// </summary>
	protected float GetMoveSpeed()
	{
		return moveSpeed_;
	}

	/// <summary>
	/// 移動速度計算
	/// </summary>
	public void CalcMoveSpeed()
	{
		// Starts from the current speed, lets the unit hook adjust it, clamps to 0..max, scales by
		// SpeedRate and adds the lane bonus for player 0. The bonus comes after the clamp, so it
		// can exceed maxMoveSpeed_.
		float speed = moveSpeed_;

		CalcUnitMoveSpeed (ref speed);

		speed = Mathf.Clamp(speed, 0, GetMaxMoveSpeed());
		speed *= SpeedRate;

		if (psbSwipeBattle.isLaneBattle && PlayerNumber == 0) {
			speed += psbSwipeBattle.laneBattleBonusSpeed;
		}

		moveSpeed_ = speed;
	}

	public virtual void CalcUnitMoveSpeed(ref float speed)
	{
	}

	/// <summary>
	/// 最大移動速度取得
	/// </summary>
	private float GetMaxMoveSpeed()
	{
		return maxMoveSpeed_;
	}
	
	/// <summary>
	/// 最大移動速度計算
	/// </summary>
	public void CalcMaxMoveSpeed()
	{
		// Base 50 with passive +10 ×1.2 and SpeedRate 0.5 gives (50 + 10) × 1.2 × 0.5 = 36. A
		// negative result becomes 0, and the current speed is pulled under the new cap.
		float speed = MaxMoveSpeed;
		speed += addDefenseSpeed_;
		speed *= mulDefenseSpeed_;
		speed += addPassiveSpeed_;
		speed *= mulPassiveSpeed_;
		speed += addSpecialSpeed_;
		speed *= mulSpecialSpeed_;
		speed += addChargeSpeed_;
		speed *= mulChargeSpeed_;
		speed *= SpeedRate;

		if(psbSwipeBattle.isLaneBattle && PlayerNumber == 0) {
			speed += psbSwipeBattle.laneBattleBonusSpeed;
		}

		if(speed < 0) speed = 0;
		maxMoveSpeed_ = speed;

		moveSpeed_ = Mathf.Clamp(moveSpeed_, 0, maxMoveSpeed_);
	}

	/// <summary>
	/// 移動慣性取得
	/// </summary>
	private float GetMoveVelocity()
	{
		return moveVelocity_;
	}

	/// <summary>
	/// 移動慣性計算
	/// </summary>
	public void CalcMoveVelocity()
	{
		// Same add/mul order as the max speed, but with no defense term.
		float speed = MoveVelocity;
		speed += addPassiveVelocity_;
		speed *= mulPassiveVelocity_;
		speed += addSpecialVelocity_;
		speed *= mulSpecialVelocity_;
		speed += addChargeVelocity_;
		speed *= mulChargeVelocity_;
		speed *= SpeedRate;

		if(speed < 0) speed = 0;
		moveVelocity_ = speed;
	}

	/// <summary>
	/// 兵数計算
	/// </summary>
	public void CalcMaxVitality()
	{
		// Only MaxVitality changes here. Callers that should refill or keep damage set vitality
		// themselves afterward.
		float val = maxVitality_;
		val += addDefenseVitality_;
		val *= mulDefenseVitality_;
		val += addPassiveVitality_;
		val *= mulPassiveVitality_;
		val += addChargeVitality_;
		val *= mulChargeVitality_;

		if(val < 0) val = 0;

		MaxVitality = val;
	}

	/// <summary>
	/// スキル発動によるスタン
	/// </summary>
	public override void StartStun(float time)
	{
		// Repeated stuns just reset the time. The stun effect coroutine and looping sound start
		// only when no stun effect is running.
		stunTime_ = time;
		ChangeStat (SwipeTeam.TeamStat.Stun);

		if(stunEffect_ == null) {
			stunEffect_ = psbSwipeBattle.SPStunEffect;
			StartCoroutine ("StunEffectCo");
			SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_159", true, true);
		}
	}

	/// <summary>
	/// スタンの時間を更新する。
	/// </summary>
	private void UpdateStun()
	{
		// When the stun ends, a squad still waiting to spawn goes back to Spawned; others resume
		// walking.
		if(stunTime_ > 0) {
			stunTime_ -= Time.deltaTime;
			if(stunTime_ <= 0) {
                EndStun();

				if (IsDestroyWaiting)
				{
					ChangeStat(SwipeTeam.TeamStat.Spawned);
				}
				else {
					ChangeStat (SwipeTeam.TeamStat.Walk);
				}
			}
		}
	}

    /// <summary>
    /// StopCoroutine by name matches the string-based StartCoroutine in StartStun. stunTime_ is
    /// zeroed in all cases so Update stops treating the squad as stunned.
    /// </summary>
    private void EndStun()
    {
        if (stunEffect_)
        {
            StopCoroutine("StunEffectCo");
            stunEffect_ = null;
            SingletonMonoBehaviour<SoundPlayer>.Instance.StopSE("SE_159", false);
        }
        stunTime_ = 0;
    }

    /// <summary>
    /// ノックバック
    /// </summary>
    public override void StartBlow(float time, float addvec)
	{
		// addvec is used as a speed in units per second along the reverse lane direction.
		blowTime_ = time;
		blowSpeed_ = addvec;
	}

	private void UpdateBlow ()
	{
		// The blow only advances while battle time is progressing. z is held at or above
		// GetBlowLimitPos() + UnitRadius.
		if(blowTime_ > 0 && psbSwipeBattle.IsTimeProgress()) {
			blowTime_ -= Time.deltaTime;

			Vector3 dirVec = GetNoTargetDir() * -1;
			baseTransform.Translate(dirVec * blowSpeed_ * Time.deltaTime, Space.World);
			
			float blowLimit = GetBlowLimitPos();
			if(baseTransform.position.z < blowLimit + UnitRadius) {
				baseTransform.position = new Vector3(baseTransform.position.x, baseTransform.position.y, blowLimit + UnitRadius);
			}

			if(blowTime_ <= 0)
			{
				blowTime_ = 0;
			}
		}
	}
	
	/// <summary>
	/// Resets only the charge-sourced modifiers, so passive, defense and special effects survive a
	/// charge recalculation.
	/// </summary>
	private void InitChargeSkill()
	{
		addChargePower_ = 0;
		mulChargePower_ = 1;
		addChargeAttackRadius_ = 0;
		mulChargeAttackRadius_ = 1;
		addChargeSpeed_ = 0;
		mulChargeSpeed_ = 1;
		addChargeVelocity_ = 0;
		mulChargeVelocity_ = 1;
		addChargeVitality_ = 0;
		mulChargeVitality_ = 1;
		chargeDamageReduction_ = 0;
		bNoKnockback_ = false;
		addChargeRangeSize_ = 0;
		mulChargeRangeSize_ = 1;
	}

	/// チャージ開始時
	public void StartCharge(float chargerTime, GameData.ChargeSkillParameter chargeSkill)
	{
		// A null skill is ignored. Modifiers and stage are reset, then UpdateCharge applies the
		// stage for chargerTime right away.
		if(chargeSkill != null) {
			chargeSkill_ = chargeSkill;
			InitChargeSkill();
			curChargeNo_ = 0;
			blinkTime_ = 0;

			effectInstance_ = null;

			UpdateCharge(chargerTime);
		}
	}

	/// <summary>
	/// On a stage change it emits a charge effect, sets the blink color and half-period, and
	/// recomputes every charge modifier. Between changes it keeps blinking.
	/// </summary>
	private void UpdateCharge(float time)
	{
		if(IsCharge()) {
			int stageNo = chargeSkill_.TimeToIndex(time);		// 現在の地点は何チャージ目かを検索

			if(curChargeNo_ != stageNo) {	// 切り替わったとき

				ParticleSystem ps;
				if(chargeSkill_.IsChargeStageMax(stageNo)) {
					ps = null;
					switch ((GameData.CHARGE_SKILL_SYSTEM_TYPE)(chargeSkill_.SystemType))
					{
					case GameData.CHARGE_SKILL_SYSTEM_TYPE.CHARGE_GENERAL:
						ps = psbSwipeBattle.UnitCharge01_02Effect;
						break;
					default:
						break;
					}
					ps.Emit(baseTransform.position, Vector3.zero, ps.startSize, ps.startLifetime, ps.startColor);
				} else {
					ps = null;			
					switch ((GameData.CHARGE_SKILL_SYSTEM_TYPE)(chargeSkill_.SystemType))
					{
					case GameData.CHARGE_SKILL_SYSTEM_TYPE.CHARGE_GENERAL:
						ps = psbSwipeBattle.UnitCharge01_01Effect;
						break;
					default:
						break;
					}
					ps.Emit(baseTransform.position, Vector3.zero, ps.startSize, ps.startLifetime, ps.startColor);
				}

				blinkColor_ = GetBlinkColor((GameData.CHARGE_COLOR_TYPE)chargeSkill_.GetEffectColor(stageNo));
				blinkTime_ = GetBlinkSwitchTime(stageNo);
				chargeRelease_ = true;
				blinkTimer_ = 0;

				CalcChargeSkill(time);
				curChargeNo_ = stageNo;
			}

			// 色をちかちかさせる
			if(blinkTime_ > 0) {
				blinkTimer_ += Time.deltaTime;
				float flRatio = blinkTimer_ / blinkTime_;

				float r = blinkColor_.r;
				float g = blinkColor_.g;
				float b = blinkColor_.b;
				float a = blinkColor_.a;
				// The tint fades from white to the stage color, then back, each leg taking
				// blinkTime_: 0.25 s at the top stage, 0.5 s otherwise.
				if(chargeRelease_) {
					SetChargeColor(new Color(Mathf.Lerp(1, r, flRatio), Mathf.Lerp(1, g, flRatio), Mathf.Lerp(1, b, flRatio), Mathf.Lerp(1, a, flRatio)));
				} else {
					SetChargeColor(new Color(Mathf.Lerp(r, 1, flRatio), Mathf.Lerp(g, 1, flRatio), Mathf.Lerp(b, 1, flRatio), Mathf.Lerp(a, 1, flRatio)));
				}

				if(blinkTimer_ >= blinkTime_) {
					blinkTimer_ = 0;
					chargeRelease_ = !chargeRelease_;
				}
			}
		}
	}

	private void EndCharge(float time)
	{
		if(IsCharge()) {
			CalcChargeSkill(time);
			SetChargeColor(new Color(1, 1, 1, 1));
			chargeSkill_ = null;
		}
	}
	
	/// <summary>
	/// チャージスキル計算
	/// </summary>
	private void CalcChargeSkill(float time)
	{
		// Modifiers are rebuilt from scratch for the stage at this time, so moving between stages
		// replaces the previous stage's effects instead of stacking them.
		InitChargeSkill();

		int stageNo = chargeSkill_.TimeToIndex(time);		// 現在の地点は何チャージ目かを検索
		for(int  i = 0; i < chargeSkill_.EffectParameter.Length; i++) {
			GameData.SkillEffectStageParameter ssp = chargeSkill_.EffectParameter[i].GetEffectStageParameter(stageNo);

			switch((GameData.CHARGE_SKILL_EFFECT_TYPE)chargeSkill_.EffectParameter[i].EffectType)
			{
			case GameData.CHARGE_SKILL_EFFECT_TYPE.POWER:
				addChargePower_ += ssp.AddValue;
				if(ssp.MulValue != 0.0f) {
					mulChargePower_ += (ssp.MulValue - 1.0f);
				}
				break;

			case GameData.CHARGE_SKILL_EFFECT_TYPE.ATTACK_RANGE:
				addChargeAttackRadius_ += ssp.AddValue;
				if(ssp.MulValue != 0.0f) {
					mulChargeAttackRadius_ += (ssp.MulValue - 1.0f);
				}
				// A changed reach can change which target qualifies, so the radius is recomputed
				// and a search runs.
				CalcAttackRadius ();
				SearchTarget();
				break;

			case GameData.CHARGE_SKILL_EFFECT_TYPE.SPEED:
				addChargeSpeed_ += ssp.AddValue;
				if(ssp.MulValue != 0.0f) {
					mulChargeSpeed_ += (ssp.MulValue - 1.0f);
				}
				CalcMaxMoveSpeed ();
				break;
				
			case GameData.CHARGE_SKILL_EFFECT_TYPE.FIXED_DAMAGE:
				fixed_ = ssp.Value;
				break;

			case GameData.CHARGE_SKILL_EFFECT_TYPE.MOVEVELOCITY:
				addChargeVelocity_ += ssp.AddValue;
				if(ssp.MulValue != 0.0f) {
					mulChargeVelocity_ += (ssp.MulValue - 1.0f);
				}
				CalcMoveVelocity();
				break;

			case GameData.CHARGE_SKILL_EFFECT_TYPE.DAMAGE_REDUCTION:
				// The shield particle is only created when the reduction goes from zero to
				// positive, so later stages don't spawn another.
				if (chargeDamageReduction_ == 0 && ssp.MulValue > 0) {
					AddChargeParticle((GameData.CHARGE_SKILL_EFFECT_TYPE)chargeSkill_.EffectParameter[i].EffectType);
				}
				chargeDamageReduction_ = ssp.MulValue;
				bNoKnockback_ = true;
				break;

			case GameData.CHARGE_SKILL_EFFECT_TYPE.ACTION_COUNT:
				// A multiplier overrides the additive value: base 3, add 2, mul 2 gives 6, not 5.
				ActionCount = actionCount_ + (int)ssp.AddValue;
				if(ssp.MulValue != 0.0f) {
					ActionCount = (int)(actionCount_ * ssp.MulValue);
				}
				break;
				
			case GameData.CHARGE_SKILL_EFFECT_TYPE.VITALITY:
				// Damage already taken is preserved: max 100 at 70 vitality (30 lost) raised to
				// 150 leaves 120.
				float tmpVit = MaxVitality - vitality;
				addChargeVitality_ += ssp.AddValue;
				if(ssp.MulValue != 0.0f) {
					mulChargeVitality_ += (ssp.MulValue - 1.0f);
				}
				CalcMaxVitality();
				vitality = MaxVitality - tmpVit;
				break;

			case GameData.CHARGE_SKILL_EFFECT_TYPE.RANGEATTACK_SIZE:
				addChargeRangeSize_ += ssp.AddValue;
				if(ssp.MulValue != 0.0f) {
					mulChargeRangeSize_ += (ssp.MulValue - 1.0f);
				}
				CalcRangeAttackRadius ();

				break;
			}
		}
	}

	// チャージエフェクトパーティクルの生成
	private void AddChargeParticle(GameData.CHARGE_SKILL_EFFECT_TYPE chargeEffType)
	{
		// Only the DAMAGE_REDUCTION shield exists, and only one at a time. The squad is briefly
		// aligned to the effect's forward while it emits and is parented, then turned back; as a
		// child, the effect turns with it. Its particle lifetime is the battle's TimeLimit.
		if(effectInstance_ == null) {
			switch(chargeEffType)
			{
			case GameData.CHARGE_SKILL_EFFECT_TYPE.DAMAGE_REDUCTION:
				effectInstance_ = GameObject.Instantiate(psbSwipeBattle.ShieldEffect) as ParticleSystem;
				break;
			}

			if(effectInstance_) {
				Vector3 backDir = baseTransform.forward;
				baseTransform.forward = effectInstance_.transform.forward;	// 向きを回す

				effectInstance_.Emit(baseTransform.position, Vector3.zero, effectInstance_.startSize, (float)psbSwipeBattle.TimeLimit, effectInstance_.startColor);
				effectInstance_.transform.parent = baseTransform;

				baseTransform.forward = backDir;	// 向きを元に戻す
			}
		}
	}

	public void DeleteChargeParticle()
	{
		if(effectInstance_) {
			GameObject.Destroy(effectInstance_.gameObject);
			effectInstance_ = null;
		}
	}

	private bool IsCharge()
	{
		// Parts collecting suspends charge handling even while a charge skill is held.
		if(chargeSkill_ != null && !bPartsCollecting) {
			return true;
		}
		return false;
	}

	// チャージステージ切替時の色切り替え時間の取得
	private float GetBlinkSwitchTime(int stageNo)
	{
		if(chargeSkill_.IsChargeStageMax(stageNo)) {
			return 0.25f;
		}
		return 0.5f;
	}

	// チャージの色
	private Color GetBlinkColor(GameData.CHARGE_COLOR_TYPE colorType)
	{
		// Unknown colors fall back to opaque white, the same color the blink lerps start from, so
		// no tint shows.
		switch(colorType)
		{
		case (GameData.CHARGE_COLOR_TYPE.YELLOW): return new Color(1.0f, 0.8f, 0.0f, 0.5f);
		case (GameData.CHARGE_COLOR_TYPE.ORANGE): return new Color(1.0f, 0.45f, 0.0f, 0.5f);
		case (GameData.CHARGE_COLOR_TYPE.LIGHTBLUE): return new Color(0f, 0.65f, 0.5f, 0.5f);
		case (GameData.CHARGE_COLOR_TYPE.BLUE): return new Color(0f, 0.65f, 1.0f, 0.5f);
		case (GameData.CHARGE_COLOR_TYPE.LIGHTWHITE): return new Color(0.5f, 0.5f, 0.5f, 0.5f);
		case (GameData.CHARGE_COLOR_TYPE.WHITE): return new Color(1.0f, 1.0f, 1.0f, 0.5f);
		default: return new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}

	private void SetChargeColor(Color col)
	{
		// Renderer.materials returns this renderer's own material instances, so the tint changes
		// only this squad's renderers.
		SkinnedMeshRenderer[] smrArray = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		
		foreach (SkinnedMeshRenderer smr in smrArray)
		{
			for (int i = 0; i < 5; i++)
			{
				smr.materials[materialID_[i]].SetColor("_FillCol", col);
			}
		}
	}

	//----

	/// <summary>
	/// 設定したパッシブスキルの効果を実装させる
	/// </summary>
	private void RefPassiveSkillEffect()
	{
		// Applies every passive offense effect that IsPassiveSkillTarget accepts for this unit.
		// SPEED raises both the speed cap and acceleration, and VITALITY refills to the new
		// maximum.
		List<SwipeBattle.PassiveSkillEffect> effList = psbSwipeBattle.GetPassiveSkillEffectList ();
		GameData.SoldierParameter spParam = psbSwipeBattle.gameData.GetSoldierParameter(Param.UnitType, PlayerNumber, IsMiddleBoss(), Param.ModelType);

		foreach (SwipeBattle.PassiveSkillEffect effParam in effList) {
			// 対象外なら処理しない
			if(!psbSwipeBattle.IsPassiveSkillTarget(Param, spParam, effParam, UnitIndex)) {
				continue;
			}

			switch (effParam.effectType) {
			case GameData.OFFENSE_SKILL_EFFECT_TYPE.POWER:					//	パワー
				addPassivePower_ += effParam.add;
				if(effParam.mul != 0.0f) {
					mulPassivePower_ += (effParam.mul - 1.0f);
				}
				break;
			case GameData.OFFENSE_SKILL_EFFECT_TYPE.ATTACK_RANGE:
				addPassiveAttackRadius_ += effParam.add;
				if(effParam.mul != 0.0f) {
					mulPassiveAttackRadius_ += (effParam.mul - 1.0f);
				}
				CalcAttackRadius ();
				break;
			case GameData.OFFENSE_SKILL_EFFECT_TYPE.SPEED:					//	いどう
				addPassiveSpeed_ += effParam.add;
				if(effParam.mul != 0.0f) {
					mulPassiveSpeed_ += (effParam.mul - 1.0f);
				}
				CalcMaxMoveSpeed ();
				addPassiveVelocity_ += effParam.add;
				if(effParam.mul != 0.0f) {
					mulPassiveVelocity_ += (effParam.mul - 1.0f);
				}
				CalcMoveVelocity();
				break;

			case GameData.OFFENSE_SKILL_EFFECT_TYPE.MOVEVELOCITY:
				addPassiveVelocity_ += effParam.add;
				if(effParam.mul != 0.0f) {
					mulPassiveVelocity_ += (effParam.mul - 1.0f);
				}
				CalcMoveVelocity();
				break;

			case GameData.OFFENSE_SKILL_EFFECT_TYPE.VITALITY:				//	たいりょく
				addPassiveVitality_ += effParam.add;
				if(effParam.mul != 0.0f) {
					mulPassiveVitality_ += (effParam.mul - 1.0f);
				}
				CalcMaxVitality();
				vitality = MaxVitality;
				break;

			case GameData.OFFENSE_SKILL_EFFECT_TYPE.RANGEATTACK_SIZE:
				addPassiveRangeSize_ += effParam.add;
				if(effParam.mul != 0.0f) {
					mulPassiveRangeSize_ += (effParam.mul - 1.0f);
				}
				CalcRangeAttackRadius();
				break;

			default:
				break;
			}
		}
	}

	/// <summary>
	/// 設定したディフェンススキルの効果を実装させる
	/// </summary>
	private void RefDefenseSkillEffect()
	{
		// Only effects targeting the field apply to squads. Vitality effects refill to the new
		// maximum.
		List<SwipeBattle.DefenseSkillEffect> effList = psbSwipeBattle.GetDefenseSkillEffectList (RampartNo);
		
		foreach (SwipeBattle.DefenseSkillEffect effParam in effList) {
			// 対象外なら処理しない
			if(effParam.target != GameData.DEFENSE_SKILL_TARGET.FIELD) {
				continue;
			}

			switch (effParam.effectType) {
				case GameData.DEFENSE_SKILL_EFFECT_TYPE.UNIT_POWER:		//	ユニットパワー
				addDefensePower_ += effParam.add;
				if(effParam.mul != 0.0f) {
					mulDefensePower_ += (effParam.mul - 1.0f);
				}
				break;

				case GameData.DEFENSE_SKILL_EFFECT_TYPE.UNIT_SPEED:	//	ユニットスピード
				addDefenseSpeed_ += effParam.add;
				if(effParam.mul != 0.0f) {
					mulDefenseSpeed_ += (effParam.mul - 1.0f);
				}
				CalcMaxMoveSpeed();
				break;

				case GameData.DEFENSE_SKILL_EFFECT_TYPE.UNIT_VITALITY:	//	ユニットたいりょく
				addDefenseVitality_ += effParam.add;
				if(effParam.mul != 0.0f) {
					mulDefenseVitality_ += (effParam.mul - 1.0f);
				}
				CalcMaxVitality();
				vitality = MaxVitality;
				break;

				case GameData.DEFENSE_SKILL_EFFECT_TYPE.UNIT_ATTACKINTERVAL:	//	ユニット攻撃速度
				addAttackDuration_ += effParam.add;
				if(effParam.mul != 0.0f) {
					mulAttackDuration_ += (effParam.mul - 1.0f);
				}
				CalcAttackDuration();
				break;
			}
		}
	}
	
	// 毒ダメージ設定
	public void SetPoison(float addPoison, float poisonInterval)
	{
		// The timer resets only when the values change, so repeating the same poison doesn't push
		// the next tick back.
		if(poisonTime_ != addPoison || poisonInterval_ != poisonInterval) {
			poisonTime_ = addPoison;
			poisonInterval_ = poisonInterval;
			poisonTimer_ = 0;
		}
	}

	// 毒ダメージ更新
	private void UpdatePoison()
	{
		// At most one tick per frame. The interval is subtracted, not reset, so an interval of 1.0
		// with the timer at 1.02 ticks and carries 0.02.
		if(poisonTime_ > 0) {
			poisonTimer_ += Time.deltaTime;
			if(poisonTimer_ >= poisonInterval_) {
				AddDamage(new UnitBase.DamageData(poisonTime_, 0, Vector3.zero, null, Share.ELEMENT_TYPE.NONE, false, false, IsShowDamagePop(), false));
				poisonTimer_ -= poisonInterval_;
			}
		}
	}


	/// <summary>
	/// 特殊攻撃の効果を開始する
	/// </summary>
	public override void StartSpecialAttackEffect(GameData.SpecialAttackEffectParameter effParam)
	{
		// Every change here is undone by EndSpecialAttackEffect with the same parameter, so start
		// and end calls must come in matched pairs. SPEED raises both the speed cap and
		// acceleration.
		switch (effParam.Type) {
			
		case GameData.SPECIAL_ATTACK_TYPE.POWER:			//	パワー
			addSpecialPower_ += effParam.AddValue;
			if (effParam.MulValue != 0.0f) {
				mulSpecialPower_ += (effParam.MulValue - 1.0f);
			}
			break;
			
		case GameData.SPECIAL_ATTACK_TYPE.SPEED:			//	いどう
			addSpecialSpeed_ += effParam.AddValue;
			if (effParam.MulValue != 0.0f) {
				mulSpecialSpeed_ += (effParam.MulValue - 1.0f);
			}
			CalcMaxMoveSpeed();
			addSpecialVelocity_ += effParam.AddValue;
			if (effParam.MulValue != 0.0f) {
				mulSpecialVelocity_ += (effParam.MulValue - 1.0f);
			}
			CalcMoveVelocity();
			break;

		case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_REVISION:
			addElementRevision_ += effParam.AddValue;
			if (effParam.MulValue != 0.0f) {
				mulElementRevision_ += (effParam.MulValue - 1.0f);
			}
			break;

		case GameData.SPECIAL_ATTACK_TYPE.COMBO_COUNT:
			if (effParam.MulValue != 0.0f) {
				ComboCountRate += (effParam.MulValue - 1.0f);
			}
			break;

		case GameData.SPECIAL_ATTACK_TYPE.DAMAGE_REDUCTION:
			specialDamageReduction_ += effParam.MulValue;
			break;
		
		case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_CHANGE:
			bElementChenge_ = true;
			break;

		case GameData.SPECIAL_ATTACK_TYPE.MOVEVELOCITY:
			addSpecialVelocity_ += effParam.AddValue;
			if(effParam.MulValue != 0.0f) {
				mulSpecialVelocity_ += (effParam.MulValue - 1.0f);
			}
			CalcMoveVelocity();
			break;
		}
	}

	/// <summary>
	/// 特殊攻撃の効果を終了する
	/// </summary>
	public override void EndSpecialAttackEffect(GameData.SpecialAttackEffectParameter effParam)
	{
		// Exact inverse of StartSpecialAttackEffect for the same parameter. ELEMENT_CHANGE simply
		// turns the flag off, even if another element-change effect is still active.
		switch (effParam.Type) {
			
		case GameData.SPECIAL_ATTACK_TYPE.POWER:			//	パワー
			addSpecialPower_ -= effParam.AddValue;
			if (effParam.MulValue != 0.0f) {
				mulSpecialPower_ -= (effParam.MulValue - 1.0f);
			}
			break;
			
		case GameData.SPECIAL_ATTACK_TYPE.SPEED:			//	いどう
			addSpecialSpeed_ -= effParam.AddValue;
			if (effParam.MulValue != 0.0f) {
				mulSpecialSpeed_ -= (effParam.MulValue - 1.0f);
			}
			CalcMaxMoveSpeed();
			addSpecialVelocity_ -= effParam.AddValue;
			if (effParam.MulValue != 0.0f) {
				mulSpecialVelocity_ -= (effParam.MulValue - 1.0f);
			}
			CalcMoveVelocity();
			break;

		case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_REVISION:
			addElementRevision_ -= effParam.AddValue;
			if (effParam.MulValue != 0.0f) {
				mulElementRevision_ -= (effParam.MulValue - 1.0f);
			}
			break;
			
		case GameData.SPECIAL_ATTACK_TYPE.COMBO_COUNT:
			if (effParam.MulValue != 0.0f) {
				ComboCountRate -= (effParam.MulValue - 1.0f);
			}
			break;
			
		case GameData.SPECIAL_ATTACK_TYPE.DAMAGE_REDUCTION:
			specialDamageReduction_ -= effParam.MulValue;
			break;
			
		case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_CHANGE:
			bElementChenge_ = false;
			break;
			
		case GameData.SPECIAL_ATTACK_TYPE.MOVEVELOCITY:
			addSpecialVelocity_ -= effParam.AddValue;
			if(effParam.MulValue != 0.0f) {
				mulSpecialVelocity_ -= (effParam.MulValue - 1.0f);
			}
			CalcMoveVelocity();
			break;
		}
	}

	/// <summary>
	/// コンティニュー時の初期化
	/// </summary>
	public override void ResetForContinue()
	{
		// Player 0 squads lose their bullet icon and start the DelayDestroyTeam coroutine by name.
		// Both sides go back to Spawned.
		base.ResetForContinue();

		if (PlayerNumber == 0)
		{
			DestroyBulletIcon();

			StartCoroutine("DelayDestroyTeam");
		}

		ChangeStat(SwipeTeam.TeamStat.Spawned);
	}

	// ターゲットがいなかった時の向き
	private Vector3 GetNoTargetDir()
	{
		// Lane direction: player 0 advances toward −z, player 1 toward +z.
		Vector3 dir;

		if(PlayerNumber == 0) {
			dir = new Vector3(0, 0, -1);
		} else {
			dir = new Vector3(0, 0, 1);
		}

		return dir;
	}

	/// <summary>
	/// 画面外に出たら部隊を消す
	/// </summary>
	private void MapOutCheck() {
		// Squads leaving the map are handed to DestroyTeam.
		if(psbSwipeBattle.IsMapOut(baseTransform.position)) {
			psbSwipeBattle.DestroyTeam(this, false);
		}
	}

	/// <summary>
	/// エフェクトユニットかどうか
	/// </summary>
	public override bool IsEffectUnit()
	{
		if(bPartsCollecting) {
			return true;
		}
		return false;
	}

	// 走行時の土煙エフェクトを出す。
	private void AddSmokeRunParticle()
	{
		// Only knights and cavalry raise smoke. An existing emitter blocks a second one while a
		// walk continues.
		if(coDelay_ != null) {
			return;
		}

		switch(UnitType)
		{
		case Share.UNIT_TYPE.KNIGHT:
		case Share.UNIT_TYPE.CAVALRY:
			coDelay_ = new kgCoroutineDelay (showSmokeRunParticleCoroutine, false);
			break;
		}
	}

	/// <summary>
	/// Emits right away, then again after each runSmokeIntervals yield, which coDelay_.next() in
	/// Update advances. The direction is captured once, at the start.
	/// </summary>
	private IEnumerator showSmokeRunParticleCoroutine()
	{
		ParticleSystem smokeRunEffect = null;
		if(UnitType == Share.UNIT_TYPE.KNIGHT) {
			smokeRunEffect = psbSwipeBattle.SmokeRun01Effect;
		}
		else {
			smokeRunEffect = psbSwipeBattle.SmokeRun02Effect;
		}
		Vector3 vec = baseTransform.forward;

		smokeRunEffect.Emit(baseTransform.position, vec, smokeRunEffect.startSize, smokeRunEffect.startLifetime, smokeRunEffect.startColor);

		while(true) {
			yield return psbSwipeBattle.runSmokeIntervals;
			smokeRunEffect.Emit(baseTransform.position, vec, smokeRunEffect.startSize, smokeRunEffect.startLifetime, smokeRunEffect.startColor);
		}
	}

	/// <summary>
	/// 走行時の土煙エフェクトを消す。
	/// </summary>
	private void DeleteSmokeRunParticle()
	{
		// Dropping the emitter is enough to stop the smoke, because only Update's coDelay_.next()
		// advances it.
		coDelay_ = null;
	}

	/// <summary>
	/// Emits a stun burst every 0.5 s until EndStun stops the coroutine by name.
	/// </summary>
	IEnumerator StunEffectCo()
	{
		while (true) {
			stunEffect_.Emit(baseTransform.position, Vector3.zero, stunEffect_.startSize, stunEffect_.startLifetime, stunEffect_.startColor);
			yield return new WaitForSeconds (0.5f);
		}
	}

	//---- 投擲専用機能

	virtual protected float GetShotPosOffset()
	{
		// Height added to the throw start point in ShootRock; subclasses override it.
		return 1.0f;
	}

	/// <summary>
	/// 投擲兵専用アニメイベントで呼び出す石ころ射出処理
	/// </summary>
	protected void ShootRock(Vector3 pos)
	{
		// Only defense soldiers throw. The landing point is ThrowPos moved toward −z by a random 0
		// to ThrowPosRange/2.
		if(IsDefenseSoldier) {
			Vector3 startPos = pos;
			startPos.y += GetShotPosOffset();
			Vector3 endPos = ThrowPos;
			endPos.z -= UnityEngine.Random.Range(0, ThrowPosRange*0.5f);
			EmitRock(startPos, endPos);
		}
	}

	/// <summary>
	/// 投擲兵専用投擲石ころ
	/// </summary>
	public void EmitRock(Vector3 startPos, Vector3 endPos)
	{
		// The speed is chosen so the straight-line distance takes 0.5 s. The flight time is the
		// distance over the horizontal speed: start (0, 1, 0) to end (0, 0, 10) gives about 0.50
		// s. The upward term is added after the flight time is fixed, so the horizontal landing
		// point isn't affected.
		if(vitality <= 0) {
			return;
		}
		float distance = Vector3.Distance(endPos, startPos);
		float speed = distance / 0.5f;

		Vector3 addVec = (endPos - startPos).normalized * speed;

		ParticleSystem ps = psbSwipeBattle.RockEffect;
		float gravity = ps.gravityModifier * 9.8f;
		if (gravity == 0) gravity = 9.8f;

		addVec.y += 5 * ps.gravityModifier * 0.5f;

		Vector2 horizontal = new Vector2(addVec.x, addVec.z);
		rockFlightTime_ = distance / horizontal.magnitude;

		if(rockFlightTime_ < 0) rockFlightTime_ = 0;

		ps.Emit(startPos, addVec, ps.startSize, rockFlightTime_, ps.startColor);

		Vector3 hitPos = startPos;
		hitPos.x += addVec.x * rockFlightTime_;
		hitPos.y = 0;
		hitPos.z += addVec.z * rockFlightTime_;

		// The crash effect starts 0.05 s before the flight time runs out, at ground height.
		StartCoroutine(delayShowRockHitEffect(rockFlightTime_ - 0.05f, hitPos));
	}
	
	/// <summary>
	/// 石が敵にぶつかる時間を待って、石ころをポトリと落とす
	/// </summary>
	public IEnumerator delayShowRockHitEffect(float delay, Vector3 pos)
	{
		// Waits out the flight, then emits the crash effect at the landing point.
		yield return new WaitForSeconds(delay);

		ParticleSystem ps = psbSwipeBattle.RockCrashEffect;
		ps.Emit(pos, Vector3.zero, ps.startSize, ps.startLifetime, ps.startColor);
	}

	protected string GetAttackSEName() {
		return AttackSEName;
	}

	protected string GetMoveSEName() {
		return MoveSEName;
	}

	void OnTriggerEnter(Collider col)
	{
		UnitBase unit = col.gameObject.GetComponent<UnitBase> ();
		if (unit) {
			// Every UnitBase with a collider in the trigger is recorded. A List keeps duplicates,
			// and each exit removes one entry.
			goalAreaManagedList.Add (unit);
			unit.HitTeamTriggerEnter (this);
		}
	}

	void OnTriggerExit(Collider col)
	{
		UnitBase unit = col.gameObject.GetComponent<UnitBase> ();
		if (unit) {
			// Each exit removes one entry and tells the other unit that this squad's trigger left
			// it.
			goalAreaManagedList.Remove (unit);
			unit.HitTeamTriggerExit (this);
		}
	}
}
