/*
 * Fills one row of the message list from a MessageData: its title, open or closed mail icon,
 * selection marker and time since the message was sent. The elapsed time is capped at 99 days
 * before formatting. Read messages are tinted gray across the background, frame, marker, icon and
 * both labels, and unread messages are tinted white.
 */
using UnityEngine;
using System;

public partial class GUI_TownB_MsgItem : MonoBehaviour
{
    /// <summary>
    /// ShareUtils.ToTimeString chooses among these formats: days, hours or minutes ago, or a fixed
    /// "1 分前".
    /// </summary>
    private string[] ms_elapsedTimeFmts;

    private TimeSpan m_maxElapsedTime;

    [SerializeField]
    private UILabel m_titleLabel;

    [SerializeField]
    private UILabel m_elapsedTimeLabel;

    [SerializeField]
    private UISprite m_titleIconSprite;

    [SerializeField]
    private UISprite m_selectedObject;

    private UISprite bgSprite;

    private UISprite m_frameSprite;

    // 初期化前に実行される。

    private void Awake()
    {
        bgSprite = GetComponent<UISprite>();
        // The frame sprite is the title label's parent, so it depends on that hierarchy in the
        // prefab.
        m_frameSprite = m_titleLabel.transform.parent.GetComponent<UISprite>();

        ms_elapsedTimeFmts = new string[] { "{0} 日前", "{1} 時間前", "{2} 分前", "1 分前" };
        m_maxElapsedTime = new TimeSpan(99, 0, 0, 0);
    }

    /// <summary>
    /// メッセージ情報を設定する。
    /// </summary>
    /// <param name="messageInfo"></param>
    public void set(Share.MessageData messageInfo)
    {
        m_selectedObject.gameObject.SetActive(messageInfo.isSelected);
        m_titleIconSprite.spriteName = messageInfo.IsRead ? "MailOpen_01" : "MailClose_01";
        m_titleLabel.text = messageInfo.caption;
        TimeSpan elapsedTime = Share.ShareTime.Now - messageInfo.date;
        // Caps the elapsed time, so a message sent 120 days ago is formatted as 99 days.
        if (elapsedTime > m_maxElapsedTime)
        {
            elapsedTime = m_maxElapsedTime;
        }
        m_elapsedTimeLabel.text = ShareUtils.ToTimeString(elapsedTime, ms_elapsedTimeFmts);

        // Read messages are dimmed gray, and the same color is applied to every visual part of the
        // row.
        Color color = messageInfo.IsRead ? Color.gray : Color.white;
        bgSprite.color = color;
        m_frameSprite.color = color;
        m_selectedObject.color = color;
        m_titleIconSprite.color = color;
        m_titleLabel.color = color;
        m_elapsedTimeLabel.color = color;
    }
}
