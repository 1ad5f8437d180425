/*
 * Drives one shop row. Each set…Data method stores the entry, assigns the shop type, decides
 * whether the row is held (past a cap) or locked (unaffordable), and writes the amount, target and
 * cost labels. Assigning shopType swaps the count background sprite and toggles the jewel-cost and
 * storage-count labels. updateCanSelect greys the row when either flag is set and reddens the
 * labels tied to the failing check. The depth property moves the row and all its child sprites
 * together, so their relative layering is kept.
 */
using UnityEngine;
using Share;

public partial class GUI_TownB_ShopItemData : MonoBehaviour
{
    /// <summary>
    /// 商品タイプ
    /// </summary>
    SHOP_TYPE m_shopType;
    /// <summary>
    /// Setting the type picks the count background sprite name; a type with no case gets an empty
    /// name. The jewel-cost label is hidden only for JEWEL rows, and the storage-count label is
    /// shown only for EXPANSION_STORE_FRAME rows.
    /// </summary>
    public SHOP_TYPE shopType
    {
        get { return m_shopType; }
        set
        {
            m_shopType = value;
            string backSpriteName = string.Empty;
            switch (m_shopType)
            {
                case SHOP_TYPE.JEWEL:
                    backSpriteName = "Shop_Jewel_02";
                    break;
                case SHOP_TYPE.GOLD:
                    backSpriteName = "Shop_Gold_02";
                    break;
                case SHOP_TYPE.POPULATION:
                    backSpriteName = "Shop_Population_02";
                    break;
                case SHOP_TYPE.VS_MEDAL:
                    backSpriteName = "Shop_VSMedal_02";
                    break;
                case SHOP_TYPE.EXPANSION_STORE_FRAME:
                    backSpriteName = "Shop_TroopsSlot_02";
                    break;
                default:
                    break;
            }
            m_countBackSprite.spriteName = backSpriteName;
            m_needJewelLabel.gameObject.SetActive(m_shopType != SHOP_TYPE.JEWEL);
            m_storeFrameLabel.gameObject.SetActive(m_shopType == SHOP_TYPE.EXPANSION_STORE_FRAME);
        }
    }

    /// <summary>
    /// 商品情報
    /// </summary>
    ShopItemData m_itemData;
    public ShopItemData itemData { get { return m_itemData; } private set { m_itemData = value; } }

    /// <summary>
    /// ボタンが押せない状態かの情報
    /// </summary>
    public bool isHold { get { return m_isHold; } }

    /// <summary>
    /// 購入不可かどうかの情報
    /// </summary>
    public bool isLock { get { return m_isLock; } }

    /// <summary>
    /// ボタンが押せない状態か
    /// </summary>
    bool m_isHold = false;

    /// <summary>
    /// 購入可能不可
    /// </summary>
    bool m_isLock = false;

    /// <summary>
    /// 深度
    /// </summary>
    public int _depth;
    /// <summary>
    /// Reads and writes the depth of the UISprite on this object. Setting it shifts every child
    /// sprite, inactive ones included, by the same delta. For example, with the base at 10 and a
    /// child at 12, setting 15 moves the child to 17.
    /// </summary>
    public int depth
    {
        get { return GetComponent<UISprite>().depth; }
        set
        {
            UISprite baseSprite = GetComponent<UISprite>();
            int prevDepth = baseSprite.depth;
            baseSprite.depth = value;
            foreach (UISprite sprite in GetComponentsInChildren<UISprite>(true))
            {
                // 自分自身は除外
                if (sprite == baseSprite) continue;
                sprite.depth += value - prevDepth;
            }
        }
    }


    /// <summary>
    /// 宝石データのセット
    /// </summary>
    public void setJewelData(ShopItemData a_data)
    {
        itemData = a_data;
        shopType = SHOP_TYPE.JEWEL;

        var pdata = SharePlayerDB.instance.GetPlayerData();
        // The row is held when the jewel total after the purchase would pass 999999; for example,
        // 999,000 owned plus 1,500 gives 1,000,500. No balance check is made here, so isLock is
        // false.
        bool isOver = 999999 < (pdata.jewel + a_data.addAmount);
        updateCanSelect(isOver, false);

        //  値段
        m_priceLabel.text = "×" + a_data.addAmount;

        //  対象文字列を決定
        string targetValue = a_data.targetText;
        // An empty or null targetText falls back to text built from addAmount. Every setter below
        // uses the same fallback.
        if (string.IsNullOrEmpty(targetValue))
        {
            targetValue = "聖霊石　" + a_data.addAmount + "個";
        }
        //  対象
        m_targetLabel.text = targetValue;

        //  かかる料金
        m_tgtJewelLabel.text = "￥" + a_data.price;
    }

