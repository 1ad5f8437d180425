using UnityEngine;

/// <summary>
/// 玩具襲来イベント管理.
/// 登場中の玩具(PlayingToy)を持つ.
/// </summary>
public class ToyEventManager : MonoBehaviour
{
	public Toy PlayingToy = null;	// 登場中の玩具
}
