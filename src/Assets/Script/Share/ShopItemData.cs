namespace Share
{
	/// <summary>
	/// ショップで買える商品
	/// </summary>
	public class ShopItemData
	{
		/// <summary>
		/// 商品ID
		/// </summary>
		public string goods_id_number;

		/// <summary>
		/// 表示する商品名（空なら量から作る）
		/// </summary>
		public string targetText;

		/// <summary>
		/// 得られる量（聖霊石の個数・人口の％・VSメダルの枚数・枠の数）
		/// </summary>
		public int addAmount;

		/// <summary>
		/// 値段（聖霊石は円、ほかは聖霊石の個数）
		/// </summary>
		public int price;

		public ShopItemData(string id, string name, int amount, int price)
		{
			this.goods_id_number = id;
			this.targetText = name;
			this.addAmount = amount;
			this.price = price;
		}
	}
}
