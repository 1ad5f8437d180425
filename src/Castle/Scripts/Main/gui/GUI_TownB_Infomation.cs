/*
 * Shows an information screen with three tabs: a notice page, the official site and help.
 * Selecting the notice tab loads its URL into the embedded HTML view. Selecting either of the
 * other two hides that view, stores the target URL in m_nextUrl and opens a confirmation window.
 * In that window, OK opens the stored URL through the platform, and every other button just closes
 * it; all of them then return the screen to the initially selected menu. The tab control is filled
 * from the enum each time the screen is enabled, while the button listeners are attached only
 * once, in Awake.
 */
using UnityEngine;
using System;
using System.Linq;

public partial class GUI_TownB_Infomation : GUI_TownB_Contents
{
    /// <summary>
    /// タブの種類。
    /// </summary>
    enum InformationType
    {
        /// <summary>
        /// Declaration order is the tab index: OnEnable builds the labels in this order and
        /// onSelected casts the index back, so 0 is notice, 1 is officialSite and 2 is help.
        /// Reordering the values changes which tab opens which content.
        /// </summary>
        notice,         // お知らせ。
        officialSite,   // 公式サイト。
        help,           // ヘルプ。
    }

		////////////////////////////////////////
    // private

    [SerializeField]
    private InformationType m_activeMenu;       // 初期選択されているメニュー。

    [SerializeField]
    private kgHtmlView m_htmlView = null;       // HTML を閲覧するビューコントロール。

    [SerializeField]
    private UIButtonScale m_okBtn = null;       // OK ボタン。

    [SerializeField]
    private UIButtonScale m_cancelBtn = null;   // キャンセルボタン。

    [SerializeField]
    private UIButtonScale m_cancelBtn2 = null;  // キャンセルボタン2。

    [SerializeField]
    private UIButtonScale m_dmyOk = null;       // ダミーOK ボタン。

    [SerializeField]
    private GameObject m_confirmWindow = null;  // 確認用のウィンドウ。

    [SerializeField]
    private string m_noticeTabUrl = null;       // お知らせページのURL。

    [SerializeField]
    private string m_officialSiteTabUrl = null; // 公式サイトのURL。

    [SerializeField]
    private string m_helpTabUrl = null;         // ヘルプページのURL。

    /// <summary>
    /// Written by showContent just before the confirmation window opens and read by the OK handler.
    /// It stays null until the official site or help tab has been selected.
    /// </summary>
    private string m_nextUrl;      // 次に遷移するページのURL。			

		////////////////////////////////////////
    // Unity methods

    void Awake()
    {
        // Listeners are added here rather than in OnEnable, so disabling and re-enabling the
        // screen does not stack duplicate click handlers.
        observeEvt();
    }

    void OnEnable()
    {
        // Subscribed on every enable and removed in OnDisable, so the shared side tab control only
        // calls back while this screen is active.
        side.TabInfoSingleLabel.onSelected += onSelected;

        // Builds one label per enum value in declaration order, giving "お知らせ", "公式サイト", "ヘルプ"; a
        // value with no case in type2Jp would get a null label.
        var tabTexts = Enum.GetValues(typeof(InformationType)).Cast<InformationType>().Select(type => type2Jp(type)).ToArray();
        side.TabInfoSingleLabel.setTabText(tabTexts, (int)m_activeMenu);
        side.TabInfoSingleLabel.show(true);
        side.TabInfoSingleLabel.setActive((int)m_activeMenu);

        // Called directly so the initial menu's content appears without waiting for a tab tap.
        onSelected((int)m_activeMenu);
    }

    void OnDisable()
    {
        side.TabInfoSingleLabel.onSelected -= onSelected;
        side.hide();
    }

		////////////////////////////////////////
    // private methods

    private void observeEvt()
    {
        // Fetched once and captured by all four click handlers.
        ShareAction action = ShareAction.Instance;
        // 外部外部サイトへ遷移ボタン。
        UIEventListener.Get(m_okBtn.gameObject).onClick += delegate(GameObject btnObj)
        {
            action.GameAction(Share.ACTION.OK);
            // Opens the stored URL outside the app, then hideConfirm closes the window and
            // restores the initial menu.
            Application.OpenURL(m_nextUrl);
            hideConfirm();
        };

        // 外部外部サイトへ遷移キャンセルボタン。
        UIEventListener.Get(m_cancelBtn.gameObject).onClick += delegate(GameObject btnObj)
        {
            action.GameAction(Share.ACTION.CANCEL);
            hideConfirm();
        };

        // ヘルプ遷移キャンセルボタン。
        UIEventListener.Get(m_cancelBtn2.gameObject).onClick += delegate(GameObject btnObj)
        {
            action.GameAction(Share.ACTION.CANCEL);
            hideConfirm();
        };

        // ダミーOK。
        UIEventListener.Get(m_dmyOk.gameObject).onClick += delegate(GameObject btnObj)
        {
            // The dummy OK plays the cancel sound and closes the window without opening any URL.
            action.GameAction(Share.ACTION.CANCEL);
            hideConfirm();
        };

    }

    /// <summary>
    /// コンテンツを表示する。
    /// </summary>
    /// <param name="type"></param>
    private void showContent(InformationType type)
    {
        // Only the notice page is shown in place; the other two leave the app and so go through
        // the confirmation window. There is no default case, so an index outside the enum does
        // nothing.
        switch (type)
        {
            case InformationType.notice:
                {
                    m_htmlView.show(m_noticeTabUrl);
                }
                break;

            case InformationType.officialSite:
                {
                    m_htmlView.hide();
                    m_nextUrl = m_officialSiteTabUrl;
                    showConfirm();
                }
                break;

            case InformationType.help:
                {
                    m_htmlView.hide();
                    m_nextUrl = m_helpTabUrl;
                    showConfirm();
                }
                break;
        }
    }

    /// <summary>
    /// 確認用のウィンドウを表示する。
    /// </summary>
    /// <param name="isActive"></param>
    private void showConfirm(bool isActive = true)
    {
        // Shows and hides the window through one method; the argument defaults to true.
        m_confirmWindow.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// 確認用のウィンドウを非表示にする。
    /// </summary>
    private void hideConfirm()
    {
        showConfirm(false);
        // Resets the tab highlight to m_activeMenu and reloads that menu's content, so after
        // confirming or cancelling the screen shows the initial menu, not the tab that was tapped.
        side.TabInfoSingleLabel.setActive((int)m_activeMenu);
        showContent(m_activeMenu);
    }

    /// <summary>
    /// タブの列挙子に対応する日本語を取得する。
    /// </summary>
    /// <param name="tabType"></param>
    /// <returns></returns>
    private string type2Jp(InformationType tabType)
    {
        switch (tabType)
        {
            case InformationType.notice:
                {
                    return "お知らせ";
                }

            case InformationType.officialSite:
                {
                    return "公式サイト";
                }

            case InformationType.help:
                {
                    return "ヘルプ";
                }
        }
        // Reached only for a value without a case above; the caller then gets a null label.
        return null;
    }

    /// <summary>
    /// メニューが選択されたら、表示するコンテンツを切り替える。
    /// </summary>
    /// <param name="index"></param>
    private void onSelected(int index)
    {
        // The tab index maps straight to the enum, which relies on the values being zero-based and
        // consecutive.
        showContent((InformationType)index);
    }
}
