/*
 * Renders one unit as a compact card and, in a second class, the VS medal counter.
 * GUI_TownB_UnitSimpleView takes a TroopsData through setDataFromTroopsInfo and keeps it in the
 * inherited data field. It fills the unit icon, element, attack-type and rarity sprites, then
 * calls setLevelAndCost, which rebuilds the text under the card from the stored level, cost and
 * view type. Its properties tint the card, toggle overlay marks and shift widget depths.
 * GUI_TownB_VSMedal redraws its medal icons whenever the player database raises its update event,
 * and runs a coroutine that rewrites the remaining-time label every tenth of a second.
 */
using UnityEngine;
using System.Collections;
using Share;
using evrovel.unity;
using System.Text;

/// <summary>
/// ユニットを表示するUI
/// </summary>
public partial class GUI_TownB_UnitSimpleView : GUI_TownB_SimpleView {

    //-----------------------------------------
    //	変数
    //-----------------------------------------
    #region variable
    //情報テキスト
    [SerializeField]
    InfoText infoText;

    //下の文章を表示するフラグ
    GUIEnum.UnitSimpleViewType viewType;

	/// <summary>
	/// レベル状態。
	/// 0..強化後にレベルアップした箇所
	/// 1..使用可能
	/// 2..使用出来ないもの
	/// </summary>
	public int ࠆ;

    //装備中マーク表示フラグ
    public bool ࠐ;

	/// <summary>
	/// 閉じたアイコンのような表示を行う
	/// </summary>
	public bool irc;

    /// <summary>
    /// レベル
    /// </summary>
    int level;

	/// <summary>
	/// 本人の状態
	/// </summary>
	bool isOwned;

    /// <summary>
    /// コスト
    /// </summary>
    int cost;

	bool isFlagged;

	//表示部品
	[SerializeField] UISprite	ࢶ;		//背景
	[SerializeField] UISprite	iqy;	//武将アイコン
	[SerializeField] UISprite	ࡥ;		//レアリティ
	[SerializeField] UISprite	ࢱ;		//攻撃タイプ
	[SerializeField] UISprite	ࡔ;		//属性
	[SerializeField] UILabel	ࢄ;		//下の文章
	[SerializeField] UILabel	ࡀ;		//パラメータ
	[SerializeField] UISprite	iqz;	//閉じたアイコン
	[SerializeField] UISprite	irb;	//装備中マーク
	[SerializeField] UISprite	ࠑ;		//リーダーマーク
	[SerializeField] UISprite	_new_icon;	//NEWマーク

	//選択中かどうか
	public bool selected;

	//空き枠の数
	public int spaceNum;

	//選択時に音を鳴らすか
	public bool isSelectedSoundPlay;
    #endregion

    //--------------------------------------------------------------------------------------------------
    //	プロパティ
    //--------------------------------------------------------------------------------------------------
    #region property
	/// <summary>
	/// NEWマーク表示フラグ
	/// </summary>
	public bool isNew { get { return _new_icon.gameObject.activeSelf; } set { _new_icon.gameObject.SetActive(value); } }

	/// <summary>
	/// Write-only: the leader sprite is shown only for UNIT_SLOT_TYPE.LEADER, so any other slot
	/// type, NONE included, hides it.
	/// </summary>
	public Share.UNIT_SLOT_TYPE ࡶ {
		set {
			ࠑ.gameObject.SetActive(value == Share.UNIT_SLOT_TYPE.LEADER);
		}
	}

    /// <summary>
    /// 下の文章を表示するフラグ
    /// </summary>
    public GUIEnum.UnitSimpleViewType ࡨ {
        get { return viewType; }
        // Setting the view type re-renders the under-card text at once, so the text always matches
        // the newest type without a separate refresh call.
        set { viewType = value; updateUnderLabel(); }
    }

