/*
 * Shows one inbox message in a detail window whose body is rendered by an HTML view. show stores
 * the message and calls refresh to set the buttons. An unread text-only message is marked read
 * right away. The body text is loaded once the window's show-bounding component reports
 * onComplete. The delete button doubles as the receive button for a message with an attachment: it
 * checks storage limits, fetches the attachment asynchronously and shows the received item. When
 * that item window closes, the message becomes GOT_ATTACHMENT and refresh switches the button back
 * to delete. Each popup is wrapped by showOtherWindowBefore and closeOtherWindowAfter, which hide
 * and then restore the background and the HTML view.
 */
using UnityEngine;
using System.Text;
using System;
using evrovel.unity;

public partial class GUI_TownB_MsgBody : MonoBehaviour
{
    [SerializeField]
    private UIButton m_closeButton = null;      // 閉じるボタン。

    [SerializeField]
    private UIButton m_deleteButton = null;        // メッセージ削除ボタン。

    [SerializeField]
    private GUI_TownB_Inbox m_inboxWindow = null; // メッセージボックス画面。

    [SerializeField]
    private kgHtmlView m_htmlView = null;       // メッセージ本文の HTML ビューコントロール。

    [SerializeField]
    private UIWidget m_window = null;           // ウィンドウ。

    [SerializeField]
    private UIWidget m_backgorundWindow = null; // 背景。

    [SerializeField]
    private UIButton m_receiveButton = null;    // 添付アイテム受け取りボタン。

    /// <summary>
    /// Set by show and read by every handler in observeEvt when it fires, so the handlers act on
    /// the most recently shown message.
    /// </summary>
    private Share.MessageData m_message = null;    // 表示されているメッセージの内容。

    private void Start()
    {
        // Handlers are attached once, on the first Start; the closures read m_message at click
        // time rather than capturing a particular message.
        observeEvt();
    }

    // 有効度が変化した。
    private void OnDisable()
    {
        // Hides the HTML view whenever this component is disabled.
        m_htmlView.hide();
    }

    public void show(Share.MessageData message)
    {
        m_message = message;
        m_window.gameObject.SetActive(true);
        m_backgorundWindow.gameObject.SetActive(true);

        // Button state is set before any read marking, from the type as it was received.
        refresh();
        // Only unread text-only messages are marked read on display; a message with an attachment
        // is marked read only after the attachment has been fetched.
        if (!message.IsRead &&
            message.Type == Share.MESSAGE_DATA_TYPE.TEXT_ONLY)
        {
            // すでに一度表示後に閉じていず、かつ添付物はないメッセージ
            // 表示した場合は、既読にする。添付物の場合はここでは既読にしない。
            m_inboxWindow.readMsg(message.id);
        }
    }

    public void hide()
    {
        m_window.gameObject.SetActive(false);
        m_backgorundWindow.gameObject.SetActive(false);
    }

