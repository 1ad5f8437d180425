/*
 * Holds the weapon and material tables as a ScriptableObject, with static helpers that look up
 * entries in them. Each helper loads the asset again through LoadAsset. When that load returns
 * null, an empty array is used instead, so a lookup gives 0 or null rather than failing. The two
 * material kinds become Share.ItemMaterialParameterInformation through their own Convert
 * overrides. Weapon lookups treat a BaseWeaponNo of 0 as the weapon being its own base.
 */
using System.Linq;

using UnityEngine;

using Share;

// アイテムに関係するデータを定義するクラス

public class ItemData : ScriptableObject
{
	[System.Serializable]
	public class WeaponParam
	{
		public string 		WeaponName;			// 名称
		public int			WeaponNo;			// 武器番号(音楽マスターと照らし合わせる)
		public RARITY		Rarity;				// レアリティ
		public string 		InfomationText;		// 武器の説明文
		public WeaponEquipmentCondition	ConditionType = new WeaponEquipmentCondition(); // 五行に対する武器は装備条件
		public WeaponEquipmentCondition	ConditionUnit = new WeaponEquipmentCondition();	// 有利属性に対する武器は装備条件
		public WeaponEquipmentCondition	ConditionElement = new WeaponEquipmentCondition();	// 属性に対する武器は装備条件
		public AdvantageParameter AdvantageParam = new AdvantageParameter();	// 有利属性の詳細パラメータ
		/// <summary>
		/// This length of 6 is only the default for new entries; serialized data replaces the
		/// array.
		/// </summary>
		public int[]		MaterialNos = new int[6]; // 生成に必要な素材
		public int			BaseWeaponNo;		// 元武器の番号(進化前の武器)
		public int			BarrackLevel;		// いつ時点で武器を出現させるか
		
		public int			ProductGold;		// 生産時の武器
		public int			SellingPrice;		// 売却時の武器(素材の売却も同様
		
		public WEAPON_TYPE	WeaponType;			// 種別
		public int			RequireGoldEquip;	// 条件
		public int			RequireJewelUnEquip;	// 条件開放
		public string		ShortName;			// 短縮名(エディタで武器名と併記して使用する)

		public int baseWeaponNo {
			// A BaseWeaponNo of 0 means the weapon is its own base. WeaponNo 12 with BaseWeaponNo
			// 0 gives 12 and isBase is true; with BaseWeaponNo 5 it gives 5 and isBase is false.
			get { return BaseWeaponNo == 0 ? this.WeaponNo: BaseWeaponNo; }
		}
		
		public bool isBase {
			get { return (this.baseWeaponNo == this.WeaponNo) ? true : false; }
		}
		
		public bool hasProductId {
			// Only base weapons count, and a negative BarrackLevel excludes a base weapon as well.
			get { return (this.isBase && BarrackLevel >= 0) ? true:false; }
		}
	}

	[System.Serializable]
	public class AdvantageParameter
	{
		public WEAPON_ADVANTAGE_TYPE	Type1;		// 追加効果その１
		public int						Value1;		// パーセント値
		public WEAPON_ADVANTAGE_TYPE	Type2;		// 追加効果その２
		public int						Value2;		// パーセント値
	}

	[System.Serializable]
	public abstract class MaterialParam
	{
		public string			MaterialName;	// 名称
		public int				MaterialNo;		// 素材番号
		public RARITY			Rarity;			// レアリティ
		public int				SellingPrice;	// 売却価格
		public string			IconName;		// アイコン名
		
		public virtual string		tipsText {
			// The default text is the name followed by a line break and the selling price; both
			// subclasses override it with fixed text that names neither.
			get { return System.String.Format("{0}です。\n売値 {1}", this.MaterialName, this.SellingPrice); }
		}

		public abstract Share.ItemMaterialParameterInformation Convert();
	}

	[System.Serializable]
	public class EvolutionMaterialParam : MaterialParam
	{
		public ELEMENT_TYPE ElemetType;
		public EVOLUTION_MATERIAL_TYPE EvolutionType;
		public override string		tipsText {
			get { return "進化合成で使用する素材"; }
		}
		
