/*
 * Drives the OTHER submenu of the town screen. setMenu shows the grid entries whose object names
 * match the requested otherMenu values and hides the rest. The two presets differ only in whether
 * Campaign is included. On each enable, the BRIDGE registration is read from SharePlayerDB and the
 * data-move button is restyled. When registered, the button uses the disabled color, and a click
 * shows an already-registered alert instead of the confirmation dialog. Awake caches the button's
 * original colors and label before subscribing the click handler.
 */
using System.Linq;
using System.Text.RegularExpressions;

using UnityEngine;
using evrovel.unity;

//━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━━
// 街→OTHERメニューのサブメニューを制御します。
//---------------------------------------------------
public partial class GUI_TownB_OtherSubMenu : GUI_TownB_SubMenu
{
    /// <summary>
    /// Values are used as indexes into menuNames, so both must keep the same order; Recommend is 12
    /// and menuNames[12] is "Recommend".
    /// </summary>
    public enum otherMenu
    {
        //自立端末の「OTHERメニュー」のオブジェクトと一致している必要があります
        None = 0,
        Message,
        JewelCheck,
        Agreement,
        News,
        Inquiry,
        Credit,
        Campaign,
        Help,
        Copyright,
        Option,
        DataMove,
        Recommend
    }

    //インスペクタで入力
	[SerializeField] private UIGrid                  grid;
	[SerializeField] private UIButton                btDataMove;
	[SerializeField] private GUI_TownB_DataMoveConfirm    dataMoveConfirm;
    [SerializeField] private GUI_TownB_ContentEventCount  contentEventCount;
    [SerializeField] private UISprite                ࠅ;    //イベントマーク

    private UILabel ien;    //データ移行ボタンのラベル

    private bool isRegisteredBridge;
    private Color defaultColor;
    private Color disabledColor;
    private Color hoverColor;
    private Color pressedColor;

    public string[] menuNames = new string[]{
        "None", "Message","JewelCheck","Agreement","News","Inquiry","Credit","Campaign","Help","Copyright","Option",
        "DataMove", "Recommend"
    };

    public int eventCount
    {
        get
        {
            return contentEventCount.eventCount;
        }
        set
        {
            contentEventCount.eventCount = value;
        }
    }

	protected override void Awake()
	{
		base.Awake();
		// The original colors are cached before any restyling, so updateBtDataMoveView can put
		// them back when the player is not registered.
		defaultColor = btDataMove.defaultColor;
		disabledColor = btDataMove.disabledColor;
		hoverColor = btDataMove.hover;
		pressedColor = btDataMove.pressed;
		ien = btDataMove.findComponentInChildren<UILabel>();
		observeEvt();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
        // This is re-read on every enable, so the button reflects registration changes made while
        // the menu was hidden.
        isRegisteredBridge = SharePlayerDB.instance.IsRegisted_BRIDGE();
        updateBtDataMoveView();
		grid.Reposition();
	}

	//メニューを設定する
	public void setMenu(otherMenu[] menus)
	{
		otherMenu[] list = menus;

		var information = grid.GetComponentsInChildren<GUI_TownB_OtherMenuInfo>(true);
		for (int i = 0; i < list.Length; ++i)
		{
			// IsMatch finds the name anywhere in the object name, so an entry named "3_News"
			// matches News, and the first match in hierarchy order wins. tolinaIndex receives the
			// position i in the requested array.
			var info = information.FirstOrDefault(a => Regex.IsMatch(a.name, menuNames[(int)list[i]]));
			if (info == null)
				continue;

			info.gameObject.SetActive(true);
			info.tolinaIndex = i;
		}

		for (int i = 0; i < information.Length; ++i)
		{
			var name = information[i].name;
			// Digits followed by an underscore are removed, so "3_News" becomes "News" for the
			// exact comparison below.
			name = Regex.Replace(name, "[0-9]*_", string.Empty);

			otherMenu menu = otherMenu.None;
			for (int j = 0; j < list.Length; ++j)
			{
				// otherMenu.None と menuNames[0](=="None")に一致する名前を除去する
				if (menuNames[(int)list[j]] == name)
				{
					menu = list[j];
					break;
				}
			}
			// An entry whose stripped name equals none of the requested names keeps the initial
			// None and is hidden.
			if (menu == otherMenu.None)	// otherMenu.None だったら消す
			{
				information[i].gameObject.SetActive(false);
			}
		}

		grid.Reposition();
	}

	//デフォルトのメニューを設定する
	public void setDefaultMenu()
	{
		setMenu(new [] {
                otherMenu.Message,
                otherMenu.JewelCheck,
                otherMenu.Agreement,
                otherMenu.News,
                otherMenu.Inquiry,
                otherMenu.Credit,
                otherMenu.Campaign,
                otherMenu.Help,
                otherMenu.Copyright,
                otherMenu.Option,
                otherMenu.DataMove,
                otherMenu.Recommend
                });
	}

	//キャンペーンを除いたメニューを設定する
	public void setNonCampaignMenu()
	{
        setMenu(new[] { 
                otherMenu.Message,
                otherMenu.JewelCheck,
                otherMenu.Agreement,
                otherMenu.News,
                otherMenu.Inquiry,
                otherMenu.Credit,
                otherMenu.Help,
                otherMenu.Copyright,
                otherMenu.Option,
                otherMenu.DataMove,
                otherMenu.Recommend
                });
	}

	/// <summary>
	/// イベントマークを表示する
	/// </summary>
	/// <param name="val">表示/非表示</param>
	public void showEventMark(bool val = true)
	{
		ࠅ.gameObject.SetActive(val);
	}

	/// <summary>
	/// イベントマークを非表示にする
	/// </summary>
	public void hideEventMark()
	{
		showEventMark(false);
	}

	/// <summary>
	/// データ移行ボタンの表示状態を更新します。
	/// </summary>
	private void updateBtDataMoveView()
	{
		// When registered, the default, hover and pressed colors all become the disabled color.
		// The button looks inactive but still receives clicks.
		btDataMove.defaultColor = isRegisteredBridge ? disabledColor : defaultColor;
		btDataMove.hover = isRegisteredBridge ? disabledColor : hoverColor;
		btDataMove.pressed = isRegisteredBridge ? disabledColor : pressedColor;
		btDataMove.UpdateColor( true, true );

		var label = btDataMove.GetComponentInChildren<UILabel>();
		label.color = isRegisteredBridge ? disabledColor : defaultColor;

		var ani = btDataMove.GetComponent<GUI_BasicButtonAnimation>();
		ani.CacheColor();

        // The label text follows the same flag, so the color and the wording change together.
        ien.text = isRegisteredBridge
 ? "データ\nバックアップ済" : "データ\nバックアップ";
	}

	/// <summary>
	/// イベントを監視する
	/// </summary>
	private void observeEvt()
	{
		// データ移行ボタンタッチ
		UIEventListener.Get(btDataMove.gameObject).onClick += (go) =>
		{
			// The flag is read at click time, so it holds the value taken on the most recent
			// OnEnable.
			if( isRegisteredBridge ) {
				var window = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				window.thisWindow.panelDepth = 150;
				window.closeOnly = false;
				window.show( "BRIDGEに登録済み", "BRIDGEに登録済みです。\nデータはバックアップされています。", null );
			} else {
				// 確認を表示
				dataMoveConfirm.show(true);
			}
		};
	}


}
