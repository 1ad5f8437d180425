/// <summary>
/// Lists gold packages paid for with jewels and runs their purchase. The constructor keeps the
/// given array as it is, and refreshParameter does nothing. updateUi gives each visible slot the
/// entry at the offset plus the slot index. selectedItem shows the confirm window tagged as a gold
/// purchase before calling the server.
/// </summary>
public class GUI_TownB_ShopGoldList : IGUI_TownB_ShopList
{
    /// <summary>
    /// ゴールドデータ
    /// </summary>
    private Share.ShopItemData[] m_goldFrameList;
    
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GUI_TownB_ShopGoldList(Share.ShopItemData[] a_itemList)
    {
        m_goldFrameList = a_itemList;
    }

    public Share.ShopItemData[] dataSet { get { return m_goldFrameList; } }

    public Share.ShopItemData[] _ShopItems { get { return m_goldFrameList; } }

    public void refreshParameter()
    {
    }

    public void unload()
    {
        m_goldFrameList = null;
    }

    public void updateUi(int a_offset, GUI_TownB_ShopItemData[] a_itemViewList)
    {
        for (int i = 0; i < a_itemViewList.Length; ++i)
        {
            // The caller must keep a_offset plus the slot count within the array, or the index
            // throws.
            int realIndex = a_offset + i;
            a_itemViewList[i].setGoldData(m_goldFrameList[realIndex]);
        }
    }

    public void selectedItem(int a_selectedIndex,System.Action onExitAlert)
    {
        var onCompleted = onExitAlert;
        var item = m_goldFrameList[a_selectedIndex];

        var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBuy;
        //  確認画面
        alert.thisWindow.panelDepth = 1000;
        alert.show(item, Share.SHOP_TYPE.GOLD,
        () =>
        {
            //  購入してOKならサーバ更新
            GUI_ServerCommunicate.Instance.communicating = true;
            ShareShop.Instance.BuyGoldAsync(item, (shop_err, err) =>
            {
                // The communicating flag drops as soon as the reply arrives. Any non-OK code, shop
                // or general, shows the common server error and calls onCompleted when it closes.
                // When both codes are OK, onCompleted runs directly, with no sound action.
                GUI_ServerCommunicate.Instance.communicating = false;
                if (shop_err != Share.SERVER_SHOP_CODE.OK ||
                   err != Share.SERVER_CODE.OK)
                {
					var errAlert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
					errAlert.thisWindow.panelDepth = 1000;
					errAlert.showServerCommonError((int)shop_err, err, () =>
                    {
                        onCompleted();
                    });
                }
                else
                {
                    onCompleted();
                }
            });
        }, null);
    }

}
