/*
 * Spawns one child per prefab path and shows only the child at ActiveIndex, with Next stepping
 * through them. Failed loads keep a null slot, so indices still line up with the paths.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// プレハブをまとめて子に生成し、番号で一つだけ表示するグループ.
/// </summary>
public class CityCharGroup : CityCharBase
{
	private GameObject[] _children = new GameObject[0];
	private int _activeIndex = 0;

	/// <summary>
	/// 生成した子（読み込めなかったものは null）
	/// </summary>
	public GameObject[] activeChildren
	{
		get { return _children; }
	}

	/// <summary>
	/// 子の数
	/// </summary>
	public int ChildCount
	{
		get { return _children.Length; }
	}

	/// <summary>
	/// 表示している子の番号（範囲外ならどれも表示しない）
	/// </summary>
	public int ActiveIndex
	{
		get { return _activeIndex; }
		set
		{
			_activeIndex = value;
			for (int i = 0; i < _children.Length; i++)
			{
				// Out-of-range values hide every child; null slots are skipped.
				if (_children[i] != null) { _children[i].SetActive(i == _activeIndex); }
			}
		}
	}

	/// <summary>
	/// 読み込み済みのプレハブから子を作り直す
	/// </summary>
	public void GroupInit(string[] prefabPaths)
	{
		foreach (GameObject child in _children.Where(child => child != null))
		{
			Destroy(child);
		}
		_children = prefabPaths.Select(path => SpawnPrefabInstance(path, transform)).ToArray();
		// Reapplies the stored index to the new children, so a rebuild keeps the same selection.
		ActiveIndex = _activeIndex;
	}

	public override void ChildInit()
	{
		GroupInit(GetPrefabPaths());
	}

	/// <summary>
	/// 次の子を表示する
	/// </summary>
	/// <param name="isLoop">最後の次を最初に戻すか</param>
	public void Next(bool isLoop)
	{
		int next = ActiveIndex + 1;
		// Past the end: with 3 children at index 2, looping gives 0, otherwise it stays at 2.
		if (next >= ChildCount) { next = isLoop ? 0 : ChildCount - 1; }
		ActiveIndex = next;
	}
}
