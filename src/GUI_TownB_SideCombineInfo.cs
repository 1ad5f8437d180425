using UnityEngine;
using Share;

public partial class GUI_TownB_SideCombineInfo : GUI_TownB_SideContents
{
    /// <summary> 戻るボタン </summary>
    [SerializeField]
    private UIButtonScale _backButton;

    /// <summary> 背景 </summary>
    [SerializeField]
    private UISprite _backGround;

    /// <summary> 合成に使用される費用合計値のテキスト </summary>
    [SerializeField]
    private UILabel _sumText;

    /// <summary> 合成に必要な金額のテキスト </summary>
    [SerializeField]
    private UILabel _moneyValText;


    /// <summary> デフォルト時のテキストカラー </summary>
    private Color defaultTextColor;
    /// <summary> 合成情報 </summary>
    private TroopsData combineInfo_;

    /// <summary> 合成情報 </summary>
    public TroopsData combineInfo
    {
        get { return this.combineInfo_; }
        set { this.combineInfo_ = value; }
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    public void refresh()
    {
        int sum, fee;
        ShareCombine.Instance.GetCombineInfo(this.combineInfo, out sum, out fee);
        this.setParam(sum, fee);
    }

    /// <summary>
    /// 出現位置情報更新
    /// </summary>
    /// <param name="layout"> 出現位置情報 </param>
    public override void setupLayout(GUI_TownB_ContentsLayout layout)
    {
        // Anchors the background's sides and the back button's bottom to the layout's middle
        // transform.
        this._backGround.leftAnchor.target = layout.middleTransform;
        this._backGround.rightAnchor.target = layout.middleTransform;
        var sprite = this._backButton.GetComponent<UISprite>();
        sprite.bottomAnchor.target = layout.middleTransform;
    }
    /// <summary>
    /// 初期化処理
    /// </summary>
    void Awake()
    {
        // Awake runs before OnEnable, so this captures the inspector colour before refresh can
        // turn it red.
        this.defaultTextColor = this._moneyValText.color;

        UIEventListener.Get(this._backButton.gameObject).onClick += (go) =>
        {
            ShareAction.Instance.GameAction(ACTION.BACK);
            GUI_TownB_MainContentController.instance.Back(true);
        };
    }

    /// <summary>
    /// 有効化
    /// </summary>
    void OnEnable()
    {
        // Recomputed each time the panel is shown, so combineInfo should be assigned before
        // enabling it.
        this.refresh();
    }

    /// <summary>
    /// 合成牌情報設定
    /// </summary>
    /// <param name="sum"> 合成に使用される費用合計値 </param>
    /// <param name="fee"> 合成に必要な金額 </param>
    private void setParam(int sum, int fee)
    {
        // "#,###0" groups thousands and shows 0 for zero, e.g. 12345 becomes "12,345".
        this._sumText.text = sum.ToString("#,###0");
        this._moneyValText.text = fee.ToString("#,###0");
        // お金が足らない場合は金額テキストを赤色に
        var p_data = SharePlayerDB.instance.GetPlayerData();
        Color color;
        // Red only when gold is strictly below fee; equal gold keeps the default colour.
        if (p_data.gold < fee)
        {
            color = Color.red;
        }
        else
        {
            color = this.defaultTextColor;
        }
        this._moneyValText.color = color;
    }
}
