using UnityEngine;

/// <summary>
/// スワイプ入力.
/// 自軍の攻撃入力(myAttackInput)を持つ.
/// </summary>
public class SwipeInput : MonoBehaviour
{
	public AttackInput myAttackInput = null;	// 自軍の攻撃入力
}
