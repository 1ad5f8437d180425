/*
 * Shows one troop's status screen in the town GUI. Assigning TroopsInfo calls SetValue, which
 * fills the labels, skills, weapon and icon; the setter then updates the owned count and the lock
 * state. Show, ShowActing and ShowTroopsDataOutsideTown each choose which extras are visible
 * before the screen is opened. SetValue only prepares the character image coroutine, and OnEnable
 * starts it, so data must be set before the screen is enabled. OnDisable destroys the loaded
 * textures and undoes those visibility choices. A debug panel can switch the image through a
 * configured list of troop numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Share;

public partial class GUI_TownB_TroopsStatus :
	GUI_TownB_Contents
{
	//============================================================
	/// <summary> 装備武器の表示 </summary>
	//============================================================
	[Serializable] private partial class WeaponInfo
	{
		/// <summary>
		/// Parent of the condition rows; it is hidden for an empty weapon slot and shown again by
		/// setCondition.
		/// </summary>
		public GameObject _conditionsRoot;
		public UILabel     _name;
		public UILabel     _text;
		public UISprite    _rarity;
		/// <summary>
		/// Used in parallel with _conditions; setCondition touches indices 0 and 1, so both arrays
		/// need at least two entries.
		/// </summary>
		public UILabel[]   _conditionTags;
		public UILabel[]   _conditions;

		//-------------------------------------------
		public void setWeapon( WeaponParameterInformation weapon )
		//-------------------------------------------
		{
			// An empty slot keeps the name label visible with "なし" but hides the description,
			// rarity and conditions.
			if( weapon == null ){
				_name.text	      = "なし";
				_text.gameObject.SetActive( false );
				_rarity.gameObject.SetActive( false );
				_conditionsRoot.SetActive( false );
			} else{
				_text.gameObject.SetActive( true );
				_rarity.gameObject.SetActive( true );
				_name.text        = weapon.name;
				_text.text        = weapon.description;
				// Star bar width grows by 49 per rarity step: an enum value of 0 gives 49, and 2
				// gives 147.
				_rarity.rightAnchor.absolute = 49 * ( ( int )weapon.rarity + 1 );
				setCondition( weapon );
			}
		}

		//-------------------------------------------
		private void setCondition( WeaponParameterInformation weapon )
		//-------------------------------------------
		{
			// Re-shown here because an earlier null weapon may have hidden the whole block.
			_conditionsRoot.SetActive( true );

			if( ( weapon.isNoCondition() == true )) {
				//条件なしの場合、１つめの項目を「装備条件：」、
				//値を「なし」にする
				_conditionTags[0].text = "装備条件：";
				_conditions[0].text = "なし";

				//２つめ以降の条件を非表示にする
				for( Int32 i = 1 ; i < 2 ; ++i ){
					// Two rows exist, so this loop only hides row 1.
					_conditionTags[i].gameObject.SetActive( false );
				}
			}else{
				// Reads conditionEx[0] and [1], so the weapon must carry at least two condition
				// entries.
				for( Int32 i = 0 ; i < 2 ; ++i ){
					WeaponEquipmentCondition cond = weapon.conditionEx[i];
					if( cond.type == WEAPON_CONDITION_TYPE.NONE ) {
						//条件なしの場合、項目を非表示にする
						_conditionTags[i].gameObject.SetActive( false );
					} else {
						//以下、条件ありの場合の処理
						_conditionTags[i].gameObject.SetActive( true );
						// Rows are numbered from 1, so i = 0 gives "装備条件1：".
						_conditionTags[i].text = "装備条件" + ( i + 1 ) + "：";
					
						UILabel condition    = _conditions[i];
						ShareTroopsDB db = ShareTroopsDB.inst;
						// cond.no is cast to the enum that matches the condition type; any other
						// type leaves the label's previous text.
						switch( cond.type ){
						case WEAPON_CONDITION_TYPE.ELEMENT:
							condition.text = "属性：" + db.ElementStr( (ELEMENT_TYPE) cond.no );
							break;

						case WEAPON_CONDITION_TYPE.ATTACK_TYPE:
							condition.text = "兵種：" + db.AttackIconStr( (ATTACK_ICON_TYPE) cond.no );
							break;
						
						case WEAPON_CONDITION_TYPE.TROOPS_TYPE:
							condition.text = "タイプ：" + db.TroopsTypeStr( (TROOPS_TYPE) cond.no );
							break;
						}
					}
				}
			}
		}
	}

	//============================================================
	/// <summary> デバッグ用 </summary>
	//============================================================
	[Serializable] private partial class Dbg
	{
		/// <summary>
		/// Read in initDbg (from Awake) and in SetValue; when false the debug root is hidden.
		/// </summary>
		public Boolean     isShowDbg	;
		public UIButton    leftButton	;
		public UIButton    rightButton	;
		public UIInput     input		;
		/// <summary>
		/// Numbers the arrow buttons cycle through and that nearNo snaps typed input to.
		/// </summary>
		public Int32[]     troopsNos	;
		public UIWidget    dbgRoot	;
		public UILabel     noLabel	;
		/// <summary>
		/// Runtime-only state; currentNo is looked up in troopsNos on each arrow press.
		/// </summary>
		[NonSerialized] public Int32       currentNo	;
		[NonSerialized] public Int32       currentIndex	;

		public Boolean GEN_TROOP_NOS = false;
	}

	//============================================================
	// Inspector.
	//============================================================
	[SerializeField] WeaponInfo    _weaponInfo                      ;
	/// <summary>
	/// Most paths null-check this, but Show uses it directly, so it must be assigned wherever Show
	/// is called.
	/// </summary>
	[SerializeField] GUI_TownB_Lock _lock                              ;
	/// <summary>
	/// Tap area that closes the screen; only ShowActing enables it, and OnDisable turns it off
	/// again.
	/// </summary>
	[SerializeField] BoxCollider   _silhouetteCloser                    = null;
	[SerializeField] Dbg           _dbg                     ;
	/// <summary>
	/// Start replaces this component with a new UISprite, so the reference changes after startup.
	/// </summary>
	[SerializeField] UISprite      _silhouette              ;
	[SerializeField] UISprite[]    _elements                ;
	[SerializeField] UISprite      _icon                    ;
	[SerializeField] UISprite      _rarity                  ;
	[SerializeField] UISprite      _attackType              ;
	[SerializeField] UILabel       _ID                      ;
	[SerializeField] UILabel       _type                    ;
	[SerializeField] UILabel       _troopsType              ;
	[SerializeField] UILabel       _tribeSkill              ;
	[SerializeField] UILabel       _hp                      ;
	[SerializeField] UILabel       _atk                     ;
	[SerializeField] UILabel       _speed                   ;
	[SerializeField] UILabel       _stamina                 ;
	[SerializeField] UILabel       _gachaScore              ;
	[SerializeField] UILabel       _combo                   ;
	[SerializeField] UILabel       _storeNum                ;
	[SerializeField] UILabel       _spSkillName             ;
	[SerializeField] UILabel       _spSkillInfo             ;
	[SerializeField] UILabel       _spSkillLevel            ;
	[SerializeField] UILabel       _spSkillRecast           ;
	[SerializeField] UILabel       _offenseSkillName        ;
	[SerializeField] UILabel       _offenseSkillInfo        ;
	[SerializeField] UILabel       _defenseSkillName        ;
	[SerializeField] UILabel       _defenseSkillInfo        ;
	[SerializeField] UIWidget      _tags                    ;
	[SerializeField] UIWidget      _TroopsSilhouette        ;
	[SerializeField] UIWidget      _market                  ;
	[SerializeField] UIWidget      _wait                    ;

	//============================================================
	// Variables.
	//============================================================
	private TroopsInformation      _troopsInfo                    ;
	/// <summary>
	/// Textures from the current image load; they are kept so disposeTroopsImageTexture can destroy
	/// them.
	/// </summary>
	private List<Texture2D>        _textures               ;
	/// <summary>
	/// Load coroutine created by SetValue; OnEnable starts it once and clears it.
	/// </summary>
	private IEnumerator            _loadRoutine                ;

	//============================================================
	// Accessor.
	//============================================================
	/// <summary> シルエットのアトラス </summary>
	public UIAtlas Atlas	{ set{ _silhouette.atlas = value; } }
	/// <summary>
	/// Both element sprites always show the same image.
	/// </summary>
	public Share.ELEMENT_TYPE Element	{ set{
		string image = GUI_SpriteName.instance.GetElementType( value );
		_elements[0].spriteName = image;
		_elements[1].spriteName = image;
	} }
	/// <summary>
	/// D4 pads to four digits: 7 becomes "No.0007".
	/// </summary>
	public Int32	    No	{ set{ _ID       .text = "No." + String.Format("{0:D4}", value ); } }
	public String	TypeName	{ set{ _type     .text = "タイプ：" + value; } }
	public String	CharaName	{ set{ _tribeSkill.text = value; } }
	public Share.RARITY Rarity	{ set{
		// Same 49-per-step formula as the weapon rarity bar.
		_rarity.width = ( 49 * ( ( int )value + 1 ) );
	} }
	/// <summary>
	/// value is a bonus added to the base HP read from TroopsInfo, so TroopsInfo must already be
	/// set. For example, base 120 and bonus 15 give "120(+15)"; a bonus of 0 gives "120".
	/// </summary>
	public Int32	Hp	{ set{
		Int32 orgVal = TroopsInfo.TroopsData.hp;
		if( value != 0 ) { _hp.text    = String.Format( "{0}(+{1})", orgVal, value ); }
		else             { _hp.text    = orgVal.ToString(); }
	} }
	public Int32	Atk	{ set{
		// The base shown here is AttackWithWeapon, not the bare attack.
		Int32 orgVal = TroopsInfo.TroopsData.AttackWithWeapon;
		if( value != 0 ) { _atk.text   = String.Format( "{0}(+{1})", orgVal, value ); }
		else             { _atk.text   = orgVal.ToString(); }
	} }
	public Int32	Speed	{ set{
		Int32 orgVal = (Int32)TroopsInfo.TroopsData.speed;
		if( value != 0 ) { _speed.text = String.Format( "{0}(+{1})", orgVal, value ); }
		else             { _speed.text = orgVal.ToString(); }
	} }
	/// <summary>
	/// Also overwrites _type, the same label the TypeName setter writes.
	/// </summary>
	public Share.ATTACK_ICON_TYPE AttackType	{ set{
		_attackType.spriteName = GUI_SpriteName.instance.GetAttackType( value );
		_type      .text = ShareTroopsDB.inst.AttackIconStr( value );
	}}
	/// <summary>
	/// Zero or negative values show "--".
	/// </summary>
	public Int32	GachaScore	{ set{ if( 0 < value ) { _gachaScore.text     = value.ToString(); } else { _gachaScore.text     = "--"; } }}
	public Int32 Combo	    { set{ _combo     .text     = value.ToString(); } }
	public String	OffenseSkillName	    { set{ _offenseSkillName.text    = value.ToString(); } }
	public String	OffenseSkillInfo    { set{ _offenseSkillInfo.text    = value.ToString(); } }
	public String	DefenseSkillName    { set{ _defenseSkillName.text    = value.ToString(); } }
	public String	DefenseSkillInfo    { set{ _defenseSkillInfo.text    = value.ToString(); } }

	//-------------------------------------------
	private TroopsInformation TroopsInfo { get{ return _troopsInfo; } set{ _troopsInfo = value; SetValue();
		//戦士所持数の表示を更新
		_storeNum.text = String.Format( "{0}体所持", ShareTroopsDB.inst.GetStoreNumOfTroops(_troopsInfo.ParamInfo.No) );
		
		if( _lock != null ){
		_lock.isLocked = TroopsInfo.TroopsData.IsLocked;
		}
	}}
	//-------------------------------------------
	public Boolean ShowTroopsDataOutsideTown( Share.TroopsData troopsData )
	//-------------------------------------------
	{
		// Returns false and changes nothing if the data has no TroopsInfo. Otherwise it opens with
		// show(true) instead of the controller and hides the owned count.
		TroopsInformation troopsInfo = troopsData.TroopsInfo;
		if( troopsInfo == null ){
			return false;
		}
		this.TroopsInfo = troopsInfo;

		_storeNum.gameObject.SetActive(false);	//所持数を非表示
		show(true);

		return true;
	}

	//-------------------------------------------
	public void Show( Share.TroopsData troopsData, Boolean showLockTool=true  ) { if( troopsData == null ){ return; }
		// OnDisable re-enables the lock tool, so hiding it here lasts only until the screen
		// closes.
		_lock.gameObject.SetActive(showLockTool);

		//===== 新規戦士データなら、New取得フラグを解除する =====
		if( ShareFlagDB.instance.IsNewTroopsData( troopsData.Uid ) == true ){
			// Viewing a troop clears its "new" flag before the data is displayed.
			ShareFlagDB.instance.RemoveTroosDataNewFlag( troopsData.Uid );
		}

		this.TroopsInfo = troopsData.TroopsInfo;
		// Opened after the data is assigned so that OnEnable finds the pending image load.
		controller.Open( GUIEnum.MainContents.TroopsStatus );
	}
	//-------------------------------------------
	public void ShowActing( Share.TroopsData troopsData ) { if( troopsData == null ){ return; }
		// Hidden here and restored by OnDisable.
		_storeNum.gameObject.SetActive(false);	//所持数を非表示

		//貼り付けコライダーを有効にする
		if( _silhouetteCloser != null ){
			_silhouetteCloser.gameObject.SetActive( true );
		}

		this.TroopsInfo = troopsData.TroopsInfo;
		controller.Open( GUIEnum.MainContents.TroopsStatus );
	}

	//-------------------------------------------
	public override void setupLayout( GUI_TownB_ContentsLayout layout, UIPanel panel )
	//-------------------------------------------
	{
		
		//TroopsSilhouette情報の更新
		_tags.leftAnchor.target		 = panel.transform;
		// Tags span the panel's width and hang below the layout header.
		_tags.rightAnchor.target	 = panel.transform;
		_tags.topAnchor.target		 = layout.headerTransform;

		//TroopsSilhouetteツマミ用UIの更新
		_TroopsSilhouette.rightAnchor.target	 = panel.transform;														//横幅はSourceRoot範囲一杯で貼り付ける
		_TroopsSilhouette.bottomAnchor.target	 = panel.transform;														//下部分はSourceRoot範囲一杯で貼り付ける
		// The silhouette area fills the panel to the right and bottom, with its top tied to the
		// layout's middle transform.
		_TroopsSilhouette.topAnchor.target		 = layout.middleTransform;		//上部分はStatus説明タグ（下）に合わせる

		//Shopボタンを更新
		_market.topAnchor.target 	 = panel.transform;

		//Dbgボタンの更新
		_dbg.dbgRoot.bottomAnchor.target = panel.transform;		
	}
	

	//-------------------------------------------
	private void Awake()
	//-------------------------------------------
	{
		// Created in Awake so it exists before any load callback or OnDisable can use it.
		_textures = new List<Texture2D>();
		// Runs in Awake so the debug root is hidden before the first frame.
		initDbg();
	}

	//-------------------------------------------
	private void Start()
	//-------------------------------------------
	{
		//-----------------------------------
		// ロック/アンロックボタンのイベントリスナー登録
		//-----------------------------------
		if( _lock != null ){
			// Ignored when no troop is shown. The communicating flag stays set until the server
			// callback clears it.
			_lock.onClickedEvt += ( isUnlock ) => {
				if( this.TroopsInfo == null ){
					return;
				}
				GUI_ServerCommunicate.Instance.communicating= true;
				ShareTroopsDB.inst.LockTroopsAsync( 
					this.TroopsInfo.TroopsData.Uid, isUnlock,
					( result, serverCode ) => {
						GUI_ServerCommunicate.Instance.communicating = false;

						if( serverCode != SERVER_CODE.OK ){
							GUI_TownB_AlertBasic alertBasic= GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
							// The alert is placed one depth below this screen's panel.
							alertBasic.thisWindow.panelDepth= controller.panel.depth - 1;
							alertBasic.showServerCommonError( 0, serverCode, null );
						} else {
							// The lock state comes from the server result rather than the
							// requested value.
							_lock.updateLockState( result );
						}
					} );
			};
		}

		if( _silhouetteCloser != null ){
			//-----------------------------------
			// tap event
			//-----------------------------------
			UIEventListener.Get( _silhouetteCloser.gameObject ).onClick += ( GameObject sender ) => {
				ShareAction.Instance.GameAction( ACTION.CLOSE, null );
				controller.Back(true);
			};
		}
		//-----------------------------------
		// pattern name limiting
		//-----------------------------------
		GameObject go = _silhouette.gameObject;
		
		// Size, depth, sprite list, name and position are read before the sprite is destroyed, so
		// they can be copied to the replacement.
		Int32 height = _silhouette.height;
		Int32 width  = _silhouette.width;
		Int32 depth  = _silhouette.depth;
		
		List<UISpriteData> sprites = _silhouette.atlas.spriteList;
		String spriteName          = _silhouette.spriteName;
		
		// The atlas material is cloned so that textures set later change this copy, not the shared
		// atlas material.
		Material mat = UnityEngine.Object.Instantiate( _silhouette.atlas.spriteMaterial ) as Material;
		Vector3 pos  = _silhouette.transform.localPosition;
		
		UnityEngine.Object.Destroy( _silhouette );
		_silhouette = go.AddComponent<UISprite>();

		// The new atlas lives on the same GameObject and holds the original sprite list plus the
		// cloned material.
		UIAtlas atlas = go.AddComponent<UIAtlas>();
		atlas.spriteList = sprites;
		atlas.spriteMaterial = mat;

		_silhouette.atlas = atlas;
		_silhouette.height = height;
		_silhouette.width = width;
		_silhouette.depth = depth;
		_silhouette.spriteName = spriteName;
		_silhouette.transform.localPosition = pos;
	}
	//-------------------------------------------
	private void OnEnable()
	//-------------------------------------------
	{
		// A load prepared while disabled starts here; clearing it afterwards stops a later enable
		// from starting it again.
		if( _loadRoutine != null ){
			StartCoroutine( _loadRoutine );	//キャラクター画像の非同期ロード開始
		}
		_loadRoutine = null;
	}
	//-------------------------------------------
	private void OnDisable()
	//-------------------------------------------
	{
		// Undoes what the Show variants change: textures are freed, the owned count and lock tool
		// are shown, and the closer is disabled.
		disposeTroopsImageTexture();
		
		//所持数とロック/アンロックボタンの可視化
		_storeNum.gameObject.SetActive(true);

		if( _lock != null ){
			_lock.hideLabel();
			_lock.gameObject.SetActive(true);
		}

		if( _silhouetteCloser != null ){
			_silhouetteCloser.gameObject.SetActive( false );
		}
	}

	//-------------------------------------------
	private void disposeTroopsImageTexture()
	//-------------------------------------------
	{
		// unload
		foreach( Texture2D tex in _textures ){
			// allowDestroyingAssets is true, so texture assets are destroyed too.
			UnityEngine.Object.DestroyImmediate( tex, true );
		}
		_textures.Clear();
		// Unloads every unreferenced asset, not just this screen's.
		Resources.UnloadUnusedAssets();		//全リソースアンロード

		// Clears the exit handler that the load callback registered.
		CityMain.setExitEvent(null);
	}

	//-------------------------------------------
	void setWeapon( Share.WeaponParameterInformation weapon )
	//-------------------------------------------
	{
		_weaponInfo.setWeapon( weapon );
		
		// HP and speed always get a bonus of 0; only attack uses the weapon's Attack value.
		if( weapon == null ){
			Hp  = 0;
			Atk   = 0;
			Speed = 0;
		} else {
			Hp  = 0;
			Atk   = weapon.Attack;
			Speed = 0;
		}
	}

	//-------------------------------------------
	private void setSpSkill( Share.SpecialAttackParameterInfomation spAtk, Int32 level )
	//-------------------------------------------
	{
		// A skill counts only when it exists and its skillLevel is above 0. Level shows as
		// current/max, such as "3/10", and the recast count is taken at that level.
		if( ( spAtk != null ) && ( spAtk.skillLevel > 0 ) ){
			_spSkillName.text   = spAtk.name;
			_spSkillInfo.text   = spAtk.info;
			_spSkillLevel.text     = String.Format( "{0}/{1}", level, spAtk.SkillLevelMax );
			_spSkillRecast.text = spAtk.GetRecastComboCountByLevel( level ).ToString();
		} else {
			_spSkillName.text   = "なし";
			_spSkillInfo.text   = "";
			_spSkillLevel.text     = "--";
			_spSkillRecast.text = "--";
		}
	}

	//-------------------------------------------
	private void SetValue()
	//-------------------------------------------
	{
		//----- アイコン設定 -----
		{
			// The icon is chosen by the troop's parameter number.
			String imageName = GUI_SpriteName.instance.GetTroopsSlotImage( this.TroopsInfo.ParamInfo.No );
			_icon.spriteName = imageName;
		}
		
		TroopsData troopsData = this.TroopsInfo.TroopsData;
		TroopsParameterInformation Soldier = this.TroopsInfo.ParamInfo;
		TroopsDetailParameterInformation Prestige = this.TroopsInfo.DetailInfo;
		
		//----- 攻撃方法 -----
		AttackType = Soldier.AttackIcon;
		
		//----- 属性 -----
		Element = Soldier.Element;

		//----- NO -----
		No = Soldier.No;

		//----- タイプ -----
		_troopsType.text      = "タイプ：" + ShareTroopsDB.inst.TroopsTypeStr( this.TroopsInfo.DetailInfo.TroopsType );

		//----- キャラクタ名 -----
		CharaName = troopsData.Name;

		//----- レア度(星表示) -----
		Rarity = Soldier.Rarity;

		//----- スタミナ -----
		String tmp = evrovel.unity.Utils.UILabelColorText( new Color32(0x50, 0x40, 0x1f, 0) );
		{
			// Shows the level, or "最大" at the level cap, over the limit-exceed maximum. For
			// example, level 35 with a maximum of 80 gives tmp + "35/80[-]".
			String  maxStr;
			if( troopsData.IsLevelMax == false ){ maxStr =     troopsData.Level.ToString(); }
			else                       { maxStr = "最大"; }

			// When the limit can be exceeded, both numbers get an extra color tag, and each [-]
			// closes one tag.
			if( troopsData.CanExceedLimit == true ){
				String yellow = evrovel.unity.Utils.UILabelColorText( Share.TroopsData.INCREASE_ATK_COLOR );
				_stamina.text = String.Format( "{0}{1}{2}[-]/{1}{3}[-][-]", tmp, yellow, maxStr, troopsData.LimitExceedMaxLevel );
			} else {
				_stamina.text   = String.Format( "{0}{1}/{2}[-]", tmp, maxStr, troopsData.LimitExceedMaxLevel );
			}
		}
	
		//----- 祭壇移動 -----
		GachaScore = 0;


		//----- コンボ数 -----
		Combo = troopsData.SpecialAttackRecastComboCount;

		//----- 必殺技 -----
		setSpSkill( this.TroopsInfo.SpecialAttack, troopsData.SkillLevel );

		//----- 攻撃スキル -----
		Share.OffenseSkillParameterInfomation offense = this.TroopsInfo.OffenseSkill;
		// Offense skill labels are blanked unless the skill exists with a level above 0; defense
		// below follows the same rule.
		if( ( offense != null ) && ( offense.skillLevel > 0 ) ){
			OffenseSkillName = offense.name;
			OffenseSkillInfo = offense.info;
		}else {
			OffenseSkillName = "";
			OffenseSkillInfo = "";
		}

		//----- 防御スキル -----
		Share.DefenseSkillParameterInfomation defense = this.TroopsInfo.DefenseSkill;
		if( ( defense != null ) && ( defense.skillLevel > 0 ) ){
			DefenseSkillName = defense.name;
			DefenseSkillInfo = defense.info;
		}else {
			DefenseSkillName = "";
			DefenseSkillInfo = "";
		}

		//----- 武器装備 -----
		setWeapon( troopsData.TownWeaponParam );
		
		// The silhouette stays hidden and the wait indicator stays shown until the image load
		// succeeds or fails.
		_silhouette.gameObject.SetActive( false );	//シルエットを非表示(キャラクター画像に切り替えるエフェクトに使う)
		_wait   .gameObject.SetActive( true );

		// キャラクター画像をロード
		_loadRoutine = GUI_AssetBundle.instance.GetTroopsImg( this.TroopsInfo.ParamInfo.No, ( tex, outlineTex ) => {
			// Both textures are recorded for disposal, and the exit event is registered so they
			// are also freed when the town exits.
			_textures.Add( tex );
			_textures.Add( outlineTex );
			CityMain.setExitEvent( disposeTroopsImageTexture );
			
			_wait.gameObject.SetActive(false);
			
			// キャラクター画像を適用
			_silhouette.material.SetTexture("_MainTex", tex);
			_silhouette.material.SetTexture("_AlphaTex", outlineTex);
			_silhouette.gameObject.SetActive(true);
		}, ( errorMess ) => {
			// キャラクター非同期ロード失敗
			Debug.LogError(errorMess);
			// On failure only the wait indicator is hidden, and the silhouette stays hidden.
			_wait.gameObject.SetActive(false);
		} );
		
		//dbg
		if( _dbg.isShowDbg == true ){
			// Lets the debug arrows start from the troop currently shown.
			_dbg.currentNo = this.TroopsInfo.ParamInfo.No;
		}
	}

	#region debug
	//============================================================
	// debug.
	//============================================================
	private void initDbg(){
		// With debug off, no debug handlers are registered.
		if( _dbg.isShowDbg == false ){
			_dbg.dbgRoot.gameObject.SetActive( false );
			return;
		}
		_dbg.dbgRoot.gameObject.SetActive( true );

		// set tap event procedure
		UIEventListener.Get( _dbg.rightButton.gameObject ).onClick += ( go ) => {
			// IndexOf returns -1 when currentNo is not in the list. Right then goes to index 0,
			// and left goes to -2, which wraps to the last entry.
			int currentIndex = Array.IndexOf( _dbg.troopsNos, _dbg.currentNo );
			currentIndex++;
			if( _dbg.troopsNos.Length <= currentIndex ){
				currentIndex = 0;
			}
			_dbg.currentNo = _dbg.troopsNos[ currentIndex ];
			dbgUpdateImg( _dbg.currentNo );
		};
		UIEventListener.Get( _dbg.leftButton.gameObject ).onClick += ( go ) => {
			int currentIndex = Array.IndexOf( _dbg.troopsNos, _dbg.currentNo );
			currentIndex--;
			if( currentIndex < 0 ){
				currentIndex = _dbg.troopsNos.Length-1;
			}
			_dbg.currentNo = _dbg.troopsNos[ currentIndex ];
			dbgUpdateImg( _dbg.currentNo );
		};

		_dbg.input.onSubmit.Add( new EventDelegate( () => {
			String val = UIInput.current.value;
			try  {
				// Non-numeric input throws and is ignored; valid input snaps to the nearest listed
				// number.
				Int32 finalNo = Convert.ToInt32( val );
				finalNo = nearNo( finalNo );
				_dbg.noLabel.text       = finalNo.ToString( "D4" );
				_dbg.currentNo         = finalNo;
				dbgUpdateImg( finalNo );
			} catch( Exception ) {}
		}));
	}
	
	//--------------------------------------------------
	public int nearNo( int target ){
		//--------------------------------------------------
		Int32 minAbs = 99999;
		// Returns the closest listed number, and the first one on ties. With {10, 20, 30}, 24
		// gives 20 and 25 also gives 20. Differences of 99999 or more leave index 0.
		int mineIndex = 0;
		for( int i=0; i< _dbg.troopsNos.Length; i++ ){
			Int32 tmp = Mathf.Abs(target - _dbg.troopsNos[i]);
			if( tmp == 0 ) return _dbg.troopsNos[i];
			if( tmp < minAbs ){
				minAbs =  tmp;
				mineIndex = i;
			}
		}
		return _dbg.troopsNos[mineIndex];
	}
	
	//--------------------------------------------------
	/// <summary>
	///   [Dbg] 指定した番号の戦士画像表示に切り替える
	/// </summary>
	//--------------------------------------------------
	public void dbgUpdateImg( Int32 newNO ){
		
		//------------------------
		// 今回表示する戦士情報を用意
		//------------------------
		_dbg.noLabel.text       = "No." + newNO.ToString();
		// Only the number and icon change; the other labels keep the previous troop's data.
		_ID.text        = "No." + newNO.ToString( "D4" );

		string imageName = GUI_SpriteName.instance.GetTroopsSlotImage( newNO );
		_icon.spriteName   = imageName;

		//------------------------
		// 表示を切り替える
		//------------------------
		_silhouette.gameObject.SetActive(false);
		_wait   .gameObject.SetActive(true);
		
		// isCreating is false during the load and is set back to true on both success and failure.
		GUI_TownB_Properties.Instance.isCreating = false;
		
		// キャラクター画像をロード
		_loadRoutine = GUI_AssetBundle.instance.GetTroopsImg( newNO, ( tex, outlineTex ) => {


			GUI_TownB_Properties.Instance.isCreating = true;// トークン作成処理を再開してもよい
			_wait.gameObject.SetActive(false);
			
			// キャラクター画像を適用
			_silhouette.material.SetTexture("_MainTex", tex);
			_silhouette.material.SetTexture("_AlphaTex", outlineTex);
			_silhouette.gameObject.SetActive(true);
		}, ( errorMess ) => {
			// キャラクター非同期ロード失敗
			GUI_TownB_Properties.Instance.isCreating = true;// トークン作成処理を再開してもよい
			_wait.gameObject.SetActive(false);
		} );
		// Unlike SetValue, this starts the load at once instead of waiting for OnEnable.
		StartCoroutine( _loadRoutine );
	}
	#endregion
}
