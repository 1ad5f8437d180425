/*
 * Equips or removes the weapon of one troop. Two clones of an item template are kept: itemViewNow
 * shows the equipped weapon and itemViewPrevious the weapon chosen for equipping, whose gold cost
 * is shown through jewelOut. The equip and unequip buttons run checks, open alerts or
 * confirmations, and call ShareCombine's async methods while the communicating flag is raised. On
 * success the views are refreshed, and after equipping the candidate view slides into the equipped
 * slot and the two views swap roles.
 */
using System.Text;
using UnityEngine;
using System.Collections;

public partial class GUI_TownB_EquipmentWeapon : GUI_TownB_Contents {

	[SerializeField]private GUI_TownB_DetailTroopsView				detailTroopsView		= null;
	[SerializeField]private GUI_TownB_ItemSimpleView				itemView				= null;
	[SerializeField]private UIButton								buttonEquipWeapon		= null;
	[SerializeField]private UIButton								buttonUnEquipWeapon		= null;
	[SerializeField]private UILabel									labelJewel				= null;
	[SerializeField]private UILabel									labelUnEquipWeaponJewel	= null;
	[SerializeField]private UIWidget								emptyItemView			= null;
	[SerializeField]private UIWidget								indicatorUnEquipWeapon	= null;
	[SerializeField]private Transform								labelsRoot				= null;
	[SerializeField]private Transform								itemViewsRoot			= null;

	//兵舎データ
	private	Share.TroopsData										baseTroopData			= null;

	/// <summary>
	/// Clone under labelsRoot showing the currently equipped weapon; after a successful equip it is
	/// exchanged with itemViewPrevious.
	/// </summary>
	private GUI_TownB_ItemSimpleView								itemViewNow				= null;
	/// <summary>
	/// Clone under itemViewsRoot holding the weapon chosen for equipping; null data means nothing
	/// is chosen.
	/// </summary>
	private GUI_TownB_ItemSimpleView								itemViewPrevious		= null;
	/// <summary>
	/// Captured in Awake so the cost label can return from red to its authored colour.
	/// </summary>
	private Color													originalJewelColor		= Color.white;
	// 差分をグローバルに持つだけも良いかと.
	private int jewelOut
	{
		get { return m_jewelOut; }
		// Setting the cost also updates the label and compares it with the player's gold: a cost
		// of 1500 against 1000 gold shows "1,500" in red and leaves m_JewelDefferent at 500, which
		// EquipWeaponProc treats as not enough gold.
		set{
			m_jewelOut = value;
			Share.SharePlayerData userData = SharePlayerDB.instance.GetPlayerData();
			labelJewel.text = m_jewelOut.ToString( "#,###0" );
			m_JewelDefferent = m_jewelOut - userData.gold;
			labelJewel.color = ( m_JewelDefferent > 0 ) ? Color.red : originalJewelColor;
		}
	}
	private int m_jewelOut;
	private int m_JewelDefferent;

	public void show( Share.TroopsData basetroopsData )
	{
		// Stored before opening, since showing() and every button handler read this troop.
		baseTroopData	= basetroopsData;
		controller.Open( GUIEnum.MainContents.EquipmentWeapon );
	}

	public void selectWeapon( Share.WeaponParameterInformation WeaponInfo )
	{
		// A chosen weapon fills the candidate slot and sets its cost; null clears the slot, shows
		// the empty placeholder and sets the cost to 0.
		if( WeaponInfo != null ){
			itemViewPrevious.show( true );
			itemViewPrevious.setWeapon( WeaponInfo, WeaponInfo.successGrade, -1 );
			emptyItemView.gameObject.SetActive( false );
			jewelOut			= ShareCombine.Instance.GetRequireGoldEquipWEapon( WeaponInfo );
		}
		else{
			itemViewPrevious.data	= null;
			itemViewPrevious.hide();
			emptyItemView.gameObject.SetActive( true );
			jewelOut = 0;
		}
		// The troop detail view previews the candidate, or null, before controller.Back returns to
		// the previous contents.
		this.detailTroopsView.setWeaponInfo( WeaponInfo );
		controller.Back( true );
	}

