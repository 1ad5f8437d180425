/*
 * Runs a stationary gun battery unit in a swipe battle. It picks a target, fires a straight or
 * arched particle bullet on a cooldown, and deals damage once the bullet's flight time has passed.
 * StartAfter finds the gun, the emit points or the attack sprite in the spawned model. Update then
 * ticks the cooldown, re-targets every half second and runs the shared character update. The
 * ProcUpdate override chooses between AttackProc and MoveProc by TargetType. AttackProc resets the
 * cooldown and calls EmitBullet, which schedules delayShowBulletHitEffect to apply direct and area
 * damage after the computed flight time. Special attack effects adjust bonuses used by both power
 * getters, and lethal damage runs Crash, which reveals the pre-spawned wreck and removes the
 * battery from play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwipeBattery : SwipeCharBase
{
    // -------------------------------------------
    // Define

    public enum TARGET_TYPE
    {
        /// <summary>
        /// NEAR locks onto the nearest enemy soldier in front, NEAR_POS fires at the nearest
        /// soldier's current position whenever the cooldown is ready, and POS fires at offsets from
        /// TargetAreaList whether or not enemies are present.
        /// </summary>
        NEAR = 0,
        NEAR_POS = 1,
        POS = 2,
    }

    public enum BALLISTIC_TYPE
    {
        /// <summary>
        /// STRAIGHT uses the Rot1 gun hierarchy and a gravity-free bullet; ARCH uses the attack
        /// sprite and a bullet under gravityModifier 8 that lands after ArchArrivalTime.
        /// </summary>
        STRAIGHT = 0,
        ARCH = 1,
    }

    // -------------------------------------------
    // Const

    public const string PREFAB_NAME_CANNON_01 = "GamePrefab/E_Cannon01_Obj";
    public const string PREFAB_NAME_CANNON_02 = "GamePrefab/E_Cannon02_Obj";

    /// <summary>
    /// Child transform name searched in StartAfter for the turning gun; RotationUpdate stores the
    /// gun's heading in this object's local z rotation.
    /// </summary>
    private const string GUN_TYPE1_TARGET_DIRECT_NAME = "Rot1";

    /// <summary>
    /// Billboard1 is searched on the whole battery and gets the scale pulse on firing; Eff1 is
    /// searched under the gun only and is where straight bullets leave.
    /// </summary>
    private const string OBJECT_TYPE1_BULLET_EMIT_POINT_NAME = "Billboard1";
    private const string OBJECT_TYPE2_BULLET_EMIT_POINT_NAME = "Eff1";

    /// <summary>
    /// Used when no Eff1 emit point exists: the bullet starts this far above the battery's base
    /// position.
    /// </summary>
    private const float OBJECT_TYPE1_BULLET_EMIT_HEIGHT = 5.5f;

    /// <summary>
    /// Loaded through RexAssetBundle for the warning marker shown at position targets.
    /// </summary>
    public const string PREFAB_NAME_EXPLOSION = "Effects/Misc/E_Warning01";

    private const float OBJECT_TYPE1_EXPLOSION_SOUND_OUTSIDE_ATTACK_RADIUS = 8f;

    /// <summary>
    /// Seconds between forced re-targeting passes in Update.
    /// </summary>
    private const float ATTACK_TARGET_SEARCH_INTERVAL = 0.5f;

    // -------------------------------------------
    // Public

    public GameObject ModelPref;

    /// <summary>
    /// Instantiated once in ChildAwake and kept out of view until Crash moves it onto the battery.
    /// </summary>
    public GameObject CrashedPref;

    public TARGET_TYPE TargetType;

    /// <summary>
    /// Offsets added to the battery position to get POS target points; index 0 is always read for
    /// POS, so the list needs at least one entry.
    /// </summary>
    public Vector3[] TargetAreaList;

    public bool isTargetAreaRandom;

    public BALLISTIC_TYPE BallisticType;

    /// <summary>
    /// Seconds between shots; AttackTimer is reset to this after each shot.
    /// </summary>
    public float AttackDuration = 5f;
    /// <summary>
    /// Attack is the base for direct hit damage, and RangeAttack is the base for explosion damage
    /// on each unit within ExplosionRadius.
    /// </summary>
    public float Attack = 50f;
    public float ExplosionRadius = 10f;
    public float RangeAttack = 25f;
    public float BulletSpeed = 60f;

    public bool isBulletHitCheck = true;
    public bool isGroundHitCheck = true;

    /// <summary>
    /// Flight time in seconds for arched bullets, which is also the delay before their damage is
    /// applied.
    /// </summary>
    public float ArchArrivalTime = 1f;

    // -------------------------------------------
    // Private

    private GameObject GunObject;
    private GameObject EmitPointIndirect;
    private GameObject EmitPoint;

    /// <summary>
    /// Aim point for NEAR_POS and POS. For arched bullets and for the warning marker, this field,
    /// not a unit's position, is where the hit lands.
    /// </summary>
    private Vector3 TargetPos = Vector3.zero;

    private int TargetAreaListIndex;

    /// <summary>
    /// Counts down every battle frame and may go below zero; a shot is allowed only when it is at
    /// or below zero.
    /// </summary>
    private float AttackTimer;

    /// <summary>
    /// Stays zero until StartAfter sets it, so no periodic re-targeting happens before the unit has
    /// started.
    /// </summary>
    private float AttackTargetSearchTimer;

    /// <summary>
    /// Additive and multiplicative bonuses from special attacks; the multipliers start at 1 so an
    /// unmodified battery's power is unchanged.
    /// </summary>
    private float AdvantageAddAttackPower;
    private float AdvantageMulAttackPower = 1f;
    private float AdvantageAddElementRevision;
    private float AdvantageMulElementRevision = 1f;

    /// <summary>
    /// Minimum engagement radius from SetBatteryParameter; its square excludes enemies that are too
    /// close in GetNearEnemy, and it stays 0, excluding nothing, if SetBatteryParameter is never
    /// called.
    /// </summary>
    private float AttackInvalidRadius;

    private float InvalidAttackRadiusSqr;

    /// <summary>
    /// Looked up only for ARCH batteries; its attack animation plays on each shot.
    /// </summary>
    private SampleAttackSprite SabotageAttackSprite;

    /// <summary>
    /// Holds the instance of CrashedPref.
    /// </summary>
    private GameObject m_TargetAreaObj;

    // -------------------------------------------
    // Function      Unity

    protected override void ChildAwake()
    {
        base.ChildAwake();

        // set crashed model
        {
            // The wreck is created up front and parked at height 10000 so it is out of view; Crash
            // only has to move it.
            m_TargetAreaObj = Object.Instantiate(CrashedPref) as GameObject;
            m_TargetAreaObj.transform.position = new Vector3(0, 10000, 0);
        }

        UnitType = Share.UNIT_TYPE.BATTERY;
    }

    protected override void StartAfter()
    {
        // set gun object
        if (BallisticType == BALLISTIC_TYPE.STRAIGHT)
        {
            // target direct
            {
                // Searches all active descendants, including the battery root, and keeps the first
                // transform with a matching name.
                Transform[] Transforms = gameObject.GetComponentsInChildren<Transform>();
                foreach (Transform tr in Transforms)
                {
                    if (tr.name.Equals(GUN_TYPE1_TARGET_DIRECT_NAME))
                    {
                        GunObject = tr.gameObject;
                        break;
                    }
                }
            }

            // emit point
            {
                Transform[] Transforms = gameObject.GetComponentsInChildren<Transform>();
                foreach (Transform tr in Transforms)
                {
                    if (tr.name.Equals(OBJECT_TYPE1_BULLET_EMIT_POINT_NAME))
                    {
                        EmitPointIndirect = tr.gameObject;
                        break;
                    }
                }
            }

            // emit point
            {
                // Searched under GunObject so the emit point turns with the gun; this step needs
                // Rot1 to have been found.
                Transform[] Transforms = GunObject.GetComponentsInChildren<Transform>();
                foreach (Transform tr in Transforms)
                {
                    if (tr.name.Equals(OBJECT_TYPE2_BULLET_EMIT_POINT_NAME))
                    {
                        EmitPoint = tr.gameObject;
                        break;
                    }
                }
            }
        }
        else
        {
            // ARCH batteries get no GunObject, so RotationUpdate falls back to the base rotation
            // for them.
            SabotageAttackSprite = gameObject.GetComponentInChildren<SampleAttackSprite>();
        }

        // common start
        CharStart();

        // update HP gauge
        SetHPGauge();

        // Setting the timer here starts the half-second re-targeting loop in Update.
        AttackTargetSearchTimer = ATTACK_TARGET_SEARCH_INTERVAL;

        // Recomputed from AttackRadius so the square matches whatever radius SetBatteryParameter
        // or the inspector supplied.
        AttackRadiusSqr = AttackRadius * AttackRadius;

        // Bonuses are reset on start, discarding any special attack applied before it.
        AdvantageAddAttackPower = 0f;
        AdvantageMulAttackPower = 1f;

        AdvantageAddElementRevision = 0f;
        AdvantageMulElementRevision = 1f;

        // POS batteries aim at their first area at once so RotationUpdate has a point to face; a
        // random list picks its start index, and a sequential one starts at 0.
        if (TargetType == TARGET_TYPE.POS)
        {
            if (isTargetAreaRandom)
            {
                NextTargetAreaIndex();
            }
            TargetPos = baseTransform.position + TargetAreaList[TargetAreaListIndex];
            posTarget = TargetPos;
        }

    }

    private void Update()
    {
        // Outside the Battle state only the HP gauge is kept in sync; cooldown and targeting are
        // frozen.
        if (psbSwipeBattle.GetGameStat() != SwipeBattle.GameStat.Battle)
        {
            // update HP gauge
            UpdateHPGauge();

            return;
        }

        AttackTimer -= Time.deltaTime;

        if (AttackTargetSearchTimer > 0f)
        {
            AttackTargetSearchTimer -= Time.deltaTime;
            // Clearing the target before SearchTarget makes NEAR batteries switch to whichever
            // eligible soldier is nearest now, every 0.5 seconds.
            if (AttackTargetSearchTimer <= 0f)
            {
                SetNewTarget(null);
                SearchTarget();
                AttackTargetSearchTimer = ATTACK_TARGET_SEARCH_INTERVAL;
            }
        }

        CharUpdate();

        UpdateBullet();

        UpdateHPGauge();
    }

    // -------------------------------------------
    // Function      UnitFix

    public override void RotationUpdate()
    {
        // ARCH batteries have no Rot1 gun and use the base rotation.
        if (GunObject == null)
        {
            base.RotationUpdate();
            return;
        }

        Vector3 TurnVec = posTarget - baseTransform.position;
        // A zero posTarget is treated as having no target, so the gun stays as it is.
        if (posTarget != Vector3.zero)
        {
            Quaternion ToLotate = Quaternion.LookRotation(TurnVec);
            Vector3 gunEulerAngles = GunObject.transform.localEulerAngles;
            // The gun's local z angle is read as its current heading. Values from 90 to 270 are
            // pushed to an edge, for example 120 becomes 90 and 200 becomes 270, so the start
            // heading stays in the front half used by the firing checks.
            if (90 <= gunEulerAngles.z && gunEulerAngles.z <= 270)// for straight object
            {
                if (gunEulerAngles.z < 180)
                {
                    gunEulerAngles.z = 90;
                }
                else
                {
                    gunEulerAngles.z = 270;
                }
            }

            Quaternion FromRotate = Quaternion.Euler(new Vector3(0, gunEulerAngles.z, 0));

            // rotation
            Quaternion ResultRotate = Quaternion.Lerp(FromRotate, ToLotate, RotateLerpBase * Time.deltaTime);
            Vector3 NextEulerAngles = ResultRotate.eulerAngles;
            GunObject.transform.localEulerAngles = new Vector3(gunEulerAngles.x, gunEulerAngles.y, NextEulerAngles.y);                        
        }
    }

    // -------------------------------------------
    // Function      Unit

    public override void ProcUpdate()
    {
        // attack distance check

        bool isAttack = false;

        // NEAR fires when a target exists, its squared distance is within AttackRadius squared
        // plus the target's squared unit radius, and it lies in front (LookRotation yaw at most 90
        // or at least 270). For example, AttackRadius 20 and target radius 2 give 400 + 4 = 404,
        // about 20.1 units.
        if (TargetType == TARGET_TYPE.NEAR)
        {
            Vector3 Dist = posTarget - baseTransform.position;
            if (TargetScript != null && Dist.sqrMagnitude <= AttackRadiusSqr + GetTargetUnitRadiusSqr())
            {
                Quaternion ToLotate = Quaternion.LookRotation(Dist); // nextPos(targtPos) lotation
                Vector3 eulerAngles = ToLotate.eulerAngles;

                if (eulerAngles.y <= 90f || 270f <= eulerAngles.y)
                    isAttack = true;
            }
        }
        else if (TargetType == TARGET_TYPE.NEAR_POS)
        {
            // Searches only when the cooldown is ready; the nearest front-facing soldier's
            // position becomes the aim point if that soldier is in range.
            if (AttackTimer <= 0f)
            {
                float MinDist = 1000000f;
                UnitBase TargetUnit = GetNearEnemy(out MinDist);
                if (TargetUnit != null && MinDist <= AttackRadiusSqr + TargetUnit.UnitRadiusSqr)
                {
                    TargetPos = TargetUnit.baseTransform.position;
                    posTarget = TargetPos;

                    isAttack = true;
                }
            }
        }
        else if (TargetType == TARGET_TYPE.POS)
        {
            // POS fires on every cooldown without needing an enemy.
            if (AttackTimer <= 0f)
            {
                isAttack = true;
            }
        }

        // AttackProc also checks the cooldown, so NEAR calls it every frame a target is in range
        // but fires only once AttackTimer has run out.
        if (isAttack)
        {
            // attack
            AttackProc();
        }
        else
        {
            // move
            MoveProc();
        }
    }

    public override void AttackProc()
    {
        // The base attack logic runs on every call, even when the cooldown blocks a shot.
        base.AttackProc();

        if (AttackTimer <= 0f)
        {
            AttackTimer = AttackDuration;

            // POS takes the area point at the current index and then advances, so a sequential
            // list of three fires at 0, 1, 2, 0 and so on.
            if (TargetType == TARGET_TYPE.POS)
            {
                TargetPos = baseTransform.position + TargetAreaList[TargetAreaListIndex];
                posTarget = TargetPos;
                NextTargetAreaIndex();
            }
            Vector3 TargetBulletHitPos = TargetPos;

            // When the battery has a unit target, the shot aims at that unit's position instead of
            // TargetPos.
            UnitBase TargetUnit = GetTarget();
            if (TargetUnit != null)
            {
                TargetBulletHitPos = TargetUnit.baseTransform.position;
            }

            // 射出位置を確定
            Vector3 EmitPointPosBatt = baseTransform.position;
            // Batteries with an Eff1 point fire from it; otherwise the bullet starts 5.5 units
            // above the base position.
            if (EmitPoint)
            {
                EmitPointPosBatt = EmitPoint.transform.position;
            }
            else
            {
                EmitPointPosBatt.y += OBJECT_TYPE1_BULLET_EMIT_HEIGHT;
            }

            // アタック成功
            EmitBullet(EmitPointPosBatt, TargetBulletHitPos);

            // seplay
            SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_154", false, true);

            // anim
            if (EmitPointIndirect)
            {
                // Started by name with Billboard1 as the argument, giving the firing scale pulse.
                StartCoroutine("AttackScaling", EmitPointIndirect);
            }

            if (SabotageAttackSprite != null)
            {
                SabotageAttackSprite.attack();
            }
        }
    }

    IEnumerator AttackScaling(GameObject GunObj)
    {
        // Scale goes from 1.4 down to 1 over 0.1 seconds; time advances only while battle time is
        // progressing, so a pause holds the current scale.
        float EndTime = 0.1f;
        float Timer = 0f;

        while (Timer < EndTime)
        {
            // 1.4倍
            GunObj.transform.localScale = Vector3.Lerp(new Vector3(1.4f, 1.4f, 1.4f), new Vector3(1f, 1f, 1f), Timer / EndTime);
            if (psbSwipeBattle.IsTimeProgress())
            {
                Timer += Time.deltaTime;
            }

            yield return 0;
        }
        // Sets the scale to exactly 1, since the last loop pass used a ratio below 1.
        GunObj.transform.localScale = new Vector3(1, 1, 1);
    }

    public override void MoveProc()
    {
        SearchTarget();
    }

    /// <summary>
    /// The TargetPos parameter hides the field of the same name; this.TargetPos below refers to the
    /// field.
    /// </summary>
    public void EmitBullet(Vector3 EmitPos, Vector3 TargetPos)
    {
        ParticleSystem em = null;
        float Duration = 0f;

        Vector3 bulletLaunchSpeed = Vector3.zero;

        Vector3 BulletHitPos = Vector3.zero;

        if (BallisticType == BALLISTIC_TYPE.ARCH)
        {
            // arch ballistic
            em = psbSwipeBattle.ArchBulletEffect;
            // The shared arch and straight effects each get their gravity set right before they
            // emit.
            em.gravityModifier = 8f;

            // Horizontal speed covers the straight distance in ArchArrivalTime, and 5 *
            // gravityModifier * ArchArrivalTime is added upward. For example, distance 30 and time
            // 1 give speed 30 along the line plus 40 upward.
            float TargetDist = Vector3.Distance(TargetPos, EmitPos);

            float TargetHeight = TargetDist / ArchArrivalTime;

            bulletLaunchSpeed = (TargetPos - EmitPos).normalized * TargetHeight;
            bulletLaunchSpeed.y += 5f * em.gravityModifier * ArchArrivalTime;

            Duration = ArchArrivalTime;

            // The hit effect and explosion use the field TargetPos, while the velocity above aims
            // at the parameter, which is a unit's position when the battery has a unit target.
            BulletHitPos = this.TargetPos;
        }
        else
        {
            // straight ballistic
            em = psbSwipeBattle.BulletEffect;
            em.gravityModifier = 0f;

            float TargetDist = Vector3.Distance(TargetPos, EmitPos);

            // Straight bullets fly at BulletSpeed and take distance / speed seconds; for example,
            // 30 units at speed 60 take 0.5 s. The hit point is the emit position plus velocity
            // times that duration, which is the target point.
            bulletLaunchSpeed = (TargetPos - EmitPos).normalized * BulletSpeed;
            Duration = TargetDist / BulletSpeed;

            BulletHitPos = EmitPos;
            BulletHitPos.x += bulletLaunchSpeed.x * Duration;
            BulletHitPos.y += bulletLaunchSpeed.y * Duration;
            BulletHitPos.z += bulletLaunchSpeed.z * Duration;
        }

        // 飛ばすパーティクルが回転しないのを対処
        em.transform.forward = baseTransform.forward;

        // Emits one particle whose lifetime equals the flight duration, so it disappears on
        // arrival.
        em.Emit(EmitPos, bulletLaunchSpeed, em.startSize, Duration, em.startColor);

        // 火柱
        float fs = psbSwipeBattle.TankFireEffect.startSize;
        float ft = psbSwipeBattle.TankFireEffect.startLifetime;
        Color fc = psbSwipeBattle.TankFireEffect.startColor;

        // The battery's forward is swapped to the flash effect's forward only for this Emit call,
        // then restored.
        Vector3 ForwardTemp = baseTransform.forward;
        baseTransform.forward = psbSwipeBattle.TankFireEffect.transform.forward;
        psbSwipeBattle.TankFireEffect.Emit(EmitPos, Vector3.zero, fs, ft, fc);
        baseTransform.forward = ForwardTemp;

        // Position-based batteries show a warning marker at the field TargetPos. It is scaled to
        // ExplosionRadius / 5 (radius 10 gives 2), its looping ES_01 child's lifetime is set to
        // the flight time, and it is destroyed after that same delay.
        if (TargetType == TARGET_TYPE.NEAR_POS || TargetType == TARGET_TYPE.POS)
        {
            // 範囲エフェクト
            GameObject TargetAreaObj = Object.Instantiate(RexAssetBundle.Load(PREFAB_NAME_EXPLOSION)) as GameObject;
            // Parented to the battery, so it is also removed if the battery object is destroyed
            // first.
            TargetAreaObj.transform.parent = baseTransform;
            TargetAreaObj.transform.position = this.TargetPos;

            // パーティクルのサイズ調整
            ParticleDynamicScaler DynamicScaler = TargetAreaObj.GetComponent<ParticleDynamicScaler>();
            DynamicScaler.particleScale = ExplosionRadius / 5f;

            // ループしているエフェクトの時間調整
            ParticleSystem TargetAreaEffect = TargetAreaObj.transform.FindChild("ES_01").GetComponent<ParticleSystem>();
            TargetAreaEffect.startLifetime = Duration;

            StartCoroutine(delayTargetAreaDestroy(Duration, TargetAreaObj));
        }

        // Damage is not tied to the particle: it is applied when this delay elapses, wherever the
        // particle went.
        StartCoroutine(delayShowBulletHitEffect(Duration, BulletHitPos));
    }

    public IEnumerator delayShowBulletHitEffect(float DelayTime, Vector3 EffectPos)
    {
        // 着弾時間後に着弾エフェクト表示
        yield return new WaitForSeconds(DelayTime);

        // WaitForSeconds uses scaled time and, unlike AttackScaling, does not check
        // IsTimeProgress. The direct hit uses GetAttackPower, then StartExplosion adds area damage
        // around the effect position.
        TargetAddDamage(GetAttackPower(), true, false);

        // bullet hit effect
        psbSwipeBattle.ViewHitEffect(EffectPos, 0f, 0);

        // division start explosion
        StartExplosion(EffectPos);

        // 着弾音
        SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_157", false, true);
    }

    public IEnumerator delayTargetAreaDestroy(float DelayTime, GameObject TargetAreaObj)
    {
        // 着弾時間後に着弾エフェクト消す
        yield return new WaitForSeconds(DelayTime);

        // Removes the warning marker after the same flight time, so it disappears when the hit
        // lands.
        Destroy(TargetAreaObj);
    }

    private void UpdateBullet()
    {
    }

    private void StartExplosion(Vector3 BulletHitPos)
    {
        // The radius is squared once and passed on, since both hit checks take a squared radius.
        float Radius = ExplosionRadius;
        float RadiusSqr = Radius * Radius;

        // 範囲内の敵を検知
        List<UnitBase> TargetUnitList = psbSwipeBattle.GetUnitList(ItData => ItData.IsAliveEnemy(PlayerNumber));

        // Candidates are the units that count as alive enemies of this battery's player;
        // box-shaped units are tested with BoxHitCheck, others with CheckRangeAttackArea.
        foreach (UnitBase TargetUnit in TargetUnitList)
        {
            bool isInside = false;

            if (TargetUnit.IsBoxCollider())
            {
                // 箱型当たり判定
                isInside = TargetUnit.BoxHitCheck(BulletHitPos, RadiusSqr);
            }
            else
            {
                isInside = TargetUnit.CheckRangeAttackArea(BulletHitPos, RadiusSqr, TargetUnit);
            }

            if (isInside)
            {
                // Power is computed per unit, so each unit's element changes its own explosion
                // damage.
                float RangeAttackPower = GetRangeAttackPower(TargetUnit);

                // 攻撃力0以下の場合はエフェクトが流れてくるため0以下の場合はスルー
                if (RangeAttackPower > 0)
                {
                    TargetUnit.AddDamage(new UnitBase.DamageData(RangeAttackPower, 0f, Vector3.zero, this, GetAttackElement(null), true, true, TargetUnit.IsShowDamagePop(), false));
                }
            }
        }

        // 爆発エフェクト
        ParticleSystem em = psbSwipeBattle.Explosion01Effect;
        // The explosion effect plays even when no unit was inside the radius.
        em.Emit(BulletHitPos, Vector3.zero, em.startSize, em.startLifetime, em.startColor);
    }

    public override float GetAttackPower()
    {
        // Direct damage is (Attack + additive bonus) * multiplier, then scaled by the element
        // revision against TargetScript when there is one. For example, Attack 50, bonus 10 and
        // multiplier 1.5 give 90, and a revision of 1.2 makes it 108.
        float CalcPower = Attack;

        CalcPower += AdvantageAddAttackPower;
        CalcPower *= AdvantageMulAttackPower;

        if (TargetScript)
        {
            float ElementPowerRevision = GetElementRevision(ElementType, TargetScript.ElementType);
            ElementPowerRevision = CalcSPElementRevision(ElementPowerRevision, AdvantageAddElementRevision, AdvantageMulElementRevision);
            CalcPower *= ElementPowerRevision;
        }

        return CalcPower;
    }

    public override float GetRangeAttackPower(UnitBase TargetUnit)
    {
        // Same formula as GetAttackPower, with RangeAttack as the base and the given unit's
        // element.
        float CalcPower = RangeAttack;

        CalcPower += AdvantageAddAttackPower;
        CalcPower *= AdvantageMulAttackPower;

        if (TargetUnit)
        {
            float ElementPowerRevision = GetElementRevision(ElementType, TargetUnit.ElementType);
            ElementPowerRevision = CalcSPElementRevision(ElementPowerRevision, AdvantageAddElementRevision, AdvantageMulElementRevision);
            CalcPower *= ElementPowerRevision;
        }

        return CalcPower;
    }

    public override float AddDamage(UnitBase.DamageData Data)
    {
        // 戦闘終了後はこれ以上ダメージを受けない
        if (psbSwipeBattle.IsBattleEnded())
        {
            // After the battle ends the battery reports its current vitality unchanged.
            return GetVitality();
        }

        // Damage applies only while the battery belongs to the active rampart number and is alive;
        // otherwise 0 is returned and nothing changes.
        if (!(IsActiveRampartNo(psbSwipeBattle.ActiveRampartNo) && !IsDead()))
        {
            return 0f;
        }

        // add damage
        float RemainingHitPoints = base.AddDamage(Data);

        // At zero hit points or below, the HP gauge is removed and the battery is crashed.
        if (RemainingHitPoints <= 0)
        {
            DestroyHPGauge();
            // full destroy battery
            Crash();
        }

        return RemainingHitPoints;
    }

    private void Crash()
    {
        ParticleSystem em = null;

        // The crash effect matches the ballistic type; after it plays, the pre-spawned wreck is
        // moved onto the battery's position and rotation.
        if (BallisticType == BALLISTIC_TYPE.STRAIGHT)
        {
            em = psbSwipeBattle.StraightCrashEffect;
        }
        else
        {
            em = psbSwipeBattle.ArchCrashEffect;
        }
        em.Emit(baseTransform.position, Vector3.zero, em.startSize, em.startLifetime, em.startColor);

        // crashed model
        m_TargetAreaObj.transform.position = baseTransform.position;
        m_TargetAreaObj.transform.rotation = baseTransform.rotation;

        // StageObject Force Proc
        if (psbSwipeBattle.IsInvasionBattle())
        {
            // In invasion battles the barrier is notified with its own current position and this
            // battery.
            psbSwipeBattle.Forbarrier.ChangeForbiddenPosition(psbSwipeBattle.Forbarrier.transform.position, this, true);
        }

        // update target
        psbSwipeBattle.CheckRemoveAllTarget(this);

        // out of arena
        psbSwipeBattle.MoveOutsideUnit(this, 0f);

        // drop item
        psbSwipeBattle.ShowDropItem(ItemData, baseTransform.position, this);
    }

    /// <summary>
    /// Called when Unit leaves play; a live battery that was targeting it clears and re-searches at
    /// once instead of waiting for the next 0.5 s pass.
    /// </summary>
    public override void CheckRemoveTarget(UnitBase Unit)
    {
        if (TargetScript == Unit && !IsDead())
        {
            TargetDead();
        }
    }

    protected override void TargetDead()
    {
        SetNewTarget(null);
        SearchTarget();
    }

    private void SearchTarget()
    {
        // Only NEAR batteries without a target pick one here; NEAR_POS and POS find enemies in
        // ProcUpdate instead.
        if (TargetScript == null && TargetType == TARGET_TYPE.NEAR)
        {
            float MinDist = 1000000f;
            UnitBase TargetUnit = GetNearEnemy(out MinDist);
            SetNewTarget(TargetUnit);
        }
    }

    private UnitBase GetNearEnemy(out float MinDistance)
    {
        UnitBase TargetUnit = null;

        // Candidates are living soldiers of the enemy player; other unit kinds are never chosen.
        List<UnitBase> TargetUnitList = psbSwipeBattle.GetUnitList(ItData => ItData.IsSoldier() && !ItData.IsDead() && ItData.PlayerNumber == GetEnemyPlayerNumber());
        MinDistance = 1000000f;

        if (TargetUnitList.Count > 0)
        {
            int MinIndex = -1;
            for (int i = 0; i < TargetUnitList.Count; ++i)
            {
                // 270度から90度の間のみ
                Vector3 Dist = TargetUnitList[i].baseTransform.position - baseTransform.position;
                // Only units in the front half, with yaw at most 90 or at least 270 degrees, are
                // considered.
                Quaternion ToLotate = Quaternion.LookRotation(Dist); // nextPos(targtPos) lotation
                Vector3 eulerAngles = ToLotate.eulerAngles;
                if (eulerAngles.y <= 90f || 270f <= eulerAngles.y)
                {
                    // The CalcDist2D result is compared with squared radii here and in ProcUpdate.
                    // A unit is skipped when this distance plus its squared radius does not exceed
                    // InvalidAttackRadiusSqr; among the rest the smallest distance wins, and ties
                    // keep the earlier unit.
                    float CalcDistance = psbSwipeBattle.CalcDist2D(baseTransform.position, TargetUnitList[i].baseTransform.position);
                    if (CalcDistance < MinDistance && InvalidAttackRadiusSqr < CalcDistance + TargetUnitList[i].UnitRadiusSqr)
                    {
                        MinIndex = i;
                        MinDistance = CalcDistance;
                    }
                }
            }

            // When nothing qualifies, the result is null and MinDistance is left at 1000000.
            if (MinIndex != -1)
            {
                TargetUnit = TargetUnitList[MinIndex];
            }
        }

        return TargetUnit;
    }

    private int NextTargetAreaIndex()
    {
        // With two or more entries, a random list may repeat an index, since Random.Range(0,
        // Length) can return any index; a sequential list wraps from the last index back to 0.
        // With fewer entries the index is 0.
        if (TargetAreaList.Length > 1)
        {
            if (isTargetAreaRandom)
            {
                TargetAreaListIndex = UnityEngine.Random.Range(0, TargetAreaList.Length);
            }
            else
            {
                ++TargetAreaListIndex;
                if (TargetAreaList.Length <= TargetAreaListIndex)
                {
                    TargetAreaListIndex = 0;
                }
            }
        }
        else
        {
            TargetAreaListIndex = 0;
        }

        return TargetAreaListIndex;
    }

    public void SetBatteryParameter(GameData.BatteryParameter Data)
    {
        // Copies a battle parameter set onto the battery and restores full vitality; the squared
        // radii are derived here so the range checks match the new radii.
        ElementType = Data.ElementType;

        MaxVitality = Data.MaxVitality;
        vitality = MaxVitality;

        AttackRadius = Data.AttackRadius;
        AttackRadiusSqr = AttackRadius * AttackRadius;

        AttackInvalidRadius = Data.AttackInvalidRadius;
        InvalidAttackRadiusSqr = AttackInvalidRadius * AttackInvalidRadius;

        AttackDuration = Data.AttackDuration;

        Attack = Data.Attack;
        ExplosionRadius = Data.ExplosionRadius;
        RangeAttack = Data.RangeAttack;
        BulletSpeed = Data.BulletSpeed;

        // StartAfter reads TargetType, BallisticType and TargetAreaList, so values set after it
        // has run do not redo the gun lookup or the first POS target.
        TargetType = Data.TargetType;

        TargetAreaList = new Vector3[Data.TargetAreaList.Length];
        TargetAreaList = Data.TargetAreaList;
        isTargetAreaRandom = Data.isTargetAreaRandom;

        isBulletHitCheck = Data.isBulletHitCheck;
        isGroundHitCheck = Data.isGroundHitCheck;

        BallisticType = Data.BallisticType;
        ArchArrivalTime = Data.ArchArrivalTime;
    }

    // -------------------------------------------
    // Function      UnitViewFix

    public override Vector3 GetHPGaugeOffset()
    {
        // Arch batteries carry the gauge one unit higher, at 6 instead of 5.
        if (BallisticType == BALLISTIC_TYPE.ARCH)
        {
            return new Vector3(0, 6f, 0);
        }

        return new Vector3(0, 5f, 0);
    }

    // -------------------------------------------
    // Function       Ambition

    public override bool IsFixPosition()
    {
        // 絶対に動かない
        return true;
    }

    /// <summary>
    /// Bonuses stack: additive values add up and multipliers compound, and a MulValue of 0 is
    /// skipped so a multiplier is never zeroed. For example, POWER effects with multipliers 1.5 and
    /// 2 give 3. Types other than POWER and ELEMENT_REVISION are ignored.
    /// </summary>
    public override void StartSpecialAttackEffect(GameData.SpecialAttackEffectParameter param)
    {
        switch (param.Type)
        {
            case GameData.SPECIAL_ATTACK_TYPE.POWER:
                {
                    AdvantageAddAttackPower += param.AddValue;
                    if (param.MulValue != 0)
                    {
                        AdvantageMulAttackPower *= param.MulValue;
                    }
                    break;
                }
            case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_REVISION:
                {
                    AdvantageAddElementRevision += param.AddValue;
                    if (param.MulValue != 0)
                    {
                        AdvantageMulElementRevision *= param.MulValue;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Undoes one StartSpecialAttackEffect with the same param by subtracting and dividing,
    /// skipping a MulValue of 0 just as the start does; ending the 2x effect above leaves 1.5,
    /// whatever order the effects ended in.
    /// </summary>
    public override void EndSpecialAttackEffect(GameData.SpecialAttackEffectParameter param)
    {
        switch (param.Type)
        {
            case GameData.SPECIAL_ATTACK_TYPE.POWER:
                {
                    AdvantageAddAttackPower -= param.AddValue;
                    if (param.MulValue != 0)
                    {
                        AdvantageMulAttackPower /= param.MulValue;
                    }
                    break;
                }
            case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_REVISION:
                {
                    AdvantageAddElementRevision -= param.AddValue;
                    if (param.MulValue != 0)
                    {
                        AdvantageMulElementRevision /= param.MulValue;
                    }
                    break;
                }
        }
    }
}
