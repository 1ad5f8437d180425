using evrovel.unity;
using UnityEngine;


public partial class GUI_TownB_AreaItem : MonoBehaviour
{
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