	public override void setupLayout( GUI_TownB_ContentsLayout layout, UIPanel panel )
	{
		UIWidget widget = GetComponent<UIWidget>();
		// Only top, left and right follow the layout's middle transform; the bottom anchor keeps
		// its authored setting.
		widget.topAnchor.target 	= layout.middleTransform;
		widget.leftAnchor.target 	= layout.middleTransform;
		widget.rightAnchor.target 	= layout.middleTransform;
	}

	void Awake()
	{
		// Read before anything can assign jewelOut, whose setter recolours the label.
		this.originalJewelColor = labelJewel.color;
		this.setupItemView();
	}

	void OnEnable()
	{
		side.PlayerDataInfo.showItems( GUI_TownB_SidePlayerDataInfo.DataType.jewelAndGold );
	}

	void OnDisable()
	{
		this.indicatorUnEquipWeapon.gameObject.SetActive( false );
		this.side.PlayerDataInfo.hide();
	}

	protected override void showing()
	{
		this.indicatorUnEquipWeapon.gameObject.SetActive( false );
		this.detailTroopsView.setTroopsData( this.baseTroopData, true );
		// An id of 0 counts as no weapon, the same as a null parameter.
		if( this.baseTroopData.TownWeaponParam != null && this.baseTroopData.TownWeaponParam.id != 0 ) {
			Share.WeaponParameterInformation	info = this.baseTroopData.TownWeaponParam;
			this.itemViewNow.setWeapon( info, info.successGrade, -1 );
			this.itemViewNow.show( true );
			int needJewel		= ShareCombine.Instance.GetRequireJewelUnEquipWeapon( info );
			labelUnEquipWeaponJewel.text	= "×" + needJewel.ToString( "#,###0" );
		}
		else {
			this.itemViewNow.hide();
			this.emptyItemView.gameObject.SetActive( true );
			labelUnEquipWeaponJewel.text	= "×0";
		}
		// The cost label is reset to 0 in its authored colour because the candidate slot is
		// emptied below.
		labelJewel.text 	= 0.ToString();
		labelJewel.color	= originalJewelColor;
		this.itemViewPrevious.data				= null;
		this.itemViewPrevious.hide();
	}

	void setupItemView()
	{
		// object作り直し.
		evrovel.unity.Utils.DestroyAllChildren( labelsRoot );
		// Existing children are destroyed first so the two clones are not created twice.
		evrovel.unity.Utils.DestroyAllChildren( itemViewsRoot );
		//装備している武具
		itemViewNow				= NGUITools.AddChild( this.labelsRoot.gameObject, this.itemView.gameObject ).GetComponent<GUI_TownB_ItemSimpleView>();
		itemViewNow.name		= itemView.name;
		// Each clone's depth is raised by 10 relative to the template.
		itemViewNow.addDepth( 10 );
		//装備予定の武具
		itemViewPrevious		= NGUITools.AddChild( this.itemViewsRoot.gameObject, this.itemView.gameObject ).GetComponent<GUI_TownB_ItemSimpleView>();
		itemViewPrevious.name	= itemView.name;
		itemViewPrevious.addDepth( 10 );

		// Handlers are attached here, from Awake via setupItemView.
		observeEvt();
	}
	void observeEvt()
	{
		ShareAction action = ShareAction.Instance;
		
		//兵舎部隊詳細長押し
		this.detailTroopsView.longPressedEvt += delegate( Share.TroopsData defaultData ){
			action.GameAction( Share.ACTION.LONG_PRESS, null );
			controller.getContents<GUI_TownB_TroopsStatus>().Show( defaultData, true );
		};
		//武具タップ
		UIEventListener.Get( this.itemViewsRoot.gameObject ).onClick += delegate( GameObject go ) {
			action.GameAction( Share.ACTION.TAP, null );
			GUI_TownB_ItemList itemList = controller.getContents<GUI_TownB_ItemList>();
			itemList.showSelectEquipment( this.baseTroopData );
		};
		//解除ボタン
		UIEventListener.Get( buttonUnEquipWeapon.gameObject ).onClick += delegate( GameObject go ) {
			this.unEquipWeaponProc();
		};
		//装備ボタン
		UIEventListener.Get( buttonEquipWeapon.gameObject ).onClick += delegate( GameObject go ) {
			this.EquipWeaponProc();
		};
	}
	