	/// <summary>
	/// レベルの状態による色変え。
	/// 0..強化後にレベルアップした箇所
	/// 1..使用可能
	/// 2..使用出来ないもの
	/// </summary>
	public int lvg {
		get { return ࠆ; }
		set {
			ࠆ = value;
			// Values other than 0, 1 and 2 leave the default white, the same as 0; 2 uses a dark
			// grey (64,64,64) rather than Color.gray.
			var c = Color.white;
			switch(ࠆ)
			{
			case 0: 	c = Color.white; break;
			case 1: 	c = Color.gray; break;
			case 2: 	c = new Color32(64,64,64,255); break;
			}
			ࢶ.color = c;
			iqy.color = c;
			ࡥ.color = c;
			ࢱ.color = c;
			ࡔ.color = c;
			ࢄ.color = c;
			// Only the parameter label and the closed-icon sprite are null-checked, so the other
			// six widgets must be assigned in the inspector or this setter throws.
			if (ࡀ ) 	ࡀ.color = c;
			if (iqz) 	iqz.color = c;
		}
	}

    /// <summary>
    /// 装備中マーク表示フラグ
    /// </summary>
    public bool ࡄ {
        get { return ࠐ; }
        // The backing field is public, so writing it directly bypasses this setter and leaves the
        // equipped mark unchanged.
        set { ࠐ = value; irb.gameObject.SetActive(ࠐ); }
    }

	/// <summary>
	/// 閉じたアイコンのような表示を行う
	/// </summary>
	public bool ࡅ {
		get { return irc; }
		// The closed-icon sprite may be left unassigned; the flag is still stored even when there
		// is no sprite to toggle.
		set { irc = value; if( iqz ) iqz.gameObject.SetActive( irc ); }
	}
    #endregion

    //--------------------------------------------------------------------------------------------------
    //	メソッド
    //--------------------------------------------------------------------------------------------------
    #region method
    #region method :: initialize
    #endregion

    #region method :: external API
    #region method :: external API :: public
    /// <summary>
    /// TroopsInfoからUnitSimpleDataを初期化する。
    /// </summary>
    /// <param name="troopsData">Troops data.</param>
    public void setDataFromTroopsInfo(Share.TroopsData troopsData) {
		// data must be set before setLevelAndCost runs, because updateUnderLabel reads it back as
		// a TroopsData to build the text.
		data = troopsData;
		// With null data the card is blanked and the method returns before updating the label, so
		// the under-card text keeps whatever it last showed.
		if (troopsData == null) 	{
			ࡶ = Share.UNIT_SLOT_TYPE.NONE;
			showInImage(false);
			return;
		}
		// Must be set before setLevelAndCost, since updateUnderLabel wraps the level in a colour
		// tag when this flag is true.
		isOwned = troopsData.CanExceedLimit;

		// Re-enables the image parts that an earlier null call or setTroopsData(…, true) may have
		// disabled.
		showInImage(true);
		setTroopsParameter(troopsData.TroopsParam);
		setLevelAndCost(troopsData.Level, troopsData.TroopsParam.LeaderPoint);
	}

	/// <summary>
	/// Set Troops Data.
	/// </summary>
	/// <param name="troopsData">Troops data.</param>
	/// <param name="slotType">Slot type.</param>
	public void setDataFromTroopsInfo(Share.TroopsData troopsData,Share.UNIT_SLOT_TYPE slotType) {
		setDataFromTroopsInfo(troopsData);
		if (troopsData == null) return;
		// The one-argument overload never touches the leader mark for non-null data, so this
		// overload is the way to set it; for null the base call has already cleared it.
		ࡶ = slotType;
	}

    void setTroopsParameter(Share.TroopsParameterInformation parameter) {
        var カードアイコン = GUI_SpriteName.instance;

        // Each sprite name comes from the GUI_SpriteName singleton, looked up by the parameter's
        // number, element, attack icon and rarity.
        iqy.spriteName = カードアイコン.GetTroopsSlotImage(parameter.No);
        ࡔ.spriteName = カードアイコン.GetElementType(parameter.Element);
        ࢱ.spriteName = カードアイコン.GetAttackType(parameter.AttackIcon);
        ࡥ.spriteName = カードアイコン.GetUnitRarityNumber(parameter.Rarity);
    }

