/*
 * Shows the PvP ranking filter controls: up to three filter rows, each opening one shared ring
 * scroll list for its 1-based category. Filter lists, the selected index and scroll positions all
 * come from the current ranking type passed to set. A tap in the list only raises selectedEvt with
 * the category and row index. The check mark moves only when updateCheckMarkAndAfterHide rereads
 * the selection from the ranking type, then hides the overlay after a short delay.
 */
using UnityEngine;

public partial class GUI_TownB_PvpSelectionFilter : MonoBehaviour
{
    [SerializeField]
    FilterUI[] _filterUI;

    [SerializeField]
    GUI_TownB_PvpSelection _pvpSelection;

    [SerializeField]
    kgRingScrollView _filterScrollView;

    [SerializeField]
    UIWidget _showView;

    #region covenant
    /// <summary>
    /// Receives (category 1 to 3, tapped row index); starts with an empty handler, so raising it
    /// needs no null check.
    /// </summary>
    public event System.Action<int,int> selectedEvt = (a,b) => { };
    #endregion

    #region public property
    public float scrollValue { get { return _filterScrollView._scrollBarSize; } }
    #endregion

    #region setVar
    Share.PvpRankingType _rankType;
    int _selectCategory;
    //---
    Share.PvpFilter[] _filters;
    int _selectterFilterIndex;
    #endregion

    public void set(Share.PvpRankingType rankType)
    {
        _rankType = rankType;

        // The loop is fixed at three categories, so _filterUI needs at least three entries; a
        // category with no filters hides its row.
        for (int index = 0; index < 3; index++)
        {
            var filters = _rankType.GetFilters(index + 1);
            _filterUI[index].show(filters.Length != 0);
        }
    }
    
    /// 現在の名前を表示
    public void updateFilterName() 
    {
        for (int index = 0; index < 3; index++)
        {
            var filter = _rankType.GetFilter(index + 1, _rankType.GetSelectedFilterIndex(index + 1));
            // A missing filter for the selected index shows an empty label instead of failing.
            string label = filter == null ? string.Empty : filter.value;
            _filterUI[index]._filterName.text = label;
        }
    }

    void Awake() 
    {
        observeEvt();
    }

    void observeEvt() 
    {
        //フィルタタッチ
        for (int i = 0; i < _filterUI.Length; i++)
        {
            // Each lambda gets its own copy of the index; capturing the loop variable could leave
            // every button with the last value.
            var index = i;
            UIEventListener.Get(_filterUI[i]._btShowFilterView.gameObject).onClick += _ => showFilterScrollView(index + 1);
        }
        //リストのドロワー
        _filterScrollView.updateWidgetsEvt += (startIndex, Widgets) =>
        {
            for (int i = 0; i < Widgets.Length; i++)
            {
                var index = startIndex + i;
                // startIndex + i stays within _filters because showFilterScrollView sets the list
                // count to _filters.Length.
                var filter = _filters[index];
                var selectedFilterItem = Widgets[i].GetComponent<GUI_TownB_PvpFilterItem>();
                selectedFilterItem.set(_selectterFilterIndex == index, filter.value);
            }
        };

        //タッチ
        _filterScrollView.onClickEvt += (index, widget) =>
        {
            _filterScrollView.notifyUpdate();
            selectedEvt(_selectCategory, index);
        };
    }

    /// <param name="category"> 1 ~ 3 </param>
    public void showFilterScrollView(int category) 
    {
        _selectCategory = category;
        //----
        _filters = _rankType.GetFilters(category);
        // The scroll position is read before the list is rebuilt and applied after the count is
        // set.
        var scroll = _rankType.GetFilterScrollValue(category);
        //----
        _selectterFilterIndex = _rankType.GetSelectedFilterIndex(category);
        //----
        _pvpSelection.show(true);//バリア展開
        _showView.gameObject.SetActive(true);

        _filterScrollView.count = _filters.Length;
        _filterScrollView.updatePosition(scroll);
    }

    /// チェックマークを更新し非表示に
    public void updateCheckMarkAndAfterHide() 
    {
        // User actions stay blocked from here until hide finishes, so no taps land during the 0.1
        // second close delay.
        GUI_UserActionEventSetting.SetUseAction(false);
        _selectterFilterIndex = _rankType.GetSelectedFilterIndex(_selectCategory);
        _filterScrollView.notifyUpdate();

        StartCoroutine(hide());
    }

    System.Collections.IEnumerator hide() 
    {
        yield return new WaitForSeconds(0.1f);

        _pvpSelection.hide();
        GUI_UserActionEventSetting.SetUseAction(true);
    }

    [System.Serializable]
    partial class FilterUI
    {
        public UIButton _btShowFilterView;
        public UILabel _filterName;
        public UIWidget _root;

        public void show(bool isShow = true)
        {
            _root.gameObject.SetActive(isShow);
        }
        public void hide() 
        { 
            show(false); 
        }
    }
}
