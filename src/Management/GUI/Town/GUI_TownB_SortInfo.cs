/*
 * Builds a drop-down list of sort options, in which setSortText clones a template button into a
 * grid once for each name. The side button opens the panel, and choosing an entry relabels the
 * side button, raises onSelected with its index and closes the panel. The close button and the
 * surrounding mask also close the panel, and the mask first sends a CLOSE action.
 */
using System;
using System.Linq;
using evrovel.unity;
using Share;
using UnityEngine;

/// <summary>
/// ソートの情報を表示するGUI
/// </summary>
public partial class GUI_TownB_SortInfo : GUI_TownB_SideContents
{
    /// <summary>
    /// 「ソート」と表示してあるボタン
    /// </summary>
    [SerializeField]
    private UIButton button;
    /// <summary>
    /// 中身を非表示にするためのボタン
    /// </summary>
    [SerializeField]
    private UIButton closeButton;
    /// <summary>
    /// 中身を表示するUIPanel
    /// </summary>
    [SerializeField]
    private UIPanel _panel;
    /// <summary>
    /// ソート項目ボタンの子要素
    /// </summary>
    [SerializeField]
    private UIGrid elementGrid;
    /// <summary>
    /// 中身の外側（押すと閉じる）
    /// </summary>
    [SerializeField]
    private UIWidget mask;
    /// <summary>
    /// ソート項目ボタンの元
    /// </summary>
    [SerializeField]
    private UIButton _button;
    /// <summary>
    /// ソートの種類
    /// </summary>
    string[] sortNames;

    /// <summary>
    /// ソートボタンが押された際に呼ばれる
    /// </summary>
    Action<int> _onSelected = i => {};
    public event Action<int> onSelected
    {
        add { _onSelected += value; }
        remove { _onSelected -= value; }
    }

    public UIPanel panel
    {
        get { return _panel; }
    }

    public Transform gridTransform
    {
        get { return elementGrid.transform; }
    }


    /// <summary>
    /// このコンポーネントが持つボタンのテキストsetup
    /// </summary>
    /// <param name="texts">ソートの名前</param>
    public void setSortText(string[] texts, int openIndex = 0)
    {
        // The names are copied into a new array, so later changes to the caller's array do not
        // affect the labels.
        sortNames = texts.Select(s => s).ToArray();

        // Old buttons are removed first, so calling this again replaces the list rather than
        // adding to it.
        Utils.DestroyAllChildren(elementGrid);

        for (int i = 0; i < sortNames.Length; i++)
        {
            var name = sortNames[i];
            var go = NGUITools.AddChild(elementGrid.gameObject, this._button.gameObject);
            go.name = "SortButton" + i;
            var lb = go.transform.GetChild(0).GetComponent<UILabel>();
            lb.text = name;
            // Two-character names get extra letter spacing, the same rule that setOpenLabel
            // applies to the side button.
            lb.spacingX = name.Length == 2 ? 15 : 0;

            // Handlers are attached only in play mode, so building the list in the editor just
            // lays out the labels.
            if (Application.isPlaying)
            {   
                // All iterations share the loop variable i, so without this copy every handler
                // would see its final value, sortNames.Length.
                var index = i; //何かすると 上手くいかないので 新しい変数を定義
                UIEventListener.Get(go).onClick += (data) =>
                {    
                    setOpenLabel(index);
                    _onSelected(index);
                    _panel.gameObject.SetActive(false);
                };
            }
        }
        setOpenLabel(openIndex);

        // Worked example: with a cell height of 80 and three names, the anchor is -240 + 40 =
        // -200.
        var w = elementGrid.GetComponent<UIWidget>();
        //縦配置されているボタンの場所とタテ幅を考えて蓋機違法を決める
        //タテ幅 * (-1) * 配置される数 + タテ幅 / 2 = 配置後の蓋期間
        w.bottomAnchor.absolute = (int)(-1 * elementGrid.cellHeight * sortNames.Length) + (int)(elementGrid.cellHeight / 2);
    }

    /// <summary>
    /// このコンポーネントが持つボタンのテキストの設定
    /// </summary>
    public void setOpenLabel(int idx)
    {
        // An out-of-range index, or a list that was never set, leaves the label unchanged.
        if (sortNames == null || sortNames.Length <= idx)
        {
            return;
        }

        var text = sortNames[idx];
        var lb = this.button.GetComponentInChildren<UILabel>();
        lb.text = text;
        lb.spacingX = text.Length == 2 ? 15 : 0;
    }

    void Start()
    {
        var act = ShareAction.Instance;

        //開くボタン
        UIEventListener.Get(this.button.gameObject).onClick += (data) =>
        {
            _panel.gameObject.SetActive(true);
            // The grid is repositioned each time the panel opens, so buttons added while it was
            // hidden are laid out.
            elementGrid.Reposition();
        };

        //閉じるボタン
        UIEventListener.Get(this.closeButton.gameObject).onClick += (data) =>
        {
            _panel.gameObject.SetActive(false);
        };
        //mask機能
        UIEventListener.Get(mask.gameObject).onClick += data =>
        {
            act.GameAction(Share.ACTION.CLOSE, null);
            _panel.gameObject.SetActive(false);
        };
    }

    #region override
	public override void setupLayout(GUI_TownB_ContentsLayout layout)
	{
        var w = base.GetComponent<UIWidget>();
        w.leftAnchor.target = layout.middleTransform;
        w.rightAnchor.target = layout.middleTransform;

        w = elementGrid.GetComponent<UIWidget>();
        w.leftAnchor.target = layout.middleTransform;
        w.rightAnchor.target = layout.middleTransform;
        w.topAnchor.target = layout.middleTransform;
	}
    #endregion
}
