/*
 * Holds the player's state as serializable property groups on a MonoBehaviour: basic profile,
 * barracks troops and parties, defense guardians, plant and item stores, plus default settings.
 * Nested Mini classes reduce runtime TroopsData and GuardianData to small records through static
 * Convert and ConvertArray helpers. The read-only properties at the end reach into
 * BarracksProperties and DefenseProperties, so those groups must be assigned before they are read.
 * Start and Update do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Share;

public class PlayerData : MonoBehaviour
{
	//コンバートされたユーザーデータプロパティ
	public DefaultSettingProperties DefaultSetting;
    public bool IsSavedData;
    public PlayerBasicProperties PlayerProperties;
	public PlayerBarracksProperties BarracksProperties;
	public PlayerDefenseProperties DefenseProperties;
	public PlayerPlantProperties PlantProperties;
	public PlayerItemStoreProperties ItemStoreProperties;

	/// デフォルト設定
	[System.Serializable]
	public class DefaultSettingProperties
	{
		public PlayerBasicProperties PlayerBasic;
		public int TotalExpIntValue;
		public int PopulationIntValue = 1000000;
	}

	//プレイヤー基本情報
	[System.Serializable]
	public class PlayerBasicProperties
	{
		public int Uid;
		public string PlayerName;
		public string Comment;
		public AREA LivingArea;
		public AREA HomeTownArea;
		public long FameExp;
		public long Population;
		/// <summary>
		/// Range only limits editing in the Inspector; code can still assign values outside 1 to
		/// 99.
		/// </summary>
		[Range(1, 99)]
		public int KingdomRank = 1;
		public int Gold;
		public int VsMedalNum;
		public int NonFreeJewel;
		public int FreeJewel;
        public int FriendPoint;
		[Range(1, 900)]
		public int MaxTroopsNum = 40;
		[Range(1, 900)]
		public int MaxItemyStoreNum = 30;
		[Range(1, 900)]
		public int MaxGuardianNum = 3;
		public int Year = -1;
		public int Month = -1;
		public bool IsRegistedBirth;
		public int PurchasedAmount;

		/// 表示用プロパティ.
		public static PlayerBasicProperties DefaultPlayerProp
		{
			// Builds a new instance on every read from CommonData values; fields not listed, such
			// as Gold and the jewel counts, keep their field defaults.
			get
			{
				var prop = new PlayerBasicProperties()
				{
					PlayerName = CommonData.UserName,			//プレイヤー名
					Comment = string.Empty,									//挨拶コメント
					KingdomRank = 1,										//騎士団ランク
					MaxTroopsNum = CommonData.MaxTroopsNum,       //所持キャラ最大数
					MaxItemyStoreNum = CommonData.MaxItemyStoreNum,
					MaxGuardianNum = CommonData.MaxGuardianNum,   //所持ガーディアン最大数
					Year = -1,												//生まれた年
					Month = -1,												//生まれた月
				};
				
				return prop;
			}
		}
	}
	
	//基地の共通要素
	[System.Serializable]
	public class FactoryBasicProperties
	{
		[Range(1, 3)]
		public int Level = 1;
		public long CompleteTime;
	}
	
	/// Troops保存データ（最小化）
	[System.Serializable]
	public class TroopsDataMini
	{
		public int Uid;
		public bool IsLock;
		public int TroopsNo;
		public int Level;
		public int Exp;
		public int LimitExceedCount;
		public int SpecialAttackLevel;
		public int WeaponNo;
		public string AvailabilityTime;

		/// <summary>
		/// A null input gives null. TroopsNo falls back to 0 when TroopsParam is null, and WeaponNo
		/// stays 0 unless a weapon param exists with an id above 0.
		/// </summary>
		public static TroopsDataMini Convert(TroopsData trpData)
		{
			if (trpData == null)
			{
				return null;
			}

			var param = trpData.TroopsParam;
			var nWeapon = 0;
			var wepo = trpData.TownWeaponParam;
			if (wepo != null && wepo.id > 0)
			{
				nWeapon = wepo.id;
			}

			return new TroopsDataMini()
			{
				Uid = trpData.Uid,
				IsLock = trpData.IsLocked,
				TroopsNo = param != null ? param.No : 0,
				Level = trpData.Level,
				Exp = trpData.Exp,
				LimitExceedCount = trpData.LimitExceedCount,
				SpecialAttackLevel = trpData.SkillLevel,
				WeaponNo = nWeapon,
				AvailabilityTime = trpData.AcquisitionDate.ToString(),
			};
		}
		
		public static TroopsDataMini[] ConvertArray(TroopsData[] trpDatas)
		{
			// Null or empty input returns null, not an empty array, and null elements stay null in
			// the result.
			if (trpDatas != null && trpDatas.Length > 0)
			{
				var temp = Enumerable.Range(0, trpDatas.Length)
					.Select(n => Convert(trpDatas[n])).ToArray();
				return temp;
			}
			
			return null;
		}
	}
	
	/// Guardian保存データ（最小化）
	[System.Serializable]
	public class GuardianDataMini
	{
		[System.Serializable]
		public class AdditionalParameter
		{
			public int Hp;
			public int Attack;
			public int Speed;
		}

		public int Uid;

		public bool IsLock;

		public int GuardianNo;

		public AdditionalParameter AdditionalParam;

		public int[] SkillNos;

		public string AvailabilityTime;

		public GuardianDataMini()
		{
			AdditionalParam = new AdditionalParameter();
			// Four slots, matching the four skill numbers that Convert reads through
			// GetSkillNo(0..3).
			SkillNos = new int[4];
		}

		public static GuardianDataMini Convert(GuardianData grdData)
		{
			if (grdData == null)
			{
				return null;
			}

			var gNo = grdData.GuardianNo;
			var addParam = grdData.ParamInfo;
			var adPara = new AdditionalParameter();
			// Copies the Adjustment values into a new AdditionalParameter; ParamInfo must be
			// non-null here.
			adPara.Hp = addParam.Adjustment.Hp;
			adPara.Attack = addParam.Adjustment.Atk;
			adPara.Speed = addParam.Adjustment.Def;

			// Uid comes from UniqNo, and AvailabilityTime is DateReturned converted with ToString.
			return new GuardianDataMini()
			{
				Uid = grdData.UniqNo,
				IsLock = grdData.IsLocked,
				GuardianNo = gNo,
				AdditionalParam = adPara,
				SkillNos = (Enumerable.Range(0, 4).Select(n => addParam.GetSkillNo(n))).ToArray(),
				AvailabilityTime = grdData.DateReturned.ToString(),
			};
		}

		/// <summary>
		/// Same rule as TroopsDataMini.ConvertArray: null or empty input gives null.
		/// </summary>
		public static GuardianDataMini[] ConvertArray(GuardianData[] grdDatas)
		{
			if (grdDatas != null && grdDatas.Length > 0)
			{
				var temp = Enumerable.Range(0, grdDatas.Length)
					.Select(n => Convert(grdDatas[n])).ToArray();
				return temp;
			}

			return null;
		}
	}
	
	//兵舎プロパティ
	[System.Serializable]
	public class PlayerBarracksProperties
	{
		public FactoryBasicProperties FactoryBasic;
		public TroopsDataMini[] TroopsDataSet;
		public TroopsPartyInformation[] TroopsPartyInfos;
		/// <summary>
		/// Index into TroopsPartyInfos, exposed through CurPartyIndex.
		/// </summary>
		public int MainPartyIndex;
	}
	
	//防衛設備プロパティ
	[System.Serializable]
	public class PlayerDefenseProperties
	{
		public FactoryBasicProperties FactoryBasic;
		public GuardianDataMini[] GuardianDataSet;
		public DefenseInformation[] DefenseInfos;
	}
	
	//発電所プロパティ
	[System.Serializable]
	public class PlayerPlantProperties
	{
		public FactoryBasicProperties FactoryBasic;
	}

	[System.Serializable]
	public class ItemSroreDataMini
	{
		public int No;
		public int Num;
	}

	[System.Serializable]
	public class CrystalSroreDataMini
	{
		public int No;
		public int Level;
	}
	
	[System.Serializable]
	public class PlayerItemStoreProperties
	{
		public List<ItemSroreDataMini> WeaponStoreList;
		public List<ItemSroreDataMini> WeaponMaterialStoreList;
		public List<ItemSroreDataMini> EvolutionMaterialStoreList;
		public List<CrystalSroreDataMini> CrystalStoreList;
		public DevelopCrystalSettingsProperties DevelopCrystalSettings;
		
		[System.Serializable]
		public class DevelopCrystalSettingsProperties
		{
			public List<int> Nos;
			public List<int> Levels;
		}
		
		/// <summary>
		/// Returns the stored list itself, so changes to it change the store. Any other item type
		/// gets a new empty list, and a matching type whose field is null returns null.
		/// </summary>
		public List<ItemSroreDataMini> GetItemStoreByItemType(ITEM_TYPE iType)
		{
			var dataList = new List<ItemSroreDataMini>();
			
			switch (iType)
			{
				case ITEM_TYPE.WEAPON:			dataList = WeaponStoreList;					break;
                case ITEM_TYPE.WEAPON_MATERIAL: dataList = WeaponMaterialStoreList;			break;
				case ITEM_TYPE.EVOLUTION_MATERIAL:	dataList = EvolutionMaterialStoreList;break;
				default:						dataList = new List<ItemSroreDataMini>();	break;
			}
			
			
			return dataList;
		}
	}
	
	/// <summary>
	/// These accessors read BarracksProperties and DefenseProperties directly and throw if that
	/// group is null.
	/// </summary>
	public TroopsDataMini[] TrpDataMiniSets { get { return BarracksProperties.TroopsDataSet; } }
	public TroopsPartyInformation[] TrpPartys { get { return BarracksProperties.TroopsPartyInfos; } }
	public int CurPartyIndex { get { return BarracksProperties.MainPartyIndex; } }
	public GuardianDataMini[] GrdDataMiniSets { get { return DefenseProperties.GuardianDataSet; } }
	/// <summary>
	/// Treats the first entry of DefenseInfos as current; a null DefenseProperties or an empty
	/// array gives null.
	/// </summary>
	public DefenseInformation CurDefenseInfo
	{
		get
		{
			var defInfos = DefenseProperties != null ? DefenseProperties.DefenseInfos : null;
			if (defInfos != null && defInfos.Length > 0)
			{
				return defInfos[0];
			}
			return null;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
