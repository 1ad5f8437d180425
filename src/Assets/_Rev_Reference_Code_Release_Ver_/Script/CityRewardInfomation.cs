using UnityEngine;
using System.Collections.Generic;
using Share;

/// <summary>
/// 報酬情報
/// </summary>
public class CityRewardInfomation
{
	public Dictionary<int, int> mItems;		//報酬アイテム情報
	public int mPickingLevel;				//ピッキングレベル
	public Vector3 mParentPosition;			//親の座標

	public CityRewardInfomation()
	{
		mItems = new Dictionary<int, int>();
		mParentPosition = Vector3.zero;
	}

	/// <summary>
	/// 報酬アイテム数
	/// </summary>
	public int Count
	{
		get
		{
			// Number of distinct keys, not the sum of their values.
			return mItems.Count;
		}
	}
}
