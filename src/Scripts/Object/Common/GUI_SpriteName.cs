/*
 * Maps game values such as characters, guardians, elements, rarities, quests, items, buttons and
 * facilities to sprite-name strings for the GUI. One lazily created object is reached through
 * instance. The methods keep no per-object state: they read only the static guardian table, fixed
 * switch cases and, for guardians and weapon materials, lookups in the shared defense and item
 * databases. Most methods pick a fixed literal for each input case, while a few build a name by
 * joining a prefix with zero-padded numeric parts. Inputs with no case fall back to string.Empty,
 * "none" or a default sprite, depending on the method.
 */
using UnityEngine;

/// <summary>
/// GUI用スプライト名管理クラス
/// </summary>
public class GUI_SpriteName
{
	#region define

	/// <summary>
	/// Pairs a background sprite ID with the guardian type it belongs to;
	/// GetGuardianSlotImageByType searches these entries by type.
	/// </summary>
	private class GuardianSlotImageData
	{
		public string _id;//!< 背景のID
		public Share.GUARDIAN_TYPE type;//!< ガーディアンのタイプ
	}

	#endregion //define

	#region private field
	/// <summary>
	/// Backing field for instance; it stays null until the first read creates the object.
	/// </summary>
	private static GUI_SpriteName _instance;

	/// <summary>
	/// Private, so instance is the only way to obtain an object.
	/// </summary>
	private GUI_SpriteName()
	{
	}
	
	/// <summary>
	/// ガーディアン背景データテーブル
	/// </summary>
	private static GuardianSlotImageData[] _guardianSlotImageDatas = {
																	new GuardianSlotImageData(){_id="ico_01"},//ﾀﾞﾐｰ1
																	new GuardianSlotImageData(){_id="ico_02", type = Share.GUARDIAN_TYPE.WYBURN},//ﾜｲﾊﾞｰﾝ
																	new GuardianSlotImageData(){_id="ico_03", type = Share.GUARDIAN_TYPE.MINOTAUR},//魔牛
																	new GuardianSlotImageData(){_id="ico_04", type = Share.GUARDIAN_TYPE.OCTOPUS},//蛸
																	new GuardianSlotImageData(){_id="ico_05", type = Share.GUARDIAN_TYPE.GP},//GP
																	};
	#endregion // private field

	#region public methods
	
	/// <summary>
	/// Creates the shared object on the first read and returns that same object on every later
	/// read.
	/// </summary>
	public static GUI_SpriteName instance
	{
		get {
            if (_instance == null)
            {
                _instance = new GUI_SpriteName();
            }
            return _instance;
        }
	}

	/// <summary>
	/// 部隊スロットのスプライト名取得
	/// </summary>
	/// <param name="characterId"></param>
	/// <returns></returns>
	public string GetTroopsSlotImage( int characterId  )
	{
        // Pads the ID to at least four digits with leading zeros, so 42 gives "ico_0042"; an ID of
        // five or more digits is written in full, so 12345 gives "ico_12345".
        return "ico_" + string.Format("{0:0000}",characterId);
	}
    /// <summary>
    /// ガーディアンスロットのスプライト名を取得
    /// </summary>
    /// <param name="guardianId"></param>
    public string GetGuardianSlotImage(int guardianId)
    {
		ShareDefenseDB db = ShareDefenseDB.ins;
        
        // An ID of zero or below skips the database lookup and falls through to the dummy sprite.
        Share.GuardianInformation information = (guardianId > 0) ? db.GetGuardianInfoByNo(guardianId) : null;
        if (information != null)
        {
            // A record whose guardianNo is 0 is treated the same as a missing record.
            if (information.guardianNo != 0)
            {
                // Blessing keeps its default of 0, so the name gets "00" before the element
                // digits.
                string spriteName = GetGuardianSlotImage(information.guardianType, information.element);
                if (!string.IsNullOrEmpty(spriteName))
                {
                    return spriteName;
                }
            }
        }

        // Fallback for a non-positive ID, a missing or zero-numbered record, or a guardian type
        // with no table entry.
        return "Dummy_0001";
    }