		public override Share.ItemMaterialParameterInformation Convert()
		{
			// Passing EvolutionType here, but IconName in the weapon material version, selects a
			// different constructor overload for each.
			return new Share.ItemMaterialParameterInformation(MaterialNo, MaterialName, tipsText, Rarity, this.EvolutionType);
		}
	}

	[System.Serializable]
	public class WeaponMaterialParam : MaterialParam
	{
		public int				Divison;			// 素材ランク番号
		public override string		tipsText {
			get { return "武具生産で使用する素材"; }
		}
		
		public override Share.ItemMaterialParameterInformation Convert()
		{
			return new Share.ItemMaterialParameterInformation(MaterialNo, MaterialName, tipsText, Rarity, this.IconName);
		}
	}

	/***********************************************************************/
	
	public static string internalPath = "GameData/ItemDataAsset";
	/// <summary>
	/// Every static helper below calls this again instead of keeping the asset, so each call
	/// repeats the load.
	/// </summary>
	public static ItemData LoadAsset()
	{
		return RexAssetBundle.Load(internalPath, "GameData") as ItemData;
	}
	
	public EvolutionMaterialParam[]		equip_evolutionmaterials;
	public static Share.ItemMaterialParameterInformation[]	LoadEvolutionMaterialInfos()
	{
		ItemData asset = LoadAsset();
		EvolutionMaterialParam[] materials = asset != null ? asset.equip_evolutionmaterials : new EvolutionMaterialParam[]{};
		// The output keeps the table's order and length, one converted entry per material.
		return (
			from x in materials
			select x.Convert()	
		).ToArray();
	}
	
	public WeaponMaterialParam[]		weapon_materials;
	public static Share.ItemMaterialParameterInformation[]	LoadWeaponMaterialInfos()
	{
		ItemData asset = LoadAsset();
		WeaponMaterialParam[] materials = asset != null ? asset.weapon_materials : new WeaponMaterialParam[]{};
		return (
			from x in materials
			select x.Convert()	
		).ToArray();
	}
	
	// 進化素材の売却価格取得
	public static int GetGoldSellEvolutionMaterial( int evolution_material )
	{
		int evo_mate = evolution_material;
		ItemData asset = LoadAsset();
		EvolutionMaterialParam[] materials = asset != null ? asset.equip_evolutionmaterials : new EvolutionMaterialParam[]{};
		// FirstOrDefault gives 0 when no material has the number, so an unknown number sells for
		// 0. When a number appears twice, the earlier entry's price wins.
		int price = (
			from x in materials
			where x.MaterialNo == evo_mate
			select x.SellingPrice
		).FirstOrDefault();
		return price;
	}
	
	// 生産素材の売却価格取得
	public static int GetGoldSellWeaponMaterial( int weapon_material )
	{
		int wepo_mate = weapon_material;
		ItemData asset = LoadAsset();
		WeaponMaterialParam[] materials = asset != null ? asset.weapon_materials : new WeaponMaterialParam[]{};
		int price = (
			from x in materials
			where x.MaterialNo == wepo_mate
			select x.SellingPrice
		).FirstOrDefault();
		return price;
	}
	
	public WeaponParam[]		equip_params;
	public static WeaponParam[]	GetWeaponParams()
	{
		ItemData asset = LoadAsset();
		return asset != null ? asset.equip_params : new WeaponParam[]{};
	}
	
	public static WeaponParam SafeGetWeaponParam( int weapon_no )
	{
		// When the number is not found, the first weapon in the table is returned instead. The
		// result is null only when the table is empty or the asset failed to load.
		return GetWeaponParam(weapon_no) ?? GetWeaponParams().FirstOrDefault();
	}
	
	public static WeaponParam GetWeaponParam( int weapon_no )
	{
		int wepo_no = weapon_no;
		return (
			from x in GetWeaponParams()
			where x.WeaponNo == wepo_no
			select x
		).FirstOrDefault();
	}
	
	// 武器の売却金額
	public static int GetGoldSellWeapon( int i )
	{
		WeaponParam param = SafeGetWeaponParam(i);
		// Because of the fallback in SafeGetWeaponParam, an unknown weapon number returns the
		// first weapon's price rather than 0.
		return param != null ? param.SellingPrice : 0;
	}
}
