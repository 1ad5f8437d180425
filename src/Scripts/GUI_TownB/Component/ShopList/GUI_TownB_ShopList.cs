/*
 * Drives the shop list screen. showList or showJewelList fetches items from the server, stores
 * them with the shop type and opens this content, and showing then builds a type-specific
 * IGUI_TownB_ShopList over them and fills the recycling scroll view. Jewel shops add steps: an
 * unregistered birth date swaps the list for a registration form, players under 20 pass a
 * parental-agreement prompt before selecting, and legal notice buttons appear. A click is resolved
 * to _lastHitIndex, which onSelectedShopItem uses to check hold or lock flags before the list runs
 * its purchase and calls back to redraw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
///   ショップのリスト画面
/// </summary>
public class GUI_TownB_ShopList : GUI_TownB_Contents
{
    /// <summary>
    /// The two legal notice buttons and the root widget that shows or hides them together.
    /// </summary>
    [System.Serializable]
    private class LawButtons
    {
        public UIWidget _root;
        public UIButton _btShikinKessai;
        public UIButton _btTokuteiSyoTorihiki;
    }

    [SerializeField] private kgRingScrollView _recycleScrollView;
    [SerializeField] private UIDragScrollView _dragScrollView;
    [SerializeField] private GUI_TownB_RegistBirthday _registBirthday;
    [SerializeField] private GUI_TownB_ConfirmParentalAgree _confParAgree;
    [SerializeField] private GUI_TownB_SidePurchaseAmountInfo _sPurAmountInfo;
    [SerializeField] private LawButtons _lawBts;
    [SerializeField] private UIWidget _scrollRegion;
    [SerializeField] private UIWidget _noJewelShopItemError;
    private string _spriteName;

    public Share.SHOP_TYPE _shopType;
    private IGUI_TownB_ShopList _curShopList;
    /// <summary>
    /// False only when the last jewel list request reported an unregistered birth date;
    /// updateShopList then shows the registration form instead of the list.
    /// </summary>
    private bool beenRegistedBirth = false;
    private Share.ShopItemData[] _shopItems;
    /// <summary>
    /// Item index of the last clicked widget; it is set in the click handler and read later,
    /// possibly after the parental prompt closes, and stays -1 until a hit is found.
    /// </summary>
    private int _lastHitIndex = -1;

    /// <summary>
    /// Setting the type also sets the base title and a sprite name; a type with no case, such as
    /// SHIELD, leaves both unchanged.
    /// </summary>
    public Share.SHOP_TYPE _ShopType
    {
        get { return _shopType; }
        set
        {
            _shopType = value;
            switch (_shopType)
            {
                case Share.SHOP_TYPE.JEWEL:
                    title = "聖霊石";
                    _spriteName = "shopJewel";
                    break;
                case Share.SHOP_TYPE.GOLD:
                    title = "ゴールド";
                    _spriteName = "shopItem";
                    break;
                case Share.SHOP_TYPE.POPULATION:
                    title = "人 口";
                    _spriteName = "shopPopulation";
                    break;
                case Share.SHOP_TYPE.VS_MEDAL:
                    title = "VSメダル";
                    _spriteName = "shopVsMedal";
                    break;
                case Share.SHOP_TYPE.EXPANSION_STORE_FRAME:
                    title = "所持枠拡張";
                    _spriteName = "shopExpansionStoreFrame";
                    break;
            }
        }
    }

    /// <summary>
    /// Anchors the scroll region, the side purchase-amount sprite and the legal buttons' root to
    /// the layout's middle transform so they follow its size.
    /// </summary>
    public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel panel)
    {
        _scrollRegion.leftAnchor.target = layout.middleTransform;
        _scrollRegion.rightAnchor.target = layout.middleTransform;
        _scrollRegion.bottomAnchor.target = layout.middleTransform;
        _scrollRegion.topAnchor.target = layout.middleTransform;

        var sprite = _sPurAmountInfo.GetComponent<UISprite>();
        sprite.leftAnchor.target = layout.middleTransform;
        sprite.rightAnchor.target = layout.middleTransform;

        _lawBts._root.leftAnchor.target = layout.middleTransform;
        _lawBts._root.rightAnchor.target = layout.middleTransform;
        _lawBts._root.bottomAnchor.target = layout.middleTransform;
    }

    /// <summary>
    /// GOLD and SHIELD are ignored here, JEWEL goes through its own request, and any other type is
    /// fetched with the generic item request.
    /// </summary>
    public void showList(Share.SHOP_TYPE shopType)
    {
        if (shopType == Share.SHOP_TYPE.GOLD ||
           shopType == Share.SHOP_TYPE.SHIELD)
        {
            return;
        }

        if (shopType == Share.SHOP_TYPE.JEWEL)
        {
            showJewelList();
            return;
        }

        // The communicating flag covers the request and is cleared first in the callback, before
        // any error branch.
        SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
        ShareShop.Instance.GetShopItemListAsync(shopType, (itemList, errShop, err) =>
        {
            SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
            if (errShop != Share.SERVER_SHOP_CODE.OK || err != Share.SERVER_CODE.OK)
            {
                var window = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                window.thisWindow.panelDepth = controller.fade.depth - 1;
                window.showServerCommonError((int)errShop, err);
                return;
            }

            // Items and type are stored before opening the content, because showing builds its
            // list from both.
            _shopItems = itemList;

            _ShopType = shopType;
            controller.Open(GUIEnum.MainContents.ShopList);
        });
    }

    private void Awake()
    {
        observeEvt();
    }

    /// <summary>
    /// Shows all player data items in the side panel and moves it to y 146; OnDisable restores its
    /// position.
    /// </summary>
    private void OnEnable()
    {
        side.PlayerDataInfo.showItems(GUI_TownB_SidePlayerDataInfo.DataType.all);
        side.setY(side.PlayerDataInfo, 146);
    }

    private void OnDisable()
    {
        side.restoreY(side.PlayerDataInfo);
        side.hide();

        // Unloads and drops the current list; the scroll-view handlers check for null and do
        // nothing until showing builds another.
        if (_curShopList != null)
        {
            _curShopList.unload();
            _curShopList = null;
        }
    }

    /// <summary>
    /// One frame after starting, stretches the scroll region horizontally to the layout's middle
    /// width and scales the scroll view's widgets uniformly by the same factor. For example, a
    /// middle width of 1136 over a region width of 960 gives a scale of about 1.18. After one more
    /// frame the panel's anchor targets are cleared, so it no longer follows them.
    /// </summary>
    private System.Collections.IEnumerator resize()
    {
        // Does nothing while the region is inactive, as when the birth form or the no-item notice
        // is showing.
        if (_scrollRegion.gameObject.activeInHierarchy)
        {
            yield return null;
            var width = controller.layout.middle.width;
            var scale = (float)width / _scrollRegion.width;
            _scrollRegion.transform.localScale = new Vector3(scale, 1, 1);
            _recycleScrollView.wigetsScale = new Vector3(scale, scale, 1);
            yield return null;
            var panel = _recycleScrollView.GetComponent<UIPanel>();
            panel.leftAnchor.target = null;
            panel.rightAnchor.target = null;
            panel.bottomAnchor.target = null;
            panel.topAnchor.target = null;
        }
    }

    private void showJewelList()
    {
        SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
        ShareShop.Instance.GetJewelItemListAsync((itemList, errCharge, err) =>
        {
            SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
            // Assumes a registered birth date unless the server reports UNREGIST_BIRTH with no
            // transport error.
            beenRegistedBirth = true;
            if (errCharge == Share.SERVER_CHARGE_CODE.UNREGIST_BIRTH && err == Share.SERVER_CODE.OK)
            {
                // 生年月日登録をしていない
                this.beenRegistedBirth = false;
            }
            else
            {
                // An unsupported device ends the request without opening the screen or showing an
                // alert.
                if (errCharge == Share.SERVER_CHARGE_CODE.NOT_SUPPORTED_ERROR && err == Share.SERVER_CODE.OK)
                {
                    // サポート対象外のデバイスだった場合
                    return;
                }

                // NO_PRODUCT with no transport error is not treated as a failure, so the screen
                // still opens.
                if (errCharge == Share.SERVER_CHARGE_CODE.NO_PRODUCT && err == Share.SERVER_CODE.OK)
                {
                    // 取得できるアイテムがない場合は画面を表示する
                }
                else
                {
                    // ひとまず通信エラーにして抜けることにする
                    if (errCharge != Share.SERVER_CHARGE_CODE.OK ||
                       err != Share.SERVER_CODE.OK)
                    {
                        var window = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                        window.thisWindow.panelDepth = controller.fade.depth - 1;
                        window.showServerCommonError((int)errCharge, err);
                        return;
                    }
                }
            }

            // Falls back to an empty array when no list came back, so later Length reads have an
            // array; with zero jewel items, updateShopList shows the no-item notice.
            _shopItems = itemList ?? new Share.ShopItemData[0];
            _ShopType = Share.SHOP_TYPE.JEWEL;

            controller.Open(GUIEnum.MainContents.ShopList);
        });
    }

    /// <summary>
    /// Builds the list object for the current type and shows the legal buttons only for jewels. It
    /// then refreshes the limits and widgets and scrolls to the start.
    /// </summary>
    protected override void showing()
    {
        side.ShopIcon.showIcon(_ShopType);

        switch (_ShopType)
        {
            case Share.SHOP_TYPE.JEWEL:
                _curShopList = new GUI_TownB_ShopJewelList(_shopItems);
                break;
            case Share.SHOP_TYPE.GOLD:
                _curShopList = new GUI_TownB_ShopGoldList(_shopItems);
                break;
            case Share.SHOP_TYPE.POPULATION:
                _curShopList = new GUI_TownB_ShopPopulationList(_shopItems);
                break;
            case Share.SHOP_TYPE.VS_MEDAL:
                _curShopList = new GUI_TownB_ShopVsMedalList(_shopItems);
                break;
            case Share.SHOP_TYPE.EXPANSION_STORE_FRAME:
                _curShopList = new GUI_TownB_ShopExpansionFrameStoreList(_shopItems);
                break;
        }

        // ジェムショップ以外は法的表示非表示
        if (_ShopType == Share.SHOP_TYPE.JEWEL)
        {
            _lawBts._root.gameObject.SetActive(true);
        }
        else
        {
            _lawBts._root.gameObject.SetActive(false);
        }

        // Without a list there is nothing to fill, so the buy-limit info and widgets are left as
        // they are.
        if (_curShopList == null)    // 一応ガード
        {
            return;
        }

        showBuyLimitInfo();
        updateShopList();

        // Returns to the start after updateShopList has positioned the view by the scroll bar
        // size.
        _recycleScrollView.updatePosition(0);
    }

    /// <summary>
    /// The side purchase-amount panel appears only for the jewel shop, and then only for a player
    /// with a registered birth date who is under 20.
    /// </summary>
    private void showBuyLimitInfo()
    {
        if (_ShopType != Share.SHOP_TYPE.JEWEL)
        {
            _sPurAmountInfo.show(false);
            return;
        }
        var playerData = SharePlayerDB.instance.GetPlayerData();
        var show = playerData.is_registed_birth && playerData.birth_age < 20;
        _sPurAmountInfo.show(show);
    }

    // オブザーバー登録
    private void observeEvt()
    {
        // スワイプなどで不使用ウィジェットが灯ったときのイベント
        _recycleScrollView.updateWidgetsEvt += (index, widgets) =>
        {
            if (_curShopList != null)
            {
                // Each widget's GUI_TownB_ShopItemData is passed in display order, so the widgets
                // show items index, index+1 and so on.
                _curShopList.updateUi(index, widgets.Select((v) => { return v.GetComponent<GUI_TownB_ShopItemData>(); }).ToArray());
            }
        };

        var action = ShareAction.Instance;
        _recycleScrollView.onClickEvt += (index, widget) =>
        {
            if (_curShopList == null)
            {
                return;
            }

            // The item index comes from the scroll view's last hit, not from the lambda's index
            // argument; a negative value means no item was hit.
            _recycleScrollView.getWidgetOnLastHit(out _lastHitIndex);
            if (_lastHitIndex < 0)
            {
                return;
            }

            // 未成年ならリスト表示ではなく強制的にアラートを出す
            if (_ShopType == Share.SHOP_TYPE.JEWEL)
            {
                var data = SharePlayerDB.instance.GetPlayerData();
                // A birth_age below 20 sends jewel purchases through the parental prompt, and
                // selection continues from its handler with the same _lastHitIndex.
                if (data.birth_age < 20)
                {
                    action.GameAction(Share.ACTION.SELECT);
                    _confParAgree.show();
                    return;
                }
            }
            else
            {
                // The select action plays here for non-jewel clicks; jewel clicks from players
                // aged 20 or over go straight to selection without it.
                action.GameAction(Share.ACTION.SELECT);
            }
            onSelectedShopItem();
        };

        _registBirthday.onCancelEvt += () =>
        {
            // Goes back, then hides the form from the fade's fadeoutEvtAtOnce event instead of
            // hiding it immediately.
            controller.Back(true);
            controller.fade.fadeoutEvtAtOnce += () =>
            {
                _registBirthday.hide();
            };
        };

        _registBirthday.onRegistCompleteEvt += (itemList) =>
        {
            (_curShopList as GUI_TownB_ShopJewelList).setJewelDataSet(itemList);
            // The flag is set only after the jewel data has been replaced from the registration
            // result, and before updateShopList, so the list replaces the form.
            beenRegistedBirth = true;
            updateShopList();
            showBuyLimitInfo();
        };

        _confParAgree.onClickedBtEvt += (isAgree) =>
        {
            // The prompt closes on either answer; only agreement continues to the purchase of the
            // item clicked before it opened.
            _confParAgree.hide();
            if (!isAgree)
            {
                return;
            }
            onSelectedShopItem();
        };

        // Each legal button opens a full HTML window with its notice title and the shop's URL for
        // that notice.
        UIEventListener.Get(this._lawBts._btShikinKessai.gameObject).onClick += (go) =>
        {
            controller.properties.showFullHtmlWindow("資金決済法に基づく表示", ShareShop.Instance.paymentBaseUrl);
        };
        UIEventListener.Get(this._lawBts._btTokuteiSyoTorihiki.gameObject).onClick += (go) =>
        {
            controller.properties.showFullHtmlWindow("特定商取引法に基づく表示", ShareShop.Instance.specificCommercialDealLawBaseUrl);
        };
    }

    /// <summary>
    /// For non-jewel shops, the widget's isHold flag shows the matching over-limit error and isLock
    /// the matching lacking-jewel error, and either one stops the purchase. Otherwise the current
    /// list runs its own purchase flow and redraws through the callback.
    /// </summary>
    private void onSelectedShopItem()
    {
        var item = _curShopList._ShopItems[_lastHitIndex];

        // 上限チェック
        if (_ShopType != Share.SHOP_TYPE.JEWEL)
        {
            // The hold and lock flags are read from the visible widget for the item, not from the
            // item data.
            var widget = _recycleScrollView.getWidgetByItemIndex(_lastHitIndex).GetComponent<GUI_TownB_ShopItemData>();

            if (widget.isHold)
            {
                var window = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                window.thisWindow.panelDepth = 1000;

                switch (_ShopType)
                {
                    case Share.SHOP_TYPE.GOLD:
                        window.showShopError(Share.SERVER_SHOP_CODE.BUY_GOLD_OVER);
                        break;
                    case Share.SHOP_TYPE.POPULATION:
                        window.showShopError(Share.SERVER_SHOP_CODE.BUY_POPULATION_OVER);
                        break;
                    case Share.SHOP_TYPE.VS_MEDAL:
                        window.showShopError(Share.SERVER_SHOP_CODE.BUY_VS_MEDAL_OVER);
                        break;
                    case Share.SHOP_TYPE.EXPANSION_STORE_FRAME:
                        // Only the storage-frame error needs the item's frame type, so the item is
                        // cast to ShopStoreFrameData.
                        var castItem = item as Share.ShopStoreFrameData;
                        window.showShopError(Share.SERVER_SHOP_CODE.BUY_BOX_OVER, castItem.m_frameType);
                        break;
                }
                return;
            }
            else if (widget.isLock)
            {
                var window = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                window.thisWindow.panelDepth = 1000;
                switch (_ShopType)
                {
                    case Share.SHOP_TYPE.GOLD:
                        window.showShopError(Share.SERVER_SHOP_CODE.BUY_GOLD_LACK_JEWEL);
                        break;
                    case Share.SHOP_TYPE.POPULATION:
                        window.showShopError(Share.SERVER_SHOP_CODE.BUY_POPULATION_LACK_JEWEL);
                        break;
                    case Share.SHOP_TYPE.VS_MEDAL:
                        window.showShopError(Share.SERVER_SHOP_CODE.BUY_VS_MEDAL_LACK_JEWEL);
                        break;
                    case Share.SHOP_TYPE.EXPANSION_STORE_FRAME:
                        window.showShopError(Share.SERVER_SHOP_CODE.BUY_BOX_LACK_JEWEL);
                        break;
                }
                return;
            }
        }

        // The list calls this back when its flow ends, and updateShopList then re-reads limits and
        // redraws.
        _curShopList.selectedItem(_lastHitIndex, () =>
        {
            updateShopList();
        });
    }

    /// <summary>
    ///   ショップリストアイテムの更新
    /// </summary>
    private void updateShopList()
    {
        // 購入上限情報を更新してるだけ
        _curShopList.refreshParameter();

        // For jewels, an unregistered birth date hides the scroll area and shows the registration
        // form, and an empty list shows the no-item notice in place of the scroll area.
        if (_ShopType == Share.SHOP_TYPE.JEWEL)
        {
            if (!beenRegistedBirth)
            {
                _scrollRegion.gameObject.SetActive(false);
                _dragScrollView.gameObject.SetActive(false);
                _registBirthday.show(true);
                return;
            }

            // True when there are zero jewel items; it turns the notice on, turns the scroll
            // region and drag area off, and ends the update.
            var existsJewelShopItem = _curShopList._ShopItems.Length == 0;
            _noJewelShopItemError.gameObject.SetActive(existsJewelShopItem);
            _scrollRegion.gameObject.SetActive(!existsJewelShopItem);
            _dragScrollView.gameObject.SetActive(!existsJewelShopItem);
            if (existsJewelShopItem)
            {
                return;
            }
        }
        else
        {
            _noJewelShopItemError.gameObject.SetActive(false);
            _scrollRegion.gameObject.SetActive(true);
            _dragScrollView.gameObject.SetActive(true);
        }

        // isAlreadyCalledShowing comes from the base class, and resize is started only while it is
        // false.
        if (!isAlreadyCalledShowing)
        {
            StartCoroutine(resize());
        }

        // The scroll view gets the item count and is repositioned; it is then asked for its
        // current widgets and their first item index, which updateUi fills.
        _recycleScrollView.count = _curShopList._ShopItems.Length;
        _recycleScrollView.updatePosition(_recycleScrollView._scrollBarSize);

        int index;
        GUI_TownB_ShopItemData[] data;
        _recycleScrollView.getAvailableWidget<GUI_TownB_ShopItemData>(out index, out data);
        _curShopList.updateUi(index, data);
    }
}
