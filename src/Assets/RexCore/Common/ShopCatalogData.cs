/*
 * Keeps shop product tables in a ScriptableObject loaded from an asset bundle and turns them into
 * the ShopItemData and ShopStoreFrameData arrays the shop uses. Each getter loads the asset again
 * and maps its rows. When the asset is missing or the mapped array is empty, it falls back to
 * ShareDummyData's sample lists.
 */
using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// internalフォルダではなかったのておいている
/// </summary>
public class ShopCatalogData : ScriptableObject
{
    public ShopJewelParam[] ShopJewelInfos;

    public ShopItemParam[] ShopPopulationInfos;

    public ShopItemParam[] ShopVsMedalInfos;

    public ShopItemParam[] ShopExpansionStoreInfos;

    /// <summary>
    /// Concatenating the type gives "GameData/ShopCatalogDataAsset", because the class has no
    /// namespace.
    /// </summary>
    public static string NAME_DATA_ASSET = "GameData/" + typeof(ShopCatalogData) + "Asset";

    public static ShopCatalogData LoadAsset()
    {
        return (RexAssetBundle.Load(NAME_DATA_ASSET)) as ShopCatalogData;
    }

    [Serializable]
    public class ShopJewelParam
    {
        public int ProductId;
        public string ProductName;
        public int Jewel;
        public int FreeJewel;
        public int Price;
    }

    [Serializable]
    public class ShopItemParam
    {
        public int ProductId;
        public string ProductName;
        public int Value;
        public int Price;
    }

	// get中 ほかのクラスに配列突っ込んでつくるのもあり
    public static Share.ShopItemData[] GetDummyShopJewelInfos()
    {
		var result = new Share.ShopItemData[0];
        var paramClass = LoadAsset();
        if (paramClass != null)
		{
			// ProductName serves as a format string: {0} gets Jewel and {1} gets FreeJewel, both
			// with thousand separators, so 1200 becomes "1,200". The quantity passed on is paid
			// plus free jewels.
			result = paramClass.ShopJewelInfos.Select(a => {
				var productName = string.Format(a.ProductName, a.Jewel.ToString("#,###0"), a.FreeJewel.ToString("#,###0"));
				return new Share.ShopItemData(a.ProductId.ToString(), productName, a.Jewel+a.FreeJewel, a.Price);
			}).ToArray();
		}
        if (result != null && result.Length > 0) {
			return result;
		}

		// 用意したものが失敗したら、サンプルデータを返しておく
		var dummyResult = ShareDummyData.GetDummyShopJewelInfos();

		return dummyResult;
    }
	
	public static Share.ShopItemData[] GetDummyShopPopulationInfos()
	{
		var result = new Share.ShopItemData[0];
        var paramClass = LoadAsset();
        if (paramClass != null) {
			// Population rows map one-to-one, with Value as the quantity and the name left
			// unformatted. The VS medal getter below does the same with its own table.
			result = paramClass.ShopPopulationInfos.Select(a => {
				return new Share.ShopItemData(a.ProductId.ToString(), a.ProductName, a.Value, a.Price);
			}).ToArray();
		}
		// なにをもってNGとするのか迷う所
        if (result != null && result.Length > 0) {
			return result;
		}

		// 用意したものが失敗したら、サンプルデータを返しておく
		var dummyResult = ShareDummyData.GetDummyShopPopulationInfos();

		return dummyResult;
	}

	public static Share.ShopItemData[] GetDummyShopVsMedalInfos()
	{
		var result = new Share.ShopItemData[0];
        var paramClass = LoadAsset();
        if (paramClass != null) {
			result = paramClass.ShopVsMedalInfos.Select(a => {
				return new Share.ShopItemData(a.ProductId.ToString(), a.ProductName, a.Value, a.Price);
			}).ToArray();
		}
		// なにをもってNGとするのか迷う所
        if (result != null && result.Length > 0) {
			return result;
		}

		// 用意したものが失敗したら、サンプルデータを返しておく
		var dummyResult = ShareDummyData.GetDummyShopVsMedalInfos();

		return dummyResult;
	}

	public static Share.ShopStoreFrameData[] GetDummyShopExpansionStoreInfos()
	{
		var result = new Share.ShopStoreFrameData[0];
        var paramClass = LoadAsset();
        if (paramClass != null) {
			result = paramClass.ShopExpansionStoreInfos.Select(a => {
				// The frame type comes from words in the product name, checked in order. A name
				// containing "アイテム" is ITEM even if it also contains "ガーディアン". A name with only
				// "ガーディアン" is GUARDIAN. Any other name stays TROOPS.
				var type = Share.ShopStoreFrameData.FRAME_TYPE.TROOPS;
				if (a.ProductName.IndexOf("アイテム") != -1) {
					type =  Share.ShopStoreFrameData.FRAME_TYPE.ITEM;
				} else if (a.ProductName.IndexOf("ガーディアン") != -1) {
					type =  Share.ShopStoreFrameData.FRAME_TYPE.GUARDIAN;
				}
				return new Share.ShopStoreFrameData(a.ProductId.ToString(), a.ProductName, type, a.Value, a.Price);
			}).ToArray();
		}
		// なにをもってNGとするのか迷う所
        if (result != null && result.Length > 0) {
			return result;
		}

		// 用意したものが失敗したら、サンプルデータを返しておく
		var dummyResult = ShareDummyData.GetDummyShopExpansionStoreInfos();

		return dummyResult;
	}

}
