/*
 * Runs a timed melee hit for a unit. When attackTimer_ has run down, AttackProc starts a new
 * cycle: it resets the hit state, records the current target, and enters or replays the attack.
 * Later calls add Time.deltaTime until ATTACK_HIT_DELAY is reached. At that point AttackDamage
 * lands one hit, but only if the target is unchanged and passes TargetHitCheck.
 */
using UnityEngine;

// ナイト
public class SwipeTeam_Knight : SwipeTeam {

	const float ATTACK_HIT_DELAY = 0.4f; 	// ヒットした時間補正


	// private数値
	bool		_noAttack;		// 攻撃した？
	float		_attackSkill;	// 攻撃スキル
	UnitBase	_setTargetScript;	// 攻撃前にセットしたターゲットスクリプト


	public SwipeTeam_Knight () {
	}


	public override void AttackProc () {

		// attackTimer_ is not decremented in this class, so a cycle restarts only once it is
		// zeroed or runs down.
		if ( attackTimer_ <= 0 ) {
			
			attackTimer_ = GetAttackDuration();
			_noAttack = false;	// 攻撃フラグを元に戻す
			_attackSkill = 0;

			_setTargetScript = TargetScript;	// ターゲットスクリプト記録

			// 戦闘状態へ
			if (Stat != TeamStat.Attack) {
				base.AttackProc();
			} else {
				PlayAnimAgan();
			}
		}

		// 攻撃ヒット
		if ( _noAttack == false ) {

			_attackSkill += Time.deltaTime;
			// With a 0.4 delay, the hit lands on the first call whose accumulated delta reaches
			// 0.4 seconds, and only once per cycle.
			if ( _attackSkill >= ATTACK_HIT_DELAY ) {

				_noAttack = true;
				AttackDamage ();
			}
		}
	}

	// 攻撃処理
	void AttackDamage ()
	{
		// ターゲットした敵がまだターゲットスクリプトと同じか？
		if ( _setTargetScript != TargetScript ) {
			
			// Zeroing the timer makes the next AttackProc call begin a fresh cycle on the new
			// target instead of hitting it now.
			attackTimer_ = 0;
			return;
		}

		Vector3	vec = TargetScript.baseTransform.position-baseTransform.position;

		// 敵と対峙している？
		if( TargetHitCheck( vec ) ) {

			this.TargetAddDamage( GetAttackPower(), true, false );	// 攻撃力とスタンフラグ

			SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE(GetAttackSEName(),false,true);	// SE再生

			// チームスキル発動
			if ( IsPeriodicalSearch() ) {
				SearchTarget();		// ターゲットサーチ
			}
		}
	}


	// 攻撃中
	public override bool IsAttacking()
	{
		return _noAttack;
	}

	// 着弾のオフセット
	public override float GetHitEffectOffset()
	{
		return UnityEngine.Random.Range(0f, 2f);
	}


	// アニメーションイベントでのエフェクト呼び出し
	public override void AnimChangedAttack( Vector3 pos, float val, string funcname )
	{
		// 攻撃
		if( funcname.IndexOf( "Attack" ) != -1 ) {

			// 岩投げ？
			if ( IsDefenseSoldier ) {

				ShootRock( pos );
			}
			// 普通の攻撃
			else {
				base.AnimChangedAttack( pos, val, funcname );
			}
		}	
	}


}
