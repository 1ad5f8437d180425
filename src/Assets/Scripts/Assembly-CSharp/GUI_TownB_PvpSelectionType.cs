/*
 * Lets the player choose a PvP ranking type from a grid of buttons, with one button built for each
 * type given to set. set resets the selection to the first type and rebuilds the grid. A tapped
 * button raises selectedEvt with its position, and selectType returns the ranking type at
 * selectIndex.
 */
using System.Linq;
using evrovel.unity;
using UnityEngine;

public partial class GUI_TownB_PvpSelectionType : MonoBehaviour
{
    [SerializeField]
    UIButton _btShowSelectionView;

    [SerializeField]
    GUI_TownB_PvpSelection _pvpSelection;

    [SerializeField]
    UIButton _btHideSelectionView;

    [SerializeField]
    UIGrid _grid;

    [SerializeField]
    UIButton buttonSelectItem;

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
            _selectedLabel.text = _selectType[_selectIndex].rankingTypeName;
        }
    }
    public Share.PvpRankingType selectType { get { return _selectType[selectIndex]; } }

    Share.PvpRankingType[] _selectType;
    /// <summary>
    /// The array needs at least one element because selectIndex = 0 reads _selectType[0] at once.
    /// </summary>
    public void set(Share.PvpRankingType[] value)  
    {
        _selectType = value;
        selectIndex = 0;

        // With only one type the open button's collider is turned off, so the picker cannot be
        // opened.
        _btShowSelectionView.GetComponent<BoxCollider>().enabled = (1 < value.Length);
        setTextSet(value.Select(x => x.rankingTypeName).ToArray());
    }

    void Awake() 
    {
        observeEvt(); 
    }
 
    void observeEvt() 
    {
        //キャンセルボタン
        UIEventListener.Get(_btHideSelectionView.gameObject).onClick += _ =>
        {
            _pvpSelection.hide();
        };

        //選択ボタン
        UIEventListener.Get(_btShowSelectionView.gameObject).onClick += _ =>
        {
            showSelection();
        };
    }

    void showSelection()
    {
        _pvpSelection.show(true);
        _showView.gameObject.SetActive(true);
        _grid.Reposition();
    }

    void setTextSet(string[] array) 
    {
        // Old buttons are destroyed first so repeated calls to set do not stack duplicates.
        Utils.DestroyAllChildren(_grid);
        for (int i = 0; i < array.Length; i++)
        {
            var buttonCell = NGUITools.AddChild(_grid.gameObject, buttonSelectItem.gameObject).GetComponent<UIButton>();
            // Names get the index as a prefix, such as 0, 1 and 2 followed by the template's name,
            // so the clones have distinct names.
            buttonCell.name = i.ToString() + buttonSelectItem.name;
            buttonCell.GetComponent<UISprite>().depth = 5;
            buttonCell.findComponentInChildren<UILabel>().text = array[i];
            // The index is copied per iteration so each button reports its own position.
            var selectIndex = i;
            UIEventListener.Get(buttonCell.gameObject).onClick += _ => selectedEvt(selectIndex);
        }
        _grid.Reposition();
        // The panel's bottom edge is moved down by the grid's full height plus its vertical
        // offset: with a cellHeight of 60, 3 entries and a local y of -20, the value is -(180 +
        // 20) = -200.
        _showView.bottomAnchor.absolute = -(int)(_grid.cellHeight * array.Length + Mathf.Abs(_grid.transform.localPosition.y));
    }
}
