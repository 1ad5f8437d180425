/*
 * Shows one received item as a list row. setItemInfo looks the item up by its type, then fills the
 * name label, the count label and either the troop sub-panel or a plain icon, and sets the rarity
 * background where the item has a rarity. The edge and width accessors give the layout of the name
 * and count labels so rows can be aligned. itemInfoOffset and itemNumOffset resize those labels,
 * and updateWidth then writes the summed width onto this object's own UIWidget. Because width
 * reads the cached itemNumWidth and not the label itself, itemNumOffset has to be set before width
 * or updateWidth is read.
 */
using Share;
using System;
using System.Linq;
using UnityEngine;

public partial class GUI_TownB_AlertGetItemListItem : MonoBehaviour
{
	[SerializeField]
	private GUI_TownB_AlertGetItemListItem.Troops troops;

	[SerializeField]
	private UIWidget border;

	[SerializeField]
	private UILabel lbl;

	[SerializeField]
	private UILabel itemNum;

	[SerializeField]
	private UISprite icon;

	[SerializeField]
	private UILabel deleteIcon;

	[SerializeField]
	private UISprite rarityBG;

	private int itemNumWidth;

	public GUI_TownB_AlertGetItemListItem()
	{
	}

	public float leftPosition
	{
		get
		{
			// Left edge of the name label, taken from its position, width and pivot through edgeX
			// with side 0.
			return edgeX(this.lbl, 0f);
		}
	}

	public float rightPosition
	{
		get
		{
			// Right edge of the count label, through edgeX with side 1.
			return edgeX(this.itemNum, 1f);
		}
	}

	//!< 名前ラベルの幅 (一覧の最大に揃える)
	public float resourceWidth
	{
		get
		{
			return this.lbl.width;
		}
	}

	//!< 個数ラベルの幅 (一覧の最大に揃える)
	public float descriptionWidth
	{
		get
		{
			return this.itemNum.width;
		}
	}

	//!< ウィジェットの左端(side=0)・右端(side=1)の位置 (位置・幅・ピボットから)
	private static float edgeX(UIWidget widget, float side)
	{
		// NGUI pivots are ordered left, centre, right within each row, so the enum index mod 3
		// gives the column and times 0.5 gives 0, 0.5 or 1. For example, a Center pivot (index 4)
		// gives 0.5, so a 200-wide widget at x=50 has its left edge at 50+200*(0-0.5)=-50 and its
		// right edge at 50+200*(1-0.5)=150.
		float pivotX = (int)widget.pivot % 3 * 0.5f;
		return widget.transform.localPosition.x + widget.width * (side - pivotX);
	}

	public int itemInfoOffset
	{
		set
		{
			// This property can only be set, and it writes the name label's width directly.
			this.lbl.width = value;
		}
	}

	public int itemNumOffset
	{
		get
		{
			return this.itemNumWidth;
		}
		set
		{
			// The count label's right anchor is moved to sit value pixels past its left anchor
			// offset, so value sets how far the label reaches from its left anchor.
			int absolute = this.itemNum.leftAnchor.absolute;
			this.itemNum.rightAnchor.absolute = absolute + value;
			// The value is cached here because the getter and width read this field, not the
			// label.
			this.itemNumWidth = value;
		}
	}

	public int width
	{
		get
		{
			// The sum is border width, border insets, name width, count width and the count
			// label's left offset, plus 4. The right anchor offset is negated, so an inset of -5
			// adds 5. Example: border 10, left 5, right -5, name 200, count 80, count left anchor
			// 8 gives 10+5+5+200+80+8+4=312.
			int num = 0;
			num += this.border.width;
			num += this.border.leftAnchor.absolute;
			num += this.border.rightAnchor.absolute * -1;
			num += this.lbl.width;
			num += this.itemNumWidth;
			num += this.itemNum.leftAnchor.absolute;
			return num + 4;
		}
	}

