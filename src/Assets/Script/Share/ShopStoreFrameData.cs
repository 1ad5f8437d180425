namespace Share
{
	/// <summary>
	/// ショップで買える保有枠
	/// </summary>
	public class ShopStoreFrameData
	{
		/// <summary>
		/// 保有枠の種類
		/// </summary>
		public enum FRAME_TYPE
		{
			TROOPS,
			ITEM,
			GUARDIAN,
		}
	}
}
