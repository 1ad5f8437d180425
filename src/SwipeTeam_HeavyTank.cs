/*
 * Drives a unit that fires one straight, fast shell particle per targeted attack cycle and shows a
 * muzzle flash. When the shell lands, the unit spends an action and starts an explosion at the
 * computed landing point. AttackProc resets the cycle, and the attack animation event leads
 * through ShootBullet to EmitBullet. EmitBullet emits the shell and the flash, plays the firing
 * sound and starts a coroutine timed to the flight. The ammo icon and the HP gauge sit higher than
 * the defaults.
 */
using UnityEngine;
using System.Collections;

public class SwipeTeam_HeavyTank : SwipeTeam
{
	//ターゲットから左右の構えた位置調整用
	private const float OFFSET_FIRE_POS = 1.0f;

	//砲撃の移動量
	private const float SHELL_OFFSET_Z = 5.0f;

	//砲撃の速度
	private const float BULLET_SPEED = 60.0f;
	
	private const int BULLET_ICON_MAX = 10;

	//アイコンの位置調整
	private const float HP_GAUGE_OFFSET = 3.0f;

	//ネット上で表示されているマーカー
	private GUI_BattleB_BulletIcon	icon = null;
	private int 		icon_count = 0;
	/// <summary>
	/// Shells fired this cycle; ShootBullet fires at a target only while this is zero.
	/// </summary>
	private int			shoot_count = 0;

	private UnitBase attack_target = null;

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

	//発射位置の高さを調整する
	protected override float GetShotPosOffset()
	{
		// Both ShootBullet endpoints are raised by this same 1 unit, which shifts the line without
		// tilting it.
		return OFFSET_FIRE_POS;
	}

	public void EmitBullet( Vector3 start_pos, Vector3 end_pos )
	{
		if ( vitality <= 0 ) {
			return;
		}

		// A target change zeroes the timer so the next AttackProc restarts the cycle; the shot is
		// not counted.
		if ( attack_target != TargetScript ) {
			attackTimer_ = 0.0f;
			return;
		}

		// Counted before launch, so a second animation event in the same cycle cannot fire at a
		// target again.
		shoot_count++;

		//距離に応じたパーティクルの発射速度を求める
		float target_range = Vector3.Distance( end_pos, start_pos );
		Vector3 launch_vec = ( end_pos - start_pos ).normalized * BULLET_SPEED;
		// The shell spawns 5 units ahead of the unit along its facing.
		Vector3 shell_offset = this.baseTransform.forward * SHELL_OFFSET_Z;

		ParticleSystem bullet_es = psbSwipeBattle.BulletEffect;

		Vector2 temp_vec = new Vector2( launch_vec.x, launch_vec.z );
		float delay_damage_speed = 1.0f;

		// Example: range 30, target radius 3 and a level shot give (30 - (3 - 1)) / 60, about
		// 0.467 s; negative results are clamped to zero.
		rockFlightTime_ = ( ( target_range - ( GetTargetUnitRadius() - delay_damage_speed ) ) / temp_vec.magnitude );
		if ( rockFlightTime_ < 0 ) {
			rockFlightTime_ = 0;
		}

		// The spawn is offset forward, but the landing point below is traced from start_pos; the
		// particle lifetime equals the flight time.
		bullet_es.Emit( start_pos + shell_offset, launch_vec, bullet_es.startSize, rockFlightTime_, bullet_es.startColor );

		float size = psbSwipeBattle.TankFireEffect.startSize;
		Color color = psbSwipeBattle.TankFireEffect.startColor;

		// The flash sits half the shell's start size behind the shell spawn; a start size of 2
		// puts it 5 - 1 = 4 units ahead.
		shell_offset = this.baseTransform.forward * ( SHELL_OFFSET_Z - bullet_es.startSize * 0.5f );

		// The facing is saved, swapped to the flash effect's forward around its Emit, then
		// restored, so the unit's facing is unchanged afterward; shell_offset was already computed
		// from the original facing.
		Vector3 forward = baseTransform.forward;
		baseTransform.forward = psbSwipeBattle.TankFireEffect.transform.forward;

		// Zero velocity keeps the flash in place, and it lasts as long as the shell flies.
		psbSwipeBattle.TankFireEffect.Emit( start_pos + shell_offset, Vector3.zero, size, rockFlightTime_, color );
		baseTransform.forward = forward;
		
		Vector3 esGeneratePos = start_pos;
		esGeneratePos.x = esGeneratePos.x + ( launch_vec.x * rockFlightTime_ );
		esGeneratePos.y = esGeneratePos.y + ( launch_vec.y * rockFlightTime_ );
		esGeneratePos.z = esGeneratePos.z + ( launch_vec.z * rockFlightTime_ );

		//最終的に移動する目的地を指定する
		StartCoroutine( delayShowBulletHitEffect( rockFlightTime_, esGeneratePos ) );

		// 音再生
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE( "SE_154" );
	}

