/*
 * Detail card for one defence line in a PvP history. It shows the line's name, whether the defence
 * held, the division power with any bonus, either five troop slots or one exchanged guardian, and
 * attack rates and timings. Awake builds five unit views under the grid and a guardian view under
 * the guardian root. Start wires long-press handlers that open troop or guardian status and, three
 * frames later, scales the guardian root to the rear layer's width. set works any time after Awake
 * and picks which of the two views is visible.
 */
using UnityEngine;
using System.Collections;

public partial class GUI_TownB_PvpDefenseDetail : MonoBehaviour {
	#region UnityInpector
	/// <summary>
	/// Zero-based line index; the value 2 is shown as the final line.
	/// </summary>
	[SerializeField]
	int _defenseNum;

	[SerializeField]
	/// <summary> 部隊スロットのルート. </summary>
	UIGrid _troopsRoot;

	/// <summary>
	/// Filled in Awake with five instances; set and setupDragScrollView both index into it.
	/// </summary>
	GUI_TownB_UnitSimpleView[] _simpleView;
	/// <summary> 単純なユニットコンポーネント. </summary>
	[SerializeField]
	GUI_TownB_UnitSimpleView _simpleViewPrefab;

	/// <summary>
	/// Runtime copy of the design guardian view, created in Awake under the guardian root.
	/// </summary>
	GUI_TownB_GuardianSimpleView _simpleGuardian;
	[SerializeField]
	/// <summary> 単純なガーディアンコンポーネント. </summary>
	GUI_TownB_GuardianSimpleView _simpleGuardian_DESIGN;

	public BattleInfo battleInfo {
		get {
			return this._battleInfo;
		}
	}

	[SerializeField]
	/// <summary> 戦闘の簡単な情報. </summary>
	BattleInfo _battleInfo;

	/// <summary>
	/// These defaults apply only when no inspector value has been serialized.
	/// </summary>
	[SerializeField]
	/// <summary> 勝ちの基調色. </summary>
	Color32 _winColor = new Color32(0xff, 0x80, 0x00, 0xff);
	[SerializeField]
	/// <summary> 負けの基調色. </summary>
	Color32 _loseColor = new Color32(0xda, 0x00, 0xda, 0xff);

	[SerializeField]
	/// <summary> 防衛ライン名. </summary>
	UILabel _nameLabel;
	[SerializeField]
	/// <summary> 防衛の成否. </summary>
	UILabel _winLose;
	[SerializeField]
	/// <summary> 部隊戦力. </summary>
	UILabel _divisionPower;
	[SerializeField]
	/// <summary> 背面のレイヤー. </summary>
	UIWidget _rearLayer;
	[SerializeField]
	/// <summary> デザイン時の枠. </summary>
	UIWidget _frameWidgetDESIGN;
	[SerializeField]
	/// <summary> ガーディアンのルート. </summary>
	Transform _guardianRoot_DESIGN;
	#endregion

	#region public in Methods
	/// <summary> 大本になるデータをセットする.
	/// </summary>
	/// <param name="defenseData">防衛データ.</param>
	/// <param name="isWin">防衛側の勝利.</param>
	public void set(int num, Share.PvpHistoryData.DefenseData defenseData, bool isWin) {
		this._defenseNum = num;
		// Index 2 gets the fixed final-line title; any other index shows num + 1, e.g. 0 gives
		// 第1防衛ライン.
		this._nameLabel.text = (this._defenseNum == 2) ? "最終防衛ライン" : string.Format("第{0}防衛ライン", this._defenseNum + 1);
		this._winLose.text = isWin ? "防衛成功" : "防衛失敗";
		this._winLose.color = isWin ? this._winColor : this._loseColor;
		this._divisionPower.text = defenseData.totalAbility.ToString();
		// The bonus suffix is added only when it is positive, e.g. total 1200 and bonus 50 give
		// "1200(+50)".
		if (0 < defenseData.divisionBonusPow)
			this._divisionPower.text += string.Format("(+{0})", defenseData.divisionBonusPow);

		// An exchanged line shows only the guardian and hides the troop grid; otherwise it is the
		// reverse.
		if (defenseData.isExchanged) {
			this._troopsRoot.gameObject.SetActive(false);
			this._simpleGuardian.gameObject.SetActive(true);
			this._simpleGuardian.setDataFromGuardianData(defenseData.masterExchangeGuardian);
		}
		else {
			this._troopsRoot.gameObject.SetActive(true);
			this._simpleGuardian.gameObject.SetActive(false);
			for (int i = 0; i < this._simpleView.Length; ++i) {
				// Slots past the end of troopsData receive null, so with 3 troops the last two of
				// the five views are set from null.
				Share.TroopsData troopsData = defenseData.troopsData.Length <= i ? null : defenseData.troopsData[i];
				this._simpleView[i].setDataFromTroopsInfo(troopsData);
			}
		}
		this._battleInfo.set(defenseData);
	}

