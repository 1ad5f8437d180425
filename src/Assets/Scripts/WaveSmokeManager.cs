using UnityEngine;

/// <summary>
/// ウェーブの土煙演出管理.
/// 敵兵が攻撃を受けたことを記録する.
/// </summary>
public class WaveSmokeManager : MonoBehaviour
{
	public bool bSoldierAttacked = false;	// 敵兵が攻撃を受けた

	/// <summary>
	/// 敵兵が攻撃を受けた
	/// </summary>
	public void StartCheck_SoldierAttack()
	{
		bSoldierAttacked = true;
	}
}
