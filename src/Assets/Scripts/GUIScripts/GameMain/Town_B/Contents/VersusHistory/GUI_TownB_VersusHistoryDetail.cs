using System;
using System.Collections;
using UnityEngine;
using Share;
using evrovel.unity;

public partial class GUI_TownB_VersusHistoryDetail : GUI_TownB_Contents
{
  [SerializeField]
  private Header _header;

  [SerializeField]
  private UIScrollView _scrollView;

  [SerializeField]
  private AttackInfo _attackInfo;

  [SerializeField]
  private DefenseInfo _defenseInfo;

  [SerializeField]
  private GUI_TownB_UnitSimpleView _unitSimpleViewPrefab;

  private PvpHistoryData _historyData;

  public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel panel)
  {
    _header._root.topAnchor.target = layout.ࡺ;
    jif.leftAnchor.target = layout.ࡺ;
    jif.rightAnchor.target = layout.ࢂ;
    jif.bottomAnchor.target = panel.transform;
  }

  public void show(PvpHistoryData historyData)
  {
    _historyData = historyData;
    base.ࢷ.Open (GUIEnum.MainContents.VersusHistoryDetail);
  }

  private void Awake()
  {
    setupUnitSimpleViews ();
  }

  private IEnumerator Start() { 
    _defenseInfo.setupDragScrollView(_scrollView);
    yield return null;
    yield return null;
    _attackInfo.init();
    yield return null;
    yield return null;
    yield return null;
    _defenseInfo._root.ࡉ = jig.ࡉ;
  }
  
  protected override void showing() 
  {
    _scrollView.verticalScrollBar.ࡴ = 0f;
    _header.set(_historyData);
    _attackInfo.set(_historyData);
    _defenseInfo.set(_historyData);
  }

  private void setupUnitSimpleViews() {
    _attackInfo.setupSimpleViews (_unitSimpleViewPrefab, _scrollView);
  }

    
  [Serializable]
  private partial class Header
  {
    public void set(PvpHistoryData data)
    {
      CastleData castleData = ShareFactoryDB.lbr.GetCastleData();
      _vsNameLabel.text = string.Format("{0}の{1}", castleData.ࡕ, (data.ࢯ == PVP_TYPE.DEFENSE) ? "防衛戦" : "攻城戦");
      _rankingPointLabel.text = ((0 <= data.lgj) ? "+" : string.Empty) + data.lgj.ToString("#,###0");
      DateTime date = data.lgk;
      _dateLabel.text = string.Format("{0:D2}/{1:D2} {2:D2}：{3:D2}", date.Month, date.Day, date.Hour, date.Minute);
    }
  }
    
  [Serializable]
  private abstract partial class InfoBase
  {
    public abstract PVP_TYPE pvpType {
      get;
    }
    public virtual void set(PvpHistoryData data)
    {
      setYou(data);
      int num;
      if (pvpType == PVP_TYPE.DEFENSE)
      {
        _rankLabel.text = data.lgm.ToString();
        num = data.ࠌ;
      }
      else
      {
        _rankLabel.text = data.lgl.ToString();
        num = data.lgn;
      }
      if (0 < num)
      {
        _rankingLabel.text = string.Concat(num.ToString("#,###0"), "位");
      }
      else
      {
        _rankingLabel.text = "--位";
      }
    }

    private void setYou(PvpHistoryData data)
    {
      bool isYou = data.ࢯ == pvpType;
      _root.ࡰ = (isYou ? "SliceWindow_30" : "SliceWindow_13");
      _you.gameObject.SetActive(isYou);
      string resultString = data.GetResultString(isYou);
      Color32 resultColor = data.GetResultColor(isYou);
      _resultLabel.text = string.Format("{0}{1}[-]", Utils.UILabelColorText(resultColor), resultString);
      _nameLabel.text = ((!isYou) ? data.lgh : ShareFactoryDB.lbr.GetCastleData ().ࡕ);
    }
  }
    
  [Serializable]
  private partial class AttackInfo : InfoBase
  {
    public override PVP_TYPE pvpType {
      get {
        return PVP_TYPE.ATTACK;
      }
    }

    [SerializeField]
    private Transform _scaleRoot;

    [SerializeField]
    private Transform _leaderRoot;

    [SerializeField]
    private UIGrid _memberGrid;

    private GUI_TownB_UnitSimpleView _leaderView;

    private GUI_TownB_UnitSimpleView[] _memberViews;

    public void init()
    {
      resize();
      observeEvt();
    }

    public void resize()
    {
      Vector3 localScale = _scaleRoot.transform.localScale;
      float num = jil.ࠔ / (ࢹ.ࠔ / localScale.x);
      _scaleRoot.transform.localScale = new Vector3(num, num, num);
    }

    public override void set(PvpHistoryData data)
    {
      base.set(data);
      jii.text = ((!data.lgo) ? "×" : "○");
      ࢱ.text = ((!data.lgp) ? "×" : "○");
      jij.text = ((!data.lgq) ? "×" : "○");
      ࠔ.text = string.Concat(data.lgr / 1000, "秒");
      jik.text = string.Concat(data.ࠔ, "%");
      ࠃ.text = string.Concat(data.ࠤ, "%");
      TroopsData leader = data.ࡓ[0];
      _leaderView.setDataFromTroopsInfo(leader);
      _leaderView.ࡶ = UNIT_SLOT_TYPE.LEADER;
      SpecialAttackParameterInfomation specialAttack = leader.ࢆ.lki;
      ࠁ.text = string.Empty;
      ࠋ.text = string.Empty;
      if (specialAttack != null)
      {
        ࠁ.text = specialAttack.ࠐ;
        ࠋ.text = specialAttack.ࡩ;
      }
      for (int i = 0; i < 4; i++)
      {
        TroopsData troops = (data.ࡓ.Length <= i + 1) ? null : data.ࡓ[i + 1];
        GUI_TownB_UnitSimpleView view = _memberViews[i];
        view.setTroopsDataShowWeaponInfo(troops);
      }
    }

    public void setupSimpleViews(GUI_TownB_UnitSimpleView prefab, UIScrollView scrollView)
    {
      deleteSimpleViews();
      _leaderView = NGUITools.AddChild(_leaderRoot.gameObject, prefab.gameObject).GetComponent<GUI_TownB_UnitSimpleView>();
      _leaderView.name = prefab.name;
      _leaderView.addDepth(15);
      _leaderView.addButtonComponent();
      _leaderView.ࡨ = GUIEnum.UnitSimpleViewType.pvpAttack;
      
      UIDragScrollView uIDragScrollView1 = _leaderView.gameObject.AddComponent<UIDragScrollView> ();
      uIDragScrollView1.scrollView = scrollView;
      _memberViews = new GUI_TownB_UnitSimpleView[4];
      for (int i = 0; i < 4; i++)
      {
        GUI_TownB_UnitSimpleView view = NGUITools.AddChild(_memberGrid.gameObject, prefab.gameObject).GetComponent<GUI_TownB_UnitSimpleView>();
        view.name = prefab.name + (i + 1).ToString();
        view.addDepth(15);
        view.addButtonComponent();
        view.ࡨ = GUIEnum.UnitSimpleViewType.pvpAttack;
        UIDragScrollView uIDragScrollView2 = view.gameObject.AddComponent<UIDragScrollView> ();
        uIDragScrollView2.scrollView = scrollView;
        _memberViews [i] = view;
      }
      _memberGrid.Reposition();
    }

    public void deleteSimpleViews()
    {
      Utils.DestroyAllChildren(_leaderRoot);
      Utils.DestroyAllChildren(_memberGrid);
    }

    private void observeEvt()
    {
      GUI_TownB_MainContentController controller = GUI_TownB_MainContentController.lsx;
      GUI_TownB_TroopsStatus troopsStatus = controller.getContents<GUI_TownB_TroopsStatus>();
      
      kgUIEventListener.Get(_leaderView.gameObject).addLongPressedEvt(0.3f, delegate (UnityEngine.GameObject go, bool pressed)
      {
        if (pressed)
        {
          ShareAction.ࠆ.GameAction(Share.ACTION.LONG_PRESS, null);
          troopsStatus.Show(_leaderView.lum as TroopsData, false);
        }
      }, true);

      var _pvpAttackUnitViews = _memberViews;
      for (int i = 0; i < _pvpAttackUnitViews.Length; i++)
      {
        var view = _pvpAttackUnitViews[i];
        kgUIEventListener.Get(view.gameObject).addLongPressedEvt(0.3f, delegate (UnityEngine.GameObject go, bool pressed)
        {
          if (pressed)
          {
            ShareAction.ࠆ.GameAction(Share.ACTION.LONG_PRESS, null);
            troopsStatus.Show(view.lum as TroopsData, false);
          }
        }, true);
      }
    }
  }
    
  [Serializable]
  private class DefenseInfo : InfoBase
  {
    public override PVP_TYPE pvpType {
      get {
        return PVP_TYPE.DEFENSE;
      }
    }

    [SerializeField]
    public Transform _wallsRoot;

    [SerializeField]
    public GUI_TownB_PvpDefenseDetail[] _defenseViews;

    public override void set(PvpHistoryData data)
    {
      base.set(data);
      for (int i = 0; i < _defenseViews.Length; i++)
      {
        GUI_TownB_PvpDefenseDetail _TownB_PvpDefenseDetail = _defenseViews[i];
        _TownB_PvpDefenseDetail.set(i, data.ࢆ[i], data.ࡰ <= i);
      }
    }

    public void setupDragScrollView(UIScrollView scrollView)
    {
      var _defenseViews = this._defenseViews;
      for (int i = 0; i < _defenseViews.Length; i++)
      {
        GUI_TownB_PvpDefenseDetail view = _defenseViews[i];
        view.setupDragScrollView(scrollView);
      }
    }
  }
}