    public string GetGuardianSlotImage(Share.GUARDIAN_TYPE type, Share.ELEMENT_TYPE element, int blessing=0)
    {
        // A type absent from the table yields null, and the method returns that null without
        // appending anything.
        string imageName = GetGuardianSlotImageByType(type);
        if (!string.IsNullOrEmpty(imageName))
        {
            //祝福値
            blessing = Mathf.Clamp(blessing, 0, 99);
            // Blessing is clamped to 0..99 first so it always fits two digits; 150 becomes "99"
            // and -3 becomes "00".
            imageName += string.Format("{0:D2}", blessing);

            //属性値
            int elem = 0;
            // Elements without a case, such as ALL or NONE, keep elem at 0 and so get the same
            // suffix as FIRE.
            switch (element)
            {
                case Share.ELEMENT_TYPE.FIRE:
                    elem = 0;
                    break;
                case Share.ELEMENT_TYPE.WATER:
                    elem = 1;
                    break;
                case Share.ELEMENT_TYPE.LEAF:
                    elem = 2;
                    break;
                case Share.ELEMENT_TYPE.BRIGHT:
                    elem = 3;
                    break;
                case Share.ELEMENT_TYPE.DARK:
                    elem = 4;
                    break;
            }

            // The element index times 100 is written as three digits, so FIRE gives "000" and DARK
            // gives "400"; for example WYBURN, WATER and blessing 5 give "ico_02" + "05" + "100" =
            // "ico_0205100".
            imageName += string.Format("{0:D3}", elem * 100);
        }

        return imageName;
    }

    /// <summary>
    /// ガーディアンの背景IDを種類から取得
    /// </summary>
    /// <param name="kind"></param>
    /// <returns></returns>
    private string GetGuardianSlotImageByType(Share.GUARDIAN_TYPE kind)
    {
        // Linear search that returns the first match. The first table entry sets no type, so it
        // holds the enum's default value and is what a lookup for that default value returns.
        for (int i = 0; i < _guardianSlotImageDatas.Length; i++)
        {
            if (_guardianSlotImageDatas[i].type == kind)
            {
                return _guardianSlotImageDatas[i]._id;
            }
        }
        // Null, not an empty string, signals that the type has no background entry.
        return null;
    }

