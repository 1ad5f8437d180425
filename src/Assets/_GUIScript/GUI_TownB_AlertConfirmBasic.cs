/*
 * Two-button confirm alert used in town. show stores the title, message, button labels and the two
 * callbacks, and opens the 720×450 alert only when it is not already active, so an open alert is
 * reused in place. Each button handler reports a game action depending on the closeOnly flags,
 * drops the other stored callback, optionally hides the alert and runs one callback. OnDisable
 * restores the default button color and flags, and runs a still-pending _onCancel. Callbacks are
 * always cleared before they are invoked.
 */
using UnityEngine;
using System.Text;

public partial class GUI_TownB_AlertConfirmBasic : GUI_TownB_AlertContentBase {

	public const int WIDTH = 720;
	public const int HEIGHT = 450;


	[SerializeField] UIButton _btOk;
	[SerializeField] UIButton _btCancel;
	[SerializeField] UILabel _tbYes;
	[SerializeField] UILabel _tbNo;
	GUIEnum.ButtonColor _cancelBtColor;

	System.Action _onOk;
	System.Action _onCancel;







	[SerializeField] int _spacingXIf2Chars = 15;//15 + 1文字通常の間隔 = 16
	void setSpacingX(UILabel uiLabel)
	{
		// Labels of exactly two characters get extra letter spacing, so "はい" gets 15 while "いいえ"
		// gets 0.
		uiLabel.spacingX = uiLabel.text.Length == 2 ? _spacingXIf2Chars : 0;
	}







	protected override void show ()
	{
		show (WIDTH, HEIGHT);	
	}



	public void show(string title, string msg, System.Action onOk = null, System.Action onCancel = null)
	{
		// The convenience overload supplies "はい" and "いいえ" as the button labels.
		show (title, msg, okButtonTitle : "はい", noButtonTitle : "いいえ", onOk : onOk, onCancel : onCancel);
	}


	public void show(string title, string msg, string okButtonTitle, string noButtonTitle, System.Action onOk = null, System.Action onCancel = null)
	{
		this.titleText = title;
		this.infoMsg.text = msg;
		this._tbNo.text = noButtonTitle;
		setSpacingX (_tbNo);
		this._tbYes.text = okButtonTitle;
		setSpacingX (_tbYes);


		this._onOk = onOk;
		this._onCancel = onCancel;
		


		// When the alert is already open, only its text and callbacks are replaced; a previous
		// _onCancel is overwritten without being run.
		if (!base.gameObject.activeInHierarchy) {
			show();
		}
	}

	public void showGoldOverConfirmWhenSell( System.Action onOk, System.Action onCancel = null )
	{
		// The callbacks are null-checked inside the lambdas, so callers may pass null for either
		// one.
		System.Action onOkCache = onOk;
		System.Action onCalcelCache = onCancel;
		
		// Reset to green by OnDisable, so this color applies only to the current showing.
		cancelbuttonColor = GUIEnum.ButtonColor.yellow;//はい

		StringBuilder alertMsg = new StringBuilder ();
		alertMsg.AppendLine ("ゴールドの最大所持数を超えてしまいます。");
		alertMsg.AppendLine ("超えた分は失われますが");
		alertMsg.Append ("本当に売却しますか？");
		show ("所持数が限界です", alertMsg.ToString (), "売却", "やめる", () => {
			if(onOkCache != null){
				onOkCache();
			}
		}, () => {
			if(onCalcelCache != null){
				onCalcelCache();
			}
		});
	}







	// Use this for initialization
	void Awake () {
		observeEvt ();
	}

	public GUIEnum.ButtonColor cancelbuttonColor{
		set{ 
			_cancelBtColor = value;
			UISprite uisp = _btCancel.GetComponent<UISprite> ();
			// Setting the color also swaps the cancel button's sprite immediately; the getter only
			// returns the stored value.
			uisp.spriteName = GUI_SpriteName.instance.GetButtonIcon (GUIEnum.ButtonSize.M, _cancelBtColor);
		}
		get { return _cancelBtColor; }
	}
	
	
	// OKボタンの色
	public GUIEnum.ButtonColor buttonColor{
		set{
			UISprite uisp = _btOk.GetComponent<UISprite> ();
			// Write-only: the OK button's sprite changes, but the color is not stored.
			uisp.spriteName = GUI_SpriteName.instance.GetButtonIcon (GUIEnum.ButtonSize.M, value);
		}
	}

	// 連打を受け付けないか
	public bool isDisableMonkeyClick { get; set; }


	bool _closeOnly;
	public bool closeOnly{
		set{ _closeOnly = value; }
		get { return _closeOnly; }
	}
	
	
	bool _hideAlert = true;
	public bool hideAlert{
		set{ _hideAlert = value; }
		get { return _hideAlert; }
	}


	bool _playCancelAction = true;
	public bool playCancelAction{
		set{ _playCancelAction = value; }
		get { return _playCancelAction; }
	}
	

	bool _closeOnlyRight;
	public bool closeOnlyRight{
		set{ _closeOnlyRight = value; }
		get { return _closeOnlyRight; }
	}









	void OnDisable()
	{
		#region reset

		// Resets the appearance and flags that callers may change for one showing, so the next
		// showing starts from the defaults.
		cancelbuttonColor = GUIEnum.ButtonColor.green;

		
		//各プロパティ
		hideAlert = true;
		playCancelAction = true;
		closeOnly = false;
		closeOnlyRight = false;


		// Closing by any route that leaves _onCancel set runs it here. It is cleared first, so a
		// callback that opens the alert again keeps its new _onCancel.
		if (_onCancel != null) {

			System.Action cache = _onCancel;
			_onCancel = null;
			

			cache ();
		}

		#endregion
	}
	







	
	void observeEvt()
	{
		ShareAction action = ShareAction.Instance;
		GameObject tapCancelObj = _btOk.gameObject;
		// Tapping _btOk clears _onOk and runs the callback held in _onCancel, if any.
		UIEventListener.Get(tapCancelObj).onClick += ( GameObject cmp ) =>{
			
			// With closeOnly false, CANCEL is reported; with closeOnly true, OK is reported unless
			// closeOnlyRight is also set.
			if( closeOnly == false ){
				action.GameAction(Share.ACTION.CANCEL);
			}
			else if(closeOnlyRight==false){
				action.GameAction(Share.ACTION.OK);
			}

			_onOk = null;
			
			if(_hideAlert){
				hide();
			}

			if(_onCancel!=null){
				

				System.Action cache = _onCancel;
				_onCancel = null;
				

				cache();
			}

		};
		

		GameObject tapOkObj = _btCancel.gameObject;
		// Tapping _btCancel clears _onCancel and runs _onOk, so the two buttons run opposite
		// callbacks.
		UIEventListener.Get(tapOkObj).onClick += ( GameObject cmp ) =>{

			if(playCancelAction==true)
			{
				if( closeOnly == true ){
					action.GameAction(Share.ACTION.CANCEL);
				}
				else if(closeOnlyRight==false){
					action.GameAction(Share.ACTION.OK);
				}
				
			}

			// Cleared before hide(), so if hiding disables the object, OnDisable does not also run
			// the cancel callback.
			_onCancel = null;
			
			if(hideAlert){
				hide();
			}
			
			if(_onOk!=null){

				System.Action cache = _onOk;
				_onOk = null;
				
				
				cache();
			}
		};
	}
}
