//! 海外定額のCESAランク別制限額 (購入額 range 未満なら上限 limit)
public class cesaLimitList
{
	public int range;
	public int limit;

	public cesaLimitList( int range, int limit )
	{
		this.range = range;
		this.limit = limit;
	}
}
