/*
 * Drives a ranged unit that fires arcing arrow particles and deals damage when they land.
 * AttackProc opens an attack cycle by resetting the attack timer, the once-per-cycle damage flag
 * and the remembered target. The attack animation event then reaches AnimChangedAttack, which goes
 * through ShootArrow to EmitArrow; EmitArrow launches a particle and starts a coroutine timed to
 * its flight. When that coroutine finishes it shows the hit effect and applies damage once through
 * AttackDamage. A separate group of methods keeps an on-screen ammo icon in step with ActionCount.
 */
using UnityEngine;
using System.Collections;

public class SwipeTeam_Archer : SwipeTeam
{
	private const int ARROW_ICON_MAX = 10;

	//矢の速度(単位は1秒間に移動する距離)
	private const float ARROW_SPEED = 8.0f;

	//矢が到達するまでの時間
	private const float ARROW_DAMAGE_SECOND = 0.5f;
	
	//ネット上で表示されているマーカー
	private GUI_BattleB_BulletIcon	icon = null;
	/// <summary>
	/// Last ActionCount read for the icon, before clamping.
	/// </summary>
	private int						arrow_attack_count = 0;

	/// <summary>
	/// Set once the first arrow of the current cycle has applied damage, so later landings in the
	/// same cycle only show effects.
	/// </summary>
	private bool					is_emit_attack = false;

	/// <summary>
	/// Target captured when the cycle began; if it no longer matches TargetScript, the shot or the
	/// damage is cancelled.
	/// </summary>
	private UnitBase				attack_target = null;

	public override void AttackProc()
	{
		// A new cycle starts only when the timer has run out, or when EmitArrow forced it to zero
		// after a target change.
		if ( attackTimer_ <= 0.0f ) {
			attackTimer_ = GetAttackDuration();

			is_emit_attack = false;
			attack_target = TargetScript;

			if ( Stat != SwipeTeam.TeamStat.Attack ) {
				base.AttackProc();
			} else {
				PlayAnimAgan();
			}
		}
	}

	public void EmitArrow( Vector3 start_pos, Vector3 end_pos )
	{
		if ( vitality <= 0 ) {
			return;
		}

		// The target changed since the cycle began, so no arrow is fired; if this cycle has dealt
		// no damage yet, the timer is zeroed so the next AttackProc restarts against the new
		// target.
		if ( attack_target != TargetScript ) {
			if ( !is_emit_attack ) {
				attackTimer_ = 0.0f;
			}

			return;
		}

		//距離に応じたパーティクルの発射速度を求める
		float target_range = Vector3.Distance( end_pos, start_pos );
		// Speed is scaled so the arrow covers the distance in ARROW_DAMAGE_SECOND; a target 4
		// units away gives 4 / 0.5 = 8 units per second.
		float launch_speed = target_range / ARROW_DAMAGE_SECOND;
		Vector3 launch_vec = ( end_pos - start_pos ).normalized * launch_speed;

		ParticleSystem arrow_es = psbSwipeBattle.ArrowEffect;
		if ( IsMiddleBoss() ) {
			arrow_es = psbSwipeBattle.Arrow02Effect;
		}

		//パーティクルの重力が無效らしいので、初期の重力加速度を設定しておく。
		if ( arrow_es.gravityModifier == 0 ) {
			arrow_es.gravityModifier = 8.0f;
		}

		//減速度は重力を加算して求める
		float deceleration = arrow_es.gravityModifier * 9.8f;

		//変なふうに飛ばないように重力は0でなくて問題ないようだ
		if ( deceleration == 0.0f ) {
			deceleration = 9.8f;
		}

		//とりあえず自由落下が初速に加算されるので、加算しておく
		launch_vec.y += ( ( 5.0f * arrow_es.gravityModifier ) * 0.5f );

		// Only the horizontal components set the flight time, so the upward boost added just above
		// (5 * 8 * 0.5 = 20 with a modifier of 8) does not shorten it.
		Vector2 temp_vec = new Vector2( launch_vec.x, launch_vec.z );
		float delay_damage_speed = 1.0f;

		// Example: range 4, target radius 2, level ground and horizontal speed 8 give (4 - (2 -
		// 1)) / 8 = 0.375 s; a radius larger than range + 1 gives a negative time, which is
		// clamped to zero next.
		rockFlightTime_ = ( ( target_range - ( GetTargetUnitRadius() - delay_damage_speed ) ) / temp_vec.magnitude );

		if ( rockFlightTime_ < 0 ) {
			rockFlightTime_ = 0;
		}

		// The particle's lifetime equals the flight time, so it disappears when the arrow lands.
		arrow_es.Emit( start_pos, launch_vec, arrow_es.startSize, rockFlightTime_, arrow_es.startColor );

		// Landing point from projectile motion: x and z move linearly, while y follows v*t -
		// d*t*t/2, with d the deceleration computed above.
		Vector3 esGeneratePos = start_pos;
		esGeneratePos.x = esGeneratePos.x + ( launch_vec.x * rockFlightTime_ );
		esGeneratePos.y = esGeneratePos.y + ( launch_vec.y * rockFlightTime_ - ( deceleration * rockFlightTime_ * rockFlightTime_ ) / 2.0f );
		esGeneratePos.z = esGeneratePos.z + ( launch_vec.z * rockFlightTime_ );

		//最終的に移動する目的地を指定する
		StartCoroutine( delayShowArrowHitEffect( rockFlightTime_, esGeneratePos ) );
	}

