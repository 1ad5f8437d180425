using UnityEngine;

/// <summary>
/// 攻撃入力.
/// 連撃入力中(isCombo)は王がダメージを受けない.
/// </summary>
public class AttackInput : MonoBehaviour
{
	public bool isCombo = false;	// 連撃入力中
}
