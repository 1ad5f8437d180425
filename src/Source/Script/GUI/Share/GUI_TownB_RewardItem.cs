/*
 * Renders one PvP reward entry into a single cell. setRewardItem branches on the reward type and,
 * for troops, crystals and weapons, first looks up that item's master data. It then passes the
 * data to a per-type setter. Each setter toggles the shared widgets (the troop panel, icon sprite,
 * rarity sprite, count label and level label) so only the ones that type uses are visible, then
 * fills them, with setRarity and setNum as the common tail. setEmpty hides every widget, and
 * unknown types fall into it.
 */
using UnityEngine;
using Share;
using GUIEnum;

//====================================================================================================
///*!	@class	GUI_TownB_RewardItem
//	@brief	ランキング報酬アイテム
//*/
//====================================================================================================
public partial class GUI_TownB_RewardItem : MonoBehaviour
{
	#region フィールド
	/// <summary>
	/// Troop-only widget group; it is shown by setTroops and hidden by every other setter and by
	/// setEmpty.
	/// </summary>
	[SerializeField]
	private Troops m_Troops;
	[SerializeField]
	private UISprite mSpriteIcon;
	[SerializeField]
	private UISprite mUnitRarity;
	[SerializeField]
	private UILabel mNumber;
	[SerializeField]
	private UILabel mLevel;
	#endregion

	#region メソッド
	// Public *********************


	//! 報酬情報をセットする
	public void setRewardItem( PvpRewardItem inItem )
	{
		// dataId keys a different database per type; gold, friend point and jewel rewards use only
		// value.
		switch( inItem.rewardType )
		{
		case PVP_REWARD_TYPE.TROOPS:
			TroopsInformation troop_info = ShareTroopsDB.inst.GetTroopsInfoByNo( inItem.dataId );
			setTroops( troop_info, inItem.value );
			break;
		case PVP_REWARD_TYPE.CRYSTAL:
			GuardianInformation crystal_info = ShareDefenseDB.ins.GetGuardianInfoByNo( inItem.dataId );
			setCrystal( crystal_info, inItem.crystalLv, inItem.value );
			break;
		case PVP_REWARD_TYPE.WEAPON:
			WeaponParameterInformation weapon_info = ShareItemDB.Instance.GetWeaponParamInfoByNo( inItem.dataId );
			setWeapon( weapon_info, inItem.value );
			break;
		case PVP_REWARD_TYPE.GOLD:
			setGold( inItem.value );
			break;
		case PVP_REWARD_TYPE.FRIENDPOINT:
			setFriendPoint( inItem.value );
			break;
		case PVP_REWARD_TYPE.JEWEL:
			setJewel( inItem.value );
			break;
		// Unrecognised types render as a blank cell, so widgets from an earlier reward in this
		// cell do not stay visible.
		default:
			setEmpty();
			break;
		}
		// Runs after every branch, including the empty one, and resizes the icon to the native
		// size of whichever sprite it last held.
		mSpriteIcon.MakePixelPerfect();
	}
	
	//! 何も無し
	public void setEmpty()
	{
		m_Troops.hide();
		mSpriteIcon.gameObject.SetActive( false );
		mUnitRarity.gameObject.SetActive( false );
		mNumber.gameObject.SetActive( false );
		mLevel.gameObject.SetActive( false );
	}

	// Private ********************

	void Start () {
	
	}
	
	void Update () {
	
	}

	//! 部隊の情報を描画
	void setTroops( TroopsInformation inTroops, int inNum )
	{
		// The icon sprite is hidden because the troop panel draws the slot, attack-type and
		// element images itself.
		m_Troops.show();
		mSpriteIcon.gameObject.SetActive( false );
		m_Troops.set( inTroops );
		mLevel.gameObject.SetActive( false );
		setRarity( inTroops.ParamInfo.Rarity );
		setNum( inNum );
	}

