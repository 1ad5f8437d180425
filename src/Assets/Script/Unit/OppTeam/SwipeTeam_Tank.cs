using UnityEngine;

// タンク
public class SwipeTeam_Tank : SwipeTeam {

	// private数
	bool		_noAttack;		// 攻撃した？


	public SwipeTeam_Tank () {
	}


	public override void AttackProc () {

		if (Stat != TeamStat.Attack) {
			
			atk_dur = GetAttackDuration();
			_noAttack = false;

			base.AttackProc();

		} else {

			// 攻撃間隔更新
			atk_dur = atk_dur - Time.deltaTime;

			// 拠点攻撃
			if (_noAttack == false && atk_dur <= GetAttackDuration() * 0.7f) {
        
				_noAttack = true;

				// 攻撃力
				this.TargetAddDamage( GetAttackPower(), true, false );	// 攻撃力とスタンフラグ

				// チームスキル発動
				if ( IsPeriodicalSearch() ) {
					SearchTarget();		// ターゲットサーチ
				}

				SoundPlayer.mInst.PlaySE(GetAttackSEName(),false,true);	// SE再生

			} else if( atk_dur <= 0 ) {
                
				// タイマー更新
				atk_dur = GetAttackDuration();
        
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
