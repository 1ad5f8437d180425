using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 送信する指令の種類
/// </summary>
public enum SENDORDER_TYPE
{
	PARTY_CHANGE,	// 出撃部隊変更
	USE_TACTICS,	// 戦術使用
}

/// <summary>
/// 指令ウィンドウの流れる向き
/// </summary>
public enum DIRECTION
{
	LEFT_TO_RIGHT,
}

/// <summary>
/// 指令の内容(戦術番号と強さ)
/// </summary>
public class OrderInfo
{
	public int Index;
	public float Pow;
}

/// <summary>
/// 指令送信ウィンドウ
/// 指令を送ったら表示する
/// </summary>
public class SendOrderWindow : SingletonMonoBehaviour<SendOrderWindow>
{
	public void SendOrder(SENDORDER_TYPE type, DIRECTION direction = DIRECTION.LEFT_TO_RIGHT, List<OrderInfo> orders = null)
	{
		gameObject.SetActive(true);
	}
}
