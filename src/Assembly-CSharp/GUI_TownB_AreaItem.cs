/*
 * Exposes the name label to callers and switches an icon sprite's GameObject on or off; hideIcon
 * just calls showIcon(false).
 */
using evrovel.unity;
using UnityEngine;


public partial class GUI_TownB_AreaItem : MonoBehaviour
{
    [SerializeField] UILabel    hhr;    // 名前
    [SerializeField] UISprite   ࠄ;    // アイコン

    public UILabel   nameLabel { get { return hhr; } }

    public void showIcon( bool visible = true )
    {
        ࠄ.gameObject.SetActive( visible );
    }

    public void hideIcon()
    {
        showIcon( false );
    }
}
