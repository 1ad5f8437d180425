using UnityEngine;

/// <summary>
/// バトル中のクエスト条件管理.
/// 王の無敵状態と、地雷を爆発させたことを持つ.
/// </summary>
public class QuestManager : MonoBehaviour
{
	public bool bKingInvincible = false;	// 王が倒れない(HPが1残る)
	public bool bExplosionMine = false;		// 地雷を爆発させた

	/// <summary>
	/// 王が倒れないか
	/// </summary>
	public bool IsKingInvincible()
	{
		return bKingInvincible;
	}

	/// <summary>
	/// 地雷を爆発させた
	/// </summary>
	public void StartCheck_ExplosionMine()
	{
		bExplosionMine = true;
	}
}
