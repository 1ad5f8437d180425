/*
 * Holds callbacks until the party data request finishes. StockWaitEnd queues them before that
 * point and runs them at once after it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 戦闘終了時に送るプレイヤー側の情報(部隊編成)
/// 準備が終わるまで待ってから終了通信を行う
/// </summary>
public class BattleEndPlayerSetParameter
{
	private bool isSetupEnd = false;
	private List<Action> waitEndCallbacks = new List<Action>();

	/// <summary>
	/// 終了時の部隊編成を集める
	/// </summary>
	public void SetupBattleEndAsync()
	{
		ShareTroopsDB.inst.GetPartiesAsync(result =>
		{
			isSetupEnd = true;
			foreach (Action callback in waitEndCallbacks)
			{
				callback();
			}
			// The list is cleared after running, so each queued callback runs only once.
			waitEndCallbacks.Clear();
		});
	}

	/// <summary>
	/// 準備が終わったら呼ばれるコールバックを預ける
	/// </summary>
	public void StockWaitEnd(Action callback)
	{
		if (isSetupEnd)
		{
			callback();
		}
		else
		{
			waitEndCallbacks.Add(callback);
		}
	}
}
