/*
 * A trigger hit box for a boss attack. SetAttackEnabled turns its collider on or off, fetching the
 * collider the first time it is needed. While the collider is on, any entering unit of the player
 * team is passed to the parent SwipeBossBase's AttackHit.
 */
using UnityEngine;

/// <summary>
/// ボスの攻撃の当たり判定. 有効な間だけコライダーを有効にし、触れた味方のユニットにボスの攻撃を当てる.
/// </summary>
public class SwipeBossAttackHit : MonoBehaviour
{
    private Collider hitCollider;

    /// <summary>
    /// 当たり判定の有効・無効を切り替える
    /// </summary>
    public void SetAttackEnabled(bool isEnabled)
    {
        if (hitCollider == null)
        {
            hitCollider = GetComponent<Collider>();
        }
        if (hitCollider != null)
        {
            hitCollider.enabled = isEnabled;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        UnitBase unit = col.gameObject.GetComponent<UnitBase>();
        if (unit && unit.PlayerNumber == SwipeBattle.PLAYER_TEAM)
        {
            GetComponentInParent<SwipeBossBase>().AttackHit(unit);
        }
    }
}
