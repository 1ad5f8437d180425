/*
 * Per-unit battle logic that moves a character toward its target, attacks in range, takes damage,
 * and can follow a chain of route objects instead. CharUpdate is not a Unity callback, so other
 * code must call it each frame after CharStart. Every action goes through ChangeStat, which hands
 * the state to the SwipeCharAnim found in ChildAwake, and GetStat reads it back. The current speed
 * is kept in moveSpeedPenalty: it grows by moveVelocity per second while walking, is capped at
 * moveSpeedMax, and is cut by a fraction when a dragon takes damage.
 */
using UnityEngine;

public class SwipeCharBase : UnitBase
{

    public float MoveSpeedBase = 25f;     //キャラクター移動速度マックス
    public float MoveSpeedMax = 50f;     //キャラクター移動速度マックス
    public float RotateLerpBase = 5f;    //首振り回転補間係数

    protected float moveSpeedPenalty;    //移動速度　減衰率
    protected float moveSpeedMax;        //キャラクター移動速度マックス
    protected float moveVelocity;        //移動速度　変化率

    /// <summary>
    /// When set, CharUpdate follows the route objects instead of targeting and attacking.
    /// </summary>
    bool isRoutingMove;                  //貢物に吸い寄せられるなどして地点を通過する

    GameObject routeStartOne;	//最後に吸い寄せられる貢物のスタート

    //モンスター処理のプロシージャー
    protected SwipeCharAnim charAnim;           //アニメーション系



    //-----------------------------------------------------Unity自動呼び出し関数

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void ChildAwake()
    {

        //検索
        charAnim = GetComponent<SwipeCharAnim>();
        if (charAnim == null)
        {
            charAnim = GetComponentInChildren<SwipeCharAnim>();
        }

        SphereCollider collider = GetComponent<SphereCollider>();
        if (collider)
        {
            // The attack range is kept squared so it can be compared with squared distances.
            AttackRadiusSqr = collider.radius * collider.radius;
            UnitRadius = collider.radius;
        }

        //ゲージを満タンにする
        vitality = MaxVitality;
    }

    /// <summary>
    /// キャラクターセットアップ
    /// </summary>
    public void CharStart()
    {
        //ゲージを満タンにする
        vitality = MaxVitality;

        // The maximum must be set before the speed is clamped to it.
        CalcMaxMoveSpeed();
        CalcMoveSpeed();
        CalcMoveVelocity();

        if (TargetScript != null)
        {
            posTarget = TargetScript.baseTransform.position;
            transform.LookAt(posTarget);

        }
        else
        {
            // A zero target means no target, and RotationUpdate then does not turn.
            posTarget = Vector3.zero;
        }
        initPosition = baseTransform.position;
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void CharUpdate()
    {
        //ポーズ中なら処理を行わない
        if (psbSwipeBattle.GetGameStat() == SwipeBattle.GameStat.Pause)
        {
            return;
        }

        if (psbSwipeBattle.GetGameStat() != SwipeBattle.GameStat.Battle)
        {
            // Outside battle the character drops to the None state every frame.
            ChangeStat(SwipeCharAnim.CharStat.None);
            return;
        }

        if (isRoutingMove == true)
        {
            //街を移動してみる
            posTarget = routeStartOne.transform.position;
            Vector3 direction = posTarget - transform.position;
            Quaternion targetRot = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, RotateLerpBase * Time.deltaTime);

            // Within 3 units the next point is the child named Route of the current one; when
            // there is none, the route ends and normal movement resumes next frame.
            if (direction.sqrMagnitude <= 3 * 3)
            {
                Transform a = routeStartOne.transform.FindChild("Route");

                if (a == null)
                {
                    isRoutingMove = false;
                    return;
                }

                routeStartOne = a.gameObject;

                
            }
        }
        else
        {
            //通常移動
            if (TargetScript != null) //敵キャラが参照する先のキャラ
            {
                posTarget = TargetScript.baseTransform.position;
            }

            //回転の計算
            RotationUpdate();

            //移動か攻撃か分別
            ProcUpdate();
        }
    }

