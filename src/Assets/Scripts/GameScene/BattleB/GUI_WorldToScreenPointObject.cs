/*
 * Base class that places a UI object at the screen position of fromPosition on each LateUpdate,
 * scaled by a shared coefficient.
 */
using UnityEngine;

/// <summary>
/// 3D空間上の位置(fromPosition)に追従して表示するUIの基底クラス
/// </summary>
public class GUI_WorldToScreenPointObject : MonoBehaviour
{
	/// <summary>
	/// 追従する3D空間上の位置
	/// </summary>
	public Vector3 fromPosition;

	protected virtual void LateUpdate()
	{
		GUI_BattleB_Properties props = SingletonMonoBehaviour<GUI_BattleB_Properties>.Instance;
		if(props == null || Camera.main == null) {
			return;
		}
		Vector3 temp = Camera.main.WorldToScreenPoint(fromPosition);
		// Only x and y are scaled; z keeps its screen-space depth.
		temp.x *= props.coefficient;
		temp.y *= props.coefficient;
		transform.localPosition = temp;
	}

	/// <summary>
	/// 今の追従位置に表示位置を合わせる
	/// </summary>
	public void UpdatePosition()
	{
		// Places the object at once instead of waiting for the next frame.
		LateUpdate();
	}
}
