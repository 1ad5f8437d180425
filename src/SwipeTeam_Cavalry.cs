/*
 * Drives a melee unit whose hit lands a fixed delay after each attack cycle starts. AttackProc
 * opens a cycle when the timer runs out, then on each call adds frame time and applies damage once
 * DAMAGE_TIME has passed.
 */
using UnityEngine;

public class SwipeTeam_Cavalry : SwipeTeam
{
	private const float DAMAGE_TIME = 0.4f;

	private bool			is_damage = false;
	private float			damage_timer = 0.0f;
	private UnitBase		attack_target = null;

	public override void AttackProc()
	{
		if ( attackTimer_ <= 0.0f ) {
			attackTimer_ = GetAttackDuration();
			is_damage = false;
			damage_timer = 0.0f;

			attack_target = TargetScript;

			if ( Stat != SwipeTeam.TeamStat.Attack ) {
				base.AttackProc();
			} else {
				PlayAnimAgan();
			}
		}

		// If called once per frame at 60 fps, damage lands on about the 24th call after the cycle
		// opens (24 x 1/60 = 0.4 s).
		if ( is_damage == false ) {
			damage_timer += Time.deltaTime;
			if ( damage_timer >= DAMAGE_TIME ) {
				is_damage = true;
				AttackDamage();
			}
		}
	}
	
	//
	//攻撃用関数
	//
	private void AttackDamage()
	{
		// A target change zeroes the timer so the next AttackProc restarts the cycle; is_damage is
		// already true, so there is no second hit in this cycle.
		if ( attack_target != TargetScript ) {
			attackTimer_ = 0.0f;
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

	/// <summary>
	/// True from the moment damage was applied until the next cycle resets it.
	/// </summary>
	public override bool IsAttacking()
	{
		return is_damage;
	}
	
	//ヒットエフェクトを出すタイミングを調整する
	public override float GetHitEffectOffset()
	{
		return Random.Range( -0.2f, 0.5f );
	}

	public override void AnimChangedAttack( Vector3 pos, float rot, string anim_name )
	{
		if ( anim_name.IndexOf( "Attack" ) == -1 ) {
			return;
		}

		// Defense soldiers throw a rock; other units use the base attack.
		if ( IsDefenseSoldier == true ) {
			ShootRock( pos );
		} else {
			base.AnimChangedAttack( pos, rot, anim_name );
		}
	}
}
