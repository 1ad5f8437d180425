/*
 * Base for side panels that only toggle their own active state. Showing also activates the parent,
 * while hiding leaves the parent active, and setupLayout is a no-op hook for subclasses.
 */
using UnityEngine;

/// <summary>
/// サイドボタンなどの、設定されたスプライトを表示するだけのGUI
/// </summary>
public class GUI_TownB_SideContents : MonoBehaviour
{
    /// <summary>
    /// 表示を行う
    /// </summary>
    public void show(bool isShow = true)
    {
        gameObject.SetActive(isShow);

        if (isShow)
        {
            transform.parent.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 非表示を行う
    /// </summary>
    public void hide()
    {
        show(false);
    }

    public virtual void setupLayout(GUI_TownB_ContentsLayout layout)
    {
        // なにもしない
    }
}
