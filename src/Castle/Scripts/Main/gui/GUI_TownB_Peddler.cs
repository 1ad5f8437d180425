/*
 * Shows the peddler special-sale popup for one BonusNpcData of type PEDDLER, with a per-second
 * countdown to the sale's end. show fills the labels and starts the countdown coroutine; hide
 * stops it and closes both the window and the full-screen m_dummy blocker. Buying checks the item
 * storage limit, opens a confirmation window, checks the player's jewels and then calls the shop
 * asynchronously. The onBuy handlers are raised with the result codes whether the purchase
 * succeeded or failed. When the countdown reaches zero, the confirmation window and this popup are
 * closed and an end-of-sale alert is shown, which carries the onTimeUp handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 行商人案内。
/// </summary>
public partial class GUI_TownB_Peddler : MonoBehaviour
{
    [SerializeField]
    private ShareDummyData m_dmyData = null;

    [SerializeField]
    private UIPanel m_window = null;

    [SerializeField]
    private UISprite m_dummy = null;

    [SerializeField]
    private UILabel m_recieveLabel = null;

    [SerializeField]
    private UISprite m_materialSprite = null;

    [SerializeField]
    private UILabel m_materialLabel = null;

    [SerializeField]
    private UILabel m_jewelLabel = null;

    [SerializeField]
    private UILabel m_timeRemainLabel = null;

    [SerializeField]
    private UIButton m_closeButton = null;

    [SerializeField]
    private UIButton m_buyButton = null;

    /// <summary>
    /// The format strings are assigned in Awake.
    /// </summary>
    private string ms_recieveFmt;

    private string ms_timeRemainFmt;

    private string ms_materialStockFmt;

    private string ms_jewelRemainFmt;

    /// <summary>
    /// Passed to ShareUtils.ToTimeString, which chooses among the four. The placeholders {0} to {3}
    /// are used for days, hours, minutes and seconds.
    /// </summary>
    private string[] ms_remainTimeFmts;

    private Share.BonusNpcData m_bonusNpcData;

    private Share.ItemMaterialParameterInformation m_material;

    // 購入する数。
    private int m_recieve;

    private TimeSpan m_remainTime;

    // 所有聖霊石
    private int m_jewel;

    /// <summary>
    /// Base panel depth for the alerts opened here. The purchase confirmation is placed at 700,
    /// while the storage-limit and lack-of-jewels alerts use 701 so they appear above it.
    /// </summary>
    private int m_maxTimeUp;

    // 残り時間のカウント。
    private IEnumerator m_timeUpdateCoroutine;

    /// <summary>
    /// The blocker's original color, saved in Awake. The buy handler changes the blocker's color,
    /// and gotoBuyAlertCallback restores this value.
    /// </summary>
    private Color m_dmyClr;

    // 画面内のタイムアップイベントハンドラ。
    private Action m_onTimeUpInScene = delegate() { };

    // BonusNPC関連で購入購入した後のイベント。
    private Action<Share.SERVER_CASTLE_CODE, Share.SERVER_CODE> m_onBoughtEvtHdr = delegate(Share.SERVER_CASTLE_CODE resultValue, Share.SERVER_CODE serverErrorCode) { };

    /// <summary>
    /// Forwards subscriptions to the private delegate, which timeUpProc hands to the end-of-sale
    /// alert.
    /// </summary>
    public event Action onTimeUp
    {
        add
        {
            m_onTimeUpInScene += value;
        }
        remove
        {
            m_onTimeUpInScene -= value;
        }
    }

    public event Action<Share.SERVER_CASTLE_CODE, Share.SERVER_CODE> onBuy
    {
        add
        {
            m_onBoughtEvtHdr += value;
        }
        remove
        {
            m_onBoughtEvtHdr -= value;
        }
    }

		////////////////////////////////////////
		// public methods

    public ShareDummyData dummyData
    {
        get
        {
            return m_dmyData;
        }
    }

    public bool isActive
    {
        get
        {
            return m_window.gameObject.activeSelf;
        }
    }
        
		////////////////////////////////////////
    // Unity methods

    // Unityオブジェクトが初期化された時、全てのオブジェクトが、その Start() 関数が呼ばれる前に実行される。
    void Awake()
    {
        ms_recieveFmt = "×{0}";

        ms_timeRemainFmt = "残り時間 {0}";
        ms_materialStockFmt = "{0}　{1}個";

        // Groups thousands, so 12345 jewels display as "×12,345".
        ms_jewelRemainFmt = "×{0:#,###0}";

        ms_remainTimeFmts = new string[] { "{0} 日 {1} 時間", "{1}:{2:d2}:{3:d2}", "{2}:{3:d2}", "00:{3:d2}" };

        m_maxTimeUp = 700;

        // Must run before any buy click changes the blocker's color.
        m_dmyClr = m_dummy.color;

        observeEvt();
    }

    // 行商が無効になった。
    void OnDisable()
    {
        // With the reference cleared, a later hide skips StopCoroutine.
        m_timeUpdateCoroutine = null;
        m_bonusNpcData = null;
    }
        
		////////////////////////////////////////
    // public methods

    /// <summary>
    /// 表示する。
    /// </summary>
    /// <param name="peddlerData"></param>
    public void show(Share.BonusNpcData peddlerData)
    {
        // Only peddler data is accepted; any other bonus type throws before any UI state changes.
        if (peddlerData.bonusType != Share.BONUS_NPC_TYPE.PEDDLER)
        {
            throw new System.ArgumentException(
                "NpcType が BONUS_NPC_TYPE.PEDDLER ではありません。", "peddler");
        }

        m_window.gameObject.SetActive(true);
        m_dummy.gameObject.SetActive(true);

        m_bonusNpcData = peddlerData;

        // m_material is reused later by the storage-limit check, the confirmation window and the
        // icon lookup.
        m_material = ShareItemDB.Instance.GetEvolutionMaterialInfoByNo(peddlerData.paramItemNo);
        m_recieve = peddlerData.num;
        m_recieveLabel.text = string.Format(ms_recieveFmt, m_recieve);

        m_materialSprite.spriteName = GUI_SpriteName.instance.GetEvolutionMaterialIcon(m_material.id);
        m_materialLabel.text = string.Format(ms_materialStockFmt, m_material.name, m_recieve);

        m_jewel = m_bonusNpcData.jewel;
        m_jewelLabel.text = string.Format(ms_jewelRemainFmt, m_jewel);

        // The remaining time is read from the shared clock once; after that, the coroutine reduces
        // it by one second per tick.
        m_remainTime = peddlerData.Period - Share.ShareTime.Now;
        // Kept in a field so hide can stop this exact coroutine instance.
        m_timeUpdateCoroutine = timeUpdateCoroutine();
        StartCoroutine(m_timeUpdateCoroutine);
    }

    /// <summary>
    /// 隠す。
    /// </summary>
    public void hide()
    {
        // Null if show was never called or after OnDisable has cleared it.
        if (m_timeUpdateCoroutine != null)
        {
            StopCoroutine(m_timeUpdateCoroutine);
        }
        m_window.gameObject.SetActive(false);
        m_dummy.gameObject.SetActive(false);
    }

		////////////////////////////////////////
    // private methods

    /// <summary>
    /// 各イベントを監視する。
    /// </summary>
    private void observeEvt()
    {
        ShareAction action = ShareAction.Instance;
        // 閉じる。
        UIEventListener.Get(m_closeButton.gameObject).onClick += (go) =>
        {
            hide();
        };

        // ダミー。
        UIEventListener.Get(m_dummy.gameObject).onClick += (go) =>
        {

            action.GameAction(Share.ACTION.CLOSE);
            hide();
        };

        // 購入ボタン。
        UIEventListener.Get(m_buyButton.gameObject).onClick += (go) =>
        {
            // 選択ボタンをタップ音を無視させる。
            m_dummy.color = new Color32(0, 0, 0, 1);

            // Restores the blocker color; it is handed to every alert path so each way of closing
            // the purchase flow undoes the color change.
            Action gotoBuyAlertCallback = () =>
            {
                m_dummy.color = m_dmyClr;
            };

            /*--   所持数オーバーチェック   --*/
            bool isStoreOver = ShareItemDB.Instance.IsStoreOverItemData(
                Share.ITEM_TYPE.EVOLUTION_MATERIAL, m_material.id, m_recieve);
            // Checks whether adding m_recieve units of this material would exceed the storage
            // limit; if so, a limit alert is shown and the confirmation window never opens.
            if (isStoreOver)
            {
                GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                // One above the confirmation depth, so the alert draws over it.
                alert.thisWindow.panelDepth = m_maxTimeUp + 1;
                alert.show("所持数が限界です", "アイテムの最大所持数を超えてしまうため\nこれ以上購入することはできません。",
                    gotoBuyAlertCallback);
                return;
            }

            GUI_TownB_AlertConfirmBuy alertWindow = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBuy;
            alertWindow.thisWindow.panelDepth = m_maxTimeUp;
            alertWindow.thisWindow.onClose += gotoBuyAlertCallback;

            alertWindow.show(m_material, m_recieve, m_jewel, () =>
                {
                    // Jewels are checked when the purchase is confirmed, against the current
                    // player data rather than the value at show time.
                    var plData = SharePlayerDB.instance.GetPlayerData();

                    // 所持数が足りない。
                    if (plData.jewel < m_jewel)
                    {
                        action.GameAction(Share.ACTION.TAP);
                        GUI_TownB_AlertLackJewel lackAlert = GUI_TownB_AlertWindowEx.Instance.contents.alertLackJewel;
                        lackAlert.thisWindow.panelDepth = m_maxTimeUp + 1;
                        lackAlert.thisWindow.onClose += gotoBuyAlertCallback;

                        // Both the alert's callbacks are the color-restoring action.
                        lackAlert.show(gotoBuyAlertCallback, gotoBuyAlertCallback);
                        return;
                    }

                    // 非表示になった時に色を戻す。
                    m_dummy.color = m_dmyClr;

                    // ネットワーク通信中を有効にする。
                    GUI_ServerCommunicate.Instance.communicating = true;
                    // The sale itself is identified by the stored m_bonusNpcData; m_jewel is only
                    // used for the client-side jewel check.
                    ShareShop.Instance.BuyFromSpecialSellAsync(m_bonusNpcData, (castleErrorCode, serverErrorCode) =>
                        {
                            GUI_ServerCommunicate.Instance.communicating = false;
                            // If either result code is not OK, a common server error alert is
                            // shown at depth 150 and the popup stays open.
                            if (castleErrorCode != Share.SERVER_CASTLE_CODE.OK || serverErrorCode != Share.SERVER_CODE.OK)
                            {
                                GUI_TownB_AlertBasic alertWnd = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                                alertWnd.thisWindow.panelDepth = 150;
                                alertWnd.showServerCommonError((int)castleErrorCode, serverErrorCode);
                            }
                            else
                            {
                                action.GameAction(Share.ACTION.BUY);
                                hide();
                            }

                            // Raised for success and failure alike; on success it runs after hide
                            // has closed the popup.
                            m_onBoughtEvtHdr(castleErrorCode, serverErrorCode);
                        }
                    );
                },
                gotoBuyAlertCallback
            );
        };
    }

    [System.Diagnostics.DebuggerHidden]
    private IEnumerator timeUpdateCoroutine()
    {
        while (true)
        {
            // The second is subtracted before drawing, so with 65 seconds left at show the first
            // label shows 64 seconds, then the loop waits one second.
            m_remainTime -= new TimeSpan(0, 0, 1);
            string resultTimeStr = ShareUtils.ToTimeString(m_remainTime, ms_remainTimeFmts);
            m_timeRemainLabel.text = string.Format(ms_timeRemainFmt, resultTimeStr);

            // Zero or negative time ends the sale. The break finishes the coroutine, so a later
            // StopCoroutine on it has no effect.
            if (m_remainTime <= TimeSpan.Zero)
            {
                timeUpProc();
                break;
            }

            yield return new WaitForSeconds(1);
        }
    }

    private void timeUpProc()
    {
        GUI_TownB_AlertWindowEx.Contents alertCnts = GUI_TownB_AlertWindowEx.Instance.contents;
        // Closes the purchase confirmation in case it is open when the sale ends.
        alertCnts.alertConfirmBuy.hide();
        hide();

        GUI_TownB_AlertBasic alert = alertCnts.alertBasic;
        alert.thisWindow.panelDepth = m_maxTimeUp;
        // The onTimeUp handlers are attached both to the alert's close event and to its show
        // callback.
        alert.thisWindow.onClose += m_onTimeUpInScene;
        alert.show("セール終了", "今回のスペシャルセールは終了しました。", m_onTimeUpInScene);
    }
}