	/// <summary>
	/// Set Only TroopsData.
	/// </summary>
	/// <param name="troopsData">Troops data.</param>
	/// <param name="hideIcon">アイコンかくす</param>
	public void setTroopsData(Share.TroopsData troopsData,bool hideIcon) {
		setDataFromTroopsInfo(troopsData);
		if (troopsData != null) {
			// Runs after setDataFromTroopsInfo because that call re-enables the rarity,
			// attack-type and element sprites and resets the unit icon; hiding must override it.
			if( hideIcon ) iqy.spriteName = "unsure";
			ࡥ.enabled = !hideIcon;
			ࢱ.enabled = !hideIcon;
			ࡔ.enabled = !hideIcon;
		}
	}
    /// <summary>
	/// Set Battle Data.
	/// </summary>
	/// <param name="troopsData">Troops data.</param>
	public void setTroopsDataShowWeaponInfo(Share.TroopsData troopsData)
    {
        setDataFromTroopsInfo(troopsData);
    }
	#endregion

	#region method :: external API :: public
	/// <summary>
	/// Set the level and cost.
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	/// <param name="currentCost">Cost.</param>
	public void setLevelAndCost(int currentLevel, int currentCost ) {
        // Stores both values for later re-renders, such as a change of view type, which reuse them
        // without new arguments.
        level = currentLevel;
        cost = currentCost;
        updateUnderLabel();
    }
	#endregion
	#region method :: external API :: public
	/// <summary>
	/// Adds the depth.
	/// </summary>
	/// <param name="depth">Depth.</param>
	public override void addDepth(int depth ) {
		// Adds the same offset to each of these sprites, so their stacking order relative to one
		// another is kept.
		base.addDepth(depth);
		ࠑ.depth += depth;
		iqy.depth += depth;
		ࢱ.depth += depth;
		ࡔ.depth += depth;
		ࡥ.depth += depth;
		irb.depth += depth;
	}

	public override void setDepth(int newDepth) {
		// Uses the background sprite's depth as the reference: a background at 10 and newDepth 15
		// give dif 5, and every shifted widget rises by 5.
		int dif = newDepth - ࢶ.depth;
		addDepth(dif);
	}

	/// <summary>
	/// Shows the info label
	/// </summary>
	/// <param name="info">Info.</param>
	public void showInfoLabel(string info){
		showInfoLabel(info,Color.white);
	}

	/// <summary>
	/// Shows the info label with color
	/// </summary>
	/// <param name="info">Info.</param>
	/// <param name="color">Color.</param>
	public void showInfoLabel(string info, Color color){
		// The plain variant hides the frame background, so calling it after showInfoLabelWithFrame
		// removes the frame.
		infoText._bg.enabled = false;
		infoText._label.text = info;
		infoText._label.color = color;
		infoText._label.gameObject.SetActive(true);
	}

