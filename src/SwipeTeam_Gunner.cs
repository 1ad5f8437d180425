/*
 * Drives a ranged unit that fires straight, fast bullet particles and deals damage once per attack
 * cycle, when the first bullet lands. AttackProc opens the cycle, and the attack animation event
 * reaches ShootBullet and then EmitBullet. A coroutine timed to the flight shows the hit and calls
 * AttackDamage. For defense soldiers, EmitBullet also decides whether to play the shot sound by
 * comparing the camera's position with a cached rampart position, which InitStatAfter clears. An
 * ammo icon follows ActionCount.
 */
using UnityEngine;
using System.Collections;

public class SwipeTeam_Gunner : SwipeTeam
{
	private const int BULLET_ICON_MAX = 10;

	//弾の速度(単位は1秒間に移動する距離)
	private const float BULLET_SPEED = 80.0f;

	//RSマップにおいて、リミットの位置にマーカーの位置に何らかの形でかぶるように調整する
	private const float MARKER_OVERLAP_OFFSET = 30.0f;
	
	private GUI_BattleB_BulletIcon	icon = null;
	private int						count = 0;
	/// <summary>
	/// Set once the first bullet of the cycle has dealt damage.
	/// </summary>
	private bool					is_damage = false;

	private UnitBase				attack_target = null;

	//(RSマップ用攻撃に利用)
	private bool 					fast_cameramove_playing_SE = false;
	/// <summary>
	/// Cached z of the last rampart plus its offset; stays 0 if no rampart matched.
	/// </summary>
	private float					end_map_end_position = 0.0f;

	public override void InitStatAfter()
	{
		fast_cameramove_playing_SE = false;
		end_map_end_position = 0;
	}

	public override void AttackProc()
	{
		if ( attackTimer_ <= 0.0f ) {
			attackTimer_ = GetAttackDuration();

			is_damage = false;
			attack_target = TargetScript;

			if ( Stat != SwipeTeam.TeamStat.Attack ) {
				base.AttackProc();
			} else {
				PlayAnimAgan();
			}
		}
	}

	public void EmitBullet( Vector3 start_pos, Vector3 end_pos )
	{
		if ( vitality <= 0 ) {
			return;
		}

		// Target changed since the cycle began: nothing is fired, and if no damage was dealt yet,
		// the timer is zeroed to restart the cycle.
		if ( attack_target != TargetScript ) {
			if ( !is_damage ) {
				attackTimer_ = 0.0f;
			}

			return;
		}

		//距離に応じたパーティクルの発射速度を求める
		float target_range = Vector3.Distance( end_pos, start_pos );
		// Fixed speed with no gravity, so the bullet flies in a straight line and its flight time
		// grows with distance.
		Vector3 launch_vec = ( end_pos - start_pos ).normalized * BULLET_SPEED;

		ParticleSystem bullet_es = psbSwipeBattle.GunEffect;
		if ( IsMiddleBoss() ) {
			bullet_es = psbSwipeBattle.Gun02Effect;
		}

		Vector2 temp_vec = new Vector2( launch_vec.x, launch_vec.z );
		float delay_damage_speed = 1.0f;

		// Example: range 20, target radius 2 and a level shot give (20 - (2 - 1)) / 80 = 0.2375 s;
		// negative results are clamped to zero.
		rockFlightTime_ = ( ( target_range - ( GetTargetUnitRadius() - delay_damage_speed ) ) / temp_vec.magnitude );
		if ( rockFlightTime_ < 0 ) {
			rockFlightTime_ = 0;
		}

		// The particle's lifetime equals the flight time, so it vanishes at the landing point.
		bullet_es.Emit( start_pos, launch_vec, bullet_es.startSize, rockFlightTime_, bullet_es.startColor );

		Vector3 esGeneratePos = start_pos;
		esGeneratePos.x = esGeneratePos.x + ( launch_vec.x * rockFlightTime_ );
		// There is no drop term, so the landing point lies on the launch line.
		esGeneratePos.y = esGeneratePos.y + ( launch_vec.y * rockFlightTime_ );
		esGeneratePos.z = esGeneratePos.z + ( launch_vec.z * rockFlightTime_ );

		//エフェクトの発動を待つ(終了位置のエフェクトスポーンを行う)
		StartCoroutine( delayShowBulletHitEffect( rockFlightTime_, esGeneratePos ) );

		bool is_play_sound_effect = true;
		if ( IsDefenseSoldier == true ) {
			//RSマップにおいて、弾丸によっては、カメラがすさまじいスパートをかけた際に
			//弾丸の着弾時間にカメラの見えてる範囲より進んでる弾丸の場合、ASやASZはSEをならさずに消す
			//ASはこれと言って攻撃しないので仕方ないとして、ASZのBY機体は、ターゲットがいない場合、攻撃判定にかぶることで、執拗に攻撃が続くので、音はならさせない
			if ( fast_cameramove_playing_SE == false ) {
				// Looks for the rampart whose number equals LastRampartNo; the flag keeps this to
				// one search per reset.
				SwipeRampart rampart = psbSwipeBattle.GetRampartList().Find( ( SwipeRampart act_data ) => {
					return ( act_data.RampartNo == psbSwipeBattle.LastRampartNo );
				} );

				if ( rampart ) {
					end_map_end_position = rampart.baseTransform.position.z + rampart.TEST_RampartOffset;
				}
				fast_cameramove_playing_SE = true;
			}
			
			// Example: rampart z 100 with offset 5 caches 105, and a camera base z of 140 is 35
			// past it, more than 30, so this shot plays no sound.
			if ( psbSwipeBattle.CameraScript.GetBasePos().z - end_map_end_position > MARKER_OVERLAP_OFFSET ) {
				is_play_sound_effect = false;
			}
		}

		if ( is_play_sound_effect ) {
			// 音再生
			SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE( "SE_153" );
		}
	}

