/*
 * Drives a boss from its BossData entry. SetBossID loads the parameters, attack list and routines.
 * After that, each ProcUpdate either steps the running attack or, when idle, picks the routine
 * that matches the remaining HP and runs its actions on a timer. An attack passes through Intro,
 * then AttackSeqLoop and WaitAttack for each stage of AttackBaseParam. During a stage,
 * CheckHitEnabled switches attackHitObject's collider and spawns HitStart or HitEnd effects, and
 * AttackHit reads the current stage's knockback. Effects and hits read attackType, currentAttack
 * and targetPosition, which SetBossAttack and SetBossSubAttack set.
 */
using System.Collections.Generic;
using UnityEngine;
using Share;

/// <summary>
/// ボス（ガーディアン）の基底クラス.
/// ボスパラメータのルーチンに従って行動し、攻撃は攻撃パラメータの段（AttackBaseParam）を順に実行する.
/// </summary>
public class SwipeBossBase : SwipeCharBase
{
    /// <summary>
    /// カメラを揺らすパラメータ
    /// </summary>
    public class CameraShakeParamData
    {
        public float DelayTime;     //揺れ始めるまでの時間
        public float ShakeTime;     //揺れる時間
        public float ShakeWidth;    //揺れ幅（横）
        public float ShakeHeight;   //揺れ幅（縦）

        public CameraShakeParamData(float delayTime, float shakeTime, float shakeWidth, float shakeHeight)
        {
            DelayTime = delayTime;
            ShakeTime = shakeTime;
            ShakeWidth = shakeWidth;
            ShakeHeight = shakeHeight;
        }
    }

    /// <summary>
    /// 攻撃エフェクトを出すタイミング
    /// </summary>
    public enum EffectTimingType
    {
        AttackStart,
        HitStart,
        HitEnd,
        ShotFire,
    }

    /// <summary>
    /// 攻撃の状態
    /// </summary>
    protected enum EAttackStat
    {
        None,           //攻撃していない
        Intro,          //攻撃前の予備動作
        AttackSeqLoop,  //次の段を開始する
        WaitAttack,     //段の実行中
    }

    /// <summary>
    /// 攻撃エフェクト
    /// </summary>
    [System.Serializable]
    public class AttackEffect
    {
        public EffectTimingType Timing;
        public int AttackType;          //対象の攻撃番号(1～16)
        public bool IsAttach;           //ボスに付けて出すか（false なら攻撃位置に出す）
        public GameObject Prefab;
    }

    private const string ELEMENT_MATERIAL_PATH = "Models/3D/ElmMat/M_";
    /// <summary>
    /// Indexed by the element's integer value plus one, so a value of 0 picks "Re" and a value of
    /// -1 would pick "Mu".
    /// </summary>
    private static readonly string[] ElementNames = { "Mu", "Re", "Gr", "Bl", "Ye", "Pu" };

    public AttackEffect[] AttackEffects;
    public SwipeBossAttackHit attackHitObject;

    protected BossData.BossParam bossParam;
    protected BossData.BossParam.AttackParamStruct bossAttackData;
    protected BossData.BossParam.AttackBaseParamStruct currentAttack;
    protected int attackType;
    protected EAttackStat attackStat = EAttackStat.None;
    protected int attackSeqIndex;
    protected float attackTimeOffset;  //今の段の残り時間
    /// <summary>
    /// Records whether the hit box was last switched on, so CheckHitEnabled reacts only when the
    /// window opens or closes.
    /// </summary>
    protected bool hitEnabled;
    protected bool isFireShot;
    protected Vector3 targetPosition;

    private BossData.AttackParamList attackParamList;
    private BossData.BossParam.BossRoutineStruct[] routineList;
    /// <summary>
    /// actionIndex counts actions taken across every routine, and actionTimer counts down to the
    /// next action.
    /// </summary>
    private int actionIndex;
    private float actionTimer;

    protected SwipeBattle unitManager
    {
        get { return psbSwipeBattle; }
    }

    /// <summary>
    /// ボスIDを設定し、パラメータ・攻撃・ルーチンを読み込む
    /// </summary>
    public void SetBossID(int bossID)
    {
        BossData bossData = GameDataHolder.Instance.BossData;
        bossParam = bossData.GetBossParam(bossID);
        // For an unknown id every other field keeps its earlier value.
        if (bossParam == null) return;

        ElementType = bossParam.ElementType;
        InitVitality(bossParam.MaxVitality);
        AttackRadius = bossParam.AttackRadius;
        UnitRadius = bossParam.UnitRadius;
        MoveSpeedPenalty = bossParam.MoveSpeedPenalty;
        attackParamList = bossData.GetAttacParam(bossParam.AttackParamID);
        routineList = bossData.GetRoutine(bossParam.RoutineID);
        actionIndex = 0;
        // A zero timer makes the next idle ProcUpdate take the first routine action at once.
        actionTimer = 0f;
        attackStat = EAttackStat.None;
    }

