/*
 * Implements an endless grid scroll on NGUI's UIPanel and UIScrollView by reusing a few copies of
 * one template widget instead of one per item. Setting count gives an invisible sizeWidget the
 * full content extent, so the scroll view scrolls the whole list. It also creates or destroys
 * copies so that they cover the panel plus a few spare lines. Each Update turns the scroll bar
 * value into a first visible line and moves the copies that scrolled out to the other end of
 * _widgets, placing them with getPos. updateWidgetsEvt tells callers which item index the moved
 * widgets now show, so they can fill in content. Touches on a BoxCollider are mapped back to an
 * item index by arithmetic on tile sizes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 環状のScrollView。
/// 無限に続くスクロールを実現するためにUIカリングを行う。
/// ボトム位置（一番左、一番上）を起点に要素を展開する仕様。
/// </summary>
public partial class kgRingScrollView : MonoBehaviour
{
    /// <summary>
    /// スクロール移動方向。
    /// </summary>
    public enum Movement
    {
        /// <summary>
        /// 横スクロール
        /// </summary>
        Horizonal = 0,
        /// <summary>
        /// 縦スクロール
        /// </summary>
        Vertical,
    }

    /// <summary>
    /// Receives the item index of the first widget in the array and the widgets whose content must
    /// be redrawn. It starts with an empty handler, so it is raised without a null check.
    /// </summary>
    public event Action<int, UIWidget[]> updateWidgetsEvt = (_pos, _widgets) =>
    { };             // ウィジェットの更新が必要だった場合に通知されるコールバック
    /// <summary>
    /// The bool is true on press and false on release; the index is the item index of the pressed
    /// widget.
    /// </summary>
    public event Action<bool, int, UIWidget> onPressEvt = (_f, _idx, _widget) =>
    { };             // ウィジェットが押下された時に通知されるコールバック
    public event Action<int, UIWidget> onLongPressEvt = (_pos, _widget) =>
    { };             // ウィジェットが長押しされた時に通知されるコールバック
    public event Action<int, UIWidget> onClickEvt =
        (_idx, _widget) => { };             // ウィジェットがクリックされた時に通知されるコールバック

    /// <summary>
    /// Update compares this with _preMovement, so changing it at runtime makes Update rebuild the
    /// layout.
    /// </summary>
    [SerializeField]
    Movement _movement = Movement.Horizonal;     // スクロール方向

    /// <summary>
    /// In Horizontal mode this is how many items stack down each column: getPos uses index %
    /// _maxPerLineOnX as the row and index / _maxPerLineOnX as the column.
    /// </summary>
    [SerializeField]
    int _maxPerLineOnX = 4;         // x方向の最大表示数

    /// <summary>
    /// In Vertical mode this is how many items sit across each row; getPos uses index %
    /// _maxPerLineOnY as the column.
    /// </summary>
    [SerializeField]
    int _maxPerLineOnY = 2;         // y方向の最大表示数

    /// <summary>
    /// Unscaled size in container space; Awake replaces a zero value with the template widget's
    /// width and height.
    /// </summary>
    [SerializeField]
    Vector2 _tileSize;     // 1要素のサイズ

    /// <summary>
    /// Parent of every copy; its localScale scales tileSize, and Start removes its own UIWidget
    /// component.
    /// </summary>
    [SerializeField]
    GameObject _wigetsContainer;   // スクロールさせるオブジェクト（基本スクロールViewの子供に指定する）

    /// <summary>
    /// If left empty, observeEvt uses the parent's BoxCollider; Update resizes it to the panel
    /// every frame.
    /// </summary>
    [SerializeField]
    BoxCollider _touchRect;      // タッチ領域

    /// <summary>
    /// Applied to the pressed widget; onRelease restores the template's scale, not the widget's
    /// previous one.
    /// </summary>
    [SerializeField]
    Vector3 _onPressScale = new Vector3(0.9f, 0.9f, 0.9f);    // ヒット時に拡大させる倍率

    /// <summary>
    /// At zero or below, observeEvt registers no long-press handler.
    /// </summary>
    [SerializeField]
    float _longTapTime;         // 長押しと判断するまでの時間

    [SerializeField]
    bool _isTouch = true;    // タッチ入力を受け付けるか

    /// <summary>
    /// Added to sizeWidget's size; getPos and getWidgetOnHit shift items by the axis across the
    /// scroll, and the scroll math subtracts the axis along it.
    /// </summary>
    [SerializeField]
    Vector2 _viewportBlankSize;    // 表示領域の余白

    /// <summary>
    /// Cloned with NGUITools.AddChild under _wigetsContainer for every copy.
    /// </summary>
    [SerializeField]
    UIWidget _widget;       // 複製元のウィジェット

    /// <summary>
    /// Order in this list follows layout order: refresh gives slot i item _showFirstIdx + i, and
    /// the update methods rotate entries between the two ends as lines scroll past.
    /// </summary>
    List<UIWidget> _widgets = new List<UIWidget>();     // 生成したウィジェット

    UIWidget _sizeWidget;   // スクロールの基準になるサイズのウィジェット

    UIWidget _wigetPresedOnLasthit;     // 押下中のウィジェット

    /// <summary>
    /// Number of items in the virtual list, which is usually larger than the number of widgets in
    /// _widgets.
    /// </summary>
    int _count;         // 表示するウィジェットの数

    /// <summary>
    /// Only used as a name suffix and never reset, so copies made after others were destroyed still
    /// get new names.
    /// </summary>
    int _idx = 1;       // 生成したウィジェットの通し番号

    /// <summary>
    /// スクロール方向。
    /// </summary>
    public Movement movement { get { return this._movement; } }
    /// <summary>
    /// x方向の最大表示数。
    /// </summary>
    public int maxPerLineOnX { get { return this._maxPerLineOnX; } }
    /// <summary>
    /// y方向の最大表示数。
    /// </summary>
    public int maxPerLineOnY { get { return this._maxPerLineOnY; } }
    /// <summary>
    /// 拡大率を考慮した1要素のサイズ。
    /// </summary>
    public Vector2 tileSize
    {
        // Scaled size used for scroll distances. Example: _tileSize (100, 50) with container scale
        // 0.5 gives (50, 25). getPos works in unscaled container space and uses _tileSize instead.
        get
        {
            var scale = this.wigetsContainer.transform.localScale;
            return new Vector2(this._tileSize.x * scale.x, this._tileSize.y * scale.y);
        }
    }
    /// <summary>
    /// 表示領域の余白。
    /// </summary>
    public Vector2 viewportBlankSize
    {
        get { return this._viewportBlankSize; }
        // Only stores the value; set count again so that sizeWidget and positions take the new
        // margin.
        set { this._viewportBlankSize = value; }
    }

    public int count
    {
        get { return this._count; }
        // Rebuilds the layout from scratch, so assigning the current value again (as wigetsScale
        // and Update do) is how a re-layout is forced.
        set
        {
            this._count = value;

            // Only negative per-line counts are raised to 1 before they are used as divisors
            // below.
            if (0 > this._maxPerLineOnX)
            {
                this._maxPerLineOnX = 1;
            }

            if (0 > this._maxPerLineOnY)
            {
                this._maxPerLineOnY = 1;
            }

            // 表示最大数を調整する(ここで調整しない処理だと、ビルド結果で表示バグになる、、。)
            if (Movement.Horizonal == this._movement)
            {
                // Example: count 10, _maxPerLineOnX 4, tileSize (100, 50) gives width 100 *
                // ceil(2.5) = 300 and height 50 * 4 = 200. A count of 3 gives a height of 150
                // instead, because fewer than one full column exists.
                this.sizeWidget.width = (int)(this.tileSize.x * Mathf.Ceil((float)this.count / (float)this._maxPerLineOnX));
                this.sizeWidget.height = (int)(((this.count < this._maxPerLineOnX) ? this.tileSize.y * this.count : this.tileSize.y * this._maxPerLineOnX));
            } else
            {
                // Mirror of the horizontal case: the width is capped at one full row of
                // _maxPerLineOnY tiles, and the height counts the rows, rounded up.
                this.sizeWidget.width = (int)(((this.count < this._maxPerLineOnY) ? this.tileSize.x * this.count : this.tileSize.x * this._maxPerLineOnY));
                this.sizeWidget.height = (int)(this.tileSize.y * Mathf.Ceil((float)this.count / (float)this._maxPerLineOnY));
            }

            // 余白が存在した場合の調整
            this.sizeWidget.width += (int)_viewportBlankSize.x;
            this.sizeWidget.height += (int)_viewportBlankSize.y;
            // sizeWidget is moved back by the margin along the scroll axis (left for horizontal,
            // up for vertical), so the extra size lies before the first line.
            var sizeWidgetPos = this._wigetsContainer.transform.localPosition;
            if (Movement.Horizonal == this._movement)
            {
                sizeWidgetPos.x -= this._viewportBlankSize.x;
            } else
            {
                sizeWidgetPos.y += this._viewportBlankSize.y;
            }
            this.sizeWidget.transform.localPosition = sizeWidgetPos;

            // ウィジェットをリセットする
            int diff = this._count;

            // 表示領域に収まる数だけ生成する
            if (Movement.Horizonal == this._movement && this._panel.width < this.sizeWidget.width)
            {
                // Example: panel width 450, tile width 100: 4.5 + 2 = 6.5 <= count, so diff =
                // (ceil(4.5) + 2) * 4 = 28 widgets. These are the visible columns plus two spare
                // ones. Vertical mode keeps three spare rows.
                if (this._panel.width / (int)this.tileSize.x + 2f <= this._count)
                {
                    diff = ((int)Mathf.Ceil(this._panel.width / this.tileSize.x) + 2) * this._maxPerLineOnX;
                }
            } else if (Movement.Vertical == this._movement && this._panel.height < this.sizeWidget.height)
            {
                if (this._panel.height / (int)this.tileSize.y + 3f <= this._count)
                {
                    diff = ((int)Mathf.Ceil(this._panel.height / this.tileSize.y) + 3) * this._maxPerLineOnY;
                }
            }

            // 必要なウィジェットが存在しない場合
            if (this._widgets.Count < diff)
            {
                // 総数で割った結果が実際に生成する数になる
                for (var i = this._widgets.Count; i < diff; i++)
                {
                    var chip = NGUITools.AddChild(this._wigetsContainer, this._widget.gameObject);
                    chip.name = this._widget.name + _idx;
                    chip.transform.localPosition = this.getPos(i);
                    var wiget = chip.GetComponent<UIWidget>();
                    this._widgets.Add(wiget);

                    // Copies beyond the item count exist only to fill the ring and stay hidden
                    // until scrolling or refresh gives them a valid item.
                    if (this.count <= i)
                    {
                        // 非表示にする
                        chip.SetActive(false);
                    }

                    _idx++;
                }
            } else if (diff <= this._widgets.Count)
            {
                for (var i = this._widgets.Count - 1; i >= diff; i--)
                {
                    GameObject.Destroy(this._widgets[i].gameObject);
                    this._widgets.RemoveAt(i);
                }
            }

            // 位置調整
            if (Movement.Horizonal == this._movement)
            {
                // The scroll is reset and the widgets refreshed only when all content fits in the
                // panel. Otherwise the current scroll value and widget positions are kept as they
                // are.
                if (this.sizeWidget.width < this._panel.width)
                {
                    // The float literal matters: updatePosition(0) would pick the int overload,
                    // which does nothing when the content fits.
                    this.updatePosition(0f);
                }
            } else
            {
                if (this.sizeWidget.height < this._panel.height)
                {
                    this.updatePosition(0f);
                }
            }
        }
    }

    /// <summary>
    /// スクロールの位置を管理している。
    /// </summary>
    public float _scrollBarSize
    {
        //_scrollBar.valueを直接扱うのは謎の挙動をする可能性がある為、
        //必ずこの変数を指定して値を設定する。
        get
        {
            if (this._scrollView == null)
            {
                return 0;
            }
            //_scrollView.verticalScrollBar.valueを直接指し示すと
            //NGUIデフォルトで存在する_scrollBarの_scrollView.SetDragAmount
            //が呼び出される為、予期せぬ挙動が発生する可能性がある。
            UIProgressBar bar = (this._movement == Movement.Horizonal) ? this._scrollView.horizontalScrollBar : this._scrollView.verticalScrollBar;
            // A missing bar reads as 0, which puts the view at its start.
            float retval = (bar != null) ? bar.value : 0f;
            return retval;
        }
        // No null check: this relies on Awake having made sure a bar exists for the direction set
        // at that time.
        private set
        {
            if (this._movement == Movement.Horizonal)
            {
                this._scrollView.horizontalScrollBar.value = value;
            } else
            {
                this._scrollView.verticalScrollBar.value = value;
            }
        }
    }
    /// <summary>
    /// ウィジェット本体。
    /// </summary>
    public GameObject wigetsContainer { get { return this._wigetsContainer; } }
    /// <summary>
    /// タッチ判定用オブジェクト。
    /// </summary>
    public BoxCollider touchRect { get { return this._touchRect; } }
    /// <summary>
    /// ウィジェットの拡大率。
    /// </summary>
    public Vector3 wigetsScale
    {
        get { return this._wigetsContainer.transform.localScale; }
        set
        {
            // The scale changes tileSize, so the count setter may need a different number of
            // copies. Callers are notified only when that number actually changed.
            int preNumOfWigets = this._widgets.Count;
            this._wigetsContainer.transform.localScale = value;

            // 表示数が変わった場合は再計算
            this.count = this.count;

            if (preNumOfWigets != this._widgets.Count)
            {
                this.notifyUpdate();
            }
        }
    }

    Transform _tmp_t;                   // transformキャッシュ
    Transform _t
    {
        get
        {
            if (_tmp_t == null)
                _tmp_t = this.transform;

            return _tmp_t;
        }
    }
    UIPanel _tmp_panel;                  // panelキャッシュ
    UIPanel _panel
    {
        get
        {
            if (_tmp_panel == null)
                _tmp_panel = GetComponent<UIPanel>();

            return _tmp_panel;
        }
    }
    UIScrollView _tmp_scrollView;           //_scrollViewのラッパー
    UIScrollView _scrollView                  // scrollViewの抽象化
    {
        get
        {
            if (_tmp_scrollView == null)
                _tmp_scrollView = GetComponent<UIScrollView>();

            return _tmp_scrollView;
        }
    }

    GameObject _scrollBar_H;        // 横スクロールバー
    GameObject _scrollBar_V;        // 縦スクロールバー
    /// <summary>
    /// First visible column that updateViewHorizontal last handled; refresh also sets it. Each
    /// Update compares against it to find how many lines scrolled past.
    /// </summary>
    int _overrideShowFirstIdx;      // 横スクロール時の表示開始行
    int _overrideShowFirstIdxV;     // 縦スクロール時の表示開始行
    /// <summary>
    /// Set only in Awake; Update rebuilds the layout whenever _movement differs from it.
    /// </summary>
    Movement _preMovement;          // 初期化時のスクロール方向

    /// <summary>
    /// スクロールの基準になるサイズを合わせるウィジェットの中継プロパティを作成。
    /// </summary>
    public UIWidget sizeWidget
    {
        // Created on first use as a TopLeft-pivot child of this object, on the panel's layer. Its
        // rectangle gives the scroll view the full content extent while only a few real copies
        // exist.
        get
        {
            if (this._sizeWidget == null)
            {
                var obj = new GameObject("sizeWidget");
                obj.layer = this._panel.gameObject.layer;
                this._sizeWidget = obj.AddComponent<UIWidget>();
                this._sizeWidget.pivot = UIWidget.Pivot.TopLeft;
                var t = obj.transform;
                t.parent = this._t;
                t.localScale = Vector3.one;
                t.localPosition = Vector3.zero;
                t.localPosition = this._wigetsContainer.transform.localPosition;
            }

            return this._sizeWidget;
        }
    }

    /// <summary>
    /// touch イベントを受け取るかどうか。true(：受け取る)、false(：受け取らない)
    /// </summary>
    public bool isTouch
    {
        get { return _isTouch; }
        set { _isTouch = value; }
    }

    /// <summary>
    /// 拡大率を考慮しない1要素のサイズ。
    /// </summary>
    public Vector2 itemSize
    {
        get { return this._tileSize; }
        set { this._tileSize = value; }
    }

    /// <summary>
    /// スクロール方向と直交する1行の表示数を2にするか。false なら3。
    /// </summary>
    public bool isTwoColumn
    {
        // Checks the per-line count for the current direction. The setter writes 2 or 3 without
        // re-layout, so count must be set afterwards.
        get { return 2 == ((Movement.Horizonal == this._movement) ? this._maxPerLineOnX : this._maxPerLineOnY); }
        set
        {
            if (Movement.Horizonal == this._movement)
            {
                this._maxPerLineOnX = value ? 2 : 3;
            } else
            {
                this._maxPerLineOnY = value ? 2 : 3;
            }
        }
    }

    int _showFirstIdx
    {
        // Converts the scroll value into the item index of the widget in slot 0, one line before
        // the first visible one. Example: sizeWidget width 1000, panel 400, scroll 0.5, tile 100,
        // no margin: 600 * 0.5 - 100 = 200, so floor(2) * 4 = item 8.
        get
        {
            if (this._movement == Movement.Horizonal)
            {
                // 表示開始ポジション調整
                float itemPos = this._viewportBlankSize.x * this.wigetsScale.x;
                float scrollBarPos = (this.sizeWidget.width - this._panel.width) * this._scrollBarSize - this.tileSize.x - itemPos;

                if (0 > scrollBarPos)
                {
                    scrollBarPos = 0;
                }

                return (int)Mathf.Floor(scrollBarPos / this.tileSize.x) * this._maxPerLineOnX;
            } else
            {
                // 表示開始ポジション調整
                float itemPos = this._viewportBlankSize.y * this.wigetsScale.y;
                float scrollBarPos = (this.sizeWidget.height - this._panel.height) * this._scrollBarSize - this.tileSize.y - itemPos;

                if (0 > scrollBarPos)
                {
                    scrollBarPos = 0;
                }

                return (int)Mathf.Floor(scrollBarPos / this.tileSize.y) * this._maxPerLineOnY;
            }
        }
    }

    /// <summary>
    /// スクロールバーの値を指定して位置を更新する。
    /// </summary>
    public void updatePosition(float _scrollBarSize)
    {
        _wigetsContainer.SetActive(false);   // 処理の無駄を省くために一時的に非表示にする
        // "this." selects the private property setter, which writes the scroll bar; the bare name
        // is the parameter.
        this._scrollBarSize = _scrollBarSize;

        this._scrollView.UpdatePosition(); // 位置を更新しないと：scrollViewはVector3.zeroに戻ってしまう。
        _wigetsContainer.SetActive(true);

        // Re-lays every widget from _showFirstIdx and raises updateWidgetsEvt with the active
        // ones.
        this.refresh();

        // pressフラグがONのままのwigetが存在すると想定している挙動になってくれないため
        if (_touchRect != null)
            _touchRect.gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// スクロールの支点を、指定したインデックスのwigetまで移動させる。
    /// </summary>
    /// <param name="numOfWigets">インデックス</param>
    public void updatePosition(int numOfWigets)
    {
        if (this._movement == Movement.Horizonal)
        {
            // 移動数から移動座標を計算する
            var pos = this.sizeWidget.width - this._panel.width;
            if (pos > 0)
            {
                var scrollBarSize = ((this.tileSize.x * (numOfWigets / this._maxPerLineOnX))) / pos;
                this.updatePosition(scrollBarSize);
            }
        } else
        {
            var pos = this.sizeWidget.height - this._panel.height;
            if (pos > 0)
            {
                var scrollBarSize = ((this.tileSize.y * (numOfWigets / this._maxPerLineOnY))) / pos;
                this.updatePosition(scrollBarSize);
            }
        }
    }

    /// <summary>
    /// ウィジェットの再計算を行う。
    /// </summary>
    public void refresh()
    {
        // 初期化開始位置
        var firstIdx = this._showFirstIdx;

        // 総領域数分ループ
        for (var i = 0; i < this._widgets.Count; i++)
        {
            var wiget = this._widgets[i];
            var idx = firstIdx + i;
            // 描画対象かどうか
            wiget.gameObject.SetActive(idx < this.count);
            wiget.transform.localPosition = this.getPos(idx);
        }

        // 初期化完了
        if (Movement.Horizonal == this._movement)
        {
            // ボトム座標を取り出す
            var blankWidth = this._viewportBlankSize.x * this._wigetsContainer.transform.localScale.x;
            // Records the first visible line for the current scroll value, so Update measures
            // later scrolling from this point instead of rotating widgets again.
            var chank = (this.sizeWidget.width - this._panel.width) * this._scrollBarSize - blankWidth;
            if (chank < 0)
            {
                chank = 0;
            }
            this._overrideShowFirstIdx = (int)Mathf.Floor(chank / this.tileSize.x);
        } else
        {
            // ボトム座標を取り出す
            var blankWidth = this._viewportBlankSize.y * this._wigetsContainer.transform.localScale.y;
            var chank = (this.sizeWidget.height - this._panel.height) * this._scrollBarSize - blankWidth;
            if (chank < 0)
            {
                chank = 0;
            }
            this._overrideShowFirstIdxV = (int)Mathf.Floor(chank / this.tileSize.y);
        }

        // 可視領域のウィジェット
        UIWidget[] retArray;
        int retFirstInde;
        this.getAvailableWidget(out retFirstInde, out retArray);
        // Only active widgets are reported. Hidden ones are past count and sit at the end of the
        // list, so array entry k shows item retFirstInde + k.
        this.updateWidgetsEvt(retFirstInde, retArray);
    }

    /// <summary>
    /// 全ウィジェットの配列を取得。
    /// </summary>
    /// <returns></returns>
    public UIWidget[] getWigets()
    {
        // Returns a new array in the current list order.
        return this._widgets.ToArray();
    }

    /// <summary>
    /// 現在、可視領域に存在しているウィジェットのみ取得。
    /// </summary>
    /// <returns></returns>
    public void getAvailableWidget(out int _firstIndex, out UIWidget[] _widgets)
    {
        _firstIndex = this._showFirstIdx;
        // Filters on activeSelf; the first index comes from the scroll value, not from the widgets
        // themselves.
        _widgets = this._widgets.Where((a) => a.gameObject.activeSelf).ToArray();
    }

    /// <summary>
    /// 現在、可視領域に存在しているウィジェットのみ取得。
    /// ウィジェットから気になるコンポーネントを取得する
    /// </summary>
    /// <returns></returns>
    public void getAvailableWidget<T>(out int _firstIndex, out T[] _widgets) where T : Component
    {
        _firstIndex = this._showFirstIdx;
        // Same filter as the non-generic overload; a widget without a T component yields a null
        // entry.
        _widgets = this._widgets.Where(x => x.gameObject.activeSelf).Select(
            x => x.GetComponent<T>()).ToArray();
    }

    /// <summary>
    /// 指定されたインデックスのウィジェットを取得する。
    /// </summary>
    /// <param name="_idx"></param>
    /// <returns></returns>
    public UIWidget getWidgetByItemIndex(int _idx)
    {
        // Maps an item index to a list slot by its offset from slot 0's item; null is returned
        // when the item is outside the range the copies currently cover.
        var pos = _idx - this._showFirstIdx;

        // 範囲外であった場合
        if (0 > pos || pos >= this._widgets.Count)
        {
            return null;
        }

        return this._widgets[pos];
    }

    /// <summary>
    /// 指定されたインデックスのウィジェットから指定されたコンポーネントを取得する。
    /// </summary>
    /// <returns></returns>
    public T getComponentByItemIndex<T>(int _idx) where T : Component
    {
        var ret = this.getWidgetByItemIndex(_idx);

        // An item outside the covered range gives null instead of calling GetComponent.
        if (ret == null)
        {
            return null;
        }

        return ret.GetComponent<T>();
    }

    /// <summary>
    /// 最後にタッチされたwidgetを返す。
    /// </summary>
    /// <returns></returns>
    public UIWidget getWidgetOnLastHit()
    {
        int index;
        return this.getWidgetOnLastHit(out index);
    }

    /// <summary>
    /// 最後にタッチされたwidgetを返す。
    /// </summary>
    /// <returns></returns>
    public UIWidget getWidgetOnLastHit(out int _index)
    {
        _index = -1;

        // ヒット座標取得
        Vector3 hitPoint = this.wigetsContainer.transform.InverseTransformPoint(UICamera.lastHit.point);
        // Y is negated because items are laid out downwards with negative local y, while
        // getWidgetOnHit counts rows as positive.
        Vector2 hitPoint2 = new Vector2(hitPoint.x, -hitPoint.y);

        return this.getWidgetOnHit(hitPoint2, out _index);
    }

    /// <summary>
    /// 指定された座標にヒットしているwidgetを返す。
    /// </summary>
    public UIWidget getWidgetOnHit(Vector2 _point, out int _index)
    {
        // The point is in unscaled container space, so the tiles are measured with _tileSize. The
        // margin is removed on the same axis that getPos adds it to.
        _index = -1;
        if (this._movement == Movement.Horizonal)
        {
            _point.y -= this._viewportBlankSize.y;
        } else
        {
            _point.x -= this._viewportBlankSize.x;
        }

        int _x = (int)(_point.x / this._tileSize.x);
        int _y = (int)(_point.y / this._tileSize.y);

        int idx = 0;

        if (this._movement == Movement.Horizonal)
        {
            // Example: horizontal, 4 per column, tile (100, 50), point (250, 120) gives _x 2 and
            // _y 2, so idx = 2 * 4 + 2 = 10. getPos(10) gives (250, -125), the same tile.
            if (0 > _y || _y >= this._maxPerLineOnX)
                return null;

            idx = _x * this._maxPerLineOnX + _y;

            if (this.count <= idx)
                return null;
        } else
        {
            // Example: vertical, 3 per row, tile (100, 50), point (150, 60) gives _x 1 and _y 1,
            // so idx = 1 + 1 * 3 = 4.
            if (0 > _x || _x >= this._maxPerLineOnY)
                return null;

            idx = _x + _y * this._maxPerLineOnY;

            if (this.count <= idx)
                return null;
        }

        // The index is still reported when the item exists but has no widget in the covered range,
        // while the returned widget is null.
        _index = idx;
        return this.getWidgetByItemIndex(idx);
    }

    /// <summary>
    /// 最後にタッチされたwidgetに存在しているT型のComponentを返す。
    /// </summary>
    /// <returns></returns>
    public T getComponentOnLastHit<T>() where T : Component
    {
        // Uses the position of the latest UICamera hit, not a stored pressed widget.
        var wiget = this.getWidgetOnLastHit();
        if (wiget == null)
            return null;

        return wiget.GetComponent<T>();
    }

    /// <summary>
    /// 最後にタッチされたwidgetに存在しているT型のComponentを返す。
    /// </summary>
    /// <returns></returns>
    public T getComponentOnLastHit<T>(out int _idx) where T : Component
    {
        // _idx may be set even when null is returned, because it comes from the hit item rather
        // than the widget.
        var wiget = this.getWidgetOnLastHit(out _idx);

        if (wiget == null)
            return null;

        return wiget.GetComponent<T>();
    }

    /// <summary>
    /// 即時にupdateWidgetsEvtを呼び出す
    /// </summary>
    public void notifyUpdate()
    {
        // Update runs first, so any pending rotation is applied before all active widgets are
        // reported with the current first index.
        Update();
        int retFirstInde;
        UIWidget[] retArray;
        getAvailableWidget(out retFirstInde, out retArray);
        this.updateWidgetsEvt(retFirstInde, retArray);
    }

    public void init()
    {

    }

    /// <summary>
    /// Existing bar objects are recorded before any are added, so bars added here are never shown
    /// or hidden by the update methods.
    /// </summary>
    void Awake()
    {
        // スクロールバーが存在しないと動作しないため、ダミーオブジェクトを生成する場合もある
        if (this._scrollView.horizontalScrollBar != null)
        {
            this._scrollBar_H = this._scrollView.horizontalScrollBar.gameObject;
        }
        if (this._scrollView.verticalScrollBar != null)
        {
            this._scrollBar_V = this._scrollView.verticalScrollBar.gameObject;
        }
        if (Movement.Horizonal == this._movement && this._scrollView.horizontalScrollBar == null)
        {
            // When the bar is missing, a UIScrollBar component is added on this GameObject, so
            // _scrollBarSize has a value to read and write.
            this._scrollView.horizontalScrollBar = base.gameObject.AddComponent<UIScrollBar>();
            this._scrollView.horizontalScrollBar.value = 0;
        }
        if (Movement.Vertical == this._movement && this._scrollView.verticalScrollBar == null)
        {
            this._scrollView.verticalScrollBar = base.gameObject.AddComponent<UIScrollBar>();
            this._scrollView.verticalScrollBar.value = 0;
        }

        //大きさが設定されていなかったら計算で設定
        if (this._widget != null && this._tileSize == Vector2.zero)
            this._tileSize = new Vector2(this._widget.width, this._widget.height);

        // Taken after the serialized direction is known; later changes to _movement are detected
        // against it in Update.
        this._preMovement = this._movement;

        // スクロール移動の設定
        if (Movement.Horizonal == this._movement)
        {
            this._scrollView.movement = UIScrollView.Movement.Horizontal;
        } else
        {
            this._scrollView.movement = UIScrollView.Movement.Vertical;
        }

        //イベント取得開始
        observeEvt();
    }

    /// <summary>
    /// Waits one frame, then removes the container's own UIWidget through
    /// evrovel.unity.Utils.Destroy.
    /// </summary>
    System.Collections.IEnumerator Start()
    {
        yield return null;

        // wigetの非表示化
        evrovel.unity.Utils.Destroy(this._wigetsContainer.GetComponent<UIWidget>(), false);
    }

    void OnEnable()
    {
        //OnEnableするとonPressを呼ぶ
        if (this._touchRect != null)
            this._touchRect.gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
    }

    void Update()
    {
        // Keeps the touch area the same size as the panel, even when the panel changes size.
        if (this._touchRect != null)
            this._touchRect.size = new Vector3(this._panel.width, this._panel.height, 1);

        if (this._preMovement != this._movement)
        {
            //スクロール移動方向が違う場合は再計算
            this.count = this._count;

            if (Movement.Horizonal == this._movement)
            {
                this._scrollView.movement = UIScrollView.Movement.Horizontal;
            } else
            {
                this._scrollView.movement = UIScrollView.Movement.Vertical;
            }
        }

        if (Movement.Horizonal == this._movement)
        {
            this.updateViewHorizontal();
        } else
        {
            this.updateViewVertical();
        }
    }

    void OnDisable()
    {
        // Restores the pressed widget's scale so it does not stay shrunk while disabled.
        this.onRelease();
    }

    /// <summary>
    /// 横スクロールの更新
    /// </summary>
    void updateViewHorizontal()
    {
        // 上余白
        float blankWidth = this._viewportBlankSize.x * this._wigetsContainer.transform.localScale.x;
        // ボトム座標を取り出す
        float chank = (this.sizeWidget.width - this._panel.width) * this._scrollBarSize - blankWidth;
        // chank is the scrolled distance in scaled units, less the leading margin, clamped at 0.
        if (chank < 0)
        {
            chank = 0;
        }

        // 移動量
        int showFirstIndex = 0;

        // 初期化しないときの終端コマンド値
        int lastFirstIndex;
        if (count == 0)
        {
            lastFirstIndex = 0;
        } else
        {
            // Both operands are int, so this is integer division and Ceil does not change it.
            // Count 10 with 4 per column gives column 2, the last one.
            lastFirstIndex = (int)(Mathf.Ceil((count - 1) / _maxPerLineOnX));
        }

        // 移動するオブジェクトが必要であるか
        var isExist = ((lastFirstIndex + 1) * this.tileSize.x) + this._viewportBlankSize.x >= this._panel.width;
        this._scrollView.enabled = isExist;

        //スクロールバーの表示非表示変える
        if (this._scrollBar_H != null)
        {
            this._scrollBar_H.SetActive(isExist);
        }

        if (0 < this.tileSize.x)
        {
            // bottom位置を計算
            showFirstIndex = (int)Mathf.Floor(chank / this.tileSize.x);
            // ボトム座標をPanelX分右に移動させて、それより左に存在している要素数を取り出す
            var panelChank = (int)Mathf.Floor((chank + this._panel.width - 1) / this.tileSize.x);

            if (panelChank > lastFirstIndex)
            {
                var imgBlockNum = (int)Mathf.Ceil(_panel.width / this.tileSize.x);

                if (imgBlockNum > lastFirstIndex)
                {
                    showFirstIndex = 0;
                } else
                {
                    // Example: last column 9, panel 400, tile 100 gives 4 columns that fit, so the
                    // start is 9 - 4 + 1 = 6.
                    showFirstIndex = lastFirstIndex - imgBlockNum + 1;
                }
            }
        }

        // スクロール移動判定
        if (this._overrideShowFirstIdx != showFirstIndex)
        {
            if (this._overrideShowFirstIdx < showFirstIndex && showFirstIndex > 1)
            {
                // 常に先頭の行の情報が渡されるように 
                var tmpIndexArray = new List<UIWidget>();

                // 表示インデックス再設定
                for (var idx = this._overrideShowFirstIdx; idx < showFirstIndex; idx++)
                {
                    // index0は表示しない
                    if (idx == 0)
                    {
                        continue;
                    }

                    // Slot 0 holds line idx - 1 when line idx becomes the first visible one. That
                    // is why the line that scrolled out is idx - 1.
                    var wIdx = (idx - 1) * this._maxPerLineOnX;

                    // 対象行に存在しているWidgetを再配置する
                    for (var iY = 0; iY < this._maxPerLineOnX; iY++)
                    {
                        // A moved widget jumps exactly one ring length ahead. Example: 28 widgets,
                        // 4 per column, idx 2: items 4 to 7 become items 32 to 35.
                        var _i = wIdx + this._widgets.Count + iY;
                        var wiget = this._widgets[0];
                        // リストの最後に追加
                        this._widgets.Add(wiget);
                        this._widgets.RemoveAt(0);
                        // 位置の書き換え
                        wiget.transform.localPosition = getPos(_i);
                        // 描画対象かどうかチェックする
                        if (_i >= this._count)
                        {
                            // 非表示にする
                            wiget.gameObject.SetActive(false);
                        } else
                        {
                            wiget.gameObject.SetActive(true);
                            // 結果リストに追加
                            tmpIndexArray.Add(wiget);
                        }
                    }
                }

                // 表示中のウィジェットを取得する。
                // ※初期化に取得したウィジェットは描画情報が空であるため、再計算した上で描画を行う必要がある。
                if (tmpIndexArray.Count > 0)
                {
                    // Item index of the first widget moved here. Example: previous start 2 gives 1
                    // * 4 + 28 = 32, matching the example above.
                    this.updateWidgetsEvt(Mathf.Max(0, this._overrideShowFirstIdx - 1) * this._maxPerLineOnX + this._widgets.Count, tmpIndexArray.ToArray());
                }
            }
                // 逆スクロール
            else if (showFirstIndex < this._overrideShowFirstIdx)
            {
                // 常に先頭の行の情報が渡されるように 
                var tmpIndexArray = new List<UIWidget>();

                // スクロールバー、タッチ座標など誤差を少なく算出
                for (var idx = this._overrideShowFirstIdx - 1; idx >= showFirstIndex; idx--)
                {
                    // index 0は表示しない
                    if (idx == 0)
                    {
                        break;
                    }

                    var wIdx = (idx - 1) * this._maxPerLineOnX;

                    // 対象行に存在しているWidgetを再配置する
                    for (var iY = this._maxPerLineOnX - 1; iY >= 0; iY--)
                    {
                        var wiget = this._widgets[this._widgets.Count - 1];
                        // リストの最後に追加
                        this._widgets.Insert(0, wiget);
                        this._widgets.RemoveAt(this._widgets.Count - 1);
                        // 位置の書き換え
                        wiget.transform.localPosition = getPos(wIdx + iY);
                        wiget.gameObject.SetActive(true);
                        // 結果リストに追加
                        tmpIndexArray.Remove(wiget);
                        tmpIndexArray.Add(wiget);
                    }
                }

                // 表示中のウィジェットを取得する。
                // ※初期化に取得したウィジェットは描画情報が空であるため、再計算した上で描画を行う必要がある。
                if (tmpIndexArray.Count > 0)
                {
                    if (showFirstIndex == 0)
                    {
                        showFirstIndex = 1;
                    }
                    // Widgets were collected in descending item order; reversing them matches the
                    // ascending first index in the event.
                    tmpIndexArray.Reverse();
                    // Example: moving back to start 2 with 4 per column reports items from (2 - 1)
                    // * 4 = 4. A start of 0 is treated as 1 and reports from item 0.
                    this.updateWidgetsEvt((showFirstIndex - 1) * this._maxPerLineOnX, tmpIndexArray.ToArray());
                }
            }
        }
        // Stored every frame, even when nothing moved, so the next frame compares against the
        // current start.
        this._overrideShowFirstIdx = showFirstIndex;
    }

    /// <summary>
    /// 縦スクロールの更新
    /// </summary>
    void updateViewVertical()
    {
        // 上余白
        float blankWidth = this._viewportBlankSize.y * this._wigetsContainer.transform.localScale.y;
        // ボトム座標を取り出す
        float chank = (this.sizeWidget.height - this._panel.height) * this._scrollBarSize - blankWidth;
        // Same as the horizontal version with rows: blank and scroll distance are measured on y.
        if (chank < 0)
        {
            chank = 0;
        }

        // 移動量
        int showFirstIndex = 0;

        // 初期化しないときの終端コマンド値
        int lastFirstIndex;
        if (count == 0) 
        {
            lastFirstIndex = 0;
        } else
        {
            // Integer division again: count 10 with 3 per row gives row 3, the last one.
            lastFirstIndex = (int)(Mathf.Ceil((count - 1) / _maxPerLineOnY));
        }

        // 移動するオブジェクトが必要であるか
        var isExist = ((lastFirstIndex + 1) * this.tileSize.y) + this._viewportBlankSize.y >= this._panel.height;
        this._scrollView.enabled = isExist;

        //スクロールバーの表示非表示変える
        if (this._scrollBar_V != null)
        {
            this._scrollBar_V.SetActive(isExist);
        }

        if (0 < this.tileSize.y)
        {
            // bottom位置を計算
            showFirstIndex = (int)Mathf.Floor(chank / this.tileSize.y);
            // ボトム座標をPanelX分右に移動させて、それより左に存在している要素数を取り出す
            var panelChank = (int)Mathf.Floor((chank + this._panel.height - 1) / this.tileSize.y);

            // When the panel's bottom edge passes the last row, the start is pulled back so the
            // last row ends at the bottom.
            if (panelChank > lastFirstIndex)
            {
                var imgBlockNum = (int)Mathf.Ceil(this._panel.height / this.tileSize.y);

                if (imgBlockNum > lastFirstIndex)
                {
                    showFirstIndex = 0;
                } else
                {
                    showFirstIndex = lastFirstIndex - imgBlockNum + 1;
                }
            }
        }

        // スクロール移動判定
        if (this._overrideShowFirstIdxV != showFirstIndex)
        {
            // Same forward rotation as updateViewHorizontal, moving _maxPerLineOnY widgets per row
            // from the front of the list to the back.
            if (this._overrideShowFirstIdxV < showFirstIndex && showFirstIndex > 1)
            {
                // 常に先頭の行の情報が渡されるように 
                var tmpIndexArray = new List<UIWidget>();

                // 表示インデックス再設定
                for (var idx = this._overrideShowFirstIdxV; idx < showFirstIndex; idx++)
                {
                    // index0は表示しない
                    if (idx == 0)
                    {
                        continue;
                    }

                    var wIdx = (idx - 1) * this._maxPerLineOnY;

                    // 対象行に存在しているWidgetを再配置する
                    for (var iY = 0; iY < this._maxPerLineOnY; iY++)
                    {
                        var _i = wIdx + this._widgets.Count + iY;
                        var wiget = this._widgets[0];
                        // リストの最後に追加
                        this._widgets.Add(wiget);
                        this._widgets.RemoveAt(0);
                        // 位置の書き換え
                        wiget.transform.localPosition = getPos(_i);
                        // 描画対象かどうかチェックする
                        if (_i >= this._count)
                        {
                            // 非表示にする
                            wiget.gameObject.SetActive(false);
                        } else
                        {
                            wiget.gameObject.SetActive(true);
                            // 結果リストに追加
                            tmpIndexArray.Add(wiget);
                        }
                    }
                }

                // 表示中のウィジェットを取得する。
                // ※初期化に取得したウィジェットは描画情報が空であるため、再計算した上で描画を行う必要がある。
                if (tmpIndexArray.Count > 0)
                {
                    // Item index of the first moved widget: one ring length past the item that the
                    // row which scrolled out held.
                    this.updateWidgetsEvt(Mathf.Max(0, this._overrideShowFirstIdxV - 1) * this._maxPerLineOnY + this._widgets.Count, tmpIndexArray.ToArray());
                }
            }
                // 逆スクロール
            else if (showFirstIndex < this._overrideShowFirstIdxV)
            {
                // 常に先頭の行の情報が渡されるように 
                var tmpIndexArray = new List<UIWidget>();

                // スクロールバー、タッチ座標など誤差を少なく算出
                for (var idx = this._overrideShowFirstIdxV - 1; idx >= showFirstIndex; idx--)
                {
                    // index 0は表示しない
                    if (idx == 0)
                    {
                        break;
                    }

                    var wIdx = (idx - 1) * this._maxPerLineOnY;

                    // 対象行に存在しているWidgetを再配置する
                    for (var iY = this._maxPerLineOnY - 1; iY >= 0; iY--)
                    {
                        var wiget = this._widgets[this._widgets.Count - 1];
                        // リストの最後に追加
                        this._widgets.Insert(0, wiget);
                        this._widgets.RemoveAt(this._widgets.Count - 1);
                        // 位置の書き換え
                        wiget.transform.localPosition = getPos(wIdx + iY);
                        wiget.gameObject.SetActive(true);
                        // 結果リストに追加
                        tmpIndexArray.Remove(wiget);
                        tmpIndexArray.Add(wiget);
                    }
                }

                // 表示中のウィジェットを取得する。
                // ※初期化に取得したウィジェットは描画情報が空であるため、再計算した上で描画を行う必要がある。
                if (tmpIndexArray.Count > 0)
                {
                    if (showFirstIndex == 0)
                    {
                        showFirstIndex = 1;
                    }
                    tmpIndexArray.Reverse();
                    this.updateWidgetsEvt((showFirstIndex - 1) * this._maxPerLineOnY, tmpIndexArray.ToArray());
                }
            }
        }
        // Kept so the next frame can see how many rows scrolled past.
        this._overrideShowFirstIdxV = showFirstIndex;
    }

    /// <summary>
    /// ウィジェットの座標計算
    /// </summary>
    /// <param name="_index"></param>
    /// <returns></returns>
    Vector3 getPos(int _index)
    {
        Vector3 retPos;
        if (this._movement == Movement.Horizonal)
        {
            // Tile centres: the column is index / _maxPerLineOnX (integer), the row is index %
            // _maxPerLineOnX, and y grows negative downwards. Example: index 10, 4 per column,
            // tile (100, 50) gives (250, -125, 1).
            retPos = new Vector3(
                this._tileSize.x / 2f + this._tileSize.x * Mathf.Floor(_index / this._maxPerLineOnX),
                -this._tileSize.y / 2f - this._tileSize.y * (_index % this._maxPerLineOnX),
                1f
            );

            retPos.y -= this._viewportBlankSize.y;
        } else
        {
            // Example: index 5, 3 per row, tile (100, 50), margin x 20 gives x = 50 + 200 + 20 =
            // 270 and y = -25 - 50 = -75.
            retPos = new Vector3(
                this._tileSize.x / 2f + this._tileSize.x * (_index % this._maxPerLineOnY),
                -this._tileSize.y / 2f - this._tileSize.y * Mathf.Floor(_index / this._maxPerLineOnY),
                1f
            );

            retPos.x += this._viewportBlankSize.x;
        }

        return retPos;
    }

    /// <summary>
    /// イベント取得
    /// </summary>
    void observeEvt()
    {
        // Without any collider, no touch handlers are registered and the view only scrolls.
        if (this._touchRect == null)
        {
            this._touchRect = this.transform.parent.GetComponent<BoxCollider>();
            if (this._touchRect == null)
                return;
        }

        // Shared by all three handlers: a press stores the index here, and the matching release
        // reports the same value.
        var _widgetOnLastHitIndex = 0;

        // イベント取得
        var listener = kgUIEventListener.Get(this._touchRect.gameObject);
        // タップ開始と終了時に呼ばれる
        listener.onPress += (_go, _isPressed) =>
        {
            if (!this.isTouch)
            {
                return;
            }

            if (_isPressed)
            {
                // The pressed widget is kept so that release can report it and restore its scale,
                // even if the pointer has moved since.
                this._wigetPresedOnLasthit = this.getWidgetOnLastHit(out _widgetOnLastHitIndex);

                if (this._wigetPresedOnLasthit == null)
                {
                    return;
                }

                this._wigetPresedOnLasthit.transform.localScale = this._onPressScale;
                this.onPressEvt(true, _widgetOnLastHitIndex, this._wigetPresedOnLasthit);
            } else
            {
                // 通知
                if (this._wigetPresedOnLasthit != null)
                    this.onPressEvt(false, _widgetOnLastHitIndex, this._wigetPresedOnLasthit);

                // Runs whether or not a widget was hit, clearing any shrunk widget.
                this.onRelease();
            }
        };

        // タップされた
        listener.onClick += (_go) =>
        {
            if (!this.isTouch)
            {
                return;
            }

            // ヒットしているwigetを返す
            var tapedWiget = this.getWidgetOnLastHit(out _widgetOnLastHitIndex);
            if (tapedWiget != null)
            {
                onClickEvt(_widgetOnLastHitIndex, tapedWiget);
            }
        };

        // 長押しイベント
        if (0 < this._longTapTime)
        {
            listener.addLongPressedEvt(this._longTapTime, (_go, _isStart) =>
            {
                if (!this.isTouch)
                {
                    return;
                }

                if (_isStart)
                {
                    var tapedWiget = this.getWidgetOnLastHit(out _widgetOnLastHitIndex);
                    if (tapedWiget != null)
                    {
                        this.onLongPressEvt(_widgetOnLastHitIndex, tapedWiget);
                    }
                } else
                {
                    // When the long press ends, Update runs immediately so any scrolling during
                    // the hold is applied.
                    this.Update();
                }
            }, true);        // ハンドル属性を付与
        }
    }

    /// <summary>
    /// リリース処理
    /// </summary>
    void onRelease()
    {
        if (this._wigetPresedOnLasthit == null)
            return;

        // Scale comes from the template, the same value every copy was cloned with.
        this._wigetPresedOnLasthit.transform.localScale = this._widget.transform.localScale;
        this._wigetPresedOnLasthit = null;
    }
}
