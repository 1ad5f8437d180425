/*
 * Fires a timed magic projectile. AttackProc starts a cycle and records the target. An animation
 * event then calls EmitMagic, aimed at the target or, for defense soldiers, at ThrowPos. EmitMagic
 * emits a particle and computes its flight time. A coroutine waits that long and then calls
 * AttackDamage at the computed end point. Bullet icons show ActionCount, capped at
 * DEFAULT_ICON_NUM.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwipeTeam_Wizard : SwipeTeam {

	const float MAGIC_SPEED = 40;				// 魔法の移動速度


	const int DEFAULT_ICON_NUM = 10;	// 初期化時に表示するアイコン数

	// private数値
	int		_atk_no;		// 攻撃回数
	GUI_BattleB_BulletIcon _iconScript;
	int		_iconNumber;	// アイコン表示数

	UnitBase _setTargetScript;	// ターゲットスクリプト記録


		
	public SwipeTeam_Wizard () {
	}

    public override void AttackProc()
    {
        // attackTimer_ is not decremented here; EmitMagic zeroes it when the target has changed,
        // which forces a new cycle on the next call.
        if( attackTimer_ <= 0 ) {
            
            attackTimer_ = GetAttackDuration();
			_atk_no = 0;
            
            // ターゲットスクリプト記録
            _setTargetScript = TargetScript;

            // 戦闘状態へ
            if (Stat != TeamStat.Attack) {
                base.AttackProc();
            } else {
                PlayAnimAgan();
            }
        }
    }											 

	// 魔法追加
	public void EmitMagic( Vector3 from, Vector3 to )
	{
		if ( this.vitality <= 0 ) {
			return;
		}

		// ターゲットした敵がまだターゲットスクリプトと同じか？
		if ( _setTargetScript != TargetScript ) {
			
			attackTimer_ = 0f;
			return;
		}

		// A nonzero count makes AnimChangedAttack skip the targeted shot for the rest of this
		// cycle.
		_atk_no++;
		
		float distance = Vector3.Distance (to, from);
		Vector3 force = (to-from).normalized * MAGIC_SPEED;
		ParticleSystem particle = psbSwipeBattle.MagicEffect;

		Vector2 force2 = new Vector2(force.x, force.z);
		float HIT_ADJUST = 1f;	// ヒットエフェクトの表示を調整
		// Flight time is the distance to the target's edge (radius less 1) divided by the
		// horizontal speed from x and z only. For example, distance 20 and radius 3 with level aim
		// give (20 - 2) / 40 = 0.45 seconds.
		this.rockFlightTime_ = (distance - (GetTargetUnitRadius() - HIT_ADJUST)) / force2.magnitude;		// 命中時間
		// If the shooter is already inside the adjusted radius, the time is negative; clamping it
		// to zero makes the hit immediate.
		if( this.rockFlightTime_ < 0f ) this.rockFlightTime_ = 0f;

		particle.Emit (from,force,particle.startSize, this.rockFlightTime_, particle.startColor);

		// 着弾位置まで伸ばす
		Vector3 endPos = from;
		// The end point uses the full 3D force, so a vertical aim also shifts where the hit lands.
		endPos.x += force.x * this.rockFlightTime_;
		endPos.y += force.y * this.rockFlightTime_;
		endPos.z += force.z * this.rockFlightTime_;

		// 着弾時間が来たら被ダメやノックバックを技能
		StartCoroutine(delayShowBulletHitEffect(rockFlightTime_, endPos));
	}
	 		

	// 着弾時処理
	IEnumerator delayShowBulletHitEffect(float time,Vector3 pos){    

		// After the wait, damage goes to the stored end point, not the target's current position.
		// It only needs some live target at that moment and does not compare it with
		// _setTargetScript.
		yield return new WaitForSeconds(time);

		// 敵が今もなおターゲットである
		UnitBase targetScript = GetTarget();
		if( targetScript != null && targetScript.IsDead() == false) {
			AttackDamage(pos);
		}
	}		  		





	// 攻撃処理
	private void AttackDamage(Vector3 targetPos){

		// 行動度消費
		ReductionActionCount();

		// 指定の位置にExplosion発生
		StartExplosion( targetPos );

		// SE再生
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE(GetAttackSEName(),false,true);

		// チームスキル発動
		if ( IsPeriodicalSearch() ) {
			SearchTarget();		// ターゲットサーチ
		}
	}

	// 着弾のオフセット
	public override float GetHitEffectOffset()
	{
		return -100f;
	}

	// アニメーションイベントによる
	public override void AnimChangedAttack( Vector3 myPos, float speed, string funcName ) {

		// 攻撃
		if( funcName.IndexOf( "Attack" ) != -1 ) {

			// ターゲットがいて
			UnitBase target = this.GetTarget();
			if(  target != null && _atk_no == 0) {

				// 当たる射程にいる？
				Vector3	vec = target.baseTransform.position-myPos;
				if( TargetHitCheck( vec ) ) {

					// 着弾位置まで伸ばす
					Vector3 myPosEdit = myPos;
					myPosEdit.y += GetShotPosOffset();
					Vector3 hitPos = target.baseTransform.position;
					hitPos.y += GetShotPosOffset();

					EmitMagic( myPosEdit, hitPos);
				}
			}
			else if( IsDefenseSoldier ) {
				
				Vector3 myPosEdit = myPos;
				myPosEdit.y += GetShotPosOffset();

				Vector3 hitPos = ThrowPos;
				// A defense shot lands at ThrowPos, pulled back in z by up to half of
				// ThrowPosRange.
				hitPos.z -= UnityEngine.Random.Range(0f, ThrowPosRange*0.5f);

				EmitMagic( myPosEdit, hitPos);
			}
			
		}
	}

	// 玉アイコンを表示
	protected override void SetBulletIcon(Vector3 worldPos)
	{
		if (_iconScript == null) {
			_iconNumber = CalcMagicIconCount ();
			int num = Mathf.Clamp (_iconNumber, 0, DEFAULT_ICON_NUM);
			// The GUI receives the count minus one. For example, ActionCount 12 clamps to 10 and
			// passes 9, while ActionCount 0 passes -1.
			_iconScript = psbSwipeBattle.GUI_Battle.AddBulletIcon (worldPos, GetBulletIconOffset (), num - 1);
		}
	}

	// 玉アイコンの位置を更新 
	protected override void UpdateBulletIcon( Vector3 worldPos )
	{
		if (_iconScript) {
			//表示数の変更による再生成処理
			_iconNumber = CalcMagicIconCount ();
			int num = Mathf.Clamp (_iconNumber, 0, DEFAULT_ICON_NUM);
			_iconScript.bulletNum = num - 1;
			psbSwipeBattle.GUI_Battle.UpdateBulletIcon (_iconScript, worldPos);
		}
	}

	// 玉アイコンを消す
	public override void DestroyBulletIcon()
	{
		if( _iconScript ) {
			_iconScript.Remove();
			_iconScript = null;
		}
	}

	// アイコン表示数を把握
	private int CalcMagicIconCount()
	{
		return this.ActionCount;
	}

}
