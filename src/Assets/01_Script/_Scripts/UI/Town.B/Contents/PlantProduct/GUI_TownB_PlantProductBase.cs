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

    protected virtual void Awake() {
        this.setupSimpleView();
        this.observeEvt();
    }

    protected virtual void OnEnable() {
        this.upper_bar_status.statusBar.show(true);
        var list = ShareItemDB.Instance.GetCrystalList();
        this.upper_bar_status.tabBar.setTabText(new string[] { "結晶" }, new string[] {
            list.Count.ToString() }, 0);
        this.upper_bar_status.tabBar.show(true);
    }

    protected virtual void OnDisable() {
        this.upper_bar_status.hide();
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

        string startTime = ShareUtils.ToTimeString(this.productTime.startedAt, Share.CrystalParameterInformation.MIN_TIME);
        string endTime = ShareUtils.ToTimeString(this.productTime.endedAt, Share.CrystalParameterInformation.MIN_TIME);
        this._productTime.text = string.Format("{0} ~ {1}", startTime, endTime);
    }
    #endregion

    /// <summary> 増産するを実行する.
    /// </summary>
    protected abstract void onProduct();

    protected virtual void setupSimpleView() {
        GameObject comp = NGUITools.AddChild(this._cardDetailBasicLayer.gameObject, this._simpleCrystalPrefab.gameObject);
        this._simpleCrystal = comp.GetComponentInChildren<GUI_TownB_ItemInfoViewS>();
    }

    /// <summary> レイアウト再設定.
    /// </summary>
    public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel parentUIPanel) {
        var widget = this.GetComponent<UIWidget>();
        widget.topAnchor.target = layout._basicLayer;
        widget.leftAnchor.target = layout._basicLayer;
        widget.rightAnchor.target = layout._basicLayer;
    }
}
