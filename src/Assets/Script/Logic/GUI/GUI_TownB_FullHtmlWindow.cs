/*
 * Shows HTML text in a window. show stores the text and an optional callback, then activates the
 * window; the HTML view is only filled when the window's onComplete event fires. The close button
 * hides the window and HTML view before running the callback. Awake wires both handlers.
 */
using UnityEngine;
using System;

/// <summary>
/// タウンB Htmlを表示するウィンドウ
/// </summary>
public class GUI_TownB_FullHtmlWindow : MonoBehaviour {

	/// <summary>
	/// Show Bounding
	/// </summary>
	[SerializeField]
	private GUI_TownB_ShowBounding mWindow;

	/// <summary>
	/// Close Button
	/// </summary>
	[SerializeField]
	private UIButton mCloseButton;

    /// <summary>
    /// Html View
    /// </summary>
    [SerializeField]
    private kgHtmlView mHtmlView;

    /// <summary>
    /// Set by show from its navTitleText argument; this is the text the HTML view receives.
    /// </summary>
    private string mHTMLText;

    private Action mActionEvent;

    #region Unity Lifecycle
    #region MonoBehaviour Lifecycle
    void Awake() {
        observeEvt();
    }
    #endregion
    #endregion

    #region Custom Method
    #region Initialize Method
    /// <summary>
    /// イベント監視
    /// </summary>
    private void observeEvt() {
        //ウィンドウのアニメーションが完了したら
        mWindow.onComplete += () => {
            // Reads the field when onComplete fires, so the value from the most recent show call
            // is displayed.
            mHtmlView.show(this.mHTMLText);
        };
        //ボタンイベント検知
        UIEventListener.Get(mCloseButton.gameObject).onClick += (GameObject sender) => {
            // Hiding runs before the callback, so the callback already sees the window and HTML
            // view inactive.
            this.hide();
            if(mActionEvent != null){
                this.mActionEvent();
            }
        };
    }
    #endregion

    public void show(string htmlText, string navTitleText, Action actionEvent = null)
    {
        this.mActionEvent = actionEvent;
        this.mHTMLText = navTitleText;
        
        // The first argument is not displayed here; it is only written to the static
        // ShareEntity.corpHomePageUrl.
        ShareEntity.corpHomePageUrl = htmlText;
        this.mWindow.gameObject.SetActive(true);
    }

    public void hide()
    {
        this.mWindow.gameObject.SetActive(false);
        this.mHtmlView.hide();
    }
    #endregion
}