    protected override void ChildAwake()
    {
        base.ChildAwake();
        UnitType = UNIT_TYPE.DRAGON;
    }

    protected override void StartAfter()
    {
        CharStart();
    }

    private void Update()
    {
        if (!IsDead())
        {
            CharUpdate();
        }
    }

    /// <summary>
    /// ダメージを受ける. 倒れたらウェーブと勝敗を判定し、ドロップを出す
    /// </summary>
    public override float AddDamage(UnitBase.DamageData data)
    {
        // Death is read before the damage is applied, so the wave, battle-end and drop handling
        // runs only on the hit that kills, not on later hits.
        bool isDead = IsDead();
        float rest = base.AddDamage(data);
        if (!isDead && IsDead())
        {
            psbSwipeBattle.CheckRemoveAllTarget(this);
            WaveManager wm = psbSwipeBattle.GetEnableWaveManager();
            if (wm)
            {
                wm.DestructionEndCheck();
            }
            psbSwipeBattle.BattleEndCheck();
            psbSwipeBattle.ShowDropItem(ItemData, baseTransform.position, this);
        }
        return rest;
    }

    /// <summary>
    /// ボスパラメータの属性・バリエーションのマテリアルに変える
    /// </summary>
    public void SetElmentMaterial()
    {
        if (bossParam == null) return;
        ChangeElementMaterials(bossParam.ElementType, bossParam.Variation);
    }

    /// <summary>
    /// 属性・バリエーションのマテリアルに変える（読み込み済みのアセットから）
    /// </summary>
    public void ChangeElementMaterials(ELEMENT_TYPE elementType, int variationNo)
    {
        // The model name is the first four characters of the object name. For "Boss(Clone)" with
        // element value 0, variation 0 and the first renderer, the path is
        // "Models/3D/ElmMat/M_Boss_Re01_01".
        string modelName = name.Length >= 4 ? name.Substring(0, 4) : name;
        SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        // Only the first two skinned renderers are changed, and a renderer keeps its material when
        // none is loaded.
        for (int i = 0; i < renderers.Length && i < 2; i++)
        {
            string path = ELEMENT_MATERIAL_PATH + modelName + "_" + ElementNames[(int)elementType + 1] + (variationNo + 1).ToString("D2") + "_" + (i + 1).ToString("D2");
            Material material = RexAssetBundle.Load(path) as Material;
            if (material != null)
            {
                renderers[i].material = material;
            }
        }
    }

    /// <summary>
    /// 攻撃を開始する
    /// </summary>
    /// <param name="type">攻撃番号(1～16)</param>
    public void SetBossAttack(int type)
    {
        BossData.BossParam.AttackParamStruct param = GetAttackParam(type);
        // An unknown or empty attack leaves the boss idle, so the routine takes over again on the
        // next ProcUpdate.
        if (param == null || param.AttackBaseParam == null || param.AttackBaseParam.Length == 0)
        {
            attackStat = EAttackStat.None;
            return;
        }

        attackType = type;
        bossAttackData = param;
        attackSeqIndex = 0;
        // currentAttack points at stage 0 from the start, so a hit landing during the intro reads
        // this attack's knockback.
        currentAttack = param.AttackBaseParam[0];
        hitEnabled = false;
        isFireShot = false;
        if (param.UseIntroAnimations)
        {
            attackStat = EAttackStat.Intro;
            attackTimeOffset = param.WaitIntroTime;
            PlayAttackAnim(param.IntroActionIndex);
        }
        else
        {
            // Without an intro, the first stage starts on the next ProcUpdate through
            // AttackCoreProc.
            attackStat = EAttackStat.AttackSeqLoop;
        }
    }

    /// <summary>
    /// 今の段（attackSeqIndex）の攻撃を開始する
    /// </summary>
    public void SetBossSubAttack()
    {
        // Relies on bossAttackData being set and attackSeqIndex being in range, which
        // SetBossAttack and AttackCoreProc ensure before entering AttackSeqLoop.
        currentAttack = bossAttackData.AttackBaseParam[attackSeqIndex];
        attackTimeOffset = currentAttack.AttackTime;
        hitEnabled = false;
        isFireShot = false;
        attackStat = EAttackStat.WaitAttack;
        PlayAttackAnim(currentAttack.ActionIndex);
        // AttackStart effects are spawned twice over: once for those attached to the boss and once
        // for those placed at the target.
        AttackEffectSet(EffectTimingType.AttackStart, true);
        AttackEffectSet(EffectTimingType.AttackStart, false);
    }

