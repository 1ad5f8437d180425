/*
 * Binds the option screen's BGM and sound-effect sliders and its push notification ON/OFF button
 * pair to OptionData. Awake attaches the slider and button handlers and wraps each push button in
 * a BtInfo. Start then loads the stored values into the controls. Any change, whether from a
 * slider or a button, is written to OptionData immediately. Exactly one of the two push buttons
 * shows its "Active" marker at a time, and the iOS message is visible only while notifications are
 * off.
 */
using UnityEngine;
using System;
using evrovel.unity;

/// <summary>
/// オプション一覧表示画面。
/// </summary>
public partial class GUI_TownB_Option : GUI_TownB_Contents
{
		////////////////////////////////////////
		// private: 

    /// <summary>
    /// ボタン情報。
    /// </summary>
    partial class BtInfo
    {
        /// <summary>
        /// Finds the child sprite named "Active" under the button; this is the marker that isActive
        /// shows or hides.
        /// </summary>
        public BtInfo(UIButton bt)
        {
            m_activeObj = bt.findComponentInChildren<UISprite>("Active");
        }

        /// <summary>
        /// Write-only; setting it stores the flag and toggles the marker's visibility to match.
        /// </summary>
        public bool isActive
        {
            set
            {
                m_isActive = value;
                m_activeObj.gameObject.SetActive(m_isActive);
            }
        }

        private bool m_isActive;            // Push 通知が ON、OFF か。

        private UISprite m_activeObj;       // ON、OFF の選択中表示。
    }

		////////////////////////////////////////
		// private: 

    [SerializeField]
    private kgSlider m_bgmVol = null;        // BGM 音量シークバー。

    [SerializeField]
    private kgSlider m_seVol = null;         // 効果音量シークバー。

    [SerializeField]
    private UIButton m_pushNotifyOnBt = null;   // Push 通知を ON にするボタン。

    [SerializeField]
    private UIButton m_pushNotifyOffBt = null;  // Push 通知を OFF にするボタン。

    [SerializeField]
    private UILabel m_iosNotifyOffMessage = null;  // Push 通知 OFF 時の iOS 向けメッセージ。

    private BtInfo m_pushNotifyOnBtInfo;      // Push 通知を ON にするボタンの情報。

    private BtInfo m_pushNotifyOffBtInfo;     // Push 通知を OFF にするボタンの情報。

    static private Action<float> s_bgmEvtHdr;

    static private Action<float> s_seEvtHdr;

		////////////////////////////////////////
    // Unity methods

    // Unityスクリプトのインスタンスがロードされた時に一回だけ呼び出される。
    void Awake()
    {
        observeEvt();
    }

    void Start()
    {
        m_bgmVol.value = OptionData.GetBGMVol();
        m_seVol.value = OptionData.GetSEVol();
        // Goes through changePushNotification, so the stored value is written back and both
        // buttons and the iOS message are synced to it.
        changePushNotification(OptionData.GetPushNotification());
    }

		////////////////////////////////////////
    // private methods

    private void observeEvt()
    {
        m_bgmVol.onChanged += (val) =>
        {
            OptionData.SetBGMVol(val);
        };

        m_seVol.onChanged += (val) =>
        {
            OptionData.SetSEVol(val);
        };

        // Both wrappers must exist before Start calls changePushNotification; Unity runs Awake
        // before Start, which guarantees this.
        m_pushNotifyOnBtInfo = new BtInfo(m_pushNotifyOnBt);
        m_pushNotifyOffBtInfo = new BtInfo(m_pushNotifyOffBt);
        EventDelegate.Add(m_pushNotifyOnBt.onClick, () => changePushNotification(true));
        EventDelegate.Add(m_pushNotifyOffBt.onClick, () => changePushNotification(false));
    }


    private void changePushNotification(bool isActive)
    {
        OptionData.SetPushNotification(isActive);
        // The two markers are always set to opposite values: passing true shows the ON marker and
        // hides the OFF marker.
        m_pushNotifyOnBtInfo.isActive = isActive;
        m_pushNotifyOffBtInfo.isActive = !isActive;

        // iOS の場合のみ。オフの時のみ表示する。
        m_iosNotifyOffMessage.gameObject.SetActive(!isActive);
    }

    /// <summary>
    /// Anchors this widget's left, right and top edges to the top panel's transform; the bottom
    /// anchor is left unchanged.
    /// </summary>
    public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel topPanel)
    {
        UIWidget unitWdt = GetComponent<UIWidget>();
        unitWdt.leftAnchor.target = topPanel.transform;
        unitWdt.rightAnchor.target = topPanel.transform;
        unitWdt.topAnchor.target = topPanel.transform;
    }
}
