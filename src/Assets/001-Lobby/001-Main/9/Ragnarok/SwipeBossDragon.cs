/// <summary>
/// Drives a dragon boss's targeted attacks, which pick a distant enemy, turn the boss toward it
/// over time, and then strike or fire at it. AttackCoreProc chooses the target when a sequence step
/// starts (through GetFarTarget) and sets up the turn, while CheckHitEnabled follows the attack
/// timeline to fire the shot, switch the hit object on and off, and turn the boss again after the
/// last step. The two methods share the turn state (startRotation, targetRotation, turnTimer) and
/// the hasFarTarget flag.
/// </summary>
public class SwipeBossDragon : SwipeBossBase
{
    /// <summary>
    /// Units at this distance or farther from the boss are never picked by GetFarTarget.
    /// </summary>
    private const float MAX_TARGET_DISTANCE = 35f;

    private const int MAX_TARGET_COUNT = 2;

    private UnityEngine.Vector3 farTargetPosition;

    private bool hasFarTarget;
    /// <summary>
    /// Counts down to zero during a turn, and its ratio to the turn length drives the
    /// interpolation.
    /// </summary>
    private float turnTimer;
    private UnityEngine.Quaternion startRotation = default(UnityEngine.Quaternion);
    private UnityEngine.Quaternion targetRotation = default(UnityEngine.Quaternion);
    protected override void CheckHitEnabled()
    {
        // Elapsed time is AttackTime minus attackTimeOffset, so a nonzero offset can jump the
        // timeline straight to the end of the hit.
        if (currentAttack.AttackTime - attackTimeOffset >= currentAttack.HitEndTime)
        {
            if (hitEnabled)
            {
                if (attackHitObject != null)
                {
                    attackHitObject.SetAttackEnabled(false);
                    AttackEffectSet(EffectTimingType.HitEnd, true);
                    AttackEffectSet(EffectTimingType.HitEnd, false);
                }
                hitEnabled = false;

                isFireShot = false;

                // Only after the last step of the sequence does the boss turn back, toward the
                // base targetPosition, over the time left after HitEndTime.
                if (hasFarTarget && attackSeqIndex + 1 >= bossAttackData.AttackBaseParam.Length)
                {
                    startRotation = base.transform.rotation;
                    targetRotation = UnityEngine.Quaternion.LookRotation(targetPosition - base.transform.position);
                    turnTimer = currentAttack.AttackTime - currentAttack.HitEndTime;
                }
            }
            else if (hasFarTarget && turnTimer > 0f)
            {
                // As turnTimer falls, the ratio goes from 1 to 0, moving the rotation from
                // startRotation to targetRotation. For example, with 0.5 s left in the attack and
                // turnTimer at 0.25, the boss is halfway through the turn.
                base.transform.rotation = UnityEngine.Quaternion.Lerp(targetRotation, startRotation, turnTimer / (currentAttack.AttackTime - currentAttack.HitEndTime));
                turnTimer -= UnityEngine.Time.deltaTime;
            }
        }
        else if (currentAttack.AttackTime - attackTimeOffset >= currentAttack.HitStartTime)
        {
            if (!hitEnabled)
            {
                if (attackHitObject != null)
                {
                    attackHitObject.SetAttackEnabled(true);
                    AttackEffectSet(EffectTimingType.HitStart, true);
                    AttackEffectSet(EffectTimingType.HitStart, false);
                }
                hitEnabled = true;
            }
        }

        else if (currentAttack.UseFire && currentAttack.AttackTime - attackTimeOffset >= currentAttack.FireShotTime && !isFireShot && attackHitObject != null)
        {
            // This branch is reached only before HitStartTime, and the flag keeps it to one shot
            // per step. The shot's travel time is the gap until the hit starts.
            isFireShot = true;
            (attackHitObject as SwipeBossFire).ShotToTarget(farTargetPosition, currentAttack.HitStartTime - currentAttack.FireShotTime);
            AttackEffectSet(EffectTimingType.ShotFire, true);
            AttackEffectSet(EffectTimingType.ShotFire, false);
        }
    }