    /// <summary>
    /// ルーチンに従って行動する
    /// </summary>
    public override void ProcUpdate()
    {
        // While an attack runs, actionTimer is not decremented, so the routine timer waits until
        // the attack ends.
        if (attackStat != EAttackStat.None)
        {
            AttackCoreProc();
            return;
        }

        BossData.BossParam.BossRoutineStruct routine = GetCurrentRoutine();
        if (routine == null || routine.ActionList == null || routine.ActionList.Length == 0)
        {
            base.ProcUpdate();
            return;
        }

        // With actions of ActionTime 2 and 3 and a CycleTime of 1, the first action runs at once
        // and the second after 2 seconds. Since 2 % 2 is 0, the first action then comes back after
        // 3 + 1 = 4 seconds.
        actionTimer -= Time.deltaTime;
        if (actionTimer > 0f)
        {
            return;
        }

        // The modulo keeps the index in range even when an HP change switches to a routine with a
        // shorter action list.
        BossData.BossParam.BossActionStruct action = routine.ActionList[actionIndex % routine.ActionList.Length];
        actionIndex++;
        actionTimer = action.ActionTime;
        if (actionIndex % routine.ActionList.Length == 0)
        {
            actionTimer += routine.CycleTime;
        }

        // Action types from Attack01 onward map to attack numbers by offset, so Attack01 gives 1
        // and two past Attack01 gives 3.
        if (action.AttackType >= BossData.BossParam.BossActionType.Attack01)
        {
            // The target position is fixed when the attack is chosen; with no target the previous
            // position is kept.
            if (TargetScript != null) targetPosition = TargetScript.transform.position;
            SetBossAttack(action.AttackType - BossData.BossParam.BossActionType.Attack01 + 1);
        }
        else if (action.AttackType == BossData.BossParam.BossActionType.Move)
        {
            MoveProc();
        }
        else if (action.AttackType == BossData.BossParam.BossActionType.JumpBack)
        {
            // The boss moves back along its facing in a single step.
            transform.position -= transform.forward * bossParam.JumpBackDist;
        }
        else
        {
            // Every other action type puts the boss into Standby.
            ChangeStat(SwipeCharAnim.CharStat.Standby);
        }
    }

    /// <summary>
    /// 攻撃の進行
    /// </summary>
    protected virtual void AttackCoreProc()
    {
        if (attackStat == EAttackStat.Intro)
        {
            attackTimeOffset -= Time.deltaTime;
            // Leftover intro time is not carried over; the first stage starts on the next frame.
            if (attackTimeOffset <= 0f) attackStat = EAttackStat.AttackSeqLoop;
            return;
        }

        if (attackStat == EAttackStat.AttackSeqLoop)
        {
            SetBossSubAttack();
            return;
        }

        if (attackStat != EAttackStat.WaitAttack) return;

        attackTimeOffset -= Time.deltaTime;
        CheckHitEnabled();
        if (attackTimeOffset > 0f) return;

        if (hitEnabled && attackHitObject != null)
        {
            // If the stage ends while the hit window is still open, the hit box is closed here
            // without a HitEnd effect.
            attackHitObject.SetAttackEnabled(false);
        }
        hitEnabled = false;
        attackSeqIndex++;
        if (attackSeqIndex < bossAttackData.AttackBaseParam.Length)
        {
            // The next stage begins on the following frame through SetBossSubAttack.
            attackStat = EAttackStat.AttackSeqLoop;
        }
        else
        {
            attackStat = EAttackStat.None;
            // After this, effects are matched against attack number 0.
            attackType = 0;
            ChangeStat(SwipeCharAnim.CharStat.Standby);
        }
    }

    /// <summary>
    /// 当たり判定に触れたユニットにボスの攻撃力のダメージを与え、今の段のノックバックの分だけボスから押し返す
    /// </summary>
    public void AttackHit(UnitBase unit)
    {
        // The push is horizontal, pointing from the boss to the unit: a unit at (3, 1, 4) with the
        // boss at the origin gives (0.6, 0, 0.8), which a Knockback of 2 scales to (1.2, 0, 1.6).
        Vector3 knockback = unit.transform.position - transform.position;
        knockback.y = 0f;
        unit.AddDamage(new DamageData(bossParam.AttackPower, 0f, knockback.normalized * currentAttack.Knockback, this, GetAttackElement(unit)));
    }

