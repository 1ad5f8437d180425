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
            int realIndex = a_offset + i;
            a_itemViewList[i].setGoldData(m_goldFrameList[realIndex]);
        }
    }

    public void selectedItem(int a_selectedIndex,System.Action onExitAlert)
    {
        var onCompleted = onExitAlert;
        var item = m_goldFrameList[a_selectedIndex];

        var alert = GUI_TownB_AlertWindowEx.instance.m_WindowScripts.m_AlertConfirmBuy;
        //  確認画面
        alert.m_AlertDepth = 1000;
        alert.show(item, Share.SHOP_TYPE.GOLD,
        () =>
        {
            //  購入してOKならサーバ更新
            GUI_ServerCommunicate.instance.is_nonConnection = true;
            ShareShop.instance.BuyGoldAsync(item, (shop_err, err) =>
            {
                GUI_ServerCommunicate.instance.is_nonConnection = false;
                if (shop_err != Share.SERVER_SHOP_CODE.OK ||
                   err != Share.SERVER_CODE.OK)
                {
					var errAlert = GUI_TownB_AlertWindowEx.instance.m_WindowScripts.m_AlertBasic;
					errAlert.m_AlertDepth = 1000;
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
