/*
 * Lists the player's PvP defense and attack histories under two tabs in a ring scroll view.
 * showHistory flags the server-communication indicator and fetches both lists asynchronously. On
 * code 0 it stores them and opens this content; any other code shows a server error alert. showing
 * resets the per-visit status flags, writes the tab counts and starts on the defense tab.
 * Switching tabs saves the scroll view's current _scrollBarSize under the other side's key,
 * reports the side's status to the server once per visit and restores the new side's saved
 * position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using evrovel.unity;
using Share;
using UnityEngine;

public partial class GUI_TownB_Versus_History : GUI_TownB_Contents
{

  [SerializeField]
  private Tab _tab;

  [SerializeField]
  private kgRingScrollView _ringScrollView;

  [SerializeField]
  private GameObject _scrollBackground;

  // スクロール領域
  [SerializeField]
  private UIWidget jir;

  // スクロール背景の枠
  [SerializeField]
  private UIWidget ࢄ;

  // 履歴なし表示
  [SerializeField]
  private UIWidget jit;

  private PvpHistoryData[] _defenseHistories;

  private PvpHistoryData[] _attackHistories;

  private PVP_TYPE _currentType;

  private bool _defenseStatusSent;

  private bool _attackStatusSent;

  private Dictionary<PVP_TYPE, float> _scrollPositions = new Dictionary<PVP_TYPE, float>();

    
  public void showHistory()
  {
    SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
    SharePvp.Instance.GetHistoriesAsync(delegate(PvpHistoryData[] defenseHistories, PvpHistoryData[] attackHistories, SERVER_CODE code)
    {
      SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
      if (code != 0)
      {
        GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
        alert.thisWindow.panelDepth = controller.fade.depth - 1;
        alert.showServerCommonError(0, code, null);
      }
      else
      {
        _defenseHistories = defenseHistories;
        _attackHistories = attackHistories;
        controller.Open(GUIEnum.MainContents.VersusHistory);
      }
    });
  }

  public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel panel)
  {
    _tab._root.leftAnchor.target = layout.headerTransform;
    _tab._root.rightAnchor.target = layout.headerTransform;
    _tab._root.topAnchor.target = layout.headerTransform;
    jir.leftAnchor.target = layout.middleTransform;
    jir.rightAnchor.target = layout.middleTransform;
    jir.topAnchor.target = layout.middleTransform;
    ࢄ.leftAnchor.target = layout.middleTransform;
    ࢄ.bottomAnchor.target = layout.middleTransform;
    ࢄ.topAnchor.target = layout.middleTransform;
  }

  private void Awake()
  {
    // Both keys are seeded here because the show methods read them with the indexer, which throws
    // on a missing key.
    _scrollPositions[PVP_TYPE.DEFENSE] = 0f;
    _scrollPositions[PVP_TYPE.ATTACK] = 0f;
    observeEvt();
  }

  private IEnumerator Start() { 
    // After one frame, the background is aligned on x with the ring view's widget container. The
    // frame, ring widgets and background are then scaled by middle width over ࢄ width, e.g. 1136 /
    // 960 ≈ 1.18.
    yield return null;
    _scrollBackground.transform.localPosition = new Vector3 (_ringScrollView.wigetsContainer.transform.localPosition.x, _scrollBackground.transform.localPosition.y, _scrollBackground.transform.localPosition.z);
    int width = controller.layout.middle.width;
    float scale = (float)width / (float)ࢄ.width;
    ࢄ.transform.localScale = new Vector3 (scale, 1f, 1f);
    _ringScrollView.wigetsScale = new Vector3 (scale, scale, 1f);
    _scrollBackground.transform.localScale = new Vector3 (scale, 1f, 1f);
    yield return null;
    // After another frame the ring panel's anchors are cleared, so its rectangle is no longer
    // updated from anchor targets.
    UIPanel panel = _ringScrollView.GetComponent<UIPanel> ();
    panel.leftAnchor.target = null;
    panel.rightAnchor.target = null;
    panel.bottomAnchor.target = null;
    panel.topAnchor.target = null;
  }

  protected override void showing()
  {
    // Cleared on every show, so each visit reports each tab's status to the server at most once,
    // on its first selection.
    _defenseStatusSent = false;
    _attackStatusSent = false;
    _tab._defense.count = _defenseHistories.Length;
    _tab._attack.count = _attackHistories.Length;
    showDefenseHistory();
  }

  private void showDefenseHistory()
  {
    if (!_defenseStatusSent)
    {
      // Set before the async call, so repeated taps during one visit send no second request; the
      // reply is ignored.
      _defenseStatusSent = true;
      SharePvp.Instance.SetPvpStatusAsync(PVP_TYPE.DEFENSE, delegate(SERVER_CODE code)
      {
        ;
      });
    }
    _tab._defense.isSelected = true;
    _tab._attack.isSelected = false;
    _currentType = PVP_TYPE.DEFENSE;
    // The scroll view's current _scrollBarSize is saved under ATTACK, and DEFENSE's saved value is
    // applied after the count changes.
    _scrollPositions[PVP_TYPE.ATTACK] = _ringScrollView._scrollBarSize;
    _ringScrollView.count = _defenseHistories.Length;
    jit.gameObject.SetActive(_ringScrollView.count == 0);
    _ringScrollView.updatePosition(_scrollPositions[PVP_TYPE.DEFENSE]);
  }

  private void showAttackHistory()
  {
    if (!_attackStatusSent)
    {
      _attackStatusSent = true;
      SharePvp.Instance.SetPvpStatusAsync(PVP_TYPE.ATTACK, delegate(SERVER_CODE code)
      {
        ;
      });
    }
    _tab._defense.isSelected = false;
    _tab._attack.isSelected = true;
    _currentType = PVP_TYPE.ATTACK;
    _scrollPositions[PVP_TYPE.DEFENSE] = _ringScrollView._scrollBarSize;
    _ringScrollView.count = _attackHistories.Length;
    jit.gameObject.SetActive(_ringScrollView.count == 0);
    _ringScrollView.updatePosition(_scrollPositions[PVP_TYPE.ATTACK]);
  }

  private void observeEvt()
  {
    UIEventListener.Get(_tab._defense.button.gameObject).onClick +=
      delegate(UnityEngine.GameObject go) {
    showDefenseHistory();
  };
    UIEventListener.Get(_tab._attack.button.gameObject).onClick +=
      delegate(UnityEngine.GameObject go) {
      showAttackHistory();
  };
    _ringScrollView.updateWidgetsEvt += delegate(int startIndex, UIWidget[] widgets)
    {
      // The ring view passes a start index and its widgets, and widget i shows entry startIndex +
      // i of the list chosen by _currentType, e.g. start 5 fills three widgets with entries 5, 6
      // and 7.
      PvpHistoryData[] histories = ((_currentType == PVP_TYPE.DEFENSE) ? _defenseHistories : _attackHistories);
      for (int i = 0; i < widgets.Length; i++)
      {
        GUI_TownB_PvpHistorySimpleView _TownB_PvpHistorySimpleView = widgets[i].GetComponent<GUI_TownB_PvpHistorySimpleView>();
        _TownB_PvpHistorySimpleView.set(histories[startIndex + i]);
      }
    };
    _ringScrollView.onClickEvt += delegate(int index, UIWidget widget)
    {
      ShareAction.Instance.GameAction(ACTION.SELECT, null);
      GUI_TownB_PvpHistorySimpleView _TownB_PvpHistorySimpleView = widget.GetComponent<GUI_TownB_PvpHistorySimpleView>();
      // The row's own stored record is passed to the detail content, which opens itself through
      // the controller.
      controller.getContents<GUI_TownB_VersusHistoryDetail>().show(_TownB_PvpHistorySimpleView.historyData);
    };
  }

  
  [Serializable]
  private partial class Tab
  {
    [Serializable]
    public partial class ButtonInfo
    {
      public GUI_BasicButtonAnimation button
      {
        get
        {
          return _button;
        }
      }

      [SerializeField]
      private GUI_BasicButtonAnimation _button;

      [SerializeField]
      private string _labelPrefix;

      // 選択中の表示
      [SerializeField]
      private UIWidget jjj;

      // 件数のラベル
      [SerializeField]
      private UILabel jji;

      public bool isSelected
      {
        get
        {
          // Selection state is read straight from the active flag of jjj's game object, so no
          // separate field is kept.
          return jjj.gameObject.activeSelf;
        }
        set
        {
          jjj.gameObject.SetActive(value);
        }
      }

      public int count
      {
        get
        {
          return _count;
        }
        set
        {
          _count = value;
          // Setting count also rewrites the label as prefix, a space and the number, e.g. prefix P
          // and 3 give P 3.
          jji.text = _labelPrefix + " " + _count;
        }
      }

      private int _count;
    }

    public UIWidget _root;

    public ButtonInfo _defense;

    public ButtonInfo _attack;
  }
}
