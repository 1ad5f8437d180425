/*
 * Shows one toggle button per page in a UIGrid, marks the active page by swapping its sprite name,
 * and raises onClick with the 1-based page number that was tapped. setup either reuses the current
 * buttons when the count matches, or destroys them and clones a new set from a template button.
 * The Start loop wires click handlers for the buttons that exist at that point. Buttons built
 * later by setup wire their own handlers. Page numbers run from 1 to _pageMax, and 0 means no page
 * is marked.
 */
using System;
using System.Runtime.CompilerServices;
using evrovel.unity;
using UnityEngine;

public partial class GUI_TownB_PageIndicator : MonoBehaviour
{
    [SerializeField]
    private UIButton _indicatorBotton;

    [SerializeField]
    private int _activePageNumber;

    [SerializeField]
    private bool pageOrder;

    [SerializeField]
    private Indicator[] indicator;

    [SerializeField]
    private int _pageMax = 3;

    [SerializeField]
    private int _depth = 20;

    private UIGrid _grid;

    private bool _started;

    /// <summary>
    /// Starts as an empty delegate, so it can be invoked with no null check even when nothing
    /// subscribed.
    /// </summary>
    private Action<int> _onClick = delegate
    {
    };

    public event Action<int> onClick
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            _onClick += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            _onClick -= value;
        }
    }

    /// <summary>
    /// Looks up the UIGrid on this object once, then reuses the cached reference.
    /// </summary>
    public UIGrid getGrid
    {
        get
        {
            if (_grid == null)
            {
                _grid = GetComponent<UIGrid>();
            }

            return _grid;
        }
    }

    public int activePageNumber
    {
        get
        {
            return _activePageNumber;
        }

        set
        {
            // Negative input becomes 1 and input above _pageMax becomes _pageMax, so with _pageMax
            // 3 both -2 and 1 give 1, and 5 gives 3. Zero passes through and clears every mark.
            if (value < 0)
            {
                value = 1;
            }
            if (value > _pageMax)
            {
                value = _pageMax;
            }
            // Setting the current page again leaves the sprites alone.
            if (_activePageNumber == value)
            {
                return;
            }

            // Turns off the old page first. When the old page is 0, this clears every mark before
            // the new page is lit.
            activePageSprite(_activePageNumber, false);

            activePageSprite(value, true);

            _activePageNumber = value;
        }
    }

    public int maxPage
    {
        get
        {
            return _pageMax;
        }
    }

    [Serializable]
    private partial class Indicator
    {
        public UIButton _button;
        public UISprite _sprite;

        public Indicator(GameObject p)
        {
            _button = p.GetComponent<UIButton>();
            _sprite = p.transform.findComponentInChildren<UISprite>(false);
        }


        public bool isActive
        {
            get
            {
                // The active state is read back from the sprite name and is not stored anywhere
                // else.
                return (_sprite.spriteName == "ToggleMark_02");
            }
            set
            {
                _sprite.spriteName = (value ? "ToggleMark_02" : "ToggleMark_01");
            }
        }

        public int depth
        {
            get
            {
                return _sprite.depth;
            }
            set
            {
                _sprite.depth = value;
            }
        }
    }

    private void Start()
    {
        // Set first so that later setup calls know Start has already run and must wire their new
        // buttons themselves.
        _started = true;
        if (indicator != null)
        {
            for (int i = 0; i < indicator.Length; i++)
            {
                // The index is copied so that each lambda captures its own page. Button i reports
                // i + 1.
                int pageNumber = i;

                indicator[i]._button.onClick.Add(new EventDelegate(
                    () => 
                    {
                        _onClick(pageNumber + 1);
                    }));
            }
        }
    }

    public void setup(int maxPage, int startPage = 1)
    {
        // With a matching count nothing is rebuilt. Resetting the stored page to 0 stops the
        // setter from returning early, so the marks are redrawn for startPage.
        if (maxPage == indicator.Length)
        {
            _activePageNumber = 0;
            activePageNumber = startPage;
            return;
        }

        destroyIndicator();
        _pageMax = maxPage;

        indicator = new Indicator[maxPage];
        for (int i = 0; i < maxPage; ++i)
        {
            GameObject firstPrefab = _indicatorBotton.gameObject;
            GameObject cloneObj = NGUITools.AddChild(getGrid.gameObject, firstPrefab);

            // Names pad to two digits, such as Page01. With pageOrder, a reversed prefix is added,
            // so with maxPage 3, index 0 becomes r3_Page01.
            string objName = "Page" + (i + 1).ToString("D2");
            if (pageOrder == true)
            {
                objName = "r" + (maxPage - i).ToString() + "_" + objName;
            }
            cloneObj.name = objName;

            var pageComponent = new Indicator(cloneObj);
            pageComponent.depth = _depth;
            indicator[i] = pageComponent;

            if (_started)
            {
                int pageNumber = i;

                pageComponent._button.onClick.Add(new EventDelegate(
                    () => 
                    {
                        _onClick(pageNumber + 1);
                    }));
            }
        }

        // The same reset as above: all marks are cleared, then startPage is lit.
        _activePageNumber = 0;
        activePageNumber = startPage;

        // Lays out the newly added children in the grid.
        getGrid.Reposition();
    }

    public void destroyIndicator()
    {
        Utils.DestroyAllChildren(getGrid, true);
        indicator = new Indicator[0];
    }

    private void activePageSprite(int pageIndex, bool isActive)
    {
        // Page 0 clears every mark, whatever isActive says.
        if (pageIndex == 0)
        {
            foreach (var page in indicator)
            {
                page.isActive = false;
            }
            return;
        }

        if (pageIndex < 1 || pageIndex > _pageMax)
        {
            return;
        }

        // Skips pages that have no button, for example after destroyIndicator has emptied the
        // array.
        if (pageIndex > indicator.Length)
        {
            return;
        }

        indicator[pageIndex - 1].isActive = isActive;
    }
}
