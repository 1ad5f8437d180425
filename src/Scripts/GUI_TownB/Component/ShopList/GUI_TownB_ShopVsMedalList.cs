using UnityEngine;

public class GUI_TownB_ShopVsMedalList : IGUI_TownB_ShopList
{
    private Share.ShopItemData[] data;
    public GUI_TownB_ShopVsMedalList(Share.ShopItemData[] shopItems)
    {
        data = shopItems;
    }
    public Share.ShopItemData[] _ShopItems
    {
        get { return data; }
    }
    public void refreshParameter()
    {
    }

    public void unload()
    {
        data = null;
    }

    public void updateUi(int index, GUI_TownB_ShopItemData[] widgets)
    {
        for (int i = 0; i < widgets.Length; i++)
        {
            widgets[i].setVsMedalData(data[index + i]);
        }
    }

    public void selectedItem(int index, System.Action refreshEvt)
    {
        // Make a copy
        var evt = refreshEvt;
        var itemData = data[index];
        
        var windowConfirm = GUI_TownB_AlertWindowEx.Instance.UiAlertWindow._Conf;
        windowConfirm._pointDepth = 1000;
        windowConfirm.show(itemData, Share.SHOP_TYPE.VS_MEDAL,
        () =>
        {
            SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.IsBlocked = true;
            ShareShop.Instance.BuyVsMedalAsync(itemData, (code, err) =>
            {
                SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.IsBlocked = false;

                if (code != Share.SERVER_SHOP_CODE.NONE ||
                   err != Share.SERVER_CODE.NONE)
                {
                    ShareAction.Instance.GameAction(Share.ACTION.TAP);

                    var window = GUI_TownB_AlertWindowEx.Instance.UiAlertWindow._Alert;
                    window._pointDepth = 1000;

                    if (code == Share.SERVER_SHOP_CODE.BUY_VS_MEDAL_OVER)
                    {
                        window.showShopError(Share.SERVER_SHOP_CODE.BUY_VS_MEDAL_OVER);
                        evt();
                        return;
                    }
                    else
                    {
                        window.showServerCommonError((int)code, err, () =>
                        {
                            evt();
                        });
                    }
                    return;
                }

                ShareAction.Instance.GameAction(Share.ACTION.BUY);

                evt();
            });
        },
        null);
    }
}
