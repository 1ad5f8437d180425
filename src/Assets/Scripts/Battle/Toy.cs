/// <summary>
/// 玩具襲来イベントの玩具.
/// </summary>
public class Toy
{
	public bool IsInvade = false;	// 襲来中(玩具を攻撃しても攻撃回数は減らない)
}
