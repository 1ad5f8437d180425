/*
 * Shows the load screen in Start and, if a GUI_LoadB is inside it, shows a NOW LOADING text with
 * dot frames. Finish hides the screen and destroys this object. SetVisibleNote counts only when
 * called before Start, because the flag is applied only there.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
/// <summary>
/// シーン読み込み中のロード画面（LoadGUI）を出し、Finish で消す.
/// </summary>
//-----------------------------------------------------------------------------
public class LoadProgress : MonoBehaviour
{
    public GameObject LoadGUI = null;   // ロード画面.

    private GUI_LoadB m_loadB;
    /// <summary>
    /// Shown by default; read once, in Start.
    /// </summary>
    private bool m_bVisibleNote = true;

    void Start()
    {
        // With no load screen set, nothing is shown, and Finish only destroys this object.
        if (LoadGUI == null)
        {
            return;
        }
        LoadGUI.SetActive(true);
        m_loadB = LoadGUI.GetComponentInChildren<GUI_LoadB>();
        if (m_loadB != null)
        {
            m_loadB.SetVisibleNote(m_bVisibleNote);
            m_loadB.showBasic("NOW LOADING", new string[] { "", ".", "..", "..." }, null);
        }
    }

    /// <summary>
    /// ノート（Tips の背景）を表示するか.
    /// </summary>
    public void SetVisibleNote(bool isVisible)
    {
        m_bVisibleNote = isVisible;
    }

    /// <summary>
    /// ロード画面を消しても操作を有効に戻さない.
    /// </summary>
    public void DisableUserAction()
    {
        // Before Start, or without a GUI_LoadB, this does nothing.
        if (m_loadB != null)
        {
            m_loadB.DisableUserAction();
        }
    }

    /// <summary>
    /// ロード画面を消して終了する.
    /// </summary>
    public void Finish()
    {
        if (m_loadB != null)
        {
            // hideBasic is used when it is there; otherwise the whole screen object is
            // deactivated.
            m_loadB.hideBasic();
        }
        else if (LoadGUI != null)
        {
            LoadGUI.SetActive(false);
        }
        // Runs on every path, so no call on this object should follow Finish.
        Destroy(gameObject);
    }
}
