/*
 * Drives a unit that lobs one bomb particle per targeted attack cycle. When the bomb lands, the
 * unit spends an action and starts an explosion at the landing point. AttackProc resets the timer,
 * the per-cycle shot counter and the remembered target. The attack animation event then leads
 * through ShootBomb to EmitBomb, which launches the particle and starts a coroutine timed to its
 * flight; that coroutine calls AttackDamage. An ammo icon follows ActionCount.
 */
using UnityEngine;
using System.Collections;

public class SwipeTeam_Bomber : SwipeTeam
{
	private const int BOMB_ICON_MAX = 10;

	//爆弾の速度(単位は1秒間に移動する距離)
	private const float BOMB_SPEED = 8.0f;

	//爆弾が到達するまでの時間
	private const float BOMB_DAMAGE_SECOND = 0.5f;

	/// <summary>
	/// Counts bombs emitted this cycle; ShootBomb fires at a target only while this is zero.
	/// </summary>
	private int				shoot_count = 0;
	
	//ネット上で表示されているマーカー
	private GUI_BattleB_BulletIcon	icon = null;
	private int 		icon_count = 0;

	/// <summary>
	/// Target captured at the start of the cycle and compared with TargetScript before each launch.
	/// </summary>
	private UnitBase	attack_target = null;

	public override void AttackProc()
	{
		if ( attackTimer_ <= 0.0f ) {
			attackTimer_ = GetAttackDuration();

			shoot_count = 0;
			attack_target = TargetScript;

			if ( Stat != SwipeTeam.TeamStat.Attack ) {
				base.AttackProc();
			} else {
				PlayAnimAgan();
			}
		}
	}

	public void EmitBomb( Vector3 start_pos, Vector3 end_pos )
	{
		if ( vitality <= 0 ) {
			return;
		}

		// A target change always zeroes the timer so the next AttackProc restarts the cycle, and
		// the shot is not counted.
		if ( attack_target != TargetScript ) {
			attackTimer_ = 0.0f;
			return;
		}

		// Counted before launch, so a second animation event in the same cycle cannot fire at a
		// target again.
		shoot_count++;

		//距離に応じたパーティクルの発射速度を求める
		float target_range = Vector3.Distance( end_pos, start_pos );
		float launch_speed = target_range / BOMB_DAMAGE_SECOND;
		Vector3 launch_vec = ( end_pos - start_pos ).normalized * launch_speed;

		ParticleSystem bomb_es = psbSwipeBattle.BombEffect;

		//パーティクルの重力が無效らしいので、初期の重力加速度を設定しておく。
		if ( bomb_es.gravityModifier == 0 ) {
			bomb_es.gravityModifier = 8.0f;
		}

		//減速度は重力を加算して求める
		float deceleration = bomb_es.gravityModifier * 9.8f;

		//変なふうに飛ばないように重力は0でなくて問題ないようだ
		if ( deceleration == 0.0f ) {
			deceleration = 9.8f;
		}

		//とりあえず自由落下が初速に加算されるので、加算しておく
		launch_vec.y += ( ( 5.0f * bomb_es.gravityModifier ) * 0.5f );

		// Only the horizontal components set the flight time, so the upward boost added above does
		// not shorten it.
		Vector2 temp_vec = new Vector2( launch_vec.x, launch_vec.z );

		// Flight time is clamped to 0..BOMB_DAMAGE_SECOND; range 4, radius 2, level ground and
		// horizontal speed 8 give (4 - 2) / 8 = 0.25 s, while a radius larger than the range
		// clamps to 0.
		rockFlightTime_ = Mathf.Clamp( ( target_range - GetTargetUnitRadius() ) / temp_vec.magnitude, 0.0f, BOMB_DAMAGE_SECOND );

		// The particle's lifetime equals the flight time, so it vanishes on landing.
		bomb_es.Emit( start_pos, launch_vec, bomb_es.startSize, rockFlightTime_, bomb_es.startColor );

		// Landing point from projectile motion: linear in x and z, and v*t - d*t*t/2 in y.
		Vector3 esGeneratePos = start_pos;
		esGeneratePos.x = esGeneratePos.x + ( launch_vec.x * rockFlightTime_ );
		esGeneratePos.y = esGeneratePos.y + ( launch_vec.y * rockFlightTime_ - ( deceleration * rockFlightTime_ * rockFlightTime_ ) / 2.0f );
		esGeneratePos.z = esGeneratePos.z + ( launch_vec.z * rockFlightTime_ );

		//最終的に移動する目的地を指定する
		StartCoroutine( delayShowBombHitEffect( rockFlightTime_, esGeneratePos ) );
	}

