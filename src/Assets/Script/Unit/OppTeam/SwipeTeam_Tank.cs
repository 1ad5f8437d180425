/*
 * Runs its own attack timer. The first call outside the Attack state sets the timer and enters the
 * attack. Later calls count the timer down, land one hit at 30% of the cycle, and at zero restart
 * the attack by switching the stat to None and back to Attack.
 */
using UnityEngine;

// タンク
public class SwipeTeam_Tank : SwipeTeam {

	// private数
	bool		_noAttack;		// 攻撃した？


	public SwipeTeam_Tank () {
	}


	public override void AttackProc () {

		if (Stat != TeamStat.Attack) {
			
			attackTimer_ = GetAttackDuration();
			_noAttack = false;

			base.AttackProc();

		} else {

			// 攻撃間隔更新
			attackTimer_ = attackTimer_ - Time.deltaTime;

			// 拠点攻撃
			if (_noAttack == false && attackTimer_ <= GetAttackDuration() * 0.7f) {
        
				_noAttack = true;

				// 攻撃力
				this.TargetAddDamage( GetAttackPower(), true, false );	// 攻撃力とスタンフラグ

				// チームスキル発動
				if ( IsPeriodicalSearch() ) {
					SearchTarget();		// ターゲットサーチ
				}

				SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE(GetAttackSEName(),false,true);	// SE再生

			} else if( attackTimer_ <= 0 ) {
                
				// タイマー更新
				attackTimer_ = GetAttackDuration();
        
				// 攻撃中止
				ChangeStat( TeamStat.None );
        
				// 攻撃再開
				ChangeStat( TeamStat.Attack );
				_noAttack = false;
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


}
