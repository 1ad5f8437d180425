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
/// 送った指令を順に記録し, 表示する
/// </summary>
public class SendOrderWindow : SingletonMonoBehaviour<SendOrderWindow>
{
	/// <summary>
	/// 送った指令
	/// </summary>
	public class SentOrder
	{
		public SENDORDER_TYPE Type;
		public DIRECTION Direction;
		public List<OrderInfo> Orders;
	}

	private List<SentOrder> sentOrders = new List<SentOrder>();

	public List<SentOrder> SentOrders
	{
		get { return sentOrders; }
	}

	public void SendOrder(SENDORDER_TYPE type)
	{
		SendOrder(type, DIRECTION.LEFT_TO_RIGHT, new List<OrderInfo>());
	}

	public void SendOrder(SENDORDER_TYPE type, DIRECTION direction, List<OrderInfo> orders)
	{
		SentOrder order = new SentOrder();
		order.Type = type;
		order.Direction = direction;
		order.Orders = orders;
		sentOrders.Add(order);

		gameObject.SetActive(true);
	}
}
