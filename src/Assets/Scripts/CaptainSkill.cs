/// <summary>
/// 隊長スキルの発動状態.
/// </summary>
public class CaptainSkill
{
	public bool bGuardPlayer = false;	// 守りのスキル発動中(自軍はダメージを受けない)
	public bool bGuardEnemy = false;	// 守りのスキル発動中(敵軍はダメージを受けない)
}