	//! 結晶の情報を描画
	void setCrystal( GuardianInformation inCrystal, int inLv, int inNum )
	{
		m_Troops.hide();
		mSpriteIcon.gameObject.SetActive( true );
		mSpriteIcon.spriteName = GUI_SpriteName.instance.GetCrystalIcon( inCrystal.element );
		mLevel.gameObject.SetActive( true );
		// Only crystals show a level, e.g. crystalLv 3 gives "Lv3".
		mLevel.text = "Lv" + inLv;
		setRarity( inCrystal.RareList );
		setNum( inNum );
	}

	//! 武具の情報を描画
	void setWeapon( WeaponParameterInformation inWeapon, int inNum )
	{
		m_Troops.hide();
		mSpriteIcon.gameObject.SetActive( true );
		mSpriteIcon.spriteName = GUI_SpriteName.instance.GetWeaponIcon( inWeapon.type );
		mLevel.gameObject.SetActive( false );
		setRarity( inWeapon.rarity );
		setNum( inNum );
	}

	//! ゴールドの情報を描画
	void setGold( int inNum )
	{
		m_Troops.hide();
		mSpriteIcon.gameObject.SetActive( true );
		mSpriteIcon.spriteName = GUI_SpriteName.instance.GetDropItemIcon( DROP_ITEM.GOLD );
		mLevel.gameObject.SetActive( false );
		// Currency rewards have no rarity, so the rarity sprite is hidden explicitly; otherwise a
		// rarity set for an earlier reward in the same cell would remain.
		mUnitRarity.gameObject.SetActive( false );
		setNum( inNum );
	}

	void setFriendPoint( int inNum )
	{
		m_Troops.hide();
		mSpriteIcon.gameObject.SetActive( true );
		mSpriteIcon.spriteName = "LoginReward_01";
		mLevel.gameObject.SetActive( false );
		mUnitRarity.gameObject.SetActive( false );
		setNum( inNum );
	}

	void setJewel( int inNum )
	{
		m_Troops.hide();
		mSpriteIcon.gameObject.SetActive( true );
		mSpriteIcon.spriteName = "LoginReward_02";
		mLevel.gameObject.SetActive( false );
		mUnitRarity.gameObject.SetActive( false );
		setNum( inNum );
	}

	//! レアリティー
	void setRarity( RARITY inRarity )
	{
		mUnitRarity.gameObject.SetActive( true );
		mUnitRarity.spriteName = GUI_SpriteName.instance.GetUnitRarityNumber( inRarity );
	}

	//! 個数
	void setNum( int inNum, bool inMakeComma = true )
	{
		// The count label is shown for every non-empty reward; no caller here passes inMakeComma
		// as false.
		mNumber.gameObject.SetActive( true );
		if( inMakeComma )
		{
			// "#,###0" inserts group separators and keeps a zero: 1500 gives "×1,500" and 0 gives
			// "×0".
			mNumber.text = "×" + inNum.ToString( "#,###0" );
		}
		else
		{
			mNumber.text = "×" + inNum;
		}
	}
	#endregion

	#region Nested
	[System.Serializable]
	partial class Troops
	{
		/// <summary>
		/// Root widget toggled by show and hide; deactivating it also hides the three sprites that
		/// set fills.
		/// </summary>
		public UIWidget mPart;
		public UISprite mSlot;
		public UISprite mEntry;
		public UISprite mElement;
		// Public *********************
		//! セットする
		public void set( TroopsInformation inInfo )
		{
			GUI_SpriteName sprite_name = GUI_SpriteName.instance;
			mSlot.spriteName	= sprite_name.GetTroopsSlotImage( inInfo.ParamInfo.No );
			mEntry.spriteName	= sprite_name.GetAttackType( inInfo.ParamInfo.AttackIcon );
			mElement.spriteName	= sprite_name.GetElementType( inInfo.ParamInfo.Element );
		}
		//! 表示するか
		public void show( bool inFlag = true )
		{
			mPart.gameObject.SetActive( inFlag );
		}

		//! 非表示
		public void hide()
		{
			show( false );
		}
	}
	#endregion
}
