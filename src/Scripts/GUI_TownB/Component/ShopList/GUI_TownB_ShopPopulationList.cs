/*
 * Supplies population shop items to the list screen. refreshParameter caches the player's
 * population and the castle maximum, and updateUi passes both with each item to its widget.
 * selectedItem checks the limit locally, asks for confirmation, then buys through the server. The
 * refresh callback is called on the local over-limit path and after each server result.
 */
using UnityEngine;

public class GUI_TownB_ShopPopulationList : IGUI_TownB_ShopList
{
    private Share.ShopItemData[] data;

    /// <summary>
    /// Cached by refreshParameter and read by updateUi, so both stay 0 until refreshParameter has
    /// run.
    /// </summary>
    public long playerPopulationNum;
    public long castlePopulationMaxNum;

    public GUI_TownB_ShopPopulationList(Share.ShopItemData[] shopItems)
    {
        data = shopItems;
    }

    public Share.ShopItemData[] _ShopItems
    {
        get { return data; }
    }

    public void refreshParameter()
    {
        var playerData = SharePlayerDB.instance.GetPlayerData();
        playerPopulationNum = playerData.population;
        var factoryData = ShareFactoryDB.Instance.GetCastleData();
        castlePopulationMaxNum = factoryData.maxPopulation;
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
            widgets[i].setPopulationData(data[index + i], playerPopulationNum, castlePopulationMaxNum);
        }
    }

    public void selectedItem(int index, System.Action refreshEvt)
    {
        var evt = refreshEvt;
        var itemData = data[index];

        var playerData = SharePlayerDB.instance.GetPlayerData();
        var castleData = ShareFactoryDB.Instance.GetCastleData();

        // addAmount is converted through GetPopulationNumByRate, and the population after purchase
        // is compared to the castle maximum. For example, 900 plus 150 against a maximum of 1000
        // is over, so an error shows and nothing is sent.
        var addPopulation = ShareShop.Instance.GetPopulationNumByRate(itemData.addAmount);
        if (castleData.maxPopulation < playerData.population + addPopulation)
        {
            var window = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
            window.thisWindow.panelDepth = 1000;
            window.showShopError(Share.SERVER_SHOP_CODE.BUY_POPULATION_OVER);
            evt();
            return;
        }

        var windowConfirm = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBuy;
        windowConfirm.thisWindow.panelDepth = 1000;
        windowConfirm.show(itemData, Share.SHOP_TYPE.POPULATION,
        () =>
        {
            // The purchase is sent only after confirmation, and the communicating flag is held
            // until the server answers.
            SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
            ShareShop.Instance.BuyPopulationAsync(itemData, (code, err) =>
            {
                SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

                if (code != Share.SERVER_SHOP_CODE.OK ||
                   err != Share.SERVER_CODE.OK)
                {
                    ShareAction.Instance.GameAction(Share.ACTION.TAP);

                    var window = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                    window.thisWindow.panelDepth = 1000;

                    // An over-limit reply shows its specific error and refreshes at once; any
                    // other failure refreshes only when the common error window calls back.
                    if (code == Share.SERVER_SHOP_CODE.BUY_POPULATION_OVER)
                    {
                        window.showShopError(Share.SERVER_SHOP_CODE.BUY_POPULATION_OVER);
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

                // On success the buy action plays, then the refresh callback runs, which re-reads
                // the population limits.
                ShareAction.Instance.GameAction(Share.ACTION.BUY);

                evt();
            });
        },
        null);
    }
}