    private void observeEvt()
    {
        // The body is loaded only when the window's GUI_TownB_ShowBounding raises onComplete, not
        // in show itself.
        GUI_TownB_ShowBounding wnd = m_window.GetComponent<GUI_TownB_ShowBounding>();
        wnd.onComplete += () =>
        {
            // ウィンドウが表示されたら、メッセージを表示させる。
            m_htmlView.show(m_message.text);
        };

        // 閉じるボタンが押された。
        UIEventListener.Get(m_closeButton.gameObject).onClick += (GameObject go) =>
        {
            hide();
        };

        // 添付物受け取り。
        GUI_TownB_GetItem itemReceiveWindow = GUI_TownB_AlertWindowEx.Instance.contents.alertLoginBonusItem;
        Action onCloseItemReceiveCallback = null;
        // Runs when the received-item window closes. It restores the background and body, then
        // sets the local message to read and GOT_ATTACHMENT, so refresh shows the receive
        // indicator and relabels the button "削除する". The next press of the button therefore takes
        // the delete path.
        onCloseItemReceiveCallback = () =>
        {
            closeOtherWindowAfter();
            m_message.IsRead = true;
            m_message.Type = Share.MESSAGE_DATA_TYPE.GOT_ATTACHMENT;

            // ベースウィンドウの表示を更新する。
            refresh();

            // メッセージを受け取った状態にする。
            m_inboxWindow.readMsg(m_message.id);
        };

        // 削除ボタンが押された。
        UIEventListener.Get(m_deleteButton.gameObject).onClick += (GameObject go) =>
        {
            // An attachment turns this button into "receive": the attachment is fetched instead of
            // the message being deleted.
            if (m_message.Type == Share.MESSAGE_DATA_TYPE.ATTACHMENT)
            {
                // On false, checkStoreOver has already shown its own limit alert.
                if (this.checkStoreOver(m_message) == false)
                {
                    return;
                }

                // アイテム受け取り通信中をアクティブにする。
                GUI_ServerCommunicate.Instance.communicating = true;
                ShareMessageBox.instance.GetAppendDataAsync(m_message.id, (resultValue, castleErrorCode, serverErrorCode) =>
                    {
                        // アイテム受け取り通信中を非アクティブにする。
                        GUI_ServerCommunicate.Instance.communicating = false;
                        if (castleErrorCode != Share.SERVER_CASTLE_CODE.OK || serverErrorCode != Share.SERVER_CODE.OK)
                        {
                            GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                            // Places the error alert one level below the main content controller's
                            // panel depth.
                            alert.thisWindow.panelDepth = GUI_TownB_MainContentController.instance.panel.depth - 1;
                            
                            showOtherWindowBefore();
                            // closeOtherWindowAfter is the alert's close callback, so the
                            // background and body come back when the alert is dismissed.
                            alert.showServerCommonError((int)castleErrorCode, serverErrorCode, closeOtherWindowAfter);
                            return;
                        }

                        // Marks the message read through the inbox only after the server returned
                        // OK for both codes.
                        m_inboxWindow.readMsg(m_message.id);
                        showOtherWindowBefore();
                        {
                            itemReceiveWindow.thisWindow.panelDepth = 650;
                            string windowName = "プレゼント獲得";
                            itemReceiveWindow.show(Share.RECEIVED_ITEM_VIEW_TYPE.INBOX,
                                windowName, new Share.ReceivedItemInformation[] { m_message.get_item_info }, onCloseItemReceiveCallback);
                        }
                    }
                );
            }
            else
            {
                // ポップアップ表示。削除してよいか尋ねる。
                GUI_TownB_AlertConfirmBasic alertWindow = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBasic;
                // Same depth as the received-item window.
                alertWindow.thisWindow.panelDepth = 650;
                alertWindow.cancelbuttonColor = GUIEnum.ButtonColor.deepRed;
                alertWindow.closeOnly = false;

                StringBuilder sbMessage = new StringBuilder();
                sbMessage.AppendLine("このメッセージを削除します。");
                sbMessage.AppendLine("削除したメッセージは元に戻せませんが");
                sbMessage.Append("本当によろしいですか？");

                showOtherWindowBefore();
                // Confirming deletes the message; cancelling runs closeOtherWindowAfter to restore
                // the background and body.
                alertWindow.show("削除の確認", sbMessage.ToString(), "削除する", "やめる", () =>
                    {
                        // Deletes only this one message id through the inbox window.
                        m_inboxWindow.deleteMsgAsync(new int[] { m_message.id }, () =>
                        {
                            closeOtherWindowAfter();

                            // メッセージボックスウィンドウを更新しているため、呼び出し順に気を付ける。
                            hide();
                        });
                    },
                    closeOtherWindowAfter);
            }
        };
    }
    
