/// <summary>
/// 対戦のプレイヤー (UnitBase.PlayerNumber の値)
/// </summary>
public enum Player
{
	One = 0,		// 自軍
	Two = 1,		// 敵軍
}
