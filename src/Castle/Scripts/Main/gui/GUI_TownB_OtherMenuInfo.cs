/*
 * Holds inspector-set data for one sub-menu entry of the "other" content: its labels, notice text,
 * NEW flag, URL, category and flags. All fields are exposed read-only except the index, which also
 * has a setter. The private ContentType is translated into GUIEnum.MainContents by Type. The
 * data-transfer entry is reported separately through isMoveDataType. contentName falls back to the
 * Rex trophy category name when no name is set and Rex is enabled.
 */
using UnityEngine;

/// <summary>
/// その他コンテンツ内の各サブメニューのメニュー情報。
/// </summary>
public class GUI_TownB_OtherMenuInfo : MonoBehaviour
{
		////////////////////////////////////////
		// private, inner:

    /// <summary>
    /// コンテンツの種類。
    /// </summary>
    private enum ContentType
    {
        none,            // 未定義。

        /// <summary>
        /// Explicit numbering: message is 1, so campain is 2, oprion 3 and jewel 4, and dataMove is
        /// 9999. Unity serializes enum fields as their integer values, so renumbering changes what
        /// already-configured menu items mean.
        /// </summary>
        message = 1,     // メッセージ機能。
        campain,         // キャンペーン情報。
        oprion,          // オプション。
        jewel,           // 聖霊石の管理。
        
        /// <summary>
        /// Type has no case for dataMove and returns None for it; the entry is identified through
        /// isMoveDataType instead.
        /// </summary>
        dataMove = 9999, // データ移行。
    }
        
		////////////////////////////////////////
    // private

    [SerializeField]
    private ContentType m_type = ContentType.none;       // コンテンツの種類。

    [SerializeField]
    private string m_labelName = null;      // コンテンツ名称ラベル。

    [SerializeField]
    private string m_contentName = null;    // コンテンツ名称。

    [SerializeField]
    private string m_infoContent = null;    // お知らせ内容。

    [SerializeField]
    private bool m_isNew = false;           // NEW フラグ。

    [SerializeField]
    private int m_titolaIndex;              // トリノアウィンドウ配列番号。

    [SerializeField]
    private string m_url = null;            // 開くページのURL。

    [SerializeField]
    private string m_category = null;       // 外部ページの種類 (inquiry, recommend, agreement)。

    [SerializeField]
    private bool m_isExternalUri = false;   // ブラウザで開く外部ページか。

    [SerializeField]
    private bool m_isDisableMonkeyClick = false; // 押せないメニューか。

    public string url { get { return m_url; } }

    public string category { get { return m_category; } }

    public bool isExternalUri { get { return m_isExternalUri; } }

    public bool isDisableMonkeyClick { get { return m_isDisableMonkeyClick; } }

		////////////////////////////////////////
		// public methods

    public GUIEnum.MainContents Type
    {
        get
        {
            // Both none and dataMove fall to the default case and give MainContents.None.
            switch (m_type)
            {
                case ContentType.message:
                    {
                        return GUIEnum.MainContents.Inbox;
                    }

                case ContentType.campain:
                    {
                        return GUIEnum.MainContents.Privilege;
                    }

                case ContentType.oprion:
                    {
                        return GUIEnum.MainContents.Option;
                    }

                case ContentType.jewel:
                    {
                        return GUIEnum.MainContents.JewelCheck;
                    }

                default:
                    {
                        return GUIEnum.MainContents.None;
                    }
            }
        }
    }

    public string label
    {
        get
        {
            return m_labelName;
        }
    }

    public string contentName
    {
        get
        {
            // 名前が設定されていない場合は、Rex対応していれば、Rex へ一時的に上書きする。
            if (m_contentName == string.Empty && RexOnlineProc.IsEnabled())
            {
                return RexOnlineProc.CATEGORY_TROPHY_NAME;
            }

            // A null name does not equal string.Empty, so it is returned here unchanged even when
            // Rex is enabled.
            return m_contentName;
        }
    }

    public string infoContent
    {
        get
        {
            return m_infoContent;
        }
    }

    public bool isNew
    {
        get
        {
            return m_isNew;
        }
    }

    /// <summary>
    /// The only settable property; it reads and writes m_titolaIndex.
    /// </summary>
    public int tolinaIndex
    {
        get
        {
            return m_titolaIndex;
        }
        set
        {
            m_titolaIndex = value;
        }
    }

    public bool isMoveDataType
    {
        get
        {
            return m_type == ContentType.dataMove;
        }
    }
}
