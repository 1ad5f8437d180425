namespace Share
{
	/// <summary>
	/// ショップで買える保有枠
	/// </summary>
	public class ShopStoreFrameData : ShopItemData
	{
		/// <summary>
		/// 保有枠の種類
		/// </summary>
		public FRAME_TYPE m_frameType;

		/// <summary>
		/// この種類の保有枠の上限
		/// </summary>
		public int limit { get { return CommonData.GetLimitStoreFrameNum(m_frameType); } }

		public ShopStoreFrameData(string id, string name, FRAME_TYPE type, int value, int price) : base(id, name, value, price)
		{
			m_frameType = type;
		}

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