	/// <summary>
	/// Only the eight listed item types set a name and visuals; any other type leaves the name
	/// empty and the icons as they were left by the previous call.
	/// </summary>
	public void setItemInfo(Share.ReceivedItemInformation item)
	{
		string itemName = string.Empty;
		switch (item.itemType)
		{
			case Share.RECEIVED_ITEM_TYPE.TROOPS:
			{
				Share.TroopsInformation troopsInfoByNo = ShareTroopsDB.inst.GetTroopsInfoByNo(item.no);
				itemName = troopsInfoByNo.ParamInfo.GetTroopsLevel1Data().Name;
				this.setTroops(troopsInfoByNo);
				break;
			}
			case Share.RECEIVED_ITEM_TYPE.WEAPON:
			{
				Share.WeaponParameterInformation weaponParamInfoByNo = ShareItemDB.Instance.GetWeaponParamInfoByNo(item.no);
				itemName = weaponParamInfoByNo.name;
				this.setWeapon(weaponParamInfoByNo);
				break;
			}
			case Share.RECEIVED_ITEM_TYPE.CRYSTAL:
			{
				Share.GuardianInformation guardianInfoByNo = ShareDefenseDB.ins.GetGuardianInfoByNo(item.no);
				itemName = string.Format("{0}の結晶", guardianInfoByNo.Name);
				// item.level is passed on and shown as the level text on the crystal.
				this.setCrystal(guardianInfoByNo, item.level);
				break;
			}
			case Share.RECEIVED_ITEM_TYPE.WEAPON_MATERIAL:
			{
				Share.ItemMaterialParameterInformation weaponMaterialInfoByNo = ShareItemDB.Instance.GetWeaponMaterialInfoByNo(item.no);
				itemName = weaponMaterialInfoByNo.name;
				this.setWeaponMaterial(weaponMaterialInfoByNo);
				break;
			}
			case Share.RECEIVED_ITEM_TYPE.EVOLUTION_MATERIAL:
			{
				Share.ItemMaterialParameterInformation evolutionMaterialInfoByNo = ShareItemDB.Instance.GetEvolutionMaterialInfoByNo(item.no);
				itemName = evolutionMaterialInfoByNo.name;
				this.setEvolutionMaterial(evolutionMaterialInfoByNo);
				break;
			}
			case Share.RECEIVED_ITEM_TYPE.JEWEL:
			{
				itemName = "聖霊石";
				this.setJewel();
				break;
			}
			case Share.RECEIVED_ITEM_TYPE.GOLD:
			{
				itemName = "ゴールド";
				this.setGold();
				break;
			}
			case Share.RECEIVED_ITEM_TYPE.FRIEND_POINT:
			{
				itemName = "フレンドポイント";
				this.setFriendPoint();
				break;
			}
		}
		this.lbl.text = itemName;
		// The count uses exceedLimitLevel with thousands grouping, so 12345 becomes "× 12,345".
		this.itemNum.text = string.Format("× {0:#,###0}", item.exceedLimitLevel);
		// Resizes the icon to its sprite's native size after the type branch has changed the
		// sprite name; this also runs for troops, whose plain icon is hidden.
		this.icon.MakePixelPerfect();
	}

	public void updateWidth()
	{
		// Copies the summed width onto the UIWidget on this same GameObject, so set the offsets
		// before calling this.
		base.GetComponent<UIWidget>().width = this.width;
	}

	/// <summary>
	/// Hides the troop panel, plain icon, rarity background and count. The name text and the level
	/// label are left as they are.
	/// </summary>
	public void setEmpty()
	{
		this.troops.hide();
		this.icon.gameObject.SetActive(false);
		this.rarityBG.gameObject.SetActive(false);
		this.itemNum.gameObject.SetActive(false);
	}

	private void setTroops(Share.TroopsInformation info)
	{
		// Troops use the sub-panel's own sprites in place of the plain icon; the level label is
		// not changed on this path.
		this.troops.show(true);
		this.icon.gameObject.SetActive(false);
		this.troops.set(info);
		this.setRarity(info.ParamInfo.Rarity);
	}

	private void setCrystal(Share.GuardianInformation info, int lvHP)
	{
		this.troops.hide();
		this.icon.gameObject.SetActive(true);
		this.icon.spriteName = GUI_SpriteName.instance.GetCrystalIcon(info.element);
		this.deleteIcon.gameObject.SetActive(true);
		// For example, a level of 3 shows "Lv3".
		this.deleteIcon.text = string.Concat("Lv", lvHP);
		this.setRarity(info.RareList);
	}