    /// <summary>
    /// 当たり判定の有効期間（HitStartTime～HitEndTime）を切り替える
    /// </summary>
    protected virtual void CheckHitEnabled()
    {
        // Elapsed stage time is AttackTime minus the time remaining. With AttackTime 1.0,
        // HitStartTime 0.3, HitEndTime 0.6 and 0.65 remaining, time is 0.35, so the window is
        // open.
        float time = currentAttack.AttackTime - attackTimeOffset;
        bool inHit = time >= currentAttack.HitStartTime && time < currentAttack.HitEndTime;
        // Acting only on a change means each HitStart and HitEnd effect is spawned once per edge,
        // not once per frame.
        if (inHit == hitEnabled) return;

        hitEnabled = inHit;
        if (attackHitObject != null)
        {
            attackHitObject.SetAttackEnabled(inHit);
        }
        EffectTimingType timing = inHit ? EffectTimingType.HitStart : EffectTimingType.HitEnd;
        AttackEffectSet(timing, true);
        AttackEffectSet(timing, false);
    }

    /// <summary>
    /// 今の攻撃のエフェクトを出す
    /// </summary>
    /// <param name="timing">タイミング</param>
    /// <param name="isAttach">ボスに付けるエフェクトか（false なら攻撃位置に出す）</param>
    protected void AttackEffectSet(EffectTimingType timing, bool isAttach)
    {
        if (AttackEffects == null) return;

        foreach (AttackEffect effect in AttackEffects)
        {
            // An effect spawns only when its timing, its attach mode and its attack number all
            // match the running attack.
            if (effect.Prefab == null || effect.Timing != timing || effect.IsAttach != isAttach || effect.AttackType != attackType) continue;

            GameObject obj = Instantiate(effect.Prefab) as GameObject;
            if (isAttach)
            {
                // Passing false keeps the prefab's local position and rotation, now relative to
                // the boss.
                obj.transform.SetParent(transform, false);
            }
            else
            {
                // Effects that are not attached appear at the target position taken when the
                // attack was chosen.
                obj.transform.position = targetPosition;
            }
        }
    }

    private BossData.BossParam.AttackParamStruct GetAttackParam(int type)
    {
        if (attackParamList == null) return null;
        BossData.BossParam.AttackParamStruct[] list = {
            attackParamList.Attack01Param, attackParamList.Attack02Param, attackParamList.Attack03Param, attackParamList.Attack04Param,
            attackParamList.Attack05Param, attackParamList.Attack06Param, attackParamList.Attack07Param, attackParamList.Attack08Param,
            attackParamList.Attack09Param, attackParamList.Attack10Param, attackParamList.Attack11Param, attackParamList.Attack12Param,
            attackParamList.Attack13Param, attackParamList.Attack14Param, attackParamList.Attack15Param, attackParamList.Attack16Param,
        };
        // Numbers outside 1 to 16, such as 0 or 17, give null.
        return type >= 1 && type <= list.Length ? list[type - 1] : null;
    }

    /// <summary>
    /// 残りHPの割合に合うルーチン（割合の条件が一番小さいもの）
    /// </summary>
    private BossData.BossParam.BossRoutineStruct GetCurrentRoutine()
    {
        if (routineList == null || routineList.Length == 0) return null;

        // A maximum vitality of zero counts as full health.
        float rate = GetMaxVitality() > 0f ? GetVitality() / GetMaxVitality() : 1f;
        BossData.BossParam.BossRoutineStruct current = routineList[0];
        foreach (BossData.BossParam.BossRoutineStruct routine in routineList)
        {
            // Picks the smallest HP threshold that is still at or above the current rate. With
            // routine 0 at a TypeValue of 1 and HP routines at 0.5 and 0.25, a rate of 0.3 gives
            // 0.5 and a rate of 0.2 gives 0.25. On equal values the later routine wins.
            if (routine.RoutineType == BossData.BossParam.BossRoutineType.HP_Percent && rate <= routine.TypeValue && routine.TypeValue <= current.TypeValue)
            {
                current = routine;
            }
        }
        return current;
    }

    private void PlayAttackAnim(int index)
    {
        if (charAnim != null)
        {
            // Action index 0 plays "Attack01".
            charAnim.AnimPlay("Attack" + (index + 1).ToString("D2"));
        }
    }
}