	/// <summary> スクロールビューを全てのウィジェットにセットする.
	/// </summary>
	public void setupDragScrollView(UIScrollView scrollView) {
		// Each call adds a new drag component to every view rather than reusing an existing one.
		foreach (GUI_TownB_UnitSimpleView simpleView in this._simpleView) {
			UIDragScrollView component = simpleView.gameObject.AddComponent<UIDragScrollView>();
			component.scrollView = scrollView;
		}

		{
			// The guardian view also gets one, whether or not it is currently visible.
			UIDragScrollView component = this._simpleGuardian.gameObject.AddComponent<UIDragScrollView>();
			component.scrollView = scrollView;
		}
	}
	#endregion

	#region MonoBehaviour methods
	void Awake() {
		this.setupSimpleViews();
	}

	/// <summary>
	/// Events are wired in Start, after Awake has built the views. resize runs only after three
	/// yielded frames and reads the widths as they stand at that point.
	/// </summary>
	IEnumerator Start() {
		this.observeEvt(); yield return null;
		yield return null;
		yield return null;
		this.resize();
	}
	#endregion

	void resize() {
		// Scale is uniform: the rear layer width over the design frame width, e.g. 600/400 gives
		// 1.5 on all three axes. The design frame width must be non-zero.
		float scaleX = this._rearLayer.width / (float)this._frameWidgetDESIGN.width;
		this._guardianRoot_DESIGN.transform.localScale = new Vector3(scaleX, scaleX, scaleX);
	}

	#region Private In Methods
	void setupSimpleViews() {
		// Clears anything already under the grid, so only the five generated views remain.
		evrovel.unity.Utils.DestroyAllChildren(this._troopsRoot);
		int unitNum = 5;
		this._simpleView = new GUI_TownB_UnitSimpleView[unitNum];
		for (int i = 0; i < unitNum; i++) {
			GameObject comp = NGUITools.AddChild(this._troopsRoot.gameObject, this._simpleViewPrefab.gameObject);
			var view = comp.GetComponent<GUI_TownB_UnitSimpleView>();

			// Each view's depth is raised by 15, and its name is prefixed with its slot index,
			// e.g. 0_ followed by the prefab name.
			view.addDepth(15);
			view.name = i + "_" + this._simpleViewPrefab.name;
			view.ࡨ = GUIEnum.UnitSimpleViewType.pvpDefense;
			view.addButtonComponent();
			this._simpleView[i] = view;
		}
		// Repositioning once after all five are added lets the grid lay them out in a single pass.
		this._troopsRoot.Reposition();
		// Any existing guardian instance is destroyed before the new one is made.
		if (this._simpleGuardian != null)
			evrovel.unity.Utils.Destroy(this._simpleGuardian.gameObject, false);
		{
			GameObject comp = NGUITools.AddChild(this._guardianRoot_DESIGN.gameObject, this._simpleGuardian_DESIGN.gameObject);
			this._simpleGuardian = comp.GetComponent<GUI_TownB_GuardianSimpleView>();
			this._simpleGuardian.addDepth(15);
			this._simpleGuardian.name = this._simpleGuardian_DESIGN.name;
			this._simpleGuardian.addButtonComponent();

			var rootWidget = this._simpleGuardian.GetComponent<UISprite>();
			// Width and height are read before the anchors change, so the view keeps its original
			// size.
			int width = rootWidget.width; int height = rootWidget.height;

			var parent = this._guardianRoot_DESIGN.transform;
			rootWidget.leftAnchor.target = parent;
			rootWidget.rightAnchor.target = parent;
			rootWidget.bottomAnchor.target = parent;
			rootWidget.topAnchor.target = parent;
			// Every side anchors to the parent's centre, offset by half the size; e.g. 200×100
			// gives left -100, right +100, bottom -50, top +50, keeping the view centred at its
			// original size.
			rootWidget.leftAnchor.Set(0.5f, -width / 2f);
			rootWidget.rightAnchor.Set(0.5f, width / 2f);
			rootWidget.bottomAnchor.Set(0.5f, -height / 2f);
			rootWidget.topAnchor.Set(0.5f, height / 2f);
		}
	}