	[System.Diagnostics.DebuggerHidden]
	public IEnumerator delayShowBombHitEffect( float delayTime, Vector3 end_pos )
	{
		// delayTime is a copy, so later overwrites of rockFlightTime_ do not affect this wait.
		yield return new WaitForSeconds( delayTime );

		UnitBase target = GetTarget();
		if ( target == null || target.IsDead() == true ) {
			//ターゲット消滅したので、出現位置にそのまま表示
		} else {
			//ターゲットへのエフェクト表示
		}
		
		// Runs whether or not the target still lives; the explosion goes to the computed landing
		// point.
		AttackDamage( end_pos );
	}

	//
	//攻撃用関数
	//
	private void AttackDamage( Vector3 pos )
	{
		// Each landing calls ReductionActionCount once, before the explosion starts at pos.
		ReductionActionCount();
		StartExplosion( pos );
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE( GetAttackSEName() );

		if ( IsPeriodicalSearch() ) {
			this.SearchTarget();
		}
	}

	//ヒットエフェクトを出すタイミングを調整する
	public override float GetHitEffectOffset()
	{
		//爆弾の場合、爆弾の着弾地点に出力されるようにマイナスで調整する
		return -100.0f;
	}

	public override void AnimChangedAttack( Vector3 pos, float rot, string anim_name )
	{
		// Only animation events whose name contains "Attack" (case-sensitive) launch a bomb.
		if ( anim_name.IndexOf( "Attack" ) == -1 ) {
			return;
		}

		ShootBomb( pos );
	}

	private void ShootBomb( Vector3 pos )
	{
		UnitBase targetUnit = GetTarget();
		// The targeted shot needs shoot_count at zero and the target within reach; the no-target
		// branch for defense soldiers has no per-cycle limit.
		if ( targetUnit != null && shoot_count == 0 ) {
			Vector3 distance = targetUnit.baseTransform.position - pos;
			if ( TargetHitCheck( distance ) == true ) {
				Vector3 per_start_pos = pos;
				per_start_pos.y += this.GetShotPosOffset();
				Vector3 target_position = targetUnit.baseTransform.position;
				target_position.y += this.GetShotPosOffset();

				EmitBomb( per_start_pos, target_position );
			}
		} else if ( targetUnit == null && IsDefenseSoldier == true ) {
			// The aim point is ThrowPos pulled back in z by a random amount up to half of
			// ThrowPosRange.
			Vector3 per_start_pos = pos;
			per_start_pos.y += this.GetShotPosOffset();
			Vector3 target_position = ThrowPos;
			target_position.z -= Random.Range( 0, ThrowPosRange * 0.5f );
			EmitBomb( per_start_pos, target_position );
		}
	}

	protected override void SetBulletIcon( Vector3 pos )
	{
		if ( icon == null ) {
			icon_count = CalcBulletIconCount();
			// The count is clamped to 0..BOMB_ICON_MAX and shown minus one, so 0 gives -1 and 15
			// gives 9.
			int attack_count = Mathf.Clamp( icon_count, 0, BOMB_ICON_MAX );
			icon = psbSwipeBattle.GUI_Battle.AddBulletIcon( pos, GetBulletIconOffset(), attack_count - 1 );
		}
	}

	protected override void UpdateBulletIcon( Vector3 pos )
	{
		if ( icon ) {
			icon_count = CalcBulletIconCount();
			int attack_count = Mathf.Clamp( icon_count, 0, BOMB_ICON_MAX );
			icon.bulletNum = attack_count - 1;

			psbSwipeBattle.GUI_Battle.UpdateBulletIcon( icon, pos );
		}
	}

	public override void DestroyBulletIcon()
	{
		if ( icon ) {
			icon.Remove();
			// Clearing the field lets SetBulletIcon build a new icon.
			icon = null;
		}
	}

	private int CalcBulletIconCount()
	{
		//攻撃回数
		return ActionCount;
	}
}
