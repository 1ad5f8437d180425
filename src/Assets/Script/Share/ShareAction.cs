/*
 * Plays a sound effect for each player action through a lazily created shared instance; a string
 * param names the effect, otherwise the action's own name is played.
 */
using UnityEngine;

namespace Share
{
	/// <summary>
	/// プレイヤーの操作の種類
	/// </summary>
	public enum ACTION
	{
		TAP,
		SELECT,
		OK,
		CANCEL,
		CLOSE,
		BACK,
		BACK_TOWN,
		LONG_PRESS,
		BUY,
		SUCCESS,
		START,
		REMOVE,
		SE,
		OTHER,
	}
}

/// <summary>
/// プレイヤーの操作に応じた効果音を鳴らす
/// </summary>
public class ShareAction
{
	private static ShareAction instance;

	public static ShareAction Instance
	{
		get
		{
			if (instance == null) {
				instance = new ShareAction();
			}
			return instance;
		}
	}

	/// <summary>
	/// 操作の効果音を鳴らす。名前が渡されたときはその名前の効果音。
	/// </summary>
	public void GameAction(Share.ACTION action, object param = null)
	{
		if (SoundPlayer.Instance == null) {
			return;
		}
		string name = param as string;
		// A param that is not a string becomes null here, so for example ACTION.TAP plays "TAP".
		SoundPlayer.Instance.PlaySE(name ?? action.ToString());
	}
}
