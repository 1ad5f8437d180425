/*
 * Builds a vertical tab strip. setTabText rebuilds the buttons from names and optional right-hand
 * numbers, resizes the background sprite and highlights a starting tab. Clicking a tab calls
 * setActive to move the highlight and raises onSelected with its index; the click listeners exist
 * only in play mode. Each BtTab wraps one button with its two labels and a highlight sprite.
 */
using evrovel.unity;
using UnityEngine;
using System.Linq;

public partial class GUI_TownB_TabInfo : GUI_TownB_SideContents {
	[SerializeField] UIButton  tabButtonPrefab;
	[SerializeField] UIGrid   tabButtonRoot;

	BtTab[]  tabBtList;
	string[] tabNames;
	string[] tabNamesNum;
	/// <summary>
	/// Index of the highlighted tab. It is public so the submenu can reset it to 0 when closed.
	/// </summary>
	public int      selectedTabIndex;
	
	///ローカルクラス
	///タブの種類のラベルやボタンをまとめた情報
	partial class BtTab {
		public UIButton bt;
		private bool _selected;
		private UISprite spr;
		private UILabel label;
		private UILabel labelNum;
		
		/// <summary>
		/// Finds the labels by child name; the names must exist in the tab button prefab.
		/// </summary>
		public BtTab(UIButton b) {
			bt = b;
			spr  = b.GetComponent<UISprite>();
			label = bt.findComponentInChildren<UILabel>("LeftAlignLabel", false);
			labelNum = bt.findComponentInChildren<UILabel>("RightAlignLabel", false);
		}
		
		public bool selected {
			get {return _selected;}
			set {
				_selected = value;
				// Selection is shown by activating or deactivating a child sprite of the button.
				bt.findComponentInChildren<UISprite>(false).gameObject.SetActive(_selected);
			}
		}
		
		public void setText(
			string       lTxt,
			string       rTxt  = "") {
			label.text    = lTxt;
			labelNum.text = rTxt;
		}
	}
	
	///############################################################################
	///アクセサ
	
	///選択したら呼ばれるイベント
	public event System.Action<int>onSelected = delegate {};
	
	
	///############################################################################
	///publicメソッド
	
	///############################################################################
	///タブの文字を変更
	public void setTabText(string[] tabStr, int idx = 0) {
		// With no number strings, every right-hand label is empty.
		setTabText(tabStr, null, idx);
	}
	
	///############################################################################
	///タブの文字を変更
	public void setTabText(string[] tabStr, string[] tabNumStr, int idx = 0) {
		// Copies the names so later changes to the caller's array do not affect the tabs.
		this.tabNames = tabStr.Select(s => s).ToArray();
		this.tabNamesNum = new string[tabNames.Length];
		for (int i = 0; i < tabNames.Length; i++ ) {
			int num = tabNumStr == null ? 0  : tabNumStr.Length;
			// Missing numbers fall back to empty: 3 names with 1 number gives [n0, "", ""].
			tabNamesNum[i] = i < num ? tabNumStr[i] : string.Empty;
		}
		
		
		
		///古いボタンを削除
		Utils.DestroyAllChildren(tabButtonRoot, true);
		
		///新しく作る
		tabBtList = new BtTab[tabNames.Length];
		
		for (int i = 0; i < tabNames.Length; i++) {
			
			var name    = tabNames[i];
			var prefBt  = NGUITools.AddChild(tabButtonRoot.gameObject, tabButtonPrefab.gameObject);
			prefBt.name = "TabButton" + i;
			
			///ボタンの文字列をセット
			prefBt.transform.findComponentInChildren<UILabel>(false).text = name;
			tabBtList[i] = new BtTab(prefBt.GetComponent<UIButton>());
			
			//コールバックをセット
			tabBtList[i].setText(tabNames[i], tabNamesNum[i]);

            // Click handlers are added only in play mode. The index is copied per button so each
            // handler reports its own tab.
            if(Application.isPlaying) {
                int index = i;
                UIEventListener.Get(prefBt).onClick += delegate(GameObject _obj) {
                    setActive(index);
                    onSelected(index);
                };
            }
			
		}
		
		///もしタブの数が１の時は灰色タブにしない
		if (tabNames.Length == 1) {
			// A single tab gets its collider disabled, so it cannot be clicked.
			tabBtList[0].bt.collider.enabled = false;
		}
		
		///１つ目のボタンに合わせて下限を命令的に合わせる
		float topOffset    = ((tabButtonRoot.transform.localPosition.y) + tabButtonRoot.cellHeight / 4);
		float height      = (tabButtonRoot.cellHeight * tabNames.Length - topOffset);
		GetComponent<UISprite>().height = (int)height;
		
		// Runs after the rebuild. selectedTabIndex may still hold an index from the old set of
		// tabs.
		setActive(idx);
		
		//ボタンの再配置
		tabButtonRoot.Reposition();
	}
	
	///############################################################################
	///基底メソッド
	
	///############################################################################
	///レイアウト
	public override void setupLayout(GUI_TownB_ContentsLayout l) {
		UISprite w = GetComponent<UISprite>();
		w.leftAnchor.target  = l.middleTransform;
		w.rightAnchor.target = l.middleTransform;
	}
	
	///############################################################################
	///unity
	void Start() {
		
	}
	
	// Update is called once per frame
	void Update() {
		
	}
	
	void OnEnable() {
		// Re-lays out the buttons each time the strip is enabled.
		tabButtonRoot.Reposition();
	}
	
	///############################################################################
	///privateメソッド
	
	///############################################################################
	///アクティブなボタンを変える
	private void setActive(int index) {
		///過去のボタンの演出を終了
		if (selectedTabIndex < tabBtList.Length) {
			// After a rebuild with fewer tabs, the old index can fall outside the new array, so it
			// is cleared only when it is in range.
			tabBtList[selectedTabIndex].selected = false;
		}
		
		//新しいボタンの演出をスタート
		selectedTabIndex = index;
		tabBtList[selectedTabIndex].selected = true;
	}
}