	void observeEvt() {
		// The two status screens are fetched once here and captured by the handlers below.
		var mainController 			= GUI_TownB_MainContentController.instance;
		var troopsStatusController 	= mainController.getContents<GUI_TownB_TroopsStatus>();
		var guardianStatusController= mainController.getContents<GUI_TownB_GuardianStatus>();

		{
			foreach (var simpleView in this._simpleView) {
				//長押し.
				kgUIEventListener.Get(simpleView.gameObject).addLongPressedEvt(0.3f, (go, isPressed) => {
					if (isPressed) {
						ShareAction.Instance.GameAction(Share.ACTION.LONG_PRESS, null);
						troopsStatusController.Show(simpleView.data as Share.TroopsData, false);
					}
				}, true);
			}

			// The guardian view uses the same delay, with false as the last argument instead of
			// true.
			kgUIEventListener.Get(this._simpleGuardian.gameObject).addLongPressedEvt(0.3f, (gameObject, isPressed) => {
				if (isPressed) {
					ShareAction.Instance.GameAction(Share.ACTION.LONG_PRESS, null);
					guardianStatusController.show(this._simpleGuardian.data as Share.GuardianData, false);
				}
			}, false);
		}
	}
	#endregion

	/// <summary> 防衛データの簡単な情報. </summary>
	[System.Serializable]
	public partial class BattleInfo {
		public GUI_TownB_PvpAttackRateView _sowrd;
		public GUI_TownB_PvpAttackRateView _cavalry;
		public GUI_TownB_PvpAttackRateView _bow;
		public GUI_TownB_PvpAttackRateView _gun;
		public GUI_TownB_PvpAttackRateView _magic;
		public GUI_TownB_PvpAttackRateView _bomb;
		public GUI_TownB_PvpAttackRateView _arms;
		/// <summary> 全滅時間. </summary>
		public UILabel _obliterationTime;
		/// <summary> SPガード回数. </summary>
		public UILabel _spCount;

		/// <summary> データをセットする.
		/// </summary>
		public void set(Share.PvpHistoryData.DefenseData defenseData) {
			// The value is divided by 1000 before the seconds suffix is added, e.g. 45000 gives
			// 45秒.
			this._obliterationTime.text = (defenseData.obliterationTime / 1000) + "秒";
			this._spCount.text = defenseData.spGuardCount + "回";

			var rate = defenseData.attackRate;
			// Each of the seven rate views receives its matching field from attackRate.
			this._sowrd.rate 	= rate.sword;
			this._cavalry.rate 	= rate.cavalry;
			this._bow.rate 		= rate.bow;
			this._gun.rate 		= rate.gun;
			this._magic.rate 	= rate.magic;
			this._bomb.rate 	= rate.bomb;
			this._arms.rate 	= rate.arms;
		}
	}
}