	/// <summary>
	/// 範囲内チェック
	/// </summary>
	/// <param name="minNum"></param>
	/// <param name="maxNum"></param>
	/// <param name="num"></param>
	/// <returns></returns>
	private bool inRange(int minNum, int maxNum, int num)
	{
		// Both bounds are inclusive, so inRange(101, 150, 150) is true.
		if(minNum <= num && num <= maxNum)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 属性アイコン
	/// </summary>
	/// <param name="elementType"></param>
	/// <returns></returns>
	public string GetElementType(Share.ELEMENT_TYPE elementType)
	{
		// Element values without a case return string.Empty, while NONE returns the literal
		// "none".
		string spriteName = string.Empty;
		switch(elementType)
		{
		case Share.ELEMENT_TYPE.ALL:
			{
				spriteName = "TypeIcon_All_01";
			}
			break;

		case Share.ELEMENT_TYPE.NONE:
			{
				spriteName = "none";
			}
			break;
			
		case Share.ELEMENT_TYPE.FIRE:
			{
				spriteName = "TypeIcon_Fire_01";
			}
			break;
		case Share.ELEMENT_TYPE.WATER:
			{
				spriteName = "TypeIcon_Water_01";
			}
			break;
		case Share.ELEMENT_TYPE.LEAF:
			{
				spriteName = "TypeIcon_Forest_01";
			}
			break;
		case Share.ELEMENT_TYPE.BRIGHT:
			{
				spriteName = "TypeIcon_Light_01";
			}
			break;
		case Share.ELEMENT_TYPE.DARK:
			{
				spriteName = "TypeIcon_Dark_01";
			}
			break;
		}
		return spriteName;
	}

	/// <summary>
	/// 部隊の攻撃方法
	/// </summary>
	/// <param name="attackIcon"></param>
	/// <returns></returns>
	public string GetAttackType(Share.ATTACK_ICON_TYPE attackIcon)
	{
		// Attack types without a case return string.Empty; ARMS maps to the "Tank" sprite.
		string spriteName = string.Empty;
		switch(attackIcon)
		{
		case Share.ATTACK_ICON_TYPE.NONE:
			{
				spriteName = "none";
			}
			break;
			
		case Share.ATTACK_ICON_TYPE.SWORD:
			{
				spriteName = "Sword";
			}
			break;
		case Share.ATTACK_ICON_TYPE.CAVALRY:
			{
				spriteName = "Cavalry";
			}
			break;
		case Share.ATTACK_ICON_TYPE.BOW:
			{
				spriteName = "Bow";
			}
			break;
		case Share.ATTACK_ICON_TYPE.GUN:
			{
				spriteName = "Gun";
			}
			break;
		case Share.ATTACK_ICON_TYPE.MAGIC:
			{
				spriteName = "Magic";
			}
			break;
		case Share.ATTACK_ICON_TYPE.BOMB:
			{
				spriteName = "Bomb";
			}
			break;
		case Share.ATTACK_ICON_TYPE.ARMS:
			{
				spriteName = "Tank";
			}
			break;
		}
		return spriteName;
	}

	/// <summary>
	/// ユニット星画像
	/// </summary>
	/// <param name="rarity"></param>
	/// <returns></returns>
	public string GetUnitRarityNumber(Share.RARITY rarity)
	{
		// Rarities map in order from N to UR onto Star_02 through Star_06; a rarity without a case
		// returns string.Empty.
		string spriteName = string.Empty;
		switch(rarity)
		{
		case Share.RARITY.N:
			{
				spriteName = "Star_02";
			}
			break;
		case Share.RARITY.HN:
			{
				spriteName = "Star_03";
			}
			break;
		case Share.RARITY.R:
			{
				spriteName = "Star_04";
			}
			break;
		case Share.RARITY.SR:
			{
				spriteName = "Star_05";
			}
			break;
		case Share.RARITY.UR:
			{
				spriteName = "Star_06";
			}
			break;
		}
		return spriteName;
	}

	/// <summary>
	/// ステージ種類
	/// </summary>
	/// <param name="questType"></param>
	public string GetQuestIconType(Share.QUEST_TYPE questType)
    {
        // Quest types other than NORMAL, SPECIAL and TECHNICAL return string.Empty.
        string spriteName = string.Empty;
        switch (questType)
        {
            case Share.QUEST_TYPE.NORMAL:
                spriteName = "QuestNormal_01";
                break;
            case Share.QUEST_TYPE.SPECIAL:
                spriteName = "QuestSpecial_01";
                break;
            case Share.QUEST_TYPE.TECHNICAL:
                spriteName = "QuestTechnical_01";
                break;
        }

        return spriteName;
	}

	/// <summary>
	/// ワールド種類
	/// </summary>
	/// <param name="worldType"></param>
	public string GetWorldIconType(Share.WORLD_TYPE worldType)
	{
		// The sprite numbers do not follow the order of the cases (JAPAN uses 04, WESTERN 01), so
		// each world has to be mapped by hand; worlds without a case return string.Empty.
		string spriteName = string.Empty;
		switch(worldType)
		{
		case Share.WORLD_TYPE.JAPAN:	
			{
				spriteName = "QuestIcon_04";
			}
			break;
		case Share.WORLD_TYPE.WESTERN:
			{
				spriteName = "QuestIcon_01";
			}
			break;
		case Share.WORLD_TYPE.CHINA:
			{
				spriteName = "QuestIcon_02";
			}
			break;
		case Share.WORLD_TYPE.EVOLUTION:
			{
				spriteName = "QuestIcon_06";
			}
			break;
		case Share.WORLD_TYPE.GOLD:
			{
				spriteName = "QuestIcon_05";
			}
			break;
		case Share.WORLD_TYPE.TUTORIAL:
			{
				spriteName = "QuestIcon_07";
			}
			break;
		case Share.WORLD_TYPE.EXPERIENCE_FIRE:
			{
				spriteName = "QuestIcon_08";
			}
			break;
		case Share.WORLD_TYPE.EXPERIENCE_LEAF:
			{
				spriteName = "QuestIcon_09";
			}
			break;
		case Share.WORLD_TYPE.EXPERIENCE_WATER:
			{
				spriteName = "QuestIcon_10";
			}
			break;
		case Share.WORLD_TYPE.EXPERIENCE_BRIGHT:
			{
				spriteName = "QuestIcon_11";
			}
			break;
		case Share.WORLD_TYPE.EXPERIENCE_DARK:
			{
				spriteName = "QuestIcon_12";
			}
			break;
		}
		return spriteName;
	}

	/// <summary>
	/// ステージ進捗状況
	/// </summary>
	/// <param name="questStatus"></param>
	public string GetQuestStatus(int questStatus)
    {
        // 1 and 2 select the new and cleared markers; any other status, including 0 and negatives,
        // returns "none".
        switch (questStatus)
        {
		case 1:
				return "QuestNew_01";

		case 2:
				return "QuestClear_01";

		default:
				return "none";
		}
	}

	/// <summary>
	/// スキルステータスアイコン
	/// </summary>
	/// <param name="skillStatus"></param>
	public string GetSkillStatusIconType(Share.SKILL_STATUS_ICON_TYPE skillStatus)
	{
		// Skill status values without a case return string.Empty, while NONE returns "none".
		string spriteName = string.Empty;
		switch(skillStatus)
		{
		case Share.SKILL_STATUS_ICON_TYPE.NONE:	
			{
				spriteName = "none";
			}
			break;
		case Share.SKILL_STATUS_ICON_TYPE.UP:
			{
				spriteName = "Status_Up";
			}
			break;
		case Share.SKILL_STATUS_ICON_TYPE.OFFENSE:
			{
				spriteName = "Status_Offense";
			}
			break;
		case Share.SKILL_STATUS_ICON_TYPE.SPEED:
			{
				spriteName = "Status_Speed";
			}
			break;
		}
		return spriteName;
	}

	/// <summary>
	/// チャージ発動アイコン
	/// </summary>
	/// <param name="chargeStatus"></param>
	public string GetChargeStatusIconType(Share.CHARGE_STATUS_ICON_TYPE chargeStatus)
    {
        // Each charge effect has a normal sprite ending in _01 and a MAX sprite ending in _02;
        // values without a case return string.Empty.
        string spriteName = string.Empty;
        switch (chargeStatus)
        {
		case Share.CHARGE_STATUS_ICON_TYPE.POWER_UP:
                spriteName = "ChargePop_PowerUp_01";
                break;
		case Share.CHARGE_STATUS_ICON_TYPE.POWER_MAX_UP:
				spriteName = "ChargePop_PowerUp_02";
				break;
		case Share.CHARGE_STATUS_ICON_TYPE.SPEED_UP:
				spriteName = "ChargePop_SpeedUp_01";
				break;
		case Share.CHARGE_STATUS_ICON_TYPE.SPEED_MAX_UP:
				spriteName = "ChargePop_SpeedUp_02";
				break;
		case Share.CHARGE_STATUS_ICON_TYPE.BOW_RANGE_UP:
				spriteName = "ChargePop_LongBow_01";
				break;
		case Share.CHARGE_STATUS_ICON_TYPE.BOW_RANGE_MAX_UP:
				spriteName = "ChargePop_LongBow_02";
				break;
		case Share.CHARGE_STATUS_ICON_TYPE.BULLET_UP:
				spriteName = "ChargePop_BulletUp_01";
				break;
		case Share.CHARGE_STATUS_ICON_TYPE.BULLET_MAX_UP:
				spriteName = "ChargePop_BulletUp_02";
				break;
		case Share.CHARGE_STATUS_ICON_TYPE.ATTACK_RANGE_UP:
				spriteName = "ChargePop_AttackRangeUp_01";
				break;
		case Share.CHARGE_STATUS_ICON_TYPE.ATTACK_RANGE_MAX_UP:
			spriteName = "ChargePop_AttackRangeUp_02";
			break;
        }
        return spriteName;
	}

	/// <summary>
	/// ユニット詳細・編成画面のスロットの背景イメージ
	/// </summary>
	/// <param name="slotType"></param>
	/// <returns></returns>
	public string GetUnitSimpleViewSlotType(Share.UNIT_SLOT_TYPE slotType)
    {
		// LEADER and FRIEND share the leader background, and any value without a case falls back
		// to the sub background.
		switch(slotType)
		{
		case Share.UNIT_SLOT_TYPE.NONE:
			return "UnitSimpleViewBackground_Empty_01";

		case Share.UNIT_SLOT_TYPE.LEADER:
		case Share.UNIT_SLOT_TYPE.FRIEND:
				return "UnitSimpleViewBackground_Leader_01";

		case Share.UNIT_SLOT_TYPE.SUB:
				return "UnitSimpleViewBackground_Sub_01";
		}
		return "UnitSimpleViewBackground_Sub_01";
	}

	/// <summary>
	/// 武器種類
	/// </summary>
	/// <param name="weaponType"></param>
	/// <returns></returns>
	public string GetWeaponIcon(Share.WEAPON_TYPE weaponType)
	{
		// Weapon types other than the three listed return "none".
		switch(weaponType)
		{
		case Share.WEAPON_TYPE.ATTACK:		return "ItemIcon_Weapon_01";
		case Share.WEAPON_TYPE.DEFENSE:		return "ItemIcon_Guarder_01";
		case Share.WEAPON_TYPE.ACCESSORY:	return "ItemIcon_Amulet_01";
		}
		return "none";
	}

	/// <summary>
	/// 欠片種類
	/// </summary>
	/// <param name="element"></param>
	public string GetCrystalIcon(Share.ELEMENT_TYPE element)
	{
		// Only the five concrete elements have crystal icons; ALL, NONE and any other value return
		// "none".
		switch(element)
		{
		case Share.ELEMENT_TYPE.BRIGHT:		return "ItemIcon_Crystal_Bright";
		case Share.ELEMENT_TYPE.DARK:		return "ItemIcon_Crystal_Dark";
		case Share.ELEMENT_TYPE.FIRE:		return "ItemIcon_Crystal_Fire";
		case Share.ELEMENT_TYPE.LEAF:		return "ItemIcon_Crystal_Leaf";
		case Share.ELEMENT_TYPE.WATER:		return "ItemIcon_Crystal_Water";
		}
		return "none";
	}

	/// <summary>
	/// 武器素材
	/// </summary>
	/// <param name="selectNo"></param>
	public string GetWeaponMaterialIcon(int selectNo)
    {
        // 新型 は個別設定
        Share.ItemMaterialParameterInformation infoMaterialParam = ShareItemDB.Instance.GetWeaponMaterialInfoByNo(selectNo);
        // A non-empty imageKey from the item database takes precedence over every hard-coded
        // mapping below.
        if ((infoMaterialParam != null)
        &&  !string.IsNullOrEmpty(infoMaterialParam.imageKey) )
        {
            return infoMaterialParam.imageKey;
        }

        // Numbers 1 to 5 are the basic materials, and they are checked before the ranges.
        switch (selectNo)
		{
		case 1:		return "ItemIcon_WeaponMaterial_Wood";
		case 2:		return "ItemIcon_WeaponMaterial_NormalSteel";
		case 3:		return "ItemIcon_WeaponMaterial_HighSteel";
		case 4:		return "ItemIcon_WeaponMaterial_Mithril";
		case 5:		return "ItemIcon_WeaponMaterial_Orichalcum";
		}
		// Higher numbers are grouped into inclusive bands of 50 from 101 to 350; with no database
		// key, 175 falls in 151-200 and gives the wyvern icon. Gaps such as 6-100, and anything
		// above 350, return "none".
		if (inRange(101, 150, selectNo ))
		{
			return "ItemIcon_GD_GreatDragon_01";
		}
		else if (inRange(151, 200, selectNo ))
		{
			return "ItemIcon_GD_Wyvern_01";
		}
		else if (inRange(201, 250, selectNo ))
		{
			return "ItemIcon_GD_Octopus_01";
		}
		else if (inRange(251, 300, selectNo ))
		{
			return "ItemIcon_GD_Minotaurus_01";
		}
		else if (inRange(301, 350, selectNo ))
		{
			return "ItemIcon_GD_BasicDragon_01";
		}
		return "none";
	}

	/// <summary>
	///　ドロップアイテムアイコン
	/// </summary>
	/// <param name="dropItem"></param>
	public string GetDropItemIcon(Share.DROP_ITEM dropItem)
    {
		// Each drop kind maps to its own sprite; kinds without a case return "none".
		switch(dropItem)
		{
		case Share.DROP_ITEM.GOLD:
			return "DropItem_Gold_01";
		
		case Share.DROP_ITEM.MATERIAL_NORMAL:
			return "DropItem_Material_01";

		case Share.DROP_ITEM.MATERIAL_SILVER:
			return "DropItem_Material_02";

		case Share.DROP_ITEM.MATERIAL_GORL:
			return "DropItem_Material_03";

		case Share.DROP_ITEM.WEAPON_NOAMAL:
			return "DropItem_Weapon_01";

		case Share.DROP_ITEM.WEAPON_SILVER:
			return "DropItem_Weapon_02";

		case Share.DROP_ITEM.WEAPON_GOLD:
			return "DropItem_Weapon_03";
			
		case Share.DROP_ITEM.TROOPS_NORMAL:
			return "DropItem_Troops_01";

		case Share.DROP_ITEM.TROOPS_SILVER:
			return "DropItem_Troops_02";
			
		case Share.DROP_ITEM.TROOPS_GOLD:
			return "DropItem_Troops_03";

		case Share.DROP_ITEM.CRYSTAL:
			return "DropItem_Crystal_01";
		}

		return "none";
	}

	/// <summary>
	/// 進化素材
	/// </summary>
	/// <param name="n"></param>
	public string GetEvolutionMaterialIcon(int n)
	{
		// Both parts start empty and stay empty when n falls outside their ranges, and the empty
		// part shows up in the returned name.
		string material = string.Empty;
		string attribute = string.Empty;
		// The three ranges do not overlap, so at most one of them assigns material; 51-100,
		// 151-200 and values above 250 leave it empty.
		if(inRange(1, 50, n))
		{
			material = "EvoSP";
		}
		if(inRange(101, 150, n))
		{
			material = "EvoTC";
		}
		if(inRange(201, 250, n))
		{
			material = "EvoBD";
		}
		// The position within each hundred picks the element in blocks of ten; for n = 123, num =
		// 22, which gives Leaf. Offsets 50-99 set no attribute, and n = 0 gives num = -1 because
		// C# keeps the sign in %, so it counts as Fire.
		int num = (n - 1) % 100;
		if(num < 10)
		{
			attribute = "Fire";
		}
		else if(num < 20)
		{
			attribute = "Water";
		}
		else if(num < 30)
		{
			attribute = "Leaf";
		}
		else if(num < 40)
		{
			attribute = "Bright";
		}
		else if(num < 50)
		{
			attribute = "Dark";
		}
		
		// With n = 123 this returns "ItemIcon_EvoTC_Leaf"; with n = 60 neither part is set and the
		// result is "ItemIcon__".
		return string.Format("ItemIcon_{0}_{1}", material, attribute);
	}

	/// <summary>
	/// レアリティにより、オーブのアイコンを返す
	/// @param rarity
	/// @return
	/// </summary>
	public string GetRarityOrbIcon(Share.RARITY rarity)
	{
		// N and HN share the first orb. The names reuse the troop drop sprites, and UR adds a
		// fourth variant that GetDropItemIcon does not return.
		switch (rarity)
		{
		case Share.RARITY.N:			return "DropItem_Troops_01";
		case Share.RARITY.HN:			return "DropItem_Troops_01";

		case Share.RARITY.R:			return "DropItem_Troops_02";

		case Share.RARITY.SR:			return "DropItem_Troops_03";

		case Share.RARITY.UR:			return "DropItem_Troops_04";
		}
		return "none";
	}

	public string GetVsMedalIcon(bool hasVsMedal)
    {
		string spriteName;
		if(hasVsMedal)
		{
			spriteName = "VersusMedal_01";
		}
		else
		{
			spriteName = "VersusMedal_02";
		}
		return spriteName;
	}

	/// <summary>
	/// ゴールドアイコンを返す
	/// </summary>
	public string GetGoldIcon()
	{
		return "Gold_01";
	}

	/// <summary>
	/// カースドジュエルアイコンを返す
	/// </summary>
	public string GetJewelIcon()
	{
		return "Jewel_01";
	}

	/// <summary>
	/// 人口アイコンを返す
	/// </summary>
	public string GetPopulationIcon()
	{
		return "Population_01";
	}

	/// <summary>
	/// 友情ポイントアイコンを返す
	/// </summary>
	/// <returns></returns>
	public string GetFriendPoint()
	{
		return "LoginReward_01";
	}

	/// <summary>
	/// ボタンアイコンを返す
	/// </summary>
	/// <param name="buttonSize"></param>
	/// <param name="buttonColor"></param>
	public string GetButtonIcon(GUIEnum.ButtonSize buttonSize, GUIEnum.ButtonColor buttonColor)
	{
		// The result is this prefix plus a two-digit suffix chosen by size and then by color; S
		// with red gives "ButtonBackground_09".
		string spriteName = "ButtonBackground_";
		string name = string.Empty;

		switch(buttonSize)
		{
		case GUIEnum.ButtonSize.L:
			{
				switch(buttonColor)
				{
				case GUIEnum.ButtonColor.blue:
					{
						name = "01";
					}
					break;
				case GUIEnum.ButtonColor.red:
					{
						name = "02";
					}
					break;
				case GUIEnum.ButtonColor.yellow:
					{
						name = "03";
					}
					break;
				case GUIEnum.ButtonColor.green:
					{
						name = "04";
					}
					break;
				case GUIEnum.ButtonColor.deepRed:		//このサイズ無い！！
					{
						name = string.Empty;
					}
					break;
				}
			}
			break;
		case GUIEnum.ButtonSize.M:
			{
				switch(buttonColor)
				{
				case GUIEnum.ButtonColor.blue:
					{
						name = string.Empty;
					}
					break;
				case GUIEnum.ButtonColor.red:
					{
						name = "06";
					}
					break;
				case GUIEnum.ButtonColor.yellow:
					{
						name = "05";
					}
					break;
				case GUIEnum.ButtonColor.green:
					{
						name = "04";
					}
					break;
				case GUIEnum.ButtonColor.deepRed:
					{
						name = "19";
					}
					break;
				}
			}
			break;
		case GUIEnum.ButtonSize.S:
			{
				switch(buttonColor)
				{
				case GUIEnum.ButtonColor.blue:
					{
						name = "10";
					}
					break;
				case GUIEnum.ButtonColor.red:
					{
						name = "09";
					}
					break;
				case GUIEnum.ButtonColor.yellow:
					{
						name = "08";
					}
					break;
				case GUIEnum.ButtonColor.green:		//このサイズ無い！！
				case GUIEnum.ButtonColor.deepRed:	//このサイズ無い！！
					{
						name = string.Empty;
					}
					break;
				}
			}
			break;
		}
		
		// Combinations with no variant (L deepRed, M blue, S green or deepRed) and sizes without a
		// case leave name empty, so the bare "ButtonBackground_" is returned.
		return spriteName + name;
	}

	/// <summary>
	/// 施設アイコン画像を取得する
	/// @param type 施設種別
	/// @param level 施設レベル
	/// @return 画像名
	/// </summary>
	public string GetFactoryIcon( Share.FACTORY_TYPE type,  int level )
	{
		// The castle changes sprite at levels 25 and 50, the other facilities at 5 and 10; a
		// castle at level 30 gives FactoryCastle_02, and barracks at level 10 give
		// FactoryBarracks_03.
		switch(type)
		{
		// 本丸
		case Share.FACTORY_TYPE.KING_CASTLE :
		    {
		        if ( level < 25 ) {
		            return "FactoryCastle_01";
		        } 
		        else if ( level < 50 ) 
		        {
		            return "FactoryCastle_02";
		        }
		        else if ( level >= 50 ) 
		        {
		            return "FactoryCastle_03";
		        }
		    }
			break;
		case Share.FACTORY_TYPE.BARRACKS:
		    { // 兵舎
		        
		        if ( level < 5 ) {
		            return "FactoryBarracks_01";
		        } 
		        else if ( level < 10 ) 
		        {
		            return "FactoryBarracks_02";
		        }
		        else if ( level >= 10 ) 
		        {
		            return "FactoryBarracks_03";
		        }
		    }
			break;
		case Share.FACTORY_TYPE.PLANT:
		    { // 生産 農場
		        
		        if ( level < 5 ) {
		            return "FactoryPlant_01";
		        } 
		        else if ( level < 10 ) 
		        {
		            return "FactoryPlant_02";
		        }
		        else if ( level >= 10 ) 
		        {
		            return "FactoryPlant_03";
		        }
		    }
			break;
		case Share.FACTORY_TYPE.DEFENSE:
		    { // 力場塔 / 防衛システム
		        
		        if ( level < 5 ) {
		            return "FactoryDefense_01";
		        } 
		        else if ( level < 10 ) 
		        {
		            return "FactoryDefense_02";
		        }
		        else if ( level >= 10 ) 
		        {
		            return "FactoryDefense_03";
		        }
		    }
			break;
		}

		// Reached only for facility types without a case, since each case's level checks cover
		// every integer and return.
		return string.Empty; 
	}
	#endregion // public methods
}
