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

  private PvpHistoryData[] _defenseHistories;

  private PvpHistoryData[] _attackHistories;

  private PVP_TYPE _currentType;

  private bool _defenseStatusSent;

  private bool _attackStatusSent;

  private Dictionary<PVP_TYPE, float> _scrollPositions = new Dictionary<PVP_TYPE, float>();

    
  public void showHistory()
  {
    SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.lpp = true;
    SharePvp.lgf.GetHistoriesAsync(delegate(PvpHistoryData[] defenseHistories, PvpHistoryData[] attackHistories, SERVER_CODE code)
    {
      SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.lpp = false;
      if (code != 0)
      {
        GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.ࡥ.lpx.lqf;
        alert.ࢁ = ࢷ.ltc.ࣉ - 1;
        alert.showServerCommonError(0, code, null);
      }
      else
      {
        _defenseHistories = defenseHistories;
        _attackHistories = attackHistories;
        ࢷ.Open(GUIEnum.MainContents.VersusHistory);
      }
    });
  }

  public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel panel)
  {
    _tab._root.leftAnchor.target = layout.ࡺ;
    _tab._root.rightAnchor.target = layout.ࡺ;
    _tab._root.topAnchor.target = layout.ࡺ;
    jir.leftAnchor.target = layout.ࢂ;
    jir.rightAnchor.target = layout.ࢂ;
    jir.topAnchor.target = layout.ࢂ;
    ࢄ.leftAnchor.target = layout.ࢂ;
    ࢄ.bottomAnchor.target = layout.ࢂ;
    ࢄ.topAnchor.target = layout.ࢂ;
  }

  private void Awake()
  {
    _scrollPositions[PVP_TYPE.DEFENSE] = 0f;
    _scrollPositions[PVP_TYPE.ATTACK] = 0f;
    observeEvt();
  }

  private IEnumerator Start() { 
    yield return null;
    _scrollBackground.transform.localPosition = new Vector3 (_ringScrollView.lyg.transform.localPosition.x, _scrollBackground.transform.localPosition.y, _scrollBackground.transform.localPosition.z);
    int width = ࢷ.lsz.ࡧ.ࠔ;
    float scale = (float)width / (float)ࢄ.ࠔ;
    ࢄ.transform.localScale = new Vector3 (scale, 1f, 1f);
    _ringScrollView.lyi = new Vector3 (scale, scale, 1f);
    _scrollBackground.transform.localScale = new Vector3 (scale, 1f, 1f);
    yield return null;
    UIPanel panel = _ringScrollView.GetComponent<UIPanel> ();
    panel.leftAnchor.target = null;
    panel.rightAnchor.target = null;
    panel.bottomAnchor.target = null;
    panel.topAnchor.target = null;
  }

  protected override void showing()
  {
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
      _defenseStatusSent = true;
      SharePvp.lgf.SetPvpStatusAsync(PVP_TYPE.DEFENSE, delegate(SERVER_CODE code)
      {
        ;
      });
    }
    _tab._defense.isSelected = true;
    _tab._attack.isSelected = false;
    _currentType = PVP_TYPE.DEFENSE;
    _scrollPositions[PVP_TYPE.ATTACK] = _ringScrollView.ࢸ;
    _ringScrollView.lyf = _defenseHistories.Length;
    jit.gameObject.SetActive(_ringScrollView.lyf == 0);
    _ringScrollView.updatePosition(_scrollPositions[PVP_TYPE.DEFENSE]);
  }

  private void showAttackHistory()
  {
    if (!_attackStatusSent)
    {
      _attackStatusSent = true;
      SharePvp.lgf.SetPvpStatusAsync(PVP_TYPE.ATTACK, delegate(SERVER_CODE code)
      {
        ;
      });
    }
    _tab._defense.isSelected = false;
    _tab._attack.isSelected = true;
    _currentType = PVP_TYPE.ATTACK;
    _scrollPositions[PVP_TYPE.DEFENSE] = _ringScrollView.ࢸ;
    _ringScrollView.lyf = _attackHistories.Length;
    jit.gameObject.SetActive(_ringScrollView.lyf == 0);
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
      PvpHistoryData[] histories = ((_currentType == PVP_TYPE.DEFENSE) ? _defenseHistories : _attackHistories);
      for (int i = 0; i < widgets.Length; i++)
      {
        GUI_TownB_PvpHistorySimpleView _TownB_PvpHistorySimpleView = widgets[i].GetComponent<GUI_TownB_PvpHistorySimpleView>();
        _TownB_PvpHistorySimpleView.set(histories[startIndex + i]);
      }
    };
    _ringScrollView.onClickEvt += delegate(int index, UIWidget widget)
    {
      ShareAction.ࠆ.GameAction(ACTION.SELECT, null);
      GUI_TownB_PvpHistorySimpleView _TownB_PvpHistorySimpleView = widget.GetComponent<GUI_TownB_PvpHistorySimpleView>();
      ࢷ.getContents<GUI_TownB_VersusHistoryDetail>().show(_TownB_PvpHistorySimpleView.historyData);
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

      public bool isSelected
      {
        get
        {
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
          jji.text = _labelPrefix + " " + _count;
        }
      }

      private int _count;
    }

    public ButtonInfo _defense;

    public ButtonInfo _attack;
  }
}
