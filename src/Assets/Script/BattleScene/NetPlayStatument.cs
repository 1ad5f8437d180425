namespace Share
{
	/// <summary>
	/// 戦闘中に出す戦略指令のコード
	/// </summary>
	public enum STRATEGY_DEPLOY_CODE
	{
		PARTY_CHANGE,	// 出撃部隊変更
	}
}

/// <summary>
/// 対戦中のプレイ記録 (戦略指令の要求を受ける)
/// </summary>
public class NetPlayStatument
{
	private static NetPlayStatument sInstance;

	public static NetPlayStatument I
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new NetPlayStatument();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// 戦略指令の変更を要求する
	/// </summary>
	public void ReqOrdrSkillChange(Share.STRATEGY_DEPLOY_CODE code)
	{
	}
}
