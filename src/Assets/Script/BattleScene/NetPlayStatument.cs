using System.Collections.Generic;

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
/// 対戦中のプレイ記録. 要求した戦略指令を順に残す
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

	private List<Share.STRATEGY_DEPLOY_CODE> requestedCodes = new List<Share.STRATEGY_DEPLOY_CODE>();

	public List<Share.STRATEGY_DEPLOY_CODE> RequestedCodes
	{
		get { return requestedCodes; }
	}

	/// <summary>
	/// 戦略指令の変更を要求する
	/// </summary>
	public void ReqOrdrSkillChange(Share.STRATEGY_DEPLOY_CODE code)
	{
		requestedCodes.Add(code);
	}
}