	private void setWeapon(Share.WeaponParameterInformation info)
	{
		this.troops.hide();
		this.icon.gameObject.SetActive(true);
		this.icon.spriteName = GUI_SpriteName.instance.GetWeaponIcon(info.type);
		this.deleteIcon.gameObject.SetActive(false);
		this.setRarity(info.rarity);
	}

	private void setWeaponMaterial(Share.ItemMaterialParameterInformation info)
	{
		this.troops.hide();
		this.icon.gameObject.SetActive(true);
		this.icon.spriteName = GUI_SpriteName.instance.GetWeaponMaterialIcon(info.id);
		this.deleteIcon.gameObject.SetActive(false);
		this.setRarity(info.rarity);
	}

	private void setEvolutionMaterial(Share.ItemMaterialParameterInformation info)
	{
		this.troops.hide();
		this.icon.gameObject.SetActive(true);
		this.icon.spriteName = GUI_SpriteName.instance.GetEvolutionMaterialIcon(info.id);
		this.deleteIcon.gameObject.SetActive(false);
		this.setRarity(info.rarity);
	}

	private void setJewel()
	{
		this.troops.hide();
		this.icon.gameObject.SetActive(true);
		// Jewel, gold and friend points use fixed sprite names and have no rarity, so their rarity
		// background is hidden.
		this.icon.spriteName = "LoginReward_02";
		this.deleteIcon.gameObject.SetActive(false);
		this.rarityBG.gameObject.SetActive(false);
	}

	private void setGold()
	{
		this.troops.hide();
		this.icon.gameObject.SetActive(true);
		this.icon.spriteName = "DropItem_Gold_01";
		this.deleteIcon.gameObject.SetActive(false);
		this.rarityBG.gameObject.SetActive(false);
	}

	private void setFriendPoint()
	{
		this.troops.hide();
		this.icon.gameObject.SetActive(true);
		this.icon.spriteName = "LoginReward_01";
		this.deleteIcon.gameObject.SetActive(false);
		this.rarityBG.gameObject.SetActive(false);
	}

	private void setRarity(Share.RARITY rare)
	{
		this.rarityBG.gameObject.SetActive(true);
		// Turns the rarity background back on, because setEmpty and the currency setters hide it.
		this.rarityBG.spriteName = GUI_SpriteName.instance.GetUnitRarityNumber(rare);
	}

	/// <summary>
	/// Also reactivates the count label. With commaFormat 1234 shows as "×1,234", and without it as
	/// "×1234", with no space after the sign.
	/// </summary>
	private void setNum(int num, bool commaFormat = true)
	{
		this.itemNum.gameObject.SetActive(true);
		if (commaFormat)
		{
			this.itemNum.text = string.Concat("×", num.ToString("#,###0"));
		}
		else
		{
			this.itemNum.text = string.Concat("×", num.ToString());
		}
	}

	[Serializable]
	private partial class Troops
	{
		[SerializeField]
		private UIWidget iconContents;

		[SerializeField]
		private UISprite slotBG;

		[SerializeField]
		private UISprite attackType;

		[SerializeField]
		private UISprite elementType;

		public Troops()
		{
		}

		/// <summary>
		/// Fills the slot, attack-type and element sprites from the troop parameters; showing the
		/// panel is done separately with show.
		/// </summary>
		public void set(Share.TroopsInformation info)
		{
			GUI_SpriteName spriteNames = GUI_SpriteName.instance;
			this.slotBG.spriteName = spriteNames.GetTroopsSlotImage(info.ParamInfo.No);
			this.attackType.spriteName = spriteNames.GetAttackType(info.ParamInfo.AttackIcon);
			this.elementType.spriteName = spriteNames.GetElementType(info.ParamInfo.Element);
		}

		public void show(bool isShow = true)
		{
			// Toggles only the iconContents object; the sprites keep their last values while
			// hidden.
			this.iconContents.gameObject.SetActive(isShow);
		}

		public void hide()
		{
			this.show(false);
		}
	}
}
