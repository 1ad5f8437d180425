//! CESAランクで購入できる価格とその評価
public class ShopPrice
{
	public int price;
	public int rating;

	/// <summary>
	/// Both fields stay public, so callers may change them after construction.
	/// </summary>
	public ShopPrice( int price, int rating )
	{
		this.price = price;
		this.rating = rating;
	}
}
