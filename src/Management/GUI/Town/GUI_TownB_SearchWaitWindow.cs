/*
 * Shows a waiting window that grows from 90% to full scale each time it is activated. Callers can
 * set a base draw depth, and every other child widget is then placed one layer above the window
 * sprite.
 */
using System.Linq;
using UnityEngine;

public partial class GUI_TownB_SearchWaitWindow : MonoBehaviour
{
    [SerializeField]
    private UISprite searchWaitWindow;

    public int searchWaitWindowDepth
    {
        get { return searchWaitWindow.depth; }
        set
        {
            searchWaitWindow.depth = value;
            // Inactive children are included too, so widgets that are shown later also sit at
            // value + 1.
            foreach (var item in gameObject.GetComponentsInChildren<UIWidget>(true).Where(o => searchWaitWindow != o))
            {
                item.depth = value + 1;
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", Vector3.one,
            "islocal", true,
            "time", 0.2f,
            "easetype", iTween.EaseType.easeOutCubic
            ));
    }
}
