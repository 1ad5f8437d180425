/*
 * Displays one item cell (weapon, crystal, material or recipe) with name, icon, rarity bar, count,
 * level and a new badge. Each set method fills id and name, then calls storeNum, setItemType and
 * setRarity. isLit dims or restores every part.
 */
using UnityEngine;
using System;

public partial class GUI_TownB_ItemInfoViewS : MonoBehaviour
{
	/// <summary>
	/// 常時変更しない属性群
	/// </summary>
	[SerializeField]
	private Col _col;

	[SerializeField] UISprite _bg;
	[SerializeField] UISprite _subBg;
	[SerializeField] UISprite _icon;
	[SerializeField] UISprite _new;
	[SerializeField] UILabel _itemName;
	[SerializeField] UILabel _lvLabel;
	[SerializeField] UILabel _numLabel;
	[SerializeField] UILabel _subTitle;

	/// <summary>
	/// 点灯状態
	/// </summary>
	private bool _isLit;
	private int _storeNum;
	/// <summary>
	/// 保持しているアイテムの種類
	/// </summary>
	private Share.ITEM_TYPE _itemType;
	private int _itemId;
	/// <summary>
	/// 保持しているアイテムのスコアによる成功グレード
	/// </summary>
	private Share.SUCCESS_GRADE _successGrade;

	public Col col { get { return _col; } }
	
    /// <summary>
    /// 保持しているアイテムの種類
    /// </summary>
	public Share.ITEM_TYPE itemType { get { return _itemType; } private set { _itemType = value; } }
	public int itemId { get { return _itemId; } private set { _itemId = value; } }
	/// <summary>
	/// 保持しているアイテムのスコアによる成功グレード
	/// </summary>
	public Share.SUCCESS_GRADE successGrade { get { return _successGrade; } private set { _successGrade = value; } }

	/// <summary>
	/// 点灯状態
	/// </summary>
	public bool isLit
	{
		get { return _isLit; }
		set {
			_isLit = value;
			Color color;
			// Picks from Col, then tints the parent's UISprite when one exists. It expects the
			// count label's parent to carry a UILabel.
			if(_isLit)color = col.normalColor;
			else color = col.darkColor;
			var parent = transform.parent.GetComponent<UISprite>();
			if(parent != null)parent.color=color;
			_bg.color = color;
			_subBg.color = color;
			_icon.color = color;
			_lvLabel.color = color;
			_numLabel.transform.parent.GetComponent<UILabel>().color = color;
			_numLabel.color= color;
			_itemName.color = color;
		}
	}

	public int storeNum
	{
		get { return _storeNum; }
		// The stored value is what setStoreNum returns, so 150 is kept as 99, and a negative value
		// hides the count box.
		set { _storeNum = setStoreNum(value);  }
	}

	public void setWeapon(Share.WeaponParameterInformation parameter, Share.SUCCESS_GRADE grade, int num/*個数 -1 は表示しない肯定できない物は0でなく-1*/, bool hasNew = true)
	{
		itemId = parameter.id;
		successGrade = grade;

		_itemName.text = parameter.name;
		// The count is set before the badge line below, because setting a count of zero or more
		// switches the new badge off.
		storeNum = num;
		setRarity(parameter.rarity);
		setItemType(Share.ITEM_TYPE.WEAPON);
		_icon.spriteName = GUI_SpriteName.instance.GetWeaponIcon(parameter.type);
		_new.gameObject.SetActive(hasNew && (ShareFlagDB.instance.IsNewWeapon(parameter.id)));
	}

	public void setCrystal( ShareBattleResult.GetCrystal data)
	{
		Share.GuardianInformation parameter = data.guardian;
		itemId = parameter.guardianNo;
		// Level text uses "Lv:" here, while the other crystal setters use "Lv". The new badge is
		// always off.
		_itemName.text = parameter.Name + "の結晶";
		storeNum = data.num;
		_lvLabel.text = "Lv:" + (data.level);
		setItemType(Share.ITEM_TYPE.CRYSTAL);
		setRarity(parameter.RareList);
		_icon.spriteName = GUI_SpriteName.instance.GetCrystalIcon(parameter.element);
		_new.gameObject.SetActive(false);
	}

	public void setCrystal( Share.CrystalParameterInformation parameter, bool hasNum = true)
	{
		Share.GuardianInformation guard = parameter.guardianInfo;
		itemId = guard.guardianNo;
		_itemName.text = guard.Name + "の結晶";
		// With hasNum false, setStoreNum(-1) hides the count box but leaves _storeNum unchanged.
		if(hasNum) storeNum = 1;
		else setStoreNum(-1);

		_lvLabel.text = "Lv"+parameter.requireFactoryLevel;
		setItemType(Share.ITEM_TYPE.CRYSTAL);
		setRarity(guard.RareList);
		_icon.spriteName = GUI_SpriteName.instance.GetCrystalIcon(guard.element);
		_new.gameObject.SetActive(ShareFlagDB.instance.IsNewCrystal(parameter.getID));

    }

