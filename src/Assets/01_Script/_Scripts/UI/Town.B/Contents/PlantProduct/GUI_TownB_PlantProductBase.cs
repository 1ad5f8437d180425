/*
 * Shared base for the two plant production screens. At Awake it builds a compact crystal view
 * under a layer and wires the return and increase buttons. In showing it fills that view with the
 * current crystal and a time-range label. Subclasses supply which production time pair is shown
 * and what onProduct sends to the server. The crystal must be set through the protected setter
 * before showing runs, because both the view and the label read it. While enabled, the side panel
 * shows player data and a single tab with the crystal count; disabling hides the side panel.
 */
using evrovel.unity;
using Share;
using UnityEngine;
using Utils = evrovel.unity.Utils;

public abstract partial class GUI_TownB_PlantProductBase : GUI_TownB_Contents {
    #region Unity Inspector
    [SerializeField]
    /// <summary> 戻るボタン. </summary>
    UIButton _returnButton = null;
    [SerializeField]
    /// <summary> 増産ボタン. </summary>
    UIButton _productButton = null;
    [SerializeField]
    /// <summary> 生産時間. </summary>
    UILabel _productTime = null;
    [SerializeField]
    /// <summary> 単純クリスタル情報を置く層. </summary>
    UIWidget _cardDetailBasicLayer = null;
    [SerializeField]
    /// <summary> 単純クリスタル情報のプレハブ. </summary>
    GUI_TownB_ItemInfoViewS _simpleCrystalPrefab = null;
    #endregion

    /// <summary> 単純クリスタル情報. </summary>
    GUI_TownB_ItemInfoViewS _simpleCrystal = null;
    /// <summary> クリスタル情報. </summary>
    Share.CrystalParameterInformation _crystal = null;

    public Share.CrystalParameterInformation crystal {
        get {
            return this._crystal;
        }
        protected set {
            this._crystal = value;
        }
    }

    protected abstract CrystalParameterInformation.ProductTime productTime {
        get;
    }

    /// <summary>
    /// The child view is built before events are wired, so subclass overrides of both methods that
    /// chain to base keep this order.
    /// </summary>
    protected virtual void Awake() {
        this.setupSimpleView();
        this.observeEvt();
    }

    protected virtual void OnEnable() {
        this.side.PlayerDataInfo.show(true);
        // The count is read from the shared item DB on every enable, so the tab reflects the list
        // as it is at that moment.
        var list = ShareItemDB.Instance.GetCrystalList();
        this.side.TabInfo.setTabText(new string[] { "結晶" }, new string[] {
            list.Count.ToString() }, 0);
        this.side.TabInfo.show(true);
    }

    protected virtual void OnDisable() {
        this.side.hide();
    }

    #region Private In Methods
    protected virtual void observeEvt() {
        //戻るボタン.
        UIEventListener.Get(this._returnButton.gameObject).onClick += (gameObject) => {
            controller.Back(false);
        };

        //増産ボタン.
        UIEventListener.Get(this._productButton.gameObject).onClick += (gameObject) => {
            this.onProduct();
        };
    }

    protected override void showing() {
        this._simpleCrystal.setCrystal(this.crystal, false);

        // Both ends use the same format text, so a start span and a decompose span render as
        // "start ~ end".
        string startTime = ShareUtils.ToTimeString(this.productTime.spanTime, Share.CrystalParameterInformation.productTimeText);
        string endTime = ShareUtils.ToTimeString(this.productTime.decomposeSpanTime, Share.CrystalParameterInformation.productTimeText);
        this._productTime.text = string.Format("{0} ~ {1}", startTime, endTime);
    }
    #endregion

    /// <summary> 増産するを実行する.
    /// </summary>
    protected abstract void onProduct();

    protected virtual void setupSimpleView() {
        // GetComponentInChildren also finds the view when it sits below the instance root, not
        // only on it.
        GameObject comp = NGUITools.AddChild(this._cardDetailBasicLayer.gameObject, this._simpleCrystalPrefab.gameObject);
        this._simpleCrystal = comp.GetComponentInChildren<GUI_TownB_ItemInfoViewS>();
    }

    /// <summary> レイアウト再設定.
    /// </summary>
    public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel parentUIPanel) {
        // Only the top, left and right anchors follow the layout's middle transform; the bottom
        // anchor keeps whatever the prefab set.
        var widget = this.GetComponent<UIWidget>();
        widget.topAnchor.target = layout.middleTransform;
        widget.leftAnchor.target = layout.middleTransform;
        widget.rightAnchor.target = layout.middleTransform;
    }
}
