/*
 * Fills one row of an item list for a weapon, crystal, material or recipe. Each set method stores
 * its source object in the inherited data field, passes it to iax and writes the name into iav.
 * Weapons and recipes then go through setCondition, which fills the two labels in ࠒ from
 * conditionEx; crystals and materials switch ࡺ off instead. isSelected recolours the background
 * and name from iax's colour set. The depth methods keep iax layered relative to this row.
 */
using UnityEngine;
using System.Text;
using Share;
using evrovel.unity;

public class GUI_TownB_ItemSimpleView : GUI_TownB_SimpleView
{
	[SerializeField] private GUI_TownB_ItemInfoViewS iax;			//!< アイテムの詳細情報
	[SerializeField] private UILabel iav;							//!< 名前
	[SerializeField] private UIWidget ࡺ;							//!< 装備条件の表示
	[SerializeField] private UILabel[] ࠒ;							//!< 装備条件1,2
	[SerializeField] private UILabel iaw;							//!< 補足テキスト
	private bool isSelectedValue;

	//------------------------------------------------------------
	//!	選択されているか
	//------------------------------------------------------------
	public bool isSelected {
		get { return isSelectedValue; }
		set {
			// The setter has no early exit, so assigning the same value still repaints: selected
			// uses iax.col.normalColor and white, unselected uses darkColor and gray.
			isSelectedValue = value;

			// アイテムの詳細情報
			iax.isLit = isSelectedValue;

			// 背景色
			sprite.color = isSelectedValue ? iax.col.normalColor : iax.col.darkColor;
			
			// 名前
			iav.color = isSelectedValue ? Color.white : Color.gray;
		}
	}
	
	//! !< L_res ID
	public int resId { get { return iax.itemId; } }

	//! 所持数（表示している個数）
	public int haveNum { get { return iax.storeNum; } }
	
	//------------------------------------------------------------
	// 表示情報入れ替え
	//------------------------------------------------------------
	public void setWeapon(WeaponParameterInformation weapon,SUCCESS_GRADE grade,int level, bool flag = true )
	{
		data		= weapon;

		iax.setWeapon(weapon, grade, level, flag );
		iav.text		= weapon.name;

		setCondition(weapon);
	}

	public void setCrystal( CrystalParameterInformation crystal )
	{
		data		= crystal;

		// The shown name comes from the guardian's Name plus a fixed suffix, not from a name on
		// the crystal object.
		iav.text		= crystal.guardianInfo.Name + "の結晶";
		iax.setCrystal(crystal, true);

		ࡺ.gameObject.SetActive(false);
	}

	public void setItemMaterial( ItemMaterialParameterInformation material, int count )
	{
		data		= material;

		iav.text		= material.name;
		iax.setItemMaterial(material, count, true);

		ࡺ.gameObject.SetActive(false);
	}

	public void setRecipe( WeaponRecipeParameterInformation recipe, bool flag )
	{
		data = recipe;

		var crystal = recipe.recipeCrystal;
		iax.setRecipe(recipe, flag);
		// The row shows recipeCrystal's name and passes it to setCondition, so the conditions
		// listed are that weapon's, not the recipe's.
		iav.text = crystal.name;

		setCondition(crystal);
	}

	public void setCondition( WeaponParameterInformation weapon )
	{
		// Turned back on because setCrystal and setItemMaterial switch it off, so a row last
		// filled by one of those shows the conditions again.
		ࡺ.gameObject.SetActive(true);

		// 装備条件無しの場合
		if( weapon.isNoCondition() ) {
			// With no conditions, only the first label shows the fixed text and the second is
			// hidden.
			for (var i = 0; i < 2; ++i) {
				var label = ࠒ[i];
				if( i == 0 ) {
					label.gameObject.SetActive(true);
					label.text = "装備条件：無し";
				}
				else {
					label.gameObject.SetActive(false);
				}
			}
		}
		else {
			// Both loops need ࠒ and conditionEx to hold at least two entries. Index i maps to
			// label i, and the shown number is i+1, so i=1 gives 装備条件2：.
			for (var i = 0; i < 2; ++i) {
				var condition = weapon.conditionEx[i];
				var label = ࠒ[i];

				if (condition.type == WEAPON_CONDITION_TYPE.NONE) {
					label.gameObject.SetActive(false);
				}
				else {
					label.gameObject.SetActive(true);
					var builder = new StringBuilder();
					builder.AppendFormat("装備条件{0}：", i+1);
					var outs = ShareTroopsDB.inst;

					// A condition type outside these three cases leaves only the numbered prefix
					// in the label.
					switch (condition.type)
					{
						case WEAPON_CONDITION_TYPE.ELEMENT		: builder.Append(outs.ElementStr((ELEMENT_TYPE)condition.no)); break;
						case WEAPON_CONDITION_TYPE.ATTACK_TYPE	: builder.Append(outs.AttackIconStr((ATTACK_ICON_TYPE)condition.no)); break;
						case WEAPON_CONDITION_TYPE.TROOPS_TYPE	: builder.Append(outs.TroopsTypeStr((TROOPS_TYPE)condition.no)); break;
					}

					label.text = builder.ToString();
				}
			}
		}
	}

	public void setInfoText(string text)
	{
		// テキストが無い場合はデータ更新を行わない
		if (string.IsNullOrEmpty(text))
		{
			iaw.gameObject.SetActive(false);
			return;
		}

		// テキスト情報を入れ替える
		iaw.gameObject.SetActive(true);
		iaw.text = text;
	}

	//------------------------------------------------------------
	// 表示関連
	//------------------------------------------------------------
	public override void setDepth( int depth )
	{
		base.setDepth(depth);

		// iax sits one step above the given depth, e.g. setDepth(10) puts iax at 11, so it draws
		// over the row background.
		iax.setDepth(depth+1);
	}

	public override void addDepth( int add )
	{
		base.addDepth(add);
		
		// Unlike addDepthWithFont, iax is placed one above sprite.depth after the base shift
		// rather than shifted by add.
		iax.setDepth(sprite.depth+1);
	}

	public void addDepthWithFont( int add )
	{
		base.addDepth(add);
		// Also moves iav and iax's text by the same amount, so labels keep their place relative to
		// the background.
		iav.depth += add;
		iax.addDepthWithFont(add);
	}
}
