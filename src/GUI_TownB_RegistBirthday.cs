/*
 * Runs a birthday registration flow across three panels: an intro with "later" and "OK" buttons, a
 * month-and-day picker, and a confirmation panel. OK swaps the intro for the picker and the
 * purchase-limit info. A picked date is stored and handed to the confirmation panel, where
 * confirming sends it to the server and declining returns to the picker. Success hides everything
 * and raises the completion event with the server's items. A failure shows an error alert whose
 * close raises the cancel event. Awake wires every handler, so the panels only react once it has
 * run.
 */
using System;
using UnityEngine;
using Share;

/// <summary>
/// 誕生日登録
/// </summary>
public partial class GUI_TownB_RegistBirthday : MonoBehaviour
{
    /// <summary> 「あとで」ボタン </summary>
    [SerializeField]
    private UIButton _back_BT;
    /// <summary> 「OK」ボタン </summary>
    [SerializeField]
    private UIButton _ok_BT;
    /// <summary> 誕生日設定画面 </summary>
    [SerializeField]
    public GUI_TownB_SelectBirthday _selectBirthday;
    /// <summary> 確認画面 </summary>
    [SerializeField]
    public GUI_TownB_ConfirmBirthday _birthdayConfirm;
    /// <summary> 最初の説明 </summary>
    [SerializeField]
    private Transform _connectTitle;
    /// <summary> 購入上限の説明 </summary>
    [SerializeField]
    private GUI_TownB_BuyLimitInfo _buyLimitInfo;
    /// <summary> 登録完了コールバック </summary>
    public event Action<ShopItemData[]> onRegistCompleteEvt
    {
        add { onRegistCompleteEvt_ += value; }
        remove { onRegistCompleteEvt_ -= value; }
    }
    /// <summary> キャンセルコールバック </summary>
    public event Action onCancelEvt
    {
        add { onCancelEvt_ += value; }
        remove { onCancelEvt_ -= value; }
    }
    /// <summary> ガチャID </summary>
    public int gachaID
    {
        get { return gachaID_; }
        set { gachaID_ = value; }
    }
    /// <summary> 誕生日月 </summary>
    private int month;
    /// <summary> 誕生日日 </summary>
    private int day;
    /// <summary> 登録完了時に呼ばれるアクション </summary>
    private Action<ShopItemData[]> onRegistCompleteEvt_ = (a) => { };
    /// <summary> キャンセル時に呼ばれるアクション </summary>
    private Action onCancelEvt_ = () => { };
    /// <summary> ガチャID </summary>
    private int gachaID_ = 0;
    /// <summary> 表表示/非表示設定 </summary>
    /// <param name="value"> 表示するならtrue</param>
    public void show(bool value = true)
    {
        // Showing again brings back the intro, so each new show starts the flow at its first step.
        this._connectTitle.gameObject.SetActive(value);
        this.gameObject.SetActive(value);
    }
    /// <summary> 非表示 </summary>
    public void hide()
    {
        this._buyLimitInfo.gameObject.SetActive(false);
        this._connectTitle.gameObject.SetActive(false);
        // The picker is reset before it is hidden, so the next run does not start from the
        // previous choice.
        this._selectBirthday.reset();
        this._selectBirthday.hide();
        this._birthdayConfirm.hide();
        this.show(false);
    }
    /// <summary>
    /// 初期化処理
    /// </summary>
    void Awake()
    {
        this.observeEvt();
    }

    private void observeEvt()
    {
        // 「あとで」ボタン
        UIEventListener.Get(this._back_BT.gameObject).onClick += (a) =>
        {
            this.onCancelEvt_();
        };
        // 「OK」ボタン
        UIEventListener.Get(this._ok_BT.gameObject).onClick += (_) =>
        {
            hideFirstAlert();
        };
        // 誕生日選択
        this._selectBirthday.onCancelEvt += () =>
        {
            this.onCancelEvt_();
        };
        this._selectBirthday.onSelectEvt += (month, day) =>
        {
            // The date is kept here because registBirthday reads these fields later, after the
            // user confirms on a different panel.
            this.month = month;
            this.day = day;
            this._birthdayConfirm.show(month, day);
            this._selectBirthday.hide();
        };
        // 確認画面
        this._birthdayConfirm.onClickedBtEvt += (selected) =>
        {
            if (selected)
            {
                // Declining returns to the picker instead of cancelling, so the user can pick
                // another date.
                this.registBirthday();
            }
            else
            {
                this._birthdayConfirm.hide();
                this._selectBirthday.show();
            }
        };
    }

    /// <summary>
    /// 最初の説明アラートの非表示処理
    /// </summary>
    private void hideFirstAlert()
    {
        this._connectTitle.gameObject.SetActive(false);
        this._selectBirthday.show();
        this._buyLimitInfo.gameObject.SetActive(true);
    }

    /// <summary>
    /// 誕生日登録
    /// </summary>
    private void registBirthday()
    {
        // The communicating flag is raised before the async call and lowered first in the
        // callback, whatever the outcome.
        GUI_ServerCommunicate.Instance.communicating = true;

        ShareShop.Instance.RegistBirthAsync(this.month, this.day, (_result, code, _serverCode) =>
        {
            GUI_ServerCommunicate.Instance.communicating = false;
            // Both the charge code and the server code must be OK; a failure in either takes the
            // error path.
            if (code != SERVER_CHARGE_CODE.OK || _serverCode != SERVER_CODE.OK)
            {
                ShareAction.Instance.GameAction(ACTION.TAP);
                GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                alert.thisWindow.panelDepth = 1000;
                alert.showServerCommonError((int)(code), _serverCode, () =>
                {
                   // Closing the error alert cancels the whole flow rather than going back to the
                   // confirmation panel.
                   this.onCancelEvt_();
                });
            }
            else
            {
                // 登録完了
                ShareAction.Instance.GameAction(ACTION.OK);
                // The screen is hidden before the completion event fires, so subscribers act on an
                // already closed dialog.
                this.hide();
                this.onRegistCompleteEvt_(_result);
            }
        });
    }
}
