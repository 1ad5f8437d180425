namespace RS
{
using System;
using System.Collections.Generic;

/* -------------------------------------------------
 * getProductList / purchase Models
 */
public class ProductList : JSONSupport{
	public ProductList( Dictionary<string, object> json ){
		// Stores the given dictionary itself, not a copy, so later changes to it show through
		// every getter.
		m_dict = json;
	}
	//productListCnt [Int]
	public int productListCnt{ get{ return getInt("productListCnt"); } }
	//chargeMoneyTotal [Int]
	public int chargeMoneyTotal{ get{ return getInt("chargeMoneyTotal"); } }
	//productList [Obj/Product_List]{  productListCnt
	public ProductListItem productList( int i ){
		// i is meant to run from 0 to productListCnt - 1. Each call builds a new wrapper around
		// that list entry.
		return new ProductListItem(getListItem("productList",i));
	}
	//birthYear [Int]
	public int birthYear{ get{ return getInt("birthYear"); } }
	//birthMonth [Int]
	public int birthMonth{ get{ return getInt("birthMonth"); } }
	//maxRating [Int]
	public int maxRating{ get{ return getInt("maxRating"); } }
	//evaluationOfDay [Int]
	public int evaluationOfDay{ get{ return getInt("evaluationOfDay"); } }
	//evaluationNum [Int]
	public int evaluationNum{ get{ return getInt("evaluationNum"); } }
	//cesaLimitListCnt [Int]
	public int cesaLimitListCnt{ get{ return getInt("cesaLimitListCnt"); } }
	//cesaLimitList [Obj/Cesa_Limit_List]
	public CesaLimitListItem cesaLimitList( int i ){
		// i is meant to run from 0 to cesaLimitListCnt - 1. Each call builds a new wrapper around
		// that list entry.
		return new CesaLimitListItem(getListItem("cesaLimitList",i));
	}
} // class ProductList

/* -------------------------------------------------
 * Product_List { }
 */
public class ProductListItem : JSONSupport {
	/// <summary>
	/// productId and StringProductId read the same key, one as an int and one as a string.
	/// </summary>
	public ProductListItem( Dictionary<string, object> json ){
		m_dict = json;
	}

	//productId [Int]
	public int productId{ get{ return getInt("productId"); } }
	//productId [StringInt]
	public string StringProductId{ get{ return getString("productId"); } }
	//title [String] *
	public string title{ get{ return getString("title"); } }
	//description [String] *
	public string description{ get{ return getString("description"); } }
	//jewel [Int]
	public int jewel{ get{ return getInt("jewel"); } }
	//jewelFree [Int]
	public int jewelFree{ get{ return getInt("jewelFree"); } }
	//boxType [Int] *
	public int boxType{ get{ return getInt("boxType"); } }
	//value [Int] *
	public int value{ get{ return getInt("value"); } }
	//iconNo [Int] *
	public int iconNo{ get{ return getInt("iconNo"); } }
	//expireDate [Long]
	public long expireDate{ get{ return getLong("expireDate"); } }
	//isRecommend[Int] *
	public int isRecommend{ get{ return getInt("isRecommend"); } }
}

/* -------------------------------------------------
 * Cesa_Limit_List { }
 */
public class CesaLimitListItem : JSONSupport {
	public CesaLimitListItem( Dictionary<string, object> json ){
		m_dict = json;
	}
	//age [Int]
	public int age{ get{ return getInt("age"); } }
	//limit [Int]
	public int limit{ get{ return getInt("limit"); } }
}

/* -------------------------------------------------
 * getRatingInfo{ }
 */
public class RatingInfo : JSONSupport{
	public RatingInfo( Dictionary<string, object> json ){
		m_dict = json;
	}
	//birthYear [Int]
	public int birthYear{ get{ return getInt("birthYear"); } }
	//birthMonth [Int]
	public int birthMonth{ get{ return getInt("birthMonth"); } }
	//chargeMoneyTotal [Int]
	public int chargeMoneyTotal{ get{ return getInt("chargeMoneyTotal"); } }
}
	
/* -------------------------------------------------
 * getChargeInfo { }
 */
public class ChargeInfo : JSONSupport{
	public ChargeInfo( Dictionary<string, object> json){
		m_dict = json;
	}
	//hasJewel [Long] *
	public int hasJewel{ get{ return getInt("hasJewel"); } }
	//hasPaidJewel [Long] *
	public int hasPaidJewel{ get{ return getInt("hasPaidJewel"); } }
	//hasFreeJewel [Long] *
	public int hasFreeJewel{ get{ return getInt("hasFreeJewel"); } }
}
	
/* -------------------------------------------------
 * request result { }
 */
public class BuyResult : JSONSupport{
	/// <summary>
	/// Each amount and its Total are separate keys read independently, and nothing here derives one
	/// from the other.
	/// </summary>
	public BuyResult( Dictionary<string, object> json ){
		m_dict = json;
	}
	//gold [Long]
	public long gold{ get{ return getLong("gold"); } }
	//goldTotal [Long]
	public long goldTotal{ get{ return getLong("goldTotal"); } }
	//population [Long] *
	public long population{ get{ return getLong("population"); } }
	//populationTotal [Long] *
	public long populationTotal{ get{ return getLong("populationTotal"); } }
	//vsMedal [Long]
	public long vsMedal{ get{ return getLong("vsMedal"); } }
	//vsMedalTotal [Long]
	public long vsMedalTotal{ get{ return getLong("vsMedalTotal"); } } 
	//boxType [Int]
	public int boxType{ get{ return getInt("boxType"); } }
	//cnt [Int] 購入数
	public int cnt{ get{ return getInt("cnt"); } }
	//shieldType [Int] *
	public int shieldType{ get{ return getInt("shieldType"); } }
	//shieldExpireTime [Long] *
	public long shieldExpireTime{ get{ return getLong("shieldExpireTime"); } }
	//jewel [Long] *
	public long jewel{ get{ return getLong("jewel"); } }
	//jewelTotal [Long] *
	public long jewelTotal{ get{ return getLong("jewelTotal"); } }
}
/* -------------------------------------------------
 * GetServerTime Models (result は届いた応答)
 */
public class ServerTime : JSONSupport{
	public ServerTime( Dictionary<string, object> json ){
		m_dict = json;
	}
	//result [Obj/ServerTime]
	public ServerTime result{ get{ return new ServerTime(RS.SelvaTec.WebAPI.ResponseData); } }
	//hash [Long]
	public long hash{ get{ return getLong("hash"); } }
	//current_date [Obj/ServerTime]
	public ServerTime current_date{ get{ return new ServerTime((Dictionary<string, object>)m_dict["current_date"]); } }
	//date [Long]
	public long date{ get{ return getLong("date"); } }
}
} // namespace
