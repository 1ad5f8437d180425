/*
 * Lets the user pick one integer from the consecutive range minVal to maxVal, shown in a ring
 * scroll view. reset builds the value list, sizes the view, scrolls to defaultVal and fills the
 * visible widgets. The view's update event refills labels as the user scrolls. Tapping a widget
 * moves the check mark from the old selection to the new one, stores its index and raises onSelect
 * with the value. Setting clear drops the selection, and the next OnEnable rebuilds the list.
 */
using System;
using System.Linq;
using UnityEngine;
using evrovel.unity;

/// <summary>
/// 日付選択
/// </summary>
public class GUI_TownB_SelectDate : MonoBehaviour
{
    /// <summary> ドラッグ </summary>
    [SerializeField]
    private UIDragScrollView _dragScrollView;
    /// <summary> 月選択肢スクロールビュー </summary>
    [SerializeField]
    private kgRingScrollView _monthsListView;
    /// <summary> 日付用最小値 </summary>
    [SerializeField]
    private int minVal;
    /// <summary> 日付用最大値 </summary>
    [SerializeField]
    private int maxVal;
    /// <summary> デフォルト値 </summary>
    [SerializeField]
    private int defaultVal;
    /// <summary> 日付候補リスト </summary>
    private int[] datasList;
    /// <summary> 暗転 </summary>
    private bool _clear;
    /// <summary> 選択されたインデックス </summary>
    private int selectedIndex;
    /// <summary> 値が変更された時のアクション通知 </summary>
    public event Action<int> onSelect
    {
        add
        {
            this.onSelect_d += value;
        }
        remove
        {
            this.onSelect_d -= value;
        }
    }
    /// <summary> 選択された値 </summary>
    public int selectedValue
    {
        // This is the list index, not the value; selectedDate maps it to the value.
        get { return this.selectedIndex; }
        private set { this.selectedIndex = value; }
    }
    /// <summary> 選択された日付 </summary>
    public int selectedDate
    {
        get
        {
            if (this.datasList == null)
            {
                // Returns -1 before reset has built the list, and while nothing is selected,
                // because the index is then -1.
                return -1;
            }
            if (this.selectedValue < 0 || this.datasList.Length <= this.selectedValue)
            {
                return -1;
            }
            return this.datasList[this.selectedValue];
        }
    }
    /// <summary> 暗転 </summary>
    public bool clear
    {
        get { return this._clear; }
        set
        {
            this._clear = value;
            if (value)
            {
                // An index of -1 matches no item, so no widget shows a check mark until the user
                // taps again.
                this.selectedIndex = -1;
            }
        }
    }
    /// <summary> 値が変更された時のアクション通知 </summary>
    private Action<int> onSelect_d = (a) => { };
    /// <summary> 表表示/非表示設定 </summary>
    /// <param name="value"> 表示するならtrue</param>
    public void show(bool value = true)
    {
        this.gameObject.SetActive(value);
    }
    /// <summary> 非表示 </summary>
    public void hide()
    {
        this.show(false);
    }
    /// <summary>
    /// 有効化処理
    /// </summary>
    void OnEnable()
    {
        // The list is rebuilt only after clear was set, so re-enabling otherwise keeps the scroll
        // position and the selection.
        if (this.clear)
        {
            this.clear = false;
            this.reset();
        }
    }
    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start()
    {
        // The index starts at -1 so the first updateWidgets pass checks nothing.
        this.selectedIndex = -1;
        this.reset();
        this.observeEvt();
    }
    /// <summary>
    /// イベント監視登録
    /// </summary>
    private void observeEvt()
    {
        this._monthsListView.updateWidgetsEvt += this.updateWidgets;
        // item is shared by the press and release handlers, so the release restores the same
        // transform the press shrank.
        Transform item = null;
        UIEventListener listener = UIEventListener.Get(this.gameObject);
        listener.onPress += (_, flag) =>
        {
            if (flag)
            {
                item = this._monthsListView.getComponentOnLastHit<Transform>();
                if (item != null)
                {
                    item.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                }
            }
            else if (item != null)
            {
                item.localScale = Vector3.one;
                item = null;
            }
        };
        // 選択
        listener.onClick += (go) =>
        {
            int idx;
            var widget = this._monthsListView.getWidgetOnLastHit(out idx);
            if (widget == null)
            {
                return;
            }
            // The old widget is only unchecked if it is on screen; off-screen widgets get the
            // right check state from updateWidgets when they scroll into view.
            var lastSelectedObj = this._monthsListView.getWidgetByItemIndex(this.selectedIndex);
            if (lastSelectedObj != null)
            {
                this.doCheck(lastSelectedObj, false);
            }
            this.doCheck(widget, true);
            this.selectedIndex = idx;
            this.onSelect_d(datasList[idx]);
        };
    }
    /// <summary>
    /// リストをリフレッシュする
    /// </summary>
    private void reset()
    {
        if (this.maxVal < 0)
        {
            // A negative maxVal means the current year; it is written back, so later resets keep
            // that year as the upper bound.
            this.maxVal = DateTime.Now.Year;
        }
        // With minVal 1 and maxVal 12 this yields 12 entries, 1 through 12, and the view count
        // becomes 12.
        this.datasList = Enumerable.Range(this.minVal, this.maxVal - this.minVal + 1).Select(ai => ai).ToArray();
        this._monthsListView.count = this.datasList.Length;
        // Only a positive default scrolls the view, and only if the value lies inside the range.
        if (this.defaultVal > 0)
        {
            var idx = Array.IndexOf(this.datasList, this.defaultVal);
            if (idx >= 0)
            {
                this._monthsListView.updatePosition(idx);
            }
        }
        int index;
        UIWidget[] widget;
        this._monthsListView.getAvailableWidget(out index, out widget);
        this.updateWidgets(index, widget);
    }
    /// <summary>
    /// ウィジェットを更新
    /// </summary>
    /// <param name="index"> 更新位置 </param>
    /// <param name="widgets"> ウィジェット格納場所 </param>
    private void updateWidgets(int index, UIWidget[] widgets)
    {
        // index is the item index of the first widget, and widget i shows item index + i.
        if (index < 0 || datasList.Length <= index)
        {
            return;
        }
        var length = widgets.Length;
        for (int i = 0; i < length; i++)
        {
            var widget = widgets[i];
            var label = widget.GetComponent<UILabel>();
            label.text = this.datasList[index + i].ToString();
            this.doCheck(widget, (index + i) == this.selectedValue);
        }
    }
    /// <summary>
    /// チェックチェック
    /// </summary>
    /// <param name="widget"> 対象Widget </param>
    /// <param name="visible"> 表示するならtrue </param>
    private void doCheck(UIWidget widget, bool visible)
    {
        if (widget == null)
        {
            return;
        }
        // The first UISprite under the widget serves as its check mark and is toggled on or off.
        var checkSprite = widget.transform.findComponentInChildren<UISprite>(false);
        checkSprite.gameObject.SetActive(visible);
    }
}
