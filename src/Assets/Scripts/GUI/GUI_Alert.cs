/*
 * Shows one alert dialog at a time. show fills the title and message, keeps an optional close
 * callback and turns the top panel on. showServerCommonError builds a fixed network-error message
 * around an error code, then calls show. The close button, the event button and the dimmed
 * background all lead to close, which hides the panel and runs the callback. Object finds and
 * caches a scene instance on first use, and disabling the object restores depth, showability and
 * the event button.
 */
using System;
using System.Text;
using UnityEngine;

public partial class GUI_AlertBasic : MonoBehaviour
{
    [SerializeField] UIPanel TopPanel;

    [SerializeField] UIButton m_buttonClose;
    [SerializeField] UIButton m_buttonEvent;

    [SerializeField] UILabel labelTitle;
    [SerializeField] UILabel labelMessage;
    [SerializeField] UISprite m_EventReceiver;

    /// <summary>
    /// When false, taps on the dimmed background are ignored, but both buttons still close the
    /// dialog.
    /// </summary>
    public bool IsShowable
    {
        get { return m_isShowable; }
        set { m_isShowable = value; }
    }

    public int DepthBasePriority
    {
        get { return TopPanel != null ? TopPanel.basePriority : 0; }
        set
        {
            if (TopPanel == null) return;
            TopPanel.basePriority = value;
        }
    }

    public bool IsEventButtonEnable
    {
        get { return m_buttonEvent.gameObject.activeSelf; }
        set { m_buttonEvent.gameObject.SetActive(value); }
    }

    private static GUI_AlertBasic Instance;

    private System.Action m_closeCallback;
    private int defaultDepth;
    private bool m_isShowable = true;

    public void show( string title, string message, System.Action closeCallback = null )
    {
        labelTitle.text = title;
        labelMessage.text = message;
        m_closeCallback = closeCallback;
        TopPanel.gameObject.SetActive(true);
    }

    public void showServerCommonError( int errorCode, Share.SERVER_CODE serverError, System.Action tapClose = null )
    {
        // A zero error code falls back to the numeric value of serverError, and that value is the
        // code shown.
        if (errorCode == 0)
        {
            errorCode = (int)serverError;
        }
        var message = new System.Text.StringBuilder();
        message.AppendLine("通信エラーが発生したため");
        message.AppendLine("実行できませんでした。");
        message.AppendLine("通信環境の良いところで再度お試し下さい。");
        message.AppendFormat("エラーコード：{0}", errorCode);
        show("通信エラーが発生しました", message.ToString(), tapClose);
    }

    private void Awake()
    {
        if (TopPanel != null)
        {
            defaultDepth = TopPanel.basePriority;
        }

        UIEventListener.Get(m_buttonClose.gameObject).onClick += this.close;
        UIEventListener.Get(m_buttonEvent.gameObject).onClick += this.close;

        // 暗くしている部分のタップで閉じる。
        UIEventListener.Get(m_EventReceiver.gameObject).onClick
            += (_object) =>
            {
                if (!IsShowable)
                    return;

                ShareAction action = ShareAction.Instance;
                if (action != null)
                {
                    // Only background taps report the close to ShareAction; button taps go
                    // straight to close.
                    action.GameAction(Share.ACTION.CLOSE);
                }
                close(_object);
            };
    }

    void OnDisable()
    {
        reset();
    }

    void close( GameObject _object )
    {
        TopPanel.gameObject.SetActive(false);

        if (m_closeCallback != null)
        {
            // The callback is cleared before it runs, so it fires at most once, and a callback
            // that calls show again keeps its new callback.
            var callback = m_closeCallback;
            m_closeCallback = null;
            callback();
        }
    }

    void reset()
    {
        DepthBasePriority = defaultDepth;
        IsShowable = true;
        IsEventButtonEnable = true;
    }

	public static GUI_AlertBasic Object
	{
		get
		{
			if( Instance == null )
			{
				Instance = FindObjectOfType<GUI_AlertBasic>();
			}
			return Instance;
		}
	}
}