    /// <summary>
    /// アイテム受け取りできるかチェック。
    /// </summary>
    /// <param name="msgData"></param>
    /// <returns></returns>
    private bool checkStoreOver(Share.MessageData msgData)
    {
        // Stays empty for a type without a case; such a type skips every check, reaches the alert
        // below and returns false.
        string itemName = string.Empty;

        // 所持数オーバーチェック。
        switch (msgData.item_type)
        {
            case Share.RECEIVED_ITEM_TYPE.TROOPS:
                {
                    // Troops are checked for one unit rather than msgData.num.
                    if (!ShareTroopsDB.inst.IsStoreOverTroopsData(1))
                    {
                        return true;
                    }
                    else
                    {
                        itemName = "武将";
                    }
                }
                break;

            // Tickets always return true without any limit check.
            case Share.RECEIVED_ITEM_TYPE.TICKET:
                {
                    // チケットは所持数の限界なし。
                    return true;
                }

            case Share.RECEIVED_ITEM_TYPE.WEAPON:
                {
                    if (!ShareItemDB.Instance.IsStoreOverItemData(Share.ITEM_TYPE.WEAPON,
                        msgData.item_id, msgData.num))
                    {
                        return true;
                    }
                    else
                    {
                        itemName = "アイテム";
                    }
                }
                break;

            case Share.RECEIVED_ITEM_TYPE.CRYSTAL:
                {
                    // Crystal is checked with item id 0 and the message's count.
                    if (!ShareItemDB.Instance.IsStoreOverItemData(Share.ITEM_TYPE.CRYSTAL,
                        0, msgData.num))
                    {
                        return true;
                    }
                    else
                    {
                        itemName = "アイテム";
                    }
                }
                break;

            case Share.RECEIVED_ITEM_TYPE.WEAPON_MATERIAL:
                {
                    if (!ShareItemDB.Instance.IsStoreOverItemData(Share.ITEM_TYPE.WEAPON_MATERIAL,
                        msgData.item_id, msgData.num))
                    {
                        return true;
                    }
                    else
                    {
                        itemName = "アイテム";
                    }
                }
                break;

            case Share.RECEIVED_ITEM_TYPE.EVOLUTION_MATERIAL:
                {
                    if (!ShareItemDB.Instance.IsStoreOverItemData(Share.ITEM_TYPE.EVOLUTION_MATERIAL,
                        msgData.item_id, msgData.num))
                    {
                        return true;
                    }
                    else
                    {
                        itemName = "アイテム";
                    }
                }
                break;

            case Share.RECEIVED_ITEM_TYPE.JEWEL:
                {
                    if (!ShareShop.Instance.IsOverJewel(msgData.num))
                    {
                        return true;
                    }
                    else
                    {
                        itemName = "聖霊石";
                    }
                }
                break;

            case Share.RECEIVED_ITEM_TYPE.GOLD:
                {
                    if (!ShareShop.Instance.IsOverGold(msgData.num))
                    {
                        return true;
                    }
                    else
                    {
                        itemName = "ゴールド";
                    }
                }
                break;

            case Share.RECEIVED_ITEM_TYPE.FRIEND_POINT:
                {
                    if (!ShareFriendDB.Instance.IsOverFriendPoint(msgData.num))
                    {
                        return true;
                    }
                    else
                    {
                        itemName = "フレンドポイント";
                    }
                }
                break;

            default:
                break;
        }

        // Reached only when a limit would be exceeded or the type has no case above; the method
        // then always returns false.
        GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
        alert.thisWindow.panelDepth = GUI_TownB_MainContentController.instance.panel.depth - 1;

        StringBuilder errorMsgBodySB = new StringBuilder();
        errorMsgBodySB.AppendLine("このプレゼントを受け取ると");
        errorMsgBodySB.AppendFormat("{0}の最大所持数を超えてしまうため\n", itemName);
        errorMsgBodySB.Append("受け取ることはできません。");

        showOtherWindowBefore();
        // Closing the alert restores the background and body hidden just before it.
        alert.show("所持数が限界です", errorMsgBodySB.ToString(), () =>
            {
                closeOtherWindowAfter();
            }
        );

        return false;
    }

    /// <summary>
    /// Hides the background and HTML view so a popup can be seen; each call is paired with
    /// closeOtherWindowAfter once the popup closes.
    /// </summary>
    public void showOtherWindowBefore()
    {
        m_backgorundWindow.gameObject.SetActive(false);
        m_htmlView.hide();
    }

    public void closeOtherWindowAfter()
    {
        m_backgorundWindow.gameObject.SetActive(true);
        // Reloads the body from m_message, which must already have been set by show.
        m_htmlView.show(m_message.text);
    }

    private void refresh()
    {
        // The receive indicator is visible only after the attachment has been taken, that is, for
        // GOT_ATTACHMENT.
        m_receiveButton.gameObject.SetActive(m_message.Type == Share.MESSAGE_DATA_TYPE.GOT_ATTACHMENT);

        bool isAttachmentExist = m_message.Type == Share.MESSAGE_DATA_TYPE.ATTACHMENT;

        // ボタンの色を添付物の有無に応じて変更する。
        UISprite btnSprite = m_deleteButton.GetComponent<UISprite>();
        GUI_SpriteName tpSpriteName = GUI_SpriteName.instance;

        // Yellow while an attachment is waiting to be received, and deep red for deletion.
        btnSprite.spriteName = isAttachmentExist 
            ? tpSpriteName.GetButtonIcon(GUIEnum.ButtonSize.M, GUIEnum.ButtonColor.yellow) 
            : tpSpriteName.GetButtonIcon(GUIEnum.ButtonSize.M, GUIEnum.ButtonColor.deepRed);

        // ボタンのラベルを添付物の有無に応じて変更する。
        UILabel btnLabel = m_deleteButton.findComponentInChildren<UILabel>();
        btnLabel.text = isAttachmentExist ? "受け取る" : "削除する";
        // Adds letter spacing only to two-character labels. Both texts set here have four
        // characters, so the spacing is 0 in either case.
        btnLabel.spacingX = btnLabel.text.Length == 2 ? 15 : 0;
    }
}
