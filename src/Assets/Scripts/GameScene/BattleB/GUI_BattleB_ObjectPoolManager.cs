/*
 * Hands out pooled child instances. An inactive child counts as free, and a new prefab child is
 * added only when no child is free.
 */
using UnityEngine;

/// <summary>
/// プレハブのインスタンスを子に置いて使い回す（非アクティブになった子が空き）
/// </summary>
public class GUI_BattleB_ObjectPoolManager : MonoBehaviour
{
	[SerializeField] private GameObject _prefab;

	/// <summary>
	/// 空いているインスタンスを返す（なければ作る）
	/// </summary>
	public GameObject GetInstance(bool active = true)
	{
		GameObject instance = null;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
			{
				instance = child.gameObject;
				break;
			}
		}
		if (instance == null)
		{
			instance = NGUITools.AddChild(gameObject, _prefab);
		}
		// With active false the child stays inactive, so a later call can hand out the same child
		// until it is activated.
		instance.SetActive(active);
		return instance;
	}
}