	void unEquipWeaponProc()
	{
		// Alerts are placed one depth below the fade panel's depth.
		int				BattleLevel	    = controller.fade.depth - 1;
		var		alertContents			= GUI_TownB_AlertWindowEx.Instance.contents;
		var		info					= this.baseTroopData.TownWeaponParam;

		// Checks run in order: no equipped weapon, then full item storage, then a confirmation
		// showing the removal cost; the server is called only after the player confirms.
		if( this.baseTroopData.TownWeaponParam == null ) {
			GUI_TownB_AlertBasic	alert	= alertContents.alertBasic;
			alert.thisWindow.panelDepth	= BattleLevel;
			alert.show( "武具を装備していません", "武具を装備していないため\nはずすことはできません。", null );
			return;
		}

		//アイテム所持数オーバー
		if( ShareItemDB.Instance.IsStoreOverItemData() ){
			var	alert			= alertContents.alertItemDataOver;
			alert.thisWindow.panelDepth	= controller.fade.depth - 1;
			alert.showAlert( true );
			return;
		}

		//武具を外す確認
		int needJewel		= ShareCombine.Instance.GetRequireJewelUnEquipWeapon( info );
		alertContents.alertConfirmBuy.thisWindow.panelDepth	= BattleLevel;
		alertContents.alertConfirmBuy.showConofirmUnEquipWeapon( needJewel
			, delegate() {
				//通信中
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
				// The communicating flag raised just before is cleared first in the callback, on
				// failure and on success.
				ShareCombine.Instance.UnEquipWeaponAsync( this.baseTroopData
					, delegate( Share.SERVER_BARRACKS_CODE barrackCode, Share.SERVER_CODE serverCode ) {
						//通信終了
						SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

						//エラー処理
						if( barrackCode != Share.SERVER_BARRACKS_CODE.OK
						 || serverCode	!= Share.SERVER_CODE.OK ) {
							// Any non-OK barracks or server code shows the common error alert and
							// leaves the views unchanged.
							ShareAction.Instance.GameAction( Share.ACTION.TAP, null );
							GUI_TownB_AlertBasic	alert	= alertContents.alertBasic;
							alert.thisWindow.panelDepth	= BattleLevel;
							alert.showServerCommonError( ( int )barrackCode, serverCode );
							return;

						}

						//効果音は挟み噛み合うエフェクトを呼ぶ前に
						ShareAction.Instance.GameAction( Share.ACTION.BUY, null );

						// After removal the shown removal cost is 0, the detail view is redrawn
						// with the candidate weapon if one is chosen, and the equipped view is
						// hidden.
						labelUnEquipWeaponJewel.text	= "×0";
						//兵舎情報を再描画する
						this.detailTroopsView.setTroopsData( this.baseTroopData, true );
						this.detailTroopsView.setWeaponInfo( this.itemViewPrevious.data as Share.WeaponParameterInformation );
						this.itemViewNow.hide();
						//いったん外す
						StartCoroutine( this.showUnEquipIndicator() );
					});
			} );
	}
	
