/*
 * Builds a vertical column of tab buttons by cloning a template, one button per text, and keeps
 * exactly one of them highlighted. setTabText clears the grid and creates the buttons. It wires
 * each button's click to raise a share action, highlight that tab and fire onSelected with its
 * index. It then sizes the background sprite and repositions the grid. setActive indexes
 * m_buttons, so setTabText must run first.
 */
using System;
using System.Linq;
using evrovel.unity;
using UnityEngine;

public class GUI_TownB_TabInfoSingleLabel : GUI_TownB_SideContents {
  [SerializeField] private UIButtonScale m_btTemplate;
  [SerializeField] private UIGrid m_parentGrid;

  /// <summary>
  /// Wraps one cloned button with its background sprite and label; setting IsActive tints both
  /// white when active and gray otherwise.
  /// </summary>
  private class BtTab {
    public UIButtonScale Scl { get; private set; }
    public UISprite Bg { get; private set; }
    public UILabel Label { get; private set; }
    bool m_isActive;
    public bool IsActive {
      get { return m_isActive; }
      set {
        m_isActive = value;
        var color = m_isActive ? Color.white : Color.gray;
        Bg.color = Label.color = color;
      }
    }

    public BtTab(UIButtonScale ButtonScale) {
      Scl = ButtonScale;
      Bg = ButtonScale.GetComponent<UISprite>();
      Label = ButtonScale.findComponentInChildren<UILabel>("Label", false);
    }
  }

  BtTab[] m_buttons;
  string[] m_texts;
  int m_activeIndex;

  /// <summary>
  /// Starts with an empty handler, so onSelected can be invoked without a null check even when
  /// nobody has subscribed.
  /// </summary>
  public event Action<int> onSelected = ((int index)=>{return;});

  public void setTabText (string[] texts, int activeIndex=0) {
    // Select plus ToArray builds a new array, so later edits to the caller's array don't alter the
    // stored texts.
    m_texts = texts.Select(text => text).ToArray();

    Utils.DestroyAllChildren(m_parentGrid, true);

    m_buttons = new BtTab[m_texts.Length];
    for (int i = 0; i < m_texts.Length; ++i) {
      string t = m_texts[i];
      var go = NGUITools.AddChild(m_parentGrid.gameObject, m_btTemplate.gameObject);
      go.name = "TabButton" + i;
      go.transform.findComponentInChildren<UILabel>(false).text = t;
      m_buttons[i] = new BtTab(go.GetComponent<UIButtonScale>());
      m_buttons[i].Label.text = m_texts[i];
      // Click handlers are attached only in play mode.
      if ( Application.isPlaying ) {
        // Copies i so that each handler reports its own tab index instead of the loop's final
        // value.
        int j = i;
        UIEventListener.Get(go).onClick += (_)=>{
          ShareAction.Instance.GameAction( Share.ACTION.SELECT, null );
          setActive( j );
          onSelected( j );
        };
      }
    }
    // Example: grid y -20 and cellHeight 40 give bottom -10; with three tabs the height is 120 -
    // (-10) = 130.
    var bottom = m_parentGrid.transform.localPosition.y + m_parentGrid.cellHeight/4;
    var height = m_parentGrid.cellHeight * m_texts.Length - bottom;
    GetComponent<UISprite>().height = (int)height;
    setActive(activeIndex);
    m_parentGrid.Reposition();
  }

  public override void setupLayout (GUI_TownB_ContentsLayout _layout) {
    var bg = GetComponent<UISprite>();
    bg.leftAnchor.target = _layout.middleTransform;
    bg.rightAnchor.target = _layout.middleTransform;
  }

  void Start () {}
  void Update () {}

  void OnEnable () {
    m_parentGrid.Reposition();
  }

  public void setActive (int index) {
    // m_activeIndex survives a rebuild, so if the new tab set is smaller the old index may be out
    // of range and is skipped. The new index must be valid.
    if (m_activeIndex < m_buttons.Length) m_buttons[m_activeIndex].IsActive = false;
    m_activeIndex = index;
    m_buttons[m_activeIndex].IsActive = true;
  }
}