    /// <summary>
    /// ゴールドデータのセット
    /// </summary>
    public void setGoldData(ShopItemData a_data)
    {
        itemData = a_data;
        shopType = SHOP_TYPE.GOLD;

        var pdata = SharePlayerDB.instance.GetPlayerData();
        // Gold is capped at 999999999 after the purchase, and the row is locked when the player's
        // jewels are below the price.
        bool isOver = 999999999 < (pdata.gold + a_data.addAmount);
        bool isLack = pdata.jewel < a_data.price;
        updateCanSelect(isOver, isLack);

        //  値段
        m_priceLabel.text = "×" +a_data.addAmount;

        //  対象文字列を決定
        string targetValue = a_data.targetText;
        if (string.IsNullOrEmpty(targetValue))
        {
            targetValue = "ゴールド　" + a_data.addAmount;
        }
        //  対象
        m_targetLabel.text = targetValue;

        //  かかる料金
        m_tgtJewelLabel.text = "×" + a_data.price + "個";
    }

    /// <summary>
    /// 人口データのセット
    /// </summary>
    public void setPopulationData(ShopItemData a_data,long a_tgtValue, long a_maxTgtValue)
    {
        itemData = a_data;
        shopType = SHOP_TYPE.POPULATION;

        int hateJewelNum = 0;
        long getTgtValue = 0;
        // PopulationRateToJewel fills getTgtValue from addAmount. The jewel count it also returns
        // is then replaced by a_data.price, so the lack check and the cost label use the price.
        ShareShop.Instance.PopulationRateToJewel(a_data.addAmount, 
            out hateJewelNum, out getTgtValue);

        hateJewelNum = a_data.price;

        //  上限チェック
        bool isOver = getTgtValue == 0 ||
           (a_data.addAmount < 100 &&
           a_maxTgtValue < a_tgtValue + getTgtValue);

        var pdata = SharePlayerDB.instance.GetPlayerData();
        bool isLack = pdata.jewel < hateJewelNum;

        // isOver is set when getTgtValue is 0, or when addAmount is below 100 and a_tgtValue +
        // getTgtValue exceeds a_maxTgtValue. For example, with 800 held, 300 gained and a cap of
        // 1000, 1100 exceeds 1000 and the row is held. Amounts of 100 or more skip the cap
        // comparison.
        updateCanSelect(isOver,isLack);


        //  値段
        m_priceLabel.text = a_data.addAmount + "%";

        //  対象文字列を決定
        string targetValue = a_data.targetText;
        if (string.IsNullOrEmpty(targetValue))
        {
            targetValue = "人口" + a_data.addAmount + "%";
        }
        // The gained amount is appended with thousands separators, so 12345 shows as 12,345 and 0
        // shows as 0.
        targetValue += "　" + getTgtValue.ToString("#,###0");
        //  対象
        m_targetLabel.text = targetValue;

        //  かかる料金
        m_tgtJewelLabel.text = "×" + hateJewelNum.ToString("#,###0")+"個";
    }


    /// <summary>
    /// VSメダルデータのセット
    /// </summary>
    public void setVsMedalData(ShopItemData a_data)
    {
        itemData = a_data;
        shopType = SHOP_TYPE.VS_MEDAL;

        var pdata = SharePlayerDB.instance.GetPlayerData();
        var isLack = pdata.jewel < a_data.price;
        // VS medals are held when the total after the purchase would exceed 3; for example, 2
        // owned plus 2 bought gives 4.
        bool isOver = 3 < (pdata.vs_medal + a_data.addAmount);
        updateCanSelect(isOver, isLack);

        //  値段
        m_priceLabel.text = "×" +a_data.addAmount;

        //  対象文字列を決定
        string targetValue = a_data.targetText;
        if (string.IsNullOrEmpty(targetValue))
        {
            targetValue = "VSメダル　" + a_data.addAmount + "枚";
        }
        //  対象
        m_targetLabel.text = targetValue;

        //  かかる料金
        m_tgtJewelLabel.text = "×" + a_data.price + "個";
    }