	/// <summary>
	/// Hides the info label.
	/// </summary>
	public void hideInfoLabel(){
		infoText._bg.enabled = false;
		infoText._label.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the info label with frame.
	/// </summary>
	/// <param name="info">Info.</param>
	/// <param name="depth">Depth.</param>
	public void showInfoLabelWithFrame(string info, int depth = 46){
		showInfoLabelWithFrame(info,Color.white,depth);
	}

	/// <summary>
	/// Shows the info label with frame.
	/// </summary>
	/// <param name="info">Info.</param>
	/// <param name="color">Color.</param>
	/// <param name="depth">Depth.</param>
	public void showInfoLabelWithFrame(string info, Color color,int depth = 46){
		// The frame's depth is set outright to the given value (46 by default), not shifted like
		// the card widgets in addDepth.
		infoText._bg.enabled = true;
		infoText._bg.depth = depth;
		infoText._label.text = info;
		infoText._label.color = color;
		infoText._label.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows the rarity.
	/// </summary>
	public void showRarity() {
		// The rarity sprite and the parameter label are toggled as a pair, so exactly one of them
		// is visible after either call.
		ࡥ.gameObject.SetActive(true);
		ࡀ.gameObject.SetActive(false);
	}

    /// <summary>
    /// Shows the parameter.
    /// </summary>
    /// <param name="param">Parameter.</param>
    public void showParameter(int param) {
		ࡥ.gameObject.SetActive(false);
		ࡀ.gameObject.SetActive(true);
		ࡀ.text = param.ToString();
    }

	public void showParameter(string param) {
		ࡥ.gameObject.SetActive(false);
		ࡀ.gameObject.SetActive(true);
		ࡀ.text = param;
	}
    #endregion
    #region method :: external API :: private
	/// <summary>
	/// 説明文画像を非表示にします
	/// </summary>
	/// <param name="visible">If set to <c>true</c> image in.</param>
	void showInImage(bool visible = true){
		// Toggles the widgets' enabled flag rather than their GameObjects, so objects hidden
		// through SetActive elsewhere stay hidden.
		iqy.enabled = visible;
		ࡥ.enabled = visible;
		ࢱ.enabled = visible;
		ࡔ.enabled = visible;
		ࢄ.enabled = visible;
	}
	
	/// <summary>
	/// 説明文画像を非表示にします
	/// </summary>
	void hideInImage(){
		showInImage(false);
	}

    /// <summary>
    /// 下の説明文更新
    /// </summary>
    void updateUnderLabel()
    {
		// Returns early until a TroopsData has been assigned, so setting the view type first is
		// harmless; the text is built on the next update.
		var troop = data as TroopsData;
		if((ࢄ == null)
			||(troop == null)){
			return;
		}

		// At max level the text reads 最大 instead of the number.
		string lvStr;
		if( troop.IsLevelMax ) {
			lvStr = "最大";
		} else {
			lvStr = level.ToString();
		}

		// Example: level 12 on an owned unit gives the colour tag from
		// TroopsData.INCREASE_ATK_COLOR, then "12", then "[-]", which ends the colour span in NGUI
		// markup.
		if(isOwned)	{
			var green = TroopsData.INCREASE_ATK_COLOR;
			lvStr = string.Format("{0}{1}[-]", Utils.UILabelColorText(green),lvStr);
		}

		// Each branch overwrites the label text completely; a view type matched by no branch
		// leaves the previous text in place.
		if( viewType == GUIEnum.UnitSimpleViewType.lvOnly )	{
			ࢄ.text = "レベル："+lvStr;
		}
		else if( viewType == GUIEnum.UnitSimpleViewType.merc )	{
			var str = new StringBuilder();
			str.AppendLine("レベル："+lvStr);
			str.Append("コスト："+cost);
			ࢄ.text = str.ToString();
		}
        //ヘルパーとか
        else if(viewType == GUIEnum.UnitSimpleViewType.helper  || viewType == GUIEnum.UnitSimpleViewType.withWeapon)
        {
            // Second line is the town weapon's short name, or 装備なし when the unit has none.
            var str = new StringBuilder();
            str.AppendLine("レベル："+lvStr);
			if( troop == null || troop.TownWeaponParam == null ) {
				str.Append("装備なし");
			}
			else
			{
				str.Append( troop.TownWeaponParam.ShortName);

			}
            ࢄ.text = str.ToString();
        }
		//		協力者ランキング用
		else if( viewType == GUIEnum.UnitSimpleViewType.party ) {
			// Lists level, cost and the offense skill name; a missing skill leaves an empty third
			// line, not a placeholder.
			var str = new StringBuilder();
			str.AppendLine("レベル："+lvStr);
			str.AppendLine("コスト："+cost);
			var parameter = troop.TroopsInfo.OffenseSkill;
			str.Append( (parameter == null ? string.Empty : parameter.name));
			ࢄ.text = str.ToString();
		}
		else if( viewType == GUIEnum.UnitSimpleViewType.defense ) {
			var str = new StringBuilder();
			str.AppendLine("レベル："+lvStr);
			str.AppendLine("コスト："+cost);
			var parameter = troop.TroopsInfo.DefenseSkill;
			str.Append( (parameter == null ? string.Empty : parameter.name));
			ࢄ.text = str.ToString();
		}
		//		PVP攻撃　コスト非表示
		else if( viewType == GUIEnum.UnitSimpleViewType.pvpAttack ) {
			// Same as the party layout but without the cost line.
			var str = new StringBuilder();
			str.AppendLine("レベル："+lvStr);
			var parameter = troop.TroopsInfo.OffenseSkill;
			str.Append( (parameter == null ? string.Empty : parameter.name));
			ࢄ.text = str.ToString();
		}
		//		PVP防御
		else if( viewType == GUIEnum.UnitSimpleViewType.pvpDefense ) {
			var str = new StringBuilder();
			str.AppendLine("レベル："+lvStr);
			var parameter = troop.TroopsInfo.DefenseSkill;
			str.Append( (parameter == null ? string.Empty : parameter.name));
			ࢄ.text = str.ToString();
		}
    }
    #endregion
    #endregion
    #endregion

    //-----------------------------------------
    //	inner class
    //-----------------------------------------
    #region inner class
    /// <summary>
    /// Info text.
    /// </summary>
    [System.Serializable]
    class InfoText {
		/// <summary>
		/// The label.
		/// </summary>
		public UILabel 			_label;

		/// <summary>
		/// Frame behind the label; only showInfoLabelWithFrame enables it.
		/// </summary>
		public UI2DSprite 	_bg;
    }
    #endregion
}

public partial class GUI_TownB_VSMedal : MonoBehaviour {
	/// <summary>
	/// The icons are indexed 0 to 2 in setVsMedalNum, so the array needs at least three entries.
	/// </summary>
	[SerializeField] UISprite[]	irg;	//VSメダルのアイコン
	[SerializeField] UILabel	ࡓ;		//回復までの残り時間
	#region メッソド
	#region メッソド :: 初期化
    #endregion

    #region メッソド :: 生命
    /// <summary>
    /// Subscribes before the first refresh so that updates raised later reach updateMedalInfo;
    /// OnDisable removes the same handler, keeping enable/disable cycles from stacking
    /// subscriptions.
    /// </summary>
    private void OnEnable() {
		SharePlayerDB.instance.PlayerUpdateEvt += updateMedalInfo;
		updateMedalInfo();
		StartCoroutine( recoverVsMedalObserve() );
    }

    private void OnDisable() {
		SharePlayerDB.instance.PlayerUpdateEvt -= updateMedalInfo;
	}

	 private void updateMedalInfo( ) {
		var currentPlayer = SharePlayerDB.instance.GetPlayerData();
		setVsMedalNum(currentPlayer.vs_medal);
	}

	private void setVsMedalNum(int medalNum) {
		// Example: with 2 medals, icons 1 and 2 get the "owned" sprite (i+1 <= 2), icon 3 does
		// not, and the timer stays visible because 2 < 3.
		var max = 3;
		for( var i = 0; i < max; ++i ) {
			irg[i].spriteName = GUI_SpriteName.instance.GetVsMedalIcon( i+1 <= medalNum );
		}

		// At 3 or more medals the timer's parent object is hidden, since there is nothing left to
		// recover.
		var show = (medalNum < max);
		ࡓ.transform.parent.gameObject.SetActive( show );
	}

	/// <summary>
	/// 残りVSメダル時間を表示する
	/// </summary>
	/// <returns>The VS medal observe.</returns>
	IEnumerator recoverVsMedalObserve() {
		// The player data is fetched once when the coroutine starts and reused on every pass of
		// the loop.
		SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
		while( true ) {
	        var diff = playerData.vs_medal_store_endtime - ShareTime.Now;
			// Hours are folded into minutes and days are not counted: 1 h 12 min 5 s gives 72 and
			// shows "72 : 05".
			var minutes = diff.Hours*60 + diff.Minutes;
			var sec = diff.Seconds;
			// Anything from 100 minutes up is clamped to 99 : 59 so the label stays two digits per
			// field.
			if( 100 <= minutes )
			{
				minutes = 99;
				sec = 59;
			}
			ࡓ.text = string.Format("{0:D2} : {1:D2}",minutes,sec);//残り時間

			// Refreshes ten times a second; the loop never ends by itself.
			yield return new WaitForSeconds(0.1f);
		}
	}
	#endregion
	#endregion
}