    protected override void AttackCoreProc()
    {
        // Only these attack types aim at a far target, and all other types go straight to the base
        // logic.
        if (attackType == 3 || attackType == 7 || attackType == 8 || attackType == 9)
        {
            if (attackStat == EAttackStat.AttackSeqLoop)
            {
                hasFarTarget = false;
                if (attackType == 3 || attackType == 9)
                {
                    hasFarTarget = GetFarTarget();
                }
                else if (attackType == 8)
                {
                    hasFarTarget = GetFarTarget(onlyKing: true);
                }
                else if (attackType == 7)
                {
                    hasFarTarget = GetFarTarget(onlyHeavy: true);
                }

                if (!hasFarTarget)
                {
                    // When a later step finds no target, the sequence skips to its end. The offset
                    // makes elapsed time read as HitEndTime, and hitEnabled plus the last index
                    // make CheckHitEnabled switch the hit off and start the final turn.
                    if (attackSeqIndex > 0)
                    {
                        attackTimeOffset = currentAttack.AttackTime - currentAttack.HitEndTime;
                        attackStat = EAttackStat.WaitAttack;
                        hitEnabled = true;
                        attackSeqIndex = bossAttackData.AttackBaseParam.Length - 1;
                        hasFarTarget = true;
                    }
                    else
                    {
                        // With no target on the first step, the boss switches to attack 2 instead.
                        SetBossAttack(2);
                    }
                    // Returning here skips the base processing for this frame.
                    return;
                }

                startRotation = base.transform.rotation;
                targetRotation = UnityEngine.Quaternion.LookRotation(farTargetPosition - base.transform.position);
                SetBossSubAttack();
                // The turn lasts until the shot or the hit begins, so the boss faces the target
                // when it fires or strikes.
                if (currentAttack.UseFire)
                {
                    turnTimer = currentAttack.FireShotTime;
                }
                else
                {
                    turnTimer = currentAttack.HitStartTime;
                }
            }
            else if (attackStat == EAttackStat.WaitAttack && hasFarTarget && turnTimer > 0f)
            {
                if (currentAttack.UseFire)
                {
                    base.transform.rotation = UnityEngine.Quaternion.Lerp(targetRotation, startRotation, turnTimer / currentAttack.FireShotTime);
                }
                else
                {
                    base.transform.rotation = UnityEngine.Quaternion.Lerp(targetRotation, startRotation, turnTimer / currentAttack.HitStartTime);
                }

                turnTimer -= UnityEngine.Time.deltaTime;
            }
        }
        // Runs every frame for all attack types, after the turn logic above.
        base.AttackCoreProc();
    }

    private bool GetFarTarget(bool onlyKing = false, bool onlyHeavy = false)
    {
        // This starting value is below any distance, so the first candidate always becomes the
        // farthest.
        float num = -100000f;
        int num2 = -1;
        UnityEngine.Vector3 position = base.transform.position;
        UnitBase unitBase = null;
        // Candidates are living soldiers or kings of the enemy player within MAX_TARGET_DISTANCE.
        System.Collections.Generic.List<UnitBase> unitList = unitManager.GetUnitList((UnitBase uni) => (uni.IsSoldier() || uni.IsKing()) && !uni.IsDead() && uni.PlayerNumber == GetEnemyPlayerNumber() && UnityEngine.Vector3.Distance(uni.transform.position, position) < MAX_TARGET_DISTANCE);
        for (int i = 0; i < unitList.Count; i++)
        {
            if (unitList[i].IsKing())
            {
                unitBase = unitList[i];
                if (onlyKing)
                {
                    farTargetPosition = unitBase.transform.position;
                    return true;
                }

                // The first king found is removed from the list, so a king is chosen only when no
                // soldier is in range.
                unitList.RemoveAt(i);
                break;
            }
        }

        if (onlyKing)
        {
            return false;
        }

        for (int j = 0; j < unitList.Count; j++)
        {
            float num3 = UnityEngine.Vector3.Distance(unitList[j].transform.position, position);
            // The strict comparison keeps the earliest unit when distances tie.
            if (num3 > num)
            {
                num = num3;
                num2 = j;
            }
        }

        if (num2 != -1)
        {
            farTargetPosition = unitList[num2].transform.position;
            return true;
        }

        // onlyHeavy only turns off this fallback to the king.
        if (unitBase != null && !onlyHeavy)
        {
            farTargetPosition = unitBase.transform.position;
            return true;
        }

        return false;
    }
}
