using UnityEngine;

/// <summary>
/// バトル中のクエスト条件管理.
/// 王の無敵状態を持つ.
/// </summary>
public class QuestManager : MonoBehaviour
{
	public bool bKingInvincible = false;	// 王が倒れない(HPが1残る)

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
	}
}