    /// <summary>
    /// 守護獣結晶Lv付き
    /// </summary>
    public void setCrystal(int id, int lv, int num)
    {
        // Guardian details are looked up by number from ShareDefenseDB.
        Share.GuardianInformation parameter = ShareDefenseDB.ins.GetGuardianInfoByNo(id);
        itemId = parameter.guardianNo;
        _itemName.text = parameter.Name + "の結晶";
        storeNum = num;

        _lvLabel.text = "Lv" + lv;
        setItemType(Share.ITEM_TYPE.CRYSTAL);
        setRarity(parameter.RareList);
        _icon.spriteName = GUI_SpriteName.instance.GetCrystalIcon(parameter.element);
        _new.gameObject.SetActive(false);
    }

    public void setItemMaterial(Share.ItemMaterialParameterInformation parameter, int num, bool hasNew = true)
	{
		itemId = parameter.id;
		_itemName.text = parameter.name;
		storeNum = num;
		setItemType(parameter.type);
		setRarity(parameter.rarity);
		// Weapon materials use weapon icons and flags. Every other material type uses the
		// evolution ones.
		if(parameter.type == Share.ITEM_TYPE.WEAPON_MATERIAL){
			_icon.spriteName = GUI_SpriteName.instance.GetWeaponMaterialIcon(parameter.id);
			_new.gameObject.SetActive(hasNew && ShareFlagDB.instance.IsNewWeaponMaterial(itemId));
		}else{
			_icon.spriteName = GUI_SpriteName.instance.GetEvolutionMaterialIcon(parameter.id);
			_new.gameObject.SetActive(hasNew && ShareFlagDB.instance.IsNewEvolutionMaterial(itemId));
		}
	}

	/// <summary>
	/// Overload for display without ownership: the count box and the new badge are both hidden.
	/// </summary>
	public void setItemMaterial(Share.ItemMaterialParameterInformation parameter)
	{
		itemId = parameter.id;
		_itemName.text = parameter.name;
		storeNum = -1;
		_numLabel.transform.parent.gameObject.SetActive(false);
		setItemType(parameter.type);
		setRarity(parameter.rarity);
		if(parameter.type == Share.ITEM_TYPE.WEAPON_MATERIAL){
			_icon.spriteName = GUI_SpriteName.instance.GetWeaponMaterialIcon(parameter.id);
		}else{
			_icon.spriteName = GUI_SpriteName.instance.GetEvolutionMaterialIcon(parameter.id);
		}
		_new.gameObject.SetActive(false);
	}

	public void setRecipe(Share.WeaponRecipeParameterInformation parameter, bool isPade)
	{
		// Shows the recipe's crystal as a weapon with the count hidden, then replaces the badge
		// with isPade.
		setWeapon(parameter.recipeCrystal, Share.SUCCESS_GRADE.NORMAL, -1, true);
		_new.gameObject.SetActive(isPade);
	}

	public void setDepth(int depth)
	{
		// Sets the background depth, with the sub background and icon one above it and the badge
		// above the icon. For example, 5 gives 6, 6 and 7. Labels are not moved.
		_bg.depth = depth;
		_subBg.depth = _bg.depth+1;
		_icon.depth = _bg.depth+1;
		_new.depth = _icon.depth+1;
	}

	public void addDepth(int _depth)
	{
		// The shift is relative to the current background depth.
		int depth = _bg.depth + _depth;
		setDepth(depth);
	}

	public void addDepthWithFont(int _depth)
	{
		// Name and count labels move too. The level and subtitle labels stay put.
		addDepth(_depth);
		_itemName.depth+=_depth;
		_numLabel.depth+=_depth;
	}

	public void setRarity(Share.RARITY rarity)
	{
		int width = _subBg.GetAtlasSprite().width;
		// Example: a sprite width of 20 with a rarity value of 2 makes the bar 60 wide.
		_subBg.width = width * ((int)rarity + 1);
	}

	public void setItemType(Share.ITEM_TYPE type)
	{
		itemType = type;
		// The level label is shown only for crystals.
		_lvLabel.gameObject.SetActive(type == Share.ITEM_TYPE.CRYSTAL);
	}

	int setStoreNum(int num)
	{
		// Negative means no count. It hides the box and returns unchanged.
		if(num<0) {
			_numLabel.transform.parent.gameObject.SetActive(false);
			return num;
		}
		if(num>99) num=99;
		_numLabel.transform.parent.gameObject.SetActive(true);
		_numLabel.text = num.ToString();
		// A shown count always clears the new badge, which is why callers set the badge after the
		// count.
		_new.gameObject.SetActive(false);
		return num;
	}

	public void setStoreTitle(string value)
	{
		_subTitle.text = value;
	}

	[Serializable]
	public class Col
	{
		/// <summary>
		/// 通常時の文章色
		/// </summary>
		private Color _normalColor = Color.white;

		/// <summary>
		/// 暗転時の文章色
		/// </summary>
		private Color _darkColor = Color.gray;


		/// <summary>
		/// No setters exist, so the colors are the field initializers: white when lit, gray when
		/// dark.
		/// </summary>
		public Color normalColor { get { return _normalColor; } }

		public Color darkColor { get { return _darkColor; } }
	}

}
