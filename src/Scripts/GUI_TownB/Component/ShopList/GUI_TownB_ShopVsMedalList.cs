/*
 * Supplies VS medal shop items to the list screen: updateUi fills each widget from its item, and
 * selectedItem shows a buy confirmation and, once it is accepted, sends the purchase to the
 * server. The refresh callback runs after every server result, and refreshParameter has nothing to
 * cache.
 */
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
        // Widget i shows item index + i, so index plus the widget count must not exceed the item
        // count.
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
        
        var windowConfirm = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBuy;
        windowConfirm.thisWindow.panelDepth = 1000;
        // There is no local limit check; an over-limit is known only from the server's
        // BUY_VS_MEDAL_OVER reply.
        windowConfirm.show(itemData, Share.SHOP_TYPE.VS_MEDAL,
        () =>
        {
            SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
            ShareShop.Instance.BuyVsMedalAsync(itemData, (code, err) =>
            {
                SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

                if (code != Share.SERVER_SHOP_CODE.OK ||
                   err != Share.SERVER_CODE.OK)
                {
                    ShareAction.Instance.GameAction(Share.ACTION.TAP);

                    var window = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                    window.thisWindow.panelDepth = 1000;

                    // That reply refreshes at once; any other failure refreshes from the common
                    // error window's callback, and success plays the buy action before refreshing.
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
