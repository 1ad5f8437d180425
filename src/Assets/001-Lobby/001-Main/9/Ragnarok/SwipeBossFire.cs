/*
 * Moves a boss projectile in a straight line, from where it is when ShotToTarget is called to the
 * target, over the given time, interpolating on each Update. With a time of zero or less it is
 * placed on the target at once. The hit box is switched through the SetAttackEnabled it inherits.
 */
using UnityEngine;

/// <summary>
/// ボスの火球攻撃の当たり判定. 発射されると目標地点まで飛び, 着弾時に当たり判定が有効になる.
/// </summary>
public class SwipeBossFire : SwipeBossAttackHit
{
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private float flightTime;
    private float flightTimer;

    /// <summary>
    /// 目標地点に向けて発射する
    /// </summary>
    /// <param name="target">着弾地点</param>
    /// <param name="time">着弾までの時間</param>
    public void ShotToTarget(Vector3 target, float time)
    {
        startPosition = transform.position;
        targetPosition = target;
        flightTime = time;
        flightTimer = 0f;
        if (flightTime <= 0f)
        {
            transform.position = targetPosition;
        }
    }

    private void Update()
    {
        // Before any shot, the timer and time are both zero, so Update does nothing.
        if (flightTimer >= flightTime)
        {
            return;
        }
        flightTimer += Time.deltaTime;
        // The fraction is clamped at 1 so the last step stops on the target: with a time of 2, one
        // second in gives the midpoint.
        transform.position = Vector3.Lerp(startPosition, targetPosition, Mathf.Clamp01(flightTimer / flightTime));
    }
}
