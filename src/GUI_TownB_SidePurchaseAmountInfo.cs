/*
 * Shows the player's accumulated purchase amount and the age-based limit in yen, only for players
 * under 20. It refreshes on enable and on each player update event, and unsubscribes on disable.
 * Awake records the label's original colour so it can be restored after turning red.
 */
using UnityEngine;
using Share;

/// <summary>
/// 購入金額上限情報
/// </summary>
public partial class GUI_TownB_SidePurchaseAmountInfo : GUI_TownB_SideContents
{
    [SerializeField]
    private UILabel _remainLabel;
    [SerializeField]
    private UILabel _limitLabel;
    /// <summary> 基本色 </summary>
    private Color basicColor;
    /// <summary>
    /// 金額情報更新
    /// </summary>
    public void updatePurchaseAmount()
    {
        var p_data = SharePlayerDB.instance.GetPlayerData();
        // At age 20 or over the panel hides and no labels are updated.
        if (p_data.birth_age >= 20)
        {
            this.hide();
            return;
        }
        this._remainLabel.text = p_data.puarchase_amount.ToString("#,###0") + "円";
        var limit = ShareShop.Instance.GetLimitPurchasedAmount(p_data.birth_age);
        // A negative limit from the shop also hides the panel, although the amount label has
        // already been set.
        if (limit < 0)
        {
            this.hide();
            return;
        }

        Color color;
        // The amount turns red once it reaches the limit: with a limit of 5,000, a total of 5,000
        // is red and 4,999 keeps the basic colour.
        if (limit <= p_data.puarchase_amount)
        {
            color = Color.red;
        }
        else
        {
            color = this.basicColor;
        }
        this._remainLabel.color = color;

        this._limitLabel.text = limit.ToString("#,###0") + "円";

    }
    /// <summary>
    /// 出現位置情報更新
    /// </summary>
    /// <param name="layout"> 出現位置情報 </param>
    public override void setupLayout(GUI_TownB_ContentsLayout layout)
    {
        var background = this.GetComponent<UISprite>();
        background.leftAnchor.target = layout.middleTransform;
        background.rightAnchor.target = layout.middleTransform;
    }
    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        this.basicColor = this._remainLabel.color;
    }
    /// <summary>
    /// 有効化処理
    /// </summary>
    void OnEnable()
    {
        // Subscribing here and removing the handler in OnDisable keeps updates flowing only while
        // the panel is active.
        SharePlayerDB.instance.PlayerUpdateEvt += updatePurchaseAmount;
        updatePurchaseAmount();
    }
    /// <summary>
    /// 無効化処理
    /// </summary>
    void OnDisable()
    {
        SharePlayerDB.instance.PlayerUpdateEvt -= updatePurchaseAmount;
    }
}
