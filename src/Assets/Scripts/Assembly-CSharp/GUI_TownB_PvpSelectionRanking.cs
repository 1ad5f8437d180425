/*
 * Provides a picker for PvP ranking filters. It shows the current choice on a label and lists
 * every entry in a ring scroll view inside a shared selection overlay. set must run before
 * selectIndex is assigned or the list is drawn, since both index into the stored array. A tapped
 * row only raises selectedEvt; updating selectIndex and closing the overlay are left to the
 * listener.
 */
using evrovel.unity;
using UnityEngine;

public partial class GUI_TownB_PvpSelectionRanking : MonoBehaviour 
{
    [SerializeField]
    UIButton _btShowSelectionView;

    [SerializeField]
    GUI_TownB_PvpSelection _pvpSelection;

    [SerializeField]
    UIButton _btHideSelectionView;

    [SerializeField]
    kgRingScrollView _scrollView;

    [SerializeField]
    UIWidget _showView;

    [SerializeField]
    UILabel _selectedLabel;

    public event System.Action<int> selectedEvt = _ => { };
    
    int _selectIndex;
    public int selectIndex 
    {
        get { return _selectIndex; }
        set 
        { 
            _selectIndex = value;
            // The index must be within the array given to set, or the lookup throws.
            _selectedLabel.text = _rankings[_selectIndex].value;
        }
    }

    Share.PvpRankingFilter[] _rankings;

    /// <summary>
    /// This is the position given to set and used each time the list opens; scrollValue below
    /// reports the live scroll bar size instead.
    /// </summary>
    float _scrollValue;
    public float scrollValue { get { return _scrollView._scrollBarSize; } }

    /// <param name="filter">Common の Key を取得して作る</param>
    /// <param name="scrollValue">共通のスクロールの値</param>
    public void set(Share.PvpRankingFilter[] filter, float scrollValue) 
    {
        _rankings = filter;
        _scrollView.count = filter.Length;
        _scrollValue = scrollValue;
    }

    void Awake()
    {
        observeEvt();
    }

    void observeEvt()
    {
        //選択ボタン
        UIEventListener.Get(_btShowSelectionView.gameObject).onClick += _ =>
        {
            showSelection();
        };

        //キャンセルボタン
        UIEventListener.Get(_btHideSelectionView.gameObject).onClick += _ =>
        {
            _pvpSelection.hide();
        };

        //リストのドロワー
        _scrollView.updateWidgetsEvt += (startIndex, Widgets) =>
        {
            for (int i = 0; i < Widgets.Length; i++)
            {
                // Rows are drawn by absolute index, startIndex + i, which stays below
                // filter.Length because set made that the count.
                var comp = _rankings[startIndex + i];
                Widgets[i].findComponentInChildren<UILabel>().text = comp.value;
            }
        };
        //リストのタッチ
        _scrollView.onClickEvt += (index,widget) =>
        {
            selectedEvt(index);
        };
    }

    void showSelection() 
    {
        _pvpSelection.show(true);
        _showView.gameObject.SetActive(true);
        _scrollView.updatePosition(_scrollValue);
    }
    
}