    /// <summary>
    /// 描画毎処理
    /// </summary>
    public virtual void RotationUpdate()
    {
        Vector3 direction = posTarget - baseTransform.position;

        // A real target at the world origin is treated the same as no target.
        if (posTarget != Vector3.zero)
        {
            Quaternion targetRot = Quaternion.LookRotation(direction);
            baseTransform.rotation = Quaternion.Lerp(baseTransform.rotation, targetRot, RotateLerpBase * Time.deltaTime);
        }
    }

    /// <summary>
    /// 描画毎処理
    /// </summary>
    public virtual void ProcUpdate()
    {
        Vector3 direction = posTarget - baseTransform.position;

        // Attack when the squared distance is within the sum of the two squared values; for
        // example, 4 and 9 give 13, so attack within about 3.6 units.
        if (TargetScript != null && direction.sqrMagnitude <= AttackRadiusSqr + GetTargetUnitRadiusSqr())
        {
            AttackProc();
        }
        else
        {
            MoveProc();
        }
    }


    //-----------------------------------------------------主要処理

    /// <summary>
    /// 通常移動の攻撃処理
    /// </summary>
    public virtual void AttackProc()
    {
        ChangeStat(SwipeCharAnim.CharStat.Attack);
    }

    /// <summary>
    /// 通常移動の移動処理
    /// </summary>
    public virtual void MoveProc()
    {
        //移動アニメーションを呼び出し
        ChangeStat(SwipeCharAnim.CharStat.Walk);

        //移動速度取得
        baseTransform.Translate(baseTransform.forward * GetMoveSpeed() * Time.deltaTime, Space.World);

        // Speed rises after each step; with MoveSpeedBase 25 and a maximum of 50, a walk from 0
        // reaches full speed in 2 seconds.
        moveSpeedPenalty += GetMoveVelocity() * Time.deltaTime;
        if (moveSpeedPenalty > GetMaxMoveSpeed()) moveSpeedPenalty = GetMaxMoveSpeed();
    }

    public override float AddDamage(UnitBase.DamageData data)
    {
        // After the battle has ended, damage is ignored and the current vitality is returned.
        if (psbSwipeBattle.IsBattleEnded()) return GetVitality();

		// Downed, dead or inactive-rampart units take no damage and return 0.
		if (GetStat() == SwipeCharAnim.CharStat.Down || !IsActiveRampartNo(psbSwipeBattle.ActiveRampartNo) || IsDead() == true) return 0;
        float oldVitality = GetVitality();

        if (data.isShowDamagePop)
        {
            AddDamagePop(data);
        }

        if (PlayerNumber == 1 && data.isAcceptDamage == true)
        {
			// The third argument tells whether this hit is lethal, judged from the vitality before
			// the hit.
			psbSwipeBattle.AddCombo(gameObject, oldVitality, oldVitality - data.addDamage <= 0, data.attaker);
        }

        if (vitality > 0)
        {
            vitality -= data.addDamage;

            if (vitality <= 0)
            {
                // Vitality is clamped at zero, and the Down state then makes IsDead report true.
                vitality = 0;

                //ダメージモーション開始
                //最後のダメージだった場合は倒されるモーションに切り替える
                ChangeStat(SwipeCharAnim.CharStat.Down);
                EndStun();
            }
			else if(IsDragon() && data.attaker != null)
            {
				// A surviving dragon hit by a known attacker is slowed by that attacker's penalty.
				CalcMoveSpeedPenalty(data.attaker.MoveSpeedPenalty);
            }

        }

        return vitality;
    }

    public override void StartStun(float glConst)
    {
        if (IsBoss() == true)
        {
            // Only bosses react, and the stun state is pushed so PopCharStat can return to the
            // state before it.
            PushCharStat(SwipeCharAnim.CharStat.Stun);
        }
    }

    /// <summary>
    /// スタン終了
    /// </summary>
    protected void EndStun()
    {
        SingletonMonoBehaviour<SoundPlayer>.Instance.StopSE("SE_159", false);
    }

    

