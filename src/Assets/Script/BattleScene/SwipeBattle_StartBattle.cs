using UnityEngine;
using Share;

/// <summary>
/// スワイプバトル用クラス
/// バトル開始処理
/// </summary>
public partial class SwipeBattle : MonoBehaviour
{
	public void OnCompleteBattleStart()
	{
	}

	public void OnCompleteNextBattle()
	{
	}

	public void OnCompleteBossBattle()
	{
	}

	public void OnCompleteFinalBattle()
	{
	}
}