    /// <summary>
    /// ストアフレームデータのセット
    /// </summary>
    public void setExpansionStoreFrameData(ShopStoreFrameData a_data, int a_maxValue, int a_haveNum)
    {
        itemData = a_data;
        shopType = SHOP_TYPE.EXPANSION_STORE_FRAME;

        var pdata = SharePlayerDB.instance.GetPlayerData();
        var isLack = pdata.jewel < a_data.price;
        bool isOver = false;
        string targetText = string.Empty;
        // Each frame type compares the current frame count plus addAmount against its database
        // limit and picks the label word. A type with no case is never held and gets an empty
        // label word.
        switch (a_data.m_frameType)
        {
            case ShopStoreFrameData.FRAME_TYPE.TROOPS:
                isOver = ShareTroopsDB.inst.troopStoreLimitNum < (a_haveNum + a_data.addAmount);
                targetText = "武将";
                break;
            case ShopStoreFrameData.FRAME_TYPE.ITEM:
                isOver = ShareItemDB.Instance.MaxStoreNum < (a_haveNum + a_data.addAmount);
                targetText = "アイテム";
                break;
            case ShopStoreFrameData.FRAME_TYPE.GUARDIAN:
                isOver = ShareDefenseDB.ins.storeFrameNum < (a_haveNum + a_data.addAmount);
                targetText = "ガーディアン";
                break;
            default:
                break;
        }
        updateCanSelect(isOver, isLack);

        //  対象文字列を決定
        string targetValue = a_data.targetText;
        if (string.IsNullOrEmpty(targetValue))
        {
            targetValue = targetText + " 所持枠 +" + a_data.addAmount;
        }
        // 増加した分
        m_targetLabel.text = targetValue;
        //  値段
        m_priceLabel.text = "＋" + a_data.addAmount;

        //  かかる料金
        m_tgtJewelLabel.text = "×" + a_data.price + "個";

        //  所持数
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("現在の" + targetText + "所持数：");
        // The text reads a_maxValue and then a_haveNum. When a_maxValue is greater than a_haveNum,
        // the first number is wrapped in NGUI colour markup for red; otherwise both numbers print
        // plainly, for example 50/50.
        if (a_maxValue <= a_haveNum)
        {
            builder.AppendFormat("{0}/{1}", a_maxValue, a_haveNum);
        }
        else
        {
            builder.AppendFormat("[FF0000]{0}[-]/{1}", a_maxValue, a_haveNum);
        }
        // The whole line is wrapped in the colour from m_storeFrameTextColor, and the trailing [-]
        // closes that colour tag.
        m_storeFrameLabel.text = evrovel.unity.Utils.UILabelColorText(m_storeFrameTextColor) + builder.ToString() + "[-]";
    }


    /// <summary>
    /// 個数ラベルのカラー時の色改善
    /// </summary>
    [SerializeField]
    Color32 m_storeFrameTextColor = new Color32(80, 64, 32, 255);

    /// <summary>
    /// These inspector references are all dereferenced by the shopType setter or by
    /// updateCanSelect, so none may be left unassigned.
    /// </summary>
    [SerializeField] UISprite m_countBackSprite;
    [SerializeField] UILabel m_needJewelLabel;
    [SerializeField] UILabel m_storeFrameLabel;
    [SerializeField] UILabel m_priceLabel;
    [SerializeField] UILabel m_targetLabel;
    [SerializeField] UILabel m_tgtJewelLabel;

    /// <summary>
    /// カラーの更新
    /// </summary>
    void updateCanSelect(bool isHold, bool isLock)
    {
        // Stores the flags that isHold and isLock expose, then colours the row: white when neither
        // flag is set, grey otherwise.
        m_isHold = isHold;
        m_isLock = isLock;

        Color tgtColor;
        if (!isHold && !isLock)
        {
            tgtColor = Color.white; 
        }
        else
        {
            tgtColor = Color.gray;
        }

        //  指定スプライトの色変更
        GetComponent<UISprite>().color = tgtColor;
        m_countBackSprite.color = tgtColor;
        // The parent of the count background and the sprites behind the two labels' bitmap fonts
        // are tinted too, so each of them needs a UISprite component.
        m_countBackSprite.transform.parent.GetComponent<UISprite>().color = tgtColor;
        m_priceLabel.color = tgtColor;

        m_targetLabel.color = tgtColor;
        m_targetLabel.bitmapFont.GetComponent<UISprite>().color = tgtColor;

        m_needJewelLabel.color = tgtColor;
        m_needJewelLabel.bitmapFont.GetComponent<UISprite>().color = tgtColor;

        m_tgtJewelLabel.color = tgtColor;

        // Red overrides the grey afterwards: a held row marks its amount and target labels, a
        // locked row marks its cost label, and both can apply at once.
        if (isHold)
        {
            m_priceLabel.color = Color.red;
            m_targetLabel.color = Color.red;
        }

        if (isLock)
        {
            m_tgtJewelLabel.color = Color.red;
        }
    }

}
