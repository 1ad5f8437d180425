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
        public BtInfo(UIButton bt)
        {
            m_activeObj = bt.findComponentInChildren<UISprite>("Active");
        }

        public bool isActive
        {
            set
            {
                m_isActive = value;
                m_activeObj.gameObject.SetActive(m_isActive);
            }
        }

        private bool m_isActive;            // Push 通知が ON、OFF か。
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
        m_bgmVol.m_value = OptionData.GetBGMVol();
        m_seVol.m_value = OptionData.GetSEVol();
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
    }


    private void changePushNotification(bool isActive)
    {
        OptionData.SetPushNotification(isActive);
        m_pushNotifyOnBtInfo.isActive = isActive;
        m_pushNotifyOffBtInfo.isActive = !isActive;

        // iOS の場合のみ。オフの時のみ表示する。
        m_iosNotifyOffMessage.gameObject.SetActive(!isActive);
    }

    public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel topPanel)
    {
        UIWidget unitWdt = GetComponent<UIWidget>();
        unitWdt.leftAnchor.target = topPanel.transform;
        unitWdt.rightAnchor.target = topPanel.transform;
        unitWdt.topAnchor.target = topPanel.transform;
    }
}
