/*
 * Moves the deploy boundary along z. ChangeForbiddenPosition computes a target from the foremost
 * live enemy, and Update slides the boundary toward it at MoveSpeed. InitForbidden must run,
 * directly or through ChangeForbiddenPosition, before Update does anything.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 出撃禁止区間.
/// 出撃口から先頭の敵の手前(SwipeBattle.ForbiddenRange)までが投下可能で、この境界より先には自軍を投下できない.
/// 自軍は +z 側にいて、敵は -z 側から来る.
/// </summary>
public class Forbidden : MonoBehaviour
{
	public Transform m_sortieTgtObj = null;		// 出撃口(禁止区間の初期位置)
	public float MoveSpeed = 20f;				// 境界の移動速度

	private SwipeBattle _battle;
	private Vector3 _targetPos;

	// 初期化.
	public void InitForbidden()
	{
		_battle = GameObject.Find("SwipeBattle").GetComponent<SwipeBattle>();
		if (m_sortieTgtObj == null)
		{
			m_sortieTgtObj = transform;
		}
		_targetPos = transform.position;
	}

	/// <summary>
	/// 境界を先頭の敵の手前に合わせる.
	/// </summary>
	/// <param name="basePos">境界がこれより手前に来ない位置(出撃口で戻す、今の位置で進めるだけ)</param>
	/// <param name="ignoreUnit">倒されたユニット(まだリストに残っていても除く)</param>
	/// <param name="isImmediate">すぐに移動するか</param>
	public void ChangeForbiddenPosition(Vector3 basePos, UnitBase ignoreUnit, bool isImmediate)
	{
		if (_battle == null)
		{
			InitForbidden();
		}

		float z = basePos.z;
		List<UnitBase> enemyList = _battle.GetUnitList(
			unit => unit != ignoreUnit && unit.IsAliveEnemy(SwipeBattle.PLAYER_TEAM) && !unit.isEditorOnly);
		UnitBase nearUnit = null;
		foreach (UnitBase unit in enemyList)
		{
			// The foremost enemy is the one with the largest z, the one closest to the player
			// side.
			if (nearUnit == null || nearUnit.baseTransform.position.z < unit.baseTransform.position.z)
			{
				nearUnit = unit;
			}
		}
		if (nearUnit != null)
		{
			// Example: basePos.z 50, foremost enemy at 20 and ForbiddenRange 10 give 30. With no
			// enemies, the boundary is basePos.z.
			z = Mathf.Min(z, nearUnit.baseTransform.position.z + _battle.ForbiddenRange);
		}

		_targetPos = transform.position;
		_targetPos.z = z;
		if (isImmediate)
		{
			transform.position = _targetPos;
		}
	}

	// 更新(境界を目標位置まで動かす).
	void Update()
	{
		if (_battle == null)
			return;

		Vector3 pos = transform.position;
		if (pos.z != _targetPos.z)
		{
			// At the default 20 units per second and 60 fps, the boundary moves about 0.33 per
			// frame and stops exactly on the target.
			pos.z = Mathf.MoveTowards(pos.z, _targetPos.z, MoveSpeed * Time.deltaTime);
			transform.position = pos;
		}
	}
}
