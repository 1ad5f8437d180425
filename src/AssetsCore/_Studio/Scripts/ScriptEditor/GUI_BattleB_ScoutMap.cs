/*
 * Lets the player pick one of three scout lines and highlights the matching map. Setting _Page
 * stores the index and re-tints the maps, the chosen one white and the rest gray, then pops the
 * chosen one from 1.1 scale back to 1 with iTween. Click handlers set the page, play the select
 * action and fire the matching event list on the shared Properties instance. Press handlers shrink
 * the pressed trigger to 0.9 scale.
 */
using UnityEngine;

public partial class GUI_BattleB_ScoutMap : MonoBehaviour
{
    [SerializeField]
    private GameObject[] unitMaps;

    private UIButton _ButtonBase;
    private int _PageIndex;

    //Indexの値経由でページ移行処理を実行
    private int _Page
    {
        set
        {
            _PageIndex = value;
           
            this.checkMap();
        }
        get
        {
            return _PageIndex;
        }
    }

    void OnEnable()
    {
        // Each time the object is enabled, the selection returns to the first line.
        _Page = 0;
    }

    private void checkMap()
    {
        // GetComponentsInChildren skips inactive children by default, so only active widgets are
        // tinted.
        for (int i = 0; i < unitMaps.Length; i++)
        {
            UIWidget[] widgets = unitMaps[i].GetComponentsInChildren<UIWidget>();

            foreach(UIWidget widget in widgets)
            {
                widget.color = (i == _Page) ? Color.white : Color.gray;
            }
        }
       
        // _Page must be a valid index, so pages 0 to 2 need at least three maps.
        Transform target = unitMaps[_Page].transform;
      
        // The scale jumps to 1.1 first so the easeOutBack tween can settle it back to 1 over 0.15
        // seconds.
        target.localScale = Vector3.one * 1.1f;//指定マップを若干大きく拡大

        iTween.ScaleTo(target.gameObject, iTween.Hash(
                "scale"     , Vector3.one          ,
                "time"      , 0.15f                ,
                "easetype"  , iTween.EaseType.easeOutBack
        ));
    }

    public void OnClickFirstLine() {
        _Page = 0;
        // The page changes first, so the map is already highlighted when the shared event runs.
        ShareAction.Instance.GameAction(Share.ACTION.SELECT);
        EventDelegate.Execute(GUI_BattleB_Properties.Instance.onClickScoutFirstLine);
    }
    public void OnClickSecondLine() {
        _Page = 1;
        ShareAction.Instance.GameAction(Share.ACTION.SELECT);
        EventDelegate.Execute(GUI_BattleB_Properties.Instance.onClickScoutSecondLine);
    }
    public void OnClickLastLine() {
        _Page = 2;
        ShareAction.Instance.GameAction(Share.ACTION.SELECT);
        EventDelegate.Execute(GUI_BattleB_Properties.Instance.onClickScoutLastLine);
    }

    #region Pressed
    public void OnPressFirstLine() {
        UIEventTrigger.current.transform.localScale = Vector3.one * 0.9f;
    }
    public void OnPressSecondLine() {
        UIEventTrigger.current.transform.localScale = Vector3.one * 0.9f;
    }
    public void OnPressLastLine() {
        UIEventTrigger.current.transform.localScale = Vector3.one * 0.9f;
    }
    #endregion //Pressed

}