	/// <summary>
	/// Shows the removal indicator at full opacity for 3 seconds, then fades it over 0.5 seconds:
	/// after 0.25 seconds alpha is 0.5, and the loop ends on the first frame whose alpha is 0 or
	/// less.
	/// </summary>
	IEnumerator showUnEquipIndicator()
	{
		indicatorUnEquipWeapon.alpha 		= 1.0f;
		indicatorUnEquipWeapon.gameObject.SetActive( true );
		yield return new WaitForSeconds( 3.0f );
		//時間計算.
		float	alpha	= 1.0f;
		float	time	= 0.5f;
		float	moveTime= 0.0f;
		//とりあえず徐々に非表示.
		
		for( ; 0 < alpha; ) {
			alpha			= 1.0f - moveTime/time;
			indicatorUnEquipWeapon.alpha = alpha;
			moveTime		+= Time.deltaTime;
			yield return null;
		}
		//終わったら念の為消しとく
		indicatorUnEquipWeapon.gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Checks run in order: a candidate must be chosen, its cost must not exceed the player's gold,
	/// and an already equipped weapon needs confirmation that it will be overwritten and lost;
	/// onEquipWeapon runs when all pass or on that confirmation.
	/// </summary>
	void EquipWeaponProc()
	{
		var alertContents 		= GUI_TownB_AlertWindowEx.Instance.contents;
		int battleLevel 		= controller.fade.depth - 1;

		//武具選択チェック
		if( this.itemViewPrevious.data == null ){

			//効果音追加
			ShareAction.Instance.GameAction( Share.ACTION.TAP, null );

			alertContents.alertBasic.thisWindow.panelDepth	= battleLevel;
			alertContents.alertBasic.show(
				"武具を選択してください",
				"装備する武具が選択されていません。\n武具を選択してから\n「装備する」をタップしてください。",
				null
			);
			return;
		}

		//所持金チェック
		if( 0 < m_JewelDefferent ){

			//効果音追加
			ShareAction.Instance.GameAction( Share.ACTION.TAP, null );

			alertContents.alertBasic.thisWindow.panelDepth	= battleLevel;
			alertContents.alertBasic.showLackGold(
				"この武具の装備",
				"装備することができません。"
			);
			return;
		}

		//上書きチェック
		if( this.baseTroopData.TownWeaponNo !=	0 ){

			//効果音追加
			ShareAction.Instance.GameAction( Share.ACTION.TAP, null );

			string title = "装備上書きの確認";
			StringBuilder message = new StringBuilder();
			message.AppendLine( "すでに武具が装備されています。" );
			message.AppendLine( "武具を上書きして装備しますか？" );
			message.Append( "上書きされた武具はなくなります。" );
			string equip = "装備する";
			string cancel = "やめる";
			alertContents.alertConfirmBasic.thisWindow.panelDepth = battleLevel;
			alertContents.alertConfirmBasic.playCancelAction = true;
			// Cancelling passes no callback, so nothing is equipped.
			alertContents.alertConfirmBasic.show(
				title, message.ToString(),
				equip, cancel,
				delegate(){
					this.onEquipWeapon();
				},
				null
			);

			return;
		}

		// No weapon is equipped yet, so equipping proceeds without asking.
		this.onEquipWeapon();
	}

	private void onEquipWeapon()
	{
		
		//通信中
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;

		// The candidate's data is read at the moment the request is sent.
		Share.WeaponParameterInformation	info	= itemViewPrevious.data as Share.WeaponParameterInformation;

		//つけ替え
		ShareCombine.Instance.EquipWeaponAsync( baseTroopData, info, 
			delegate( Share.SERVER_BARRACKS_CODE barrackCode, Share.SERVER_CODE serverCode ) {
				//通信終了
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

				//エラー処理
				if( barrackCode != Share.SERVER_BARRACKS_CODE.OK
				 || serverCode	!= Share.SERVER_CODE.OK ) {
					ShareAction.Instance.GameAction( Share.ACTION.TAP, null );
					GUI_TownB_AlertBasic	alert	= GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
					alert.thisWindow.panelDepth	= this.controller.fade.depth - 1;
					alert.showServerCommonError( ( int )barrackCode, serverCode );
					return;

				}

				// The slide animation runs only after the server reports success.
				showEquipWeaponAnimation();
			});
	}

	void showEquipWeaponAnimation()
	{
		ShareAction.Instance.GameAction( Share.ACTION.OK, null );
		//ボタンを使用不可
		SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse = false;
		//新しく持ってくる装備を上にしておく
		itemViewPrevious.addDepthWithFont( 1000 );
		//あわせて親をItemListにする
		this.emptyItemView.gameObject.SetActive( true );
		// Reparenting keeps the candidate's world position, so the tween to local (0, 0, 0) slides
		// it from its slot into the equipped slot over 1 second, drawn 1000 depth higher so it
		// passes over other widgets, while the empty placeholder fills the slot it leaves.
		itemViewPrevious.transform.parent	= this.labelsRoot.transform;
		//ボタンを使用不可
		SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse	= false;
		//今装備しているので、装備予定のところに持ってくる
		iTween.MoveTo( itemViewPrevious.gameObject, iTween.Hash(
			"x"			, 0,
			"y"			, 0,
			"z"			, 0,
			"isLocal"	, true,
			"time"		, 1.0f,
			"oncomplete", new System.Action( delegate() {
			//元の武具
			SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse = true;
			// On arrival the depth boost is removed and the views swap: the old equipped view
			// becomes the hidden, empty candidate back under itemViewsRoot at its origin.
			itemViewPrevious.addDepthWithFont( -1000 );
			GUI_TownB_ItemSimpleView item			= this.itemViewNow;
			this.itemViewNow						= this.itemViewPrevious;
			this.itemViewPrevious					= item;
			itemViewPrevious.gameObject.SetActive( false );
			itemViewPrevious.transform.parent		= this.itemViewsRoot.transform;
			itemViewPrevious.transform.localPosition= Vector3.zero;
			this.m_JewelDefferent					= 0;
			itemViewPrevious.data				= null;
			SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse		= true;

			this.indicatorUnEquipWeapon.gameObject.SetActive( false );
			this.detailTroopsView.setTroopsData( this.baseTroopData, true );
			// The removal cost label now reflects the newly equipped weapon.
			int needJewel			= ShareCombine.Instance.GetRequireJewelUnEquipWeapon( this.itemViewNow.data as Share.WeaponParameterInformation );
			labelUnEquipWeaponJewel.text	= "×" + needJewel.ToString( "#,###0" );
			// Setting jewelOut to 0 clears the cost label and recomputes the difference against
			// current gold.
			this.jewelOut			= 0;
		})));
	}
	
	/// <summary>
	/// Performs the same steps as the tween completion in showEquipWeaponAnimation.
	/// </summary>
	void onEquiptWeapon()
	{
		SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse = true;
		itemViewPrevious.addDepthWithFont( -1000 );
		GUI_TownB_ItemSimpleView item			= this.itemViewNow;
		this.itemViewNow						= this.itemViewPrevious;
		this.itemViewPrevious					= item;
		itemViewPrevious.gameObject.SetActive( false );
		itemViewPrevious.transform.parent		= this.itemViewsRoot.transform;
		itemViewPrevious.transform.localPosition= Vector3.zero;
		this.m_JewelDefferent					= 0;
		itemViewPrevious.data				= null;
		SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse		= true;

		this.indicatorUnEquipWeapon.gameObject.SetActive( false );
		this.detailTroopsView.setTroopsData( this.baseTroopData, true );

		int needJewel			= ShareCombine.Instance.GetRequireJewelUnEquipWeapon( this.itemViewNow.data as Share.WeaponParameterInformation );
		labelUnEquipWeaponJewel.text	= "×" + needJewel.ToString( "#,###0" );
		this.jewelOut			= 0;
	}
}
