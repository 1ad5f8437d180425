/*
 * Pop-up listing the offense skill of each troop in a party. show builds one row per entry under
 * the grid, and hide destroys them, so each show starts from an empty grid. Every close control
 * calls hide.
 */
using evrovel.unity;
using Share;
using UnityEngine;


public partial class GUI_TownB_OffenseSkillInfosWindow : MonoBehaviour
{
    [SerializeField]    UIButton  btClose;
    [SerializeField]    UIButton  btBack;
    [SerializeField]    UIGrid    grid;
    [SerializeField]    UISprite  ࡂ;    // 背景（押すと閉じる）

    [SerializeField]
    public GUI_TownB_OffenseSkillInfoView   _infoView_prefab;


    TroopsData[]   mTroopsSet;


    void Awake()
    {
        observeEvt();
    }

    public void  show( TroopsData[] troopsSet )
    {
        mTroopsSet = troopsSet;
        gameObject.SetActive( true );
        ࡂ.gameObject.SetActive( true );
        updateUi();
    }

    public void  hide()
    {
        gameObject.SetActive( false );
        ࡂ.gameObject.SetActive( false );
        // Clearing the rows here keeps the next show from stacking new rows on the old ones.
        evrovel.unity.Utils.DestroyAllChildren( grid );
    }

    void updateUi()
    {
        // Adds a row for every entry, including null ones; only the first row, slot 0, is shown
        // enabled.
        for( int idx = 0; idx < mTroopsSet.Length; idx++ )
        {
            var data = mTroopsSet[ idx ];
            var obj = NGUITools.AddChild( grid.gameObject, _infoView_prefab.gameObject );
            obj.name = obj.name + idx;

            var infoView = obj.GetComponent< GUI_TownB_OffenseSkillInfoView >();
            infoView.setTroopsData( data );
            infoView.Enableobject = idx == 0;
        }
        grid.Reposition();
    }

    /// <summary>
    /// Registered in Awake, so the listeners are added once. Only the third listener also plays the
    /// close action.
    /// </summary>
    void  observeEvt()
    {
        UIEventListener.Get( btClose.gameObject ).onClick += ( mwindow )=> { hide(); };
        UIEventListener.Get( btBack.gameObject ).onClick += ( mbutton )=> { hide(); };
        UIEventListener.Get( ࡂ.gameObject ).onClick  += ( go )=>
        {
            ShareAction.Instance.GameAction( ACTION.CLOSE );

            hide();
        };
    }
}
