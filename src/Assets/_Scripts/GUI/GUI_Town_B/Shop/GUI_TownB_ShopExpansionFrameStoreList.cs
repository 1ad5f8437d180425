/*
 * Presents shop entries that enlarge the troop, item or guardian storage frames, and buys the one
 * picked. The constructor keeps only the entries that are ShopStoreFrameData. refreshParameter
 * caches a capacity for each frame type from the share databases. updateUi then pairs each visible
 * slot with an entry, that capacity and the player's current frame count. refreshParameter must
 * run before updateUi, because the capacity dictionary is only created there. selectedItem opens
 * the purchase confirm window and sends the purchase to the server; the result plays a BUY or TAP
 * action and either exits or shows a server error.
 */
using System.Collections.Generic;
using System.Linq;
using Share;

public class GUI_TownB_ShopExpansionFrameStoreList : IGUI_TownB_ShopList
{
    /// <summary>
    /// 拡張データ
    /// </summary>
    private ShopStoreFrameData[] m_storeList;

    /// <summary>
    /// 拡張枠上限
    /// </summary>
    Dictionary<ShopStoreFrameData.FRAME_TYPE, int> m_maxFrameList;

    
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GUI_TownB_ShopExpansionFrameStoreList(ShopItemData[] a_itemList)
    {
        // 型変換
        m_storeList = a_itemList.Select(a => a as ShopStoreFrameData)
            .Where(a => a != null)
            .ToArray();
    }

    public ShopItemData[] dataSet { get { return m_storeList; } }

    public ShopItemData[] _ShopItems { get { return m_storeList; } }

    public void refreshParameter()
    {
        // 最大数取得
        m_maxFrameList = new Dictionary<ShopStoreFrameData.FRAME_TYPE, int>();
        // The dictionary is rebuilt on each call. A frame type with no entry here makes the
        // dictionary lookup in updateUi throw KeyNotFoundException.
        m_maxFrameList[ShopStoreFrameData.FRAME_TYPE.TROOPS] = ShareTroopsDB.inst.GetDataSetNum();
        m_maxFrameList[ShopStoreFrameData.FRAME_TYPE.ITEM] = ShareItemDB.Instance.GetAllStoresFrameNum();
        m_maxFrameList[ShopStoreFrameData.FRAME_TYPE.GUARDIAN] = ShareDefenseDB.ins.GetGuardianDataSetNum();
    }

    public void unload()
    {
        m_storeList = null;
    }

    public void updateUi(int a_offset, GUI_TownB_ShopItemData[] a_itemViewList)
    {
        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
        for (int i = 0; i < a_itemViewList.Length; ++i)
        {
            // Slot i shows entry a_offset + i, so with offset 6 and 3 slots it draws entries 6, 7
            // and 8. Indices refer to the filtered array, and the caller must keep a_offset plus
            // the slot count within its length.
            int realIndex = a_offset + i;
            var store = m_storeList[realIndex];
            int maxNum = m_maxFrameList[store.m_frameType];
            int haveNum = 0;
            // haveNum is the player's current frame count for the entry's type; a type with no
            // case leaves it at 0.
            switch (store.m_frameType)
            {
                case ShopStoreFrameData.FRAME_TYPE.TROOPS:
                    haveNum = playerData.max_troops;
                    break;
                case ShopStoreFrameData.FRAME_TYPE.ITEM:
                    haveNum = playerData.max_item;
                    break;
                case ShopStoreFrameData.FRAME_TYPE.GUARDIAN:
                    haveNum = playerData.max_guardian;
                    break;
                default:
                    break;
            }
            a_itemViewList[i].setExpansionStoreFrameData(m_storeList[realIndex], maxNum, haveNum);
        }
    }

    public void selectedItem(int a_selectedIndex,  System.Action onExitAlert)
    {
        var onCompleted = onExitAlert;
        var item = m_storeList[a_selectedIndex];

        var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBuy;
        //  確認画面
        alert.thisWindow.panelDepth = 1000;
        // The lambda is handed to the confirm window. It raises the communicating flag and sends
        // the purchase request.
        alert.show(item, () =>
        {
            //  購入してOKならサーバ更新
            GUI_ServerCommunicate.Instance.communicating = true;
            // The communicating flag is raised before the request and lowered first thing in the
            // callback, whatever the result.
            ShareShop.Instance.BuyExpansionStoreAsync(item, (shop_err, err) =>
            {
                GUI_ServerCommunicate.Instance.communicating = false;
                // Success needs both the shop code and the general server code to be OK. On
                // success onExitAlert runs at once; on failure the same callback runs only after
                // the error window closes.
                if (shop_err == SERVER_SHOP_CODE.OK && err == SERVER_CODE.OK)
                {
                    //  正常に通信できたら、アクション
                    ShareAction.Instance.GameAction(ACTION.BUY);
                    onExitAlert();
                }
                else
                {
                    ShareAction.Instance.GameAction(ACTION.TAP);
                    var errAlert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                    errAlert.thisWindow.panelDepth = 1000;
                    errAlert.showServerCommonError((int)shop_err, err, () =>
                    {
                        onCompleted();
                    });
                }
            });
        }, null);
    }
}
