/*
 * Lists jewel packages and starts their purchase without a confirm window. The list can be
 * replaced through setJewelDataSet, and refreshParameter narrows it to packages that keep the
 * player within the purchase limit. selectedItem repeats the jewel-cap and purchase-limit checks
 * and exits at once with a shop error if either fails. Otherwise it sends the purchase and exits
 * after the reply or after the error window.
 */
using System.Linq;


public class GUI_TownB_ShopJewelList : IGUI_TownB_ShopList
{
    /// <summary>
    /// 宝石データ
    /// </summary>
    private Share.ShopItemData[] m_jewelItemList;
    
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GUI_TownB_ShopJewelList(Share.ShopItemData[] a_itemList)
    {
        setJewelDataSet(a_itemList);
    }

    /// <summary>
    /// データセットの取得
    /// </summary>
    public Share.ShopItemData[] dataSet { get { return m_jewelItemList; } }

    public Share.ShopItemData[] _ShopItems { get { return m_jewelItemList; } }

    /// <summary>
    /// 宝石リストの書き換え
    /// </summary>
    public void setJewelDataSet(Share.ShopItemData[] a_itemList)
    {
        m_jewelItemList = a_itemList;
    }

    public void refreshParameter()
    {
        Share.SharePlayerData pdata = SharePlayerDB.instance.GetPlayerData();
        var iss = ShareShop.Instance;
        //  購入制限を上回らないもののみ
        int limitNum = iss.GetLimitPurchasedAmount();
        // A limit of 0 or less means no limit. Otherwise a package stays only if the purchased
        // amount plus its price is at most the limit; for example, limit 5000 with 4000 spent and
        // price 1200 gives 5200, so that package is dropped. The filter replaces the array, so
        // dropped packages return only through setJewelDataSet.
        if (0 < limitNum)
        {
            m_jewelItemList = m_jewelItemList.Where(a => (pdata.puarchase_amount + a.price) <= limitNum).ToArray();
        }
    }

    public void unload()
    {
        m_jewelItemList = null;
    }

    public void updateUi(int a_offset, GUI_TownB_ShopItemData[] a_itemViewList)
    {
        // 二重に呼びだされた場合のエラー回避
        if (m_jewelItemList.Length == 0) return;

        // An empty list returns before any slot is touched; otherwise a_offset plus the slot count
        // must stay within the array.
        for (int i = 0; i < a_itemViewList.Length; ++i)
        {
            int realIndex = a_offset + i;
            a_itemViewList[i].setJewelData(m_jewelItemList [realIndex]);
        }
    }

    public void selectedItem(int a_selectedIndex, System.Action onExitAlert)
    {
		//   エラー時はこの時点で確認し、リターン
		Share.ShopItemData chooseitem = m_jewelItemList [a_selectedIndex];
		var iss = ShareShop.Instance;
		// 制限数を取得、０以下は無制限
		int limitNum = iss.GetLimitPurchasedAmount();
		Share.SharePlayerData pdata = SharePlayerDB.instance.GetPlayerData();


        var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
		// 所持聖霊石の上限を超える場合は購入不可
		if (999999 < pdata.jewel + chooseitem.addAmount) {
			alert.thisWindow.panelDepth = 1000;
			alert.showShopError (Share.SERVER_CHARGE_CODE.CHARGE_START_JEWEL_OVER);
			// onExitAlert runs right after the error window opens, not when it closes.
			onExitAlert ();
			return;
		}
		// 課金時　上限以内なら続ける
		if (0 < limitNum && limitNum < pdata.puarchase_amount + chooseitem.price) {
			alert.thisWindow.panelDepth = 1000;
			alert.showShopError (Share.SERVER_CHARGE_CODE.CHARGE_START_PUARCHASED_AMOUNT_OVER);
			onExitAlert ();
			return;
		}
		// 課金開始
        GUI_ServerCommunicate.Instance.communicating = true;
        iss.BuyJewelAsync(chooseitem,
           (shop_err,err) =>
           {
               GUI_ServerCommunicate.Instance.communicating = false;
               if (shop_err != Share.SERVER_CHARGE_CODE.OK ||
                    err != Share.SERVER_CODE.OK)
               {
                   ShareAction.Instance.GameAction(Share.ACTION.TAP);
                    var errAlert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                    errAlert.thisWindow.panelDepth = 1000;
                    errAlert.showServerCommonError((int)shop_err, err, () =>
                    {
                        onExitAlert();
                    }); 
               }
               else
               {
                   onExitAlert();
               }
           });
    }
}