	[System.Diagnostics.DebuggerHidden]
	public IEnumerator delayShowBulletHitEffect( float delayTime, Vector3 end_pos )
	{
		// delayTime is a copy, so later overwrites of rockFlightTime_ do not affect this wait.
		yield return new WaitForSeconds( delayTime );

		UnitBase target = GetTarget();
		if ( target == null || target.IsDead() == true ) {
			//ターゲット消滅したので、出現位置にそのまま表示
		} else {
			//ターゲットへのエフェクト表示
		}

		// Runs whether or not the target still lives, using the computed landing point.
		AttackDamage( end_pos );
	}

	//
	//攻撃用関数
	//
	private void AttackDamage( Vector3 pos )
	{
		// Each landing calls ReductionActionCount once, then starts the explosion at pos.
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
		//砲弾の着弾地点に出力されるようにマイナスで調整する
		return -100.0f;
	}

	public override void AnimChangedAttack( Vector3 pos, float rot, string anim_name )
	{
		if ( anim_name.IndexOf( "Attack" ) == -1 ) {
			return;
		}

		ShootBullet( pos );
	}

	private void ShootBullet( Vector3 pos )
	{
		UnitBase targetUnit = GetTarget();
		// The targeted shot needs shoot_count at zero and the target within reach; the no-target
		// defense branch has no per-cycle limit.
		if ( targetUnit != null && shoot_count == 0 ) {
			Vector3 distance = targetUnit.baseTransform.position - pos;
			if ( TargetHitCheck( distance ) == true ) {
				Vector3 per_start_pos = pos;
				per_start_pos.y += this.GetShotPosOffset();
				Vector3 target_position = targetUnit.baseTransform.position;
				target_position.y += this.GetShotPosOffset();

				EmitBullet( per_start_pos, target_position );
			}
		} else if ( targetUnit == null && IsDefenseSoldier == true ) {
			Vector3 per_start_pos = pos;
			per_start_pos.y += this.GetShotPosOffset();
			Vector3 target_position = ThrowPos;
			// The aim point is pulled back in z by a random amount up to half of ThrowPosRange.
			target_position.z -= Random.Range( 0, ThrowPosRange * 0.5f );
			EmitBullet( per_start_pos, target_position );
		}
	}

	public override Vector3 GetHPGaugeOffset()
	{
		return new Vector3( 0, 5.0f, 0 );
	}

	protected override void SetBulletIcon( Vector3 pos )
	{
		if ( icon == null ) {
			icon_count = CalcBulletIconCount();
			int attack_count = Mathf.Clamp( icon_count, 0, BULLET_ICON_MAX );
			// The icon is lifted HP_GAUGE_OFFSET (3) above pos; the count is clamped to
			// 0..BULLET_ICON_MAX and shown minus one, so 0 gives -1.
			icon = psbSwipeBattle.GUI_Battle.AddBulletIcon( pos + new Vector3( 0, HP_GAUGE_OFFSET, 0 ), GetBulletIconOffset(), attack_count - 1 );
		}
	}

	protected override void UpdateBulletIcon( Vector3 pos )
	{
		if ( icon ) {
			icon_count = CalcBulletIconCount();
			int attack_count = Mathf.Clamp( icon_count, 0, BULLET_ICON_MAX );
			icon.bulletNum = attack_count - 1;

			// Uses the same lift as at creation, so the icon keeps its position relative to the
			// unit.
			psbSwipeBattle.GUI_Battle.UpdateBulletIcon( icon, pos + new Vector3( 0, HP_GAUGE_OFFSET, 0 ) );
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