    public void SetRouteMove(bool routeMove)
    {
        if (routeMove != isRoutingMove)
        {
            isRoutingMove = routeMove;
			// The route start is looked up by name on each change; without it, routing stays off.
			routeStartOne = GameObject.Find("RouteTop");

			if(!routeStartOne)
				isRoutingMove = false;
        }
    }

    public bool IsRouteMoving()
    {
        return isRoutingMove;
    }


    /// <summary>
    /// 移動速度　居るか分からないけど一応封入しておこう
    /// </summary>
    public override void CalcMoveSpeedPenalty(float penalty)
    {
        // Removes a fraction of the current speed, so 40 with 0.25 becomes 30; fractions above 1
        // are clamped to 0.
        moveSpeedPenalty -= moveSpeedPenalty * penalty;
        if (moveSpeedPenalty < 0) moveSpeedPenalty = 0;
        CalcMoveSpeed();
    }

    /// <summary>
    /// 移動速度　取得
    /// </summary>
    public float GetMoveSpeed()
    {
        return moveSpeedPenalty;
    }

    /// <summary>
    /// 移動速度　計算
    /// </summary>
    protected virtual void CalcMoveSpeed()
    {
        float val = moveSpeedPenalty;
        // Keeps the speed between 0 and the maximum.
        val = Mathf.Clamp(val, 0, GetMaxMoveSpeed());
        moveSpeedPenalty = val;
    }

    /// <summary>
    /// 移動速度　設定
    /// </summary>
    public void SetMoveSpeed(float speed)
    {
        moveSpeedPenalty = speed;
        CalcMoveSpeed();
    }

    /// <summary>
    /// 移動速度最大値　取得
    /// </summary>
    public float GetMaxMoveSpeed()
    {
        return moveSpeedMax;
    }

    /// <summary>
    /// 移動速度最大値　計算
    /// </summary>
    protected virtual void CalcMaxMoveSpeed()
    {
        float set = MoveSpeedMax;
        moveSpeedMax = set;
    }

    public virtual int CalcRotIndex(Transform t )
    {
        return 0;
    }

    /// <summary>
    /// 移動速度変化量　取得
    /// </summary>
    protected float GetMoveVelocity()
    {
        return moveVelocity;
    }

    /// <summary>
    /// 移動速度変化量　計算
    /// </summary>
    protected virtual void CalcMoveVelocity()
    {
        moveVelocity = MoveSpeedBase;
    }

    public override bool IsDead()
    {
		// A unit counts as dead once it is vanishing or its vitality is 0 or less.
		if (GetStat() == SwipeCharAnim.CharStat.Vanish || vitality <= 0)
            return true;
        return false;
    }

    /// <summary>
    /// 状態設定
    /// </summary>
    public void ChangeStat(SwipeCharAnim.CharStat stat, int playAnim = 0, float addTime = 0f)
    {
        if (charAnim)
        {
            charAnim.ChangeStat(stat,playAnim , addTime);
        }
    }

    /// <summary>
    /// 状態取得
    /// </summary>
    public SwipeCharAnim.CharStat GetStat()
    {
        if (charAnim)
        {
            return charAnim.Stat;
        }
        // With no animation component the state reads as None.
        return SwipeCharAnim.CharStat.None;
    }

    //-----------

    /// <summary>
    /// 状態設定
    /// </summary>
    public void PushCharStat(SwipeCharAnim.CharStat stat)
    {
        if (charAnim)
        {
            charAnim.PushCharStat(stat);
        }
    }

    /// <summary>
    /// 状態設定
    /// </summary>
    public void PopCharStat()
    {
        if (charAnim)
        {
            charAnim.PopCharStat();
        }
    }
    
    public virtual void InvasionBossActionStart() { }

    public GameObject GetForbiddenObj()
    {
        // FindChild is tried with Forbidden0 first and then DragonForbidden0; if neither is found,
        // null is returned.
        Transform charaAttackForbidden = baseTransform.FindChild("Forbidden0");
        if (charaAttackForbidden){
            return charaAttackForbidden.gameObject;
        }

        charaAttackForbidden = baseTransform.FindChild("DragonForbidden0");
        if (charaAttackForbidden) {
            return charaAttackForbidden.gameObject;
        }

        return null;
    }
}
