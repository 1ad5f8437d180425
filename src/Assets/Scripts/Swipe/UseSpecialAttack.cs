/*
 * Tracks a special attack in use. It starts its timer at the attack's effect time, counts down by
 * the frame time in Update, and reports the end when the timer reaches 0.
 */
using UnityEngine;

/// <summary>
/// 使用中の必殺技 (効果時間を数える)
/// </summary>
public class UseSpecialAttack
{
	/// <summary>
	/// 必殺技を使ったユニットスロット (0 はリーダー)
	/// </summary>
	public int SkillIndex { get; private set; }

	public GameData.SpecialAttackParameter SpecialAttack { get; private set; }

	/// <summary>
	/// 効果の残り時間
	/// </summary>
	public float Time { get; private set; }

	public UseSpecialAttack(int skillIndex, GameData.SpecialAttackParameter specialAttack)
	{
		SkillIndex = skillIndex;
		SpecialAttack = specialAttack;
		Time = specialAttack.EffectTime;
	}

	public void Update()
	{
		// Clamped at 0, so 0.01 left minus a 0.016 frame gives 0, not a negative time.
		Time = Mathf.Max(0f, Time - UnityEngine.Time.deltaTime);
	}

	public bool IsEnd()
	{
		return Time <= 0f;
	}

	public bool IsLeader()
	{
		return SkillIndex == 0;
	}

	public void ForceEnd()
	{
		// Zeroing the timer makes IsEnd true at once.
		Time = 0f;
	}
}