	[System.Diagnostics.DebuggerHidden]
	public IEnumerator delayShowArrowHitEffect( float delayTime, Vector3 end_pos )
	{
		// delayTime is a copy, so later shots that overwrite rockFlightTime_ do not change this
		// wait.
		yield return new WaitForSeconds( delayTime );

		Vector3 view_pos = end_pos;
		UnitBase target = GetTarget();
		if ( target == null || target.IsDead() == true ) {
			//ターゲット消滅したので、出現位置にそのまま表示
		} else {
			//ターゲットへのエフェクト表示
			if ( TargetScript != null && !TargetScript.IsBoss() ) {
				// For a living non-boss target, the effect moves toward the shooter by 0.4 of the
				// target radius and keeps the landing height.
				view_pos = ( this.baseTransform.position - end_pos ).normalized;
				view_pos = view_pos * GetTargetUnitRadius() * 0.4f + end_pos;
				view_pos.y = end_pos.y;
			}
		}

		psbSwipeBattle.ViewHitEffect( view_pos, 0.0f, HitEffectType );

		// Only the first arrow to land in a cycle deals damage.
		if ( is_emit_attack == false ) {
			AttackDamage();
			is_emit_attack = true;
		}
	}
	
	//
	//攻撃用関数
	//
	private void AttackDamage()
	{
		// Damage is skipped if the target changed during flight or is gone; TargetHitCheck then
		// rejects targets out of reach from the shooter's current position.
		if ( attack_target != TargetScript || TargetScript == null ) {
			return;
		}

		Vector3 distance = TargetScript.baseTransform.position - this.baseTransform.position;

		if ( TargetHitCheck( distance ) == false ) {
			return;
		}

		TargetAddDamage( GetAttackPower(), true );
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE( GetAttackSEName() );

		// With periodic search on, a new target is chosen after every hit.
		if ( IsPeriodicalSearch() ) {
			this.SearchTarget();
		}
	}

	//ヒットエフェクトを出すタイミングを調整する
	public override float GetHitEffectOffset()
	{
		//矢の場合、矢の着弾地点に出力されるようにマイナスで調整する
		return -100.0f;
	}

	public override void AnimChangedAttack( Vector3 pos, float rot, string anim_name )
	{
		// Only animation events whose name contains "Attack" (case-sensitive) fire an arrow.
		if ( anim_name.IndexOf( "Attack" ) == -1 ) {
			return;
		}

		ShootArrow( pos );
	}

	private void ShootArrow( Vector3 pos )
	{
		UnitBase targetUnit = GetTarget();
		// With a target, an arrow fires only if the target is within reach from pos; both ends are
		// raised by the same GetShotPosOffset, so the height difference between them is unchanged.
		if ( targetUnit != null ) {
			Vector3 distance = targetUnit.baseTransform.position - pos;
			if ( TargetHitCheck( distance ) == true ) {
				Vector3 per_start_pos = pos;
				per_start_pos.y += this.GetShotPosOffset();
				Vector3 target_position = targetUnit.baseTransform.position;
				target_position.y += this.GetShotPosOffset();

				EmitArrow( per_start_pos, target_position );
			}
		} else if ( IsDefenseSoldier == true ) {
			// Without a target, a defense soldier shoots at ThrowPos pulled back in z by a random
			// amount up to half of ThrowPosRange.
			Vector3 per_start_pos = pos;
			per_start_pos.y += this.GetShotPosOffset();
			Vector3 target_position = ThrowPos;
			target_position.z -= Random.Range( 0, ThrowPosRange * 0.5f );
			EmitArrow( per_start_pos, target_position );
		}
	}

	protected override void SetBulletIcon( Vector3 pos )
	{
		// The icon is created once; UpdateBulletIcon refreshes it until DestroyBulletIcon clears
		// it.
		if ( icon == null ) {
			arrow_attack_count = CalcArrowIconCount();
			// ActionCount is clamped to 0..ARROW_ICON_MAX and passed minus one, so 0 actions gives
			// -1 and 12 gives 9.
			int attack_count = Mathf.Clamp( arrow_attack_count, 0, ARROW_ICON_MAX );
			icon = psbSwipeBattle.GUI_Battle.AddBulletIcon( pos, GetBulletIconOffset(), attack_count - 1 );
		}
	}

	protected override void UpdateBulletIcon( Vector3 pos )
	{
		if ( icon ) {
			arrow_attack_count = CalcArrowIconCount();
			int attack_count = Mathf.Clamp( arrow_attack_count, 0, ARROW_ICON_MAX );
			icon.bulletNum = attack_count - 1;

			psbSwipeBattle.GUI_Battle.UpdateBulletIcon( icon, pos );
		}
	}

	public override void DestroyBulletIcon()
	{
		if ( icon ) {
			icon.Remove();
			// Clearing the field lets SetBulletIcon create a fresh icon later.
			icon = null;
		}
	}

	private int CalcArrowIconCount()
	{
		//攻撃回数
		return ActionCount;
	}
}
