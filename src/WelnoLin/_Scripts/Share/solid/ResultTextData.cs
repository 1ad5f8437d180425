/*
 * Turns a PvP defense or attack result into the Japanese label shown in the battle history; the
 * enum's type picks the overload.
 */
using Share;

/// <summary>
/// PVP結果の表示文言
/// </summary>
public static class ResultTextData
{
	/// <summary>
	/// 防衛結果の履歴表示文言
	/// </summary>
	public static string GetPvpResultHistoryText(PVP_DEFENSE_RESULT result)
	{
		switch (result)
		{
		case PVP_DEFENSE_RESULT.IMPREGNABLE:
			return "難攻不落";
		case PVP_DEFENSE_RESULT.DEFENDER:
			return "防衛成功";
		case PVP_DEFENSE_RESULT.BARELY:
			return "辛くも防衛";
		case PVP_DEFENSE_RESULT.ONE_STEP:
			return "あと一歩";
		case PVP_DEFENSE_RESULT.SOME_MORE:
			return "もう少し";
		case PVP_DEFENSE_RESULT.BAD_BETTER:
			return "完敗";
		}
		// A value with no case here, such as an int cast to the enum, gives an empty label instead
		// of an error.
		return string.Empty;
	}

	/// <summary>
	/// 攻撃結果の履歴表示文言
	/// </summary>
	public static string GetPvpResultHistoryText(PVP_ATTACK_RESULT result)
	{
		switch (result)
		{
		case PVP_ATTACK_RESULT.SOLID_VICTORY:
			return "完勝";
		case PVP_ATTACK_RESULT.RUNAWAY_VICTORY:
			return "圧勝";
		case PVP_ATTACK_RESULT.WINNING:
			return "勝利";
		case PVP_ATTACK_RESULT.LOSING:
			return "敗北";
		case PVP_ATTACK_RESULT.BEATING:
			return "大敗";
		case PVP_ATTACK_RESULT.DRUBBING:
			return "惨敗";
		}
		return string.Empty;
	}
}
