using UnityEngine;

/// <summary>
/// ウェーブの土煙演出管理.
/// 敵兵が攻撃を受けたことを知らされる.
/// </summary>
public class WaveSmokeManager : MonoBehaviour
{
	/// <summary>
	/// 敵兵が攻撃を受けた
	/// </summary>
	public void StartCheck_SoldierAttack()
	{
	}
}