	[System.Diagnostics.DebuggerHidden]
	public IEnumerator delayShowBulletHitEffect( float delayTime, Vector3 end_pos )
	{
		// delayTime is a copy, so later shots overwriting rockFlightTime_ do not change this wait.
		yield return new WaitForSeconds( delayTime );

		Vector3 view_pos = end_pos;
		UnitBase target = GetTarget();
		if ( target == null || target.IsDead() == true ) {
			//ターゲット消滅したので、出現位置にそのまま表示
		} else {
			//ターゲットへのエフェクト表示
			if ( TargetScript != null && !TargetScript.IsBoss() ) {
				// For a living non-boss target, the effect moves toward the shooter by 0.4 of the
				// target radius and is set to a fixed height of 2.
				view_pos = ( this.baseTransform.position - end_pos ).normalized;
				view_pos = view_pos * GetTargetUnitRadius() * 0.4f + end_pos;
				view_pos.y = 2.0f;
			}
		}

		psbSwipeBattle.ViewHitEffect( view_pos, 0.0f, HitEffectType );

		// Only the first bullet to land in a cycle calls AttackDamage.
		if ( is_damage == false ) {
			AttackDamage();
			is_damage = true;
		}
	}

	//
	//攻撃用関数
	//
	private void AttackDamage()
	{
		// No damage if the target changed during flight or is gone, or if TargetHitCheck finds it
		// out of reach from the shooter's current position.
		if ( attack_target != TargetScript || TargetScript == null ) {
			return;
		}

		Vector3 distance = TargetScript.baseTransform.position - this.baseTransform.position;

		if ( TargetHitCheck( distance ) == false ) {
			return;
		}

		TargetAddDamage( GetAttackPower(), true );
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE( GetAttackSEName() );

		if ( IsPeriodicalSearch() ) {
			this.SearchTarget();
		}
	}

	//ヒットエフェクトを出すタイミングを調整する
	public override float GetHitEffectOffset()
	{
		//銃の場合、銃が跳ね返ってっぽく見えるようにマイナスで調整する
		return -100.0f;
	}

	public override void AnimChangedAttack( Vector3 pos, float rot, string anim_name )
	{
		// Only animation events whose name contains "Attack" (case-sensitive) fire.
		if ( anim_name.IndexOf( "Attack" ) == -1 ) {
			return;
		}

		ShootBullet( pos );
	}

	private void ShootBullet( Vector3 pos )
	{
		UnitBase targetUnit = GetTarget();
		// With a target, a bullet fires only if the target is within reach; both ends are raised
		// by the same offset.
		if ( targetUnit != null ) {
			Vector3 distance = targetUnit.baseTransform.position - pos;
			if ( TargetHitCheck( distance ) == true ) {
				Vector3 per_start_pos = pos;
				per_start_pos.y += this.GetShotPosOffset();
				Vector3 target_position = targetUnit.baseTransform.position;
				target_position.y += this.GetShotPosOffset();

				EmitBullet( per_start_pos, target_position );
			}
		} else if ( IsDefenseSoldier == true ) {
			// Without a target, a defense soldier fires at ThrowPos pulled back in z by a random
			// amount up to half of ThrowPosRange.
			Vector3 per_start_pos = pos;
			per_start_pos.y += this.GetShotPosOffset();
			Vector3 target_position = ThrowPos;
			target_position.z -= Random.Range( 0, ThrowPosRange * 0.5f );

			EmitBullet( per_start_pos, target_position );
		}
	}

	protected override void SetBulletIcon( Vector3 pos )
	{
		if ( icon == null ) {
			count = CalcBulletIconCount();
			// The count is clamped to 0..BULLET_ICON_MAX and shown minus one, so 0 gives -1.
			int attack_count = Mathf.Clamp( count, 0, BULLET_ICON_MAX );
			icon = psbSwipeBattle.GUI_Battle.AddBulletIcon( pos, GetBulletIconOffset(), attack_count - 1 );
		}
	}

	protected override void UpdateBulletIcon( Vector3 pos )
	{
		if ( icon ) {
			count = CalcBulletIconCount();
			int attack_count = Mathf.Clamp( count, 0, BULLET_ICON_MAX );
			icon.bulletNum = attack_count - 1;

			psbSwipeBattle.GUI_Battle.UpdateBulletIcon( icon, pos );
		}
	}

	public override void DestroyBulletIcon()
	{
		if ( icon ) {
			icon.Remove();
			// Clearing the field lets SetBulletIcon create a new icon.
			icon = null;
		}
	}

	private int CalcBulletIconCount()
	{
		//攻撃回数
		return ActionCount;
	}
}
