/*
 * Shows one child alert content at a time inside a window whose background can be resized, and
 * plays a short scale-in animation each time the window is enabled. Contents holds the child alert
 * components set in the inspector, each tagged with a ContentAttribute that gives a file and
 * folder name, and getContentFields finds them by reflection. init must run first: it sets the
 * static Instance, resets the settings and attaches the close handlers to the background collider
 * and the cross button. show swaps the visible content and sizes the background, hide deactivates
 * both, and every disable resets depth, close options, close callback and size.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

//
// アラート制御クラス
//
public partial class GUI_TownB_AlertWindowEx : MonoBehaviour
{
	
	//
	// 内部クラス.
	//
	public class ContentAttribute : Attribute
	{
		string _file, _folder;
		/// <summary>
		/// Takes a file name such as "Basic.prefab" and a folder name; both are only readable from
		/// outside because the setters are private.
		/// </summary>
		public ContentAttribute(string file, string folder) {
			FileName = file;
			FolderName = folder;
		}

		public string FileName {
			get { return _file; }
			private set { _file = value; }
		}

		public string FolderName {
			get { return _folder; }
			private set { _folder = value; }
		}
	}

	//
	// デフォルト値
	//
	public const int PANEL_DEPTH_MIN = 300;		// パネルの初期depth値
	public const float ALERT_WINDOW_POS_X = 0f;
	public const float ALERT_WINDOW_POS_Y = 0f;

	// 背景ウィンドウのデフォルトのサイズ
	public const int ALERT_WINDOW_SIZE_W = 720;
	public const int ALERT_WINDOW_SIZE_H = 450;

	/// <summary>
	/// Starts as an empty lambda, so callOnShow can invoke it without a null check; the onShow
	/// event adds and removes handlers on this delegate.
	/// </summary>
	private Action _onShow = () => {};
	public event Action onShow { add { _onShow += value; } remove { _onShow -= value; } }

	//
	//  子コンテンツ
	//
	[Serializable] public class Contents
	{
		//
		// inspector公開項目（子アラート）
		//
		
		//
		// 基本背景
		//
		[Content("Basic.prefab", "10_Basic")]
		[SerializeField]	private GUI_TownB_AlertBasic			alert_Basic;
	
		//
		// 金貨不足
		//
		[Content("LackGold.prefab", "11_LackGold")]
		[SerializeField]	private GUI_TownB_AlertLackGold			alert_LackGold;
	
		//
		// クリスタル不足
		//
		[Content("LackJewel.prefab", "12_LackJewel")]
		[SerializeField]	private GUI_TownB_AlertLackJewel		alert_LackJewel;
		
		//
		// 購入（スタミナ、ダイアルアラート）
		//
		[Content("ConfirmBuy.prefab", "13_ConfirmBuy")]
		[SerializeField]	private GUI_TownB_AlertConfirmBuy		alert_ConfirmBuy;
	
		//
		// ガチャチャンス使用
		//
		[Content("ConfirmGacha.prefab", "14_ConfirmGacha")]
		[SerializeField]	private GUI_TownB_AlertConfirmGacha		alert_ConfirmGacha;
	
		//
		// 武将所持数オーバー
		//
		[Content("TroopsDataOver.prefab", "15_TroopsDataOver")]
		[SerializeField]	private GUI_TownB_AlertTroopsDataOver	alert_TroopsDataOver;
	
		//
		// ボタン２マルのアラート
		//
		[Content("ConfirmBasic.prefab", "16_ConfirmBasic")]
		[SerializeField]	private GUI_TownB_AlertConfirmBasic		alert_ConfirmBasic;

		//
		// 武将取得アラート
		//
		[Content("GetGuardian.prefab", "17_GetGuardian")]
		[SerializeField]	private GUI_TownB_AlertGetGuardian		alert_GetGuardian;
		
	
		//
		// アイテム取得アラート
		//
		[Content("GetItems.prefab", "18_GetItems")]
		[SerializeField]	private GUI_TownB_AlertGetItems			alert_GetItems;
		
	
		//
		// フレンド持ち武将変更アラート
		//
		[Content("FriendEdit.prefab", "19_FriendEdit")]
		[SerializeField]	private GUI_TownB_AlertFriendEdit		alert_FriendChara;
	
	
		//
		// ログインボーナスアラート
		//
		[Content("LoginBonus.prefab", "20_LoginBonus")]
		[SerializeField]	private GUI_TownB_AlertLoginBonus		alert_LoginBonus;
	
	
		//
		// ログインボーナスアイテム（単体）
		//
		[Content("GetItem.prefab", "21_GetItem")]
		[SerializeField]	private GUI_TownB_GetItem				alert_loginBonusitem;
	
		//
		// ショップ内ボーナスアラート
		//
		[Content("Bonus.prefab", "22_Bonus")]
		[SerializeField]	private GUI_TownB_AlertBonus			alert_Bonus;
	
		//
		// アイテム所持数オーバー
		//
		[Content("ItemDataOver.prefab", "23_ItemDataOver")]
		[SerializeField]	private GUI_TownB_AlertItemDataOver		alert_ItemDataOver;

		//
		// 守護神所持数オーバー
		//
		[Content("GuardianDataOver.prefab", "24_GuardianDataOver")]
		[SerializeField]	private GUI_TownB_AlertGuardianDataOver	alert_GuardianDataOver;
	
		//
		// 人口回復
		//
		[Content("RecoverPopulation.prefab", "25_RecoverPopulation")]
		[SerializeField]	private GUI_TownB_AlertRecoverPopulation alert_recoverPopulation;

		//
		// 各項目のアクセサ
		//

		#region ContentsProperty

		[Content("GetItemList.prefab", "26_GetItemList")]
		[SerializeField]
		private GUI_TownB_GetItem				alert_GetItemList;

		/// <summary>
		/// These read-only accessors return the inspector-assigned components; a slot left empty in
		/// the inspector comes back as null.
		/// </summary>
		public GUI_TownB_AlertBasic alertBasic
		{
			get { return this.alert_Basic; }
		}

		public GUI_TownB_AlertLackGold alertLackGold
		{
			get { return this.alert_LackGold; }
		}

		public GUI_TownB_AlertLackJewel alertLackJewel
		{
			get { return this.alert_LackJewel; }
		}

		public GUI_TownB_AlertConfirmBuy alertConfirmBuy
		{
			get { return this.alert_ConfirmBuy; }
		}

		public GUI_TownB_AlertConfirmGacha alertConfirmGacha
		{
			get { return this.alert_ConfirmGacha; }
		}

		public GUI_TownB_AlertTroopsDataOver alertTroopsDataOver
		{
			get { return this.alert_TroopsDataOver; }
		}

		public GUI_TownB_AlertConfirmBasic alertConfirmBasic
		{
			get { return this.alert_ConfirmBasic; }
		}
		
		[System.Obsolete("Don't Use")]
		public GUI_TownB_AlertGetGuardian alertGetGuardian
		{
			get { return this.alert_GetGuardian; }
		}

		[System.Obsolete("Don't Use")]
		public GUI_TownB_AlertGetItems alertGetItems
		{
			get { return this.alert_GetItems; }
		}

		public GUI_TownB_AlertFriendEdit alertFriendChara
		{
			get { return this.alert_FriendChara; }
		}

		public GUI_TownB_AlertLoginBonus alertLoginBonus
		{
			get { return this.alert_LoginBonus; }
		}

		public GUI_TownB_GetItem alertLoginBonusItem
		{
			get { return this.alert_loginBonusitem; }
		}

		public GUI_TownB_AlertBonus alertBonus
		{
			get { return this.alert_Bonus; }
		}

		public GUI_TownB_AlertItemDataOver alertItemDataOver
		{
			get { return this.alert_ItemDataOver; }
		}

		public GUI_TownB_AlertGuardianDataOver alertGuardianDataOver
		{
			get { return this.alert_GuardianDataOver; }
		}

		public GUI_TownB_AlertRecoverPopulation alertRecoverPopulation
		{
			get { return this.alert_recoverPopulation; }
		}
		
		#endregion
		
		//
		// リフレクションを利用し全てのフィールドを取得する
		//
		public IEnumerable<FieldInfo> getContentFields()
		{
			// Collects public and non-public instance fields whose type derives from
			// GUI_TownB_AlertContentBase; IsSubclassOf is false for the base type itself. Where is
			// deferred, so the filter runs only when the result is enumerated.
			var lo_alert_fields = GetType().GetFields(
					BindingFlags.Public |
					BindingFlags.NonPublic |
					BindingFlags.Instance |
					BindingFlags.GetField |
					BindingFlags.SetField)
				.Where( a => a.FieldType.IsSubclassOf( typeof(GUI_TownB_AlertContentBase) ) );
		
			return lo_alert_fields;
		}
	}

	//
	// 取得/設定プロパティ
	//
	public Contents contents
	{
		get { return alert; }
	}
	
	// 表示順
	public int panelDepth
	{
		// Depth lives on the UIPanel of the parent object, not on this object.
		get { return basePanel.depth; }
		set { basePanel.depth = value; }
	}

	// 閉じるボタン表示
	public bool showCloseButton
	{
		// Visibility follows the cross button's own active flag.
		get { return btn_alertCross.gameObject.activeSelf; }
		set { btn_alertCross.gameObject.SetActive( value ); }
	}

	// 外枠タップによる終了を許可
	public bool canCloseOut
	{
		get { return this._canCloseOut; }
		set { this._canCloseOut = value; }
	}

	// GUIアラートの背景が占有する領域
	public Rect backgroundRect
	{
		get
		{
			// X and Y come from the background's local position, and the size from the widget's
			// width and height.
			return new Rect(
				background.transform.localPosition.x,										// X座標
				background.transform.localPosition.y,										// Y座標
				background.width,															// 横幅
				background.height															// 高さ
			);
		}
	}

	// GUIアラートウィンドウの初期値
	public Rect defaultRect
	{
		get
		{
			return new Rect(
					ALERT_WINDOW_POS_X,													// X座標
					ALERT_WINDOW_POS_Y,													// Y座標
					ALERT_WINDOW_SIZE_W,												// 横幅
					ALERT_WINDOW_SIZE_H													// 高さ
				);
		}
	}


	//バックスプライトのデプス
	public float	backDepth
	{
		// The z of this object's local position is used as the back depth.
		get { return this.transform.localPosition.z; }
		set 
		{ 
			// localPosition returns a copy of the struct, so it is edited in a local variable and
			// assigned back as a whole.
			Vector3 depth = this.transform.localPosition;
			depth.z = value;
			this.transform.localPosition = depth;
		}
	}

	public UISprite backgroundSprite
	{
		get
		{
			// Looked up on first use and cached; Unity's == null is also true for a destroyed
			// component, so the lookup then runs again.
			if( _backgroundSprite == null ) {
				_backgroundSprite = this.GetComponent< UISprite >();
			}
			return _backgroundSprite;
		}
	}

	//
	// inspecter公開項目
	//
	[SerializeField]
	private 	BoxCollider	backgroundCollider;				// 全画面を(ほぼ)覆うボックスコライダ
	[SerializeField]
	private		UIButton	btn_alertCross;					// アラート閉じるボタン
	[SerializeField]
	private 	Contents	alert;							// 子コンテンツ(アラート)群
	[SerializeField]
	private		UISprite	background;						// 背景ウィンドウ
	UISprite					_backgroundSprite;			// 自身の背景スプライト

	// タイトルの表示順
	public int titleDepth { get; set; }
	// 拡張バーを使うか
	public bool useExtendBar { get; set; }
	// OKボタンのサイズを使うか
	public bool useOkBtnSize { get; set; }
	// 表示のレイアウトを引き継ぐか
	public bool copyDisplayLayoutParameter { get; set; }


	//
	// internal
	//
	GUI_TownB_AlertContentBase	current_content;			// 現在表示しているコンテンツ
	/// <summary>
	/// reset replaces this with an empty delegate on every disable, so handlers added through
	/// onClose last only for one display and must be added again after each show.
	/// </summary>
	Action						alertCloseEvt;				// 閉じるときにコールするコールバック
	Rect						position;					// alert root のポジション
	UIPanel basePanel
	{
		get
		{
			// Found on the parent and cached; the window needs a parent that carries a UIPanel.
			if( _basePanel == null ) { _basePanel = this.transform.parent.GetComponent< UIPanel >(); }
			return _basePanel;
		}
	}

	UIPanel						_basePanel;					// アラートルート毎にあるパネル
	bool 						_canCloseOut;				// 背景の黒い隠れるやつ（アラートから外のところ）タップでアラートを閉じられるかどうか
	public event Action onClose { add { alertCloseEvt += value; } remove { alertCloseEvt -= value; } }

	//
	// タイトル変更
	//
	public void	setTitle(string str)
	{
		// The title is stored on the basic alert content, whichever content is currently shown.
		alert.alertBasic.title = str;
	}

	//
	// コンテンツ表示
	// a_content 表示するコンテンツ
	// a_rect 背景ウィンドウの位置と大きさ 
	//
	public void	show(GUI_TownB_AlertContentBase a_content, Rect a_rect = new Rect() )
	{
		// 現在表示しているコンテンツがあるなら非表示にする
		if( current_content != null ) {
			// The previous content is hidden first, so only one content is active at a time.
			current_content.gameObject.SetActive( false );
		}

		// 最新のコンテンツを表示する
		current_content = a_content;
		if( current_content != null ) {
			current_content.gameObject.SetActive( true );
		}

		// If the window was inactive, this triggers OnEnable and its scale-in animation; a window
		// that is already active does not replay it.
		this.gameObject.SetActive( true );

		//
		// デフォルトサイズにする
		//
		if( a_rect == new Rect() ) {
			// The default argument is an all-zero Rect, so show(c) uses 720x450 at (0,0), while
			// show(c, new Rect(10, 20, 600, 300)) puts the background at (10,20) with size
			// 600x300.
			setDefaultRect();
		}
		//
		// 位置とサイズ変更
		else {
			setBackgorundPosSize( a_rect );
		}
	}

	//
	// 背景のサイズ変更
	//
	public void	setBackgorundPosSize( Rect a_rect )
	{
		// Z is kept; width and height are truncated to int, so 600.7 becomes 600.
		Vector3 pos = background.transform.localPosition;
		pos.x = a_rect.x;
		pos.y = a_rect.y;
		background.transform.localPosition = pos;
		background.width = (int)a_rect.width;
		background.height = (int)a_rect.height;
	}

	public void	setBackgorundPosSize(float x, float y, int w, int h)
	{
		setBackgorundPosSize(new Rect(x, y, w, h));
	}

	//
	// 非表示
	//
	public void	hide()
	{
		// Deactivating first triggers OnDisable and reset, which clears the close callback;
		// callers that need alertCloseEvt call it before hide.
		this.gameObject.SetActive( false );
		
		if( current_content != null ) {
			current_content.gameObject.SetActive( false );
			// The content is told it is closing only after it has been deactivated.
			current_content.closing();
		}
	}
	
	//
	// 初期化関数をコンテンツから呼ぶ.
	//
	public void init()
	{
		// The last window to call init becomes Instance. The handlers are attached with +=, so
		// each further init call adds another set, and each click then closes again.
		_instance = this;

		reset();
		observeEvt();
	}
	
	/// <summary>
	/// Null until some window has called init.
	/// </summary>
	private static GUI_TownB_AlertWindowEx _instance;
	
	public static GUI_TownB_AlertWindowEx Instance
	{
		get { return _instance; }
	}

	//
	// 表示直後
	//
	void	OnEnable()
	{
		// Starts at 0.9 scale and eases to 1 over 0.2 seconds; when it finishes, iTween sends the
		// callOnShow message to this object.
		this.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		iTween.ScaleTo(this.gameObject, iTween.Hash(
			"scale", Vector3.one,
			"islocal", true,
			"time", 0.2f,
			"easetype", iTween.EaseType.easeOutCubic,
			"oncomplete", "callOnShow"
		));
	}
	
	//
	// 終了直後
	//
	void	OnDisable()
	{
		// Every disable, including the one from hide, brings depth, close options, callback and
		// size back to their defaults.
		reset();
	}
	
	//
	// 各UIボタンの反応
	//
	private void	observeEvt()
	{
		// アラートの範囲外（背景）をクリックしたら閉じる
		UIEventListener.Get(backgroundCollider.gameObject).onClick += delegate ( GameObject go ) {
			
			// 閉じる可能な場合だけ押下できる
			if ( !canCloseOut ) return;
			
			// An outside tap closes only when canCloseOut allows it; the close callback runs
			// before hide because hide's reset would replace it.
			ShareAction.Instance.GameAction(Share.ACTION.CLOSE);
			alertCloseEvt();
			hide ();
		};
		
		// アラートの閉じるボタンを押したら終了
		UIEventListener.Get(btn_alertCross.gameObject).onClick += delegate ( GameObject go ) {
			// The cross button ignores canCloseOut and always closes the window.
			ShareAction.Instance.GameAction(Share.ACTION.CLOSE);
			alertCloseEvt();
			hide ();
		};
	}

	private void callOnShow()
	{
		_onShow();
		// The onShow handlers run first; then alpha is set to a different value and restored,
		// which makes two changes and forces the background to update.
		float fi = background.alpha;
		background.alpha = fi - 0.01f; // 強制更新
		background.alpha = fi;
	}

	//
	// 設定値を初期値に戻す
	//
	private void reset()
	{
		// パネルの初期depth値を格納
		panelDepth = PANEL_DEPTH_MIN;
		
		// 背景タップによる終了を許可
		canCloseOut = true;

		// 閉じるボタン表示
		showCloseButton = true;
		
		// 背景窓暗幕が表示される一番奥
		backDepth = 0f;
		
		// 終了時コールバックをダミーデリゲートで初期化
		alertCloseEvt = delegate () {};
		
		setDefaultRect();
	}
	
	
	// ボックスコライダーの始点位置を元に戻す
	// サイズも元に戻す
	private void	setDefaultRect()
	{
		// These literals match ALERT_WINDOW_SIZE_W and ALERT_WINDOW_SIZE_H.
		setBackgorundPosSize (new Rect (ALERT_WINDOW_POS_X, ALERT_WINDOW_POS_Y, 
			720, 
			450));
	}
	
	/// <summary>
	/// Same steps as the background click delegate in observeEvt.
	/// </summary>
	void BackgroundClicked(GameObject target)
	{
		if ( !canCloseOut ) return;
	
		ShareAction.Instance.GameAction(Share.ACTION.CLOSE);
		alertCloseEvt();
		hide ();
	}

	/// <summary>
	/// Same steps as the cross button delegate in observeEvt.
	/// </summary>
	void alert_crossClicked(GameObject target)
	{
		ShareAction.Instance.GameAction(Share.ACTION.CLOSE);
	
		alertCloseEvt();
		hide ();
	}
}
