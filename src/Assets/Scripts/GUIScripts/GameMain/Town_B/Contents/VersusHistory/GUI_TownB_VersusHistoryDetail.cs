/*
 * Shows one PvP history record in detail. show stores the record and asks the controller to open
 * this content, and showing resets the scroll bar and pushes the record into the header, the
 * attack panel and the defense panel. Awake builds the attack panel's unit views from a prefab.
 * Start then hooks the defense views to the scroll view and waits two frames before init scales
 * the attack panel and binds long-press handlers. It waits three more frames before copying jig's
 * height to the defense panel. InfoBase holds the shared side and rank display.
 */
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

  // スクロール領域
  [SerializeField]
  private UIWidget jif;

  // 防衛情報の高さの基準
  [SerializeField]
  private UIWidget jig;

  /// <summary>
  /// The header top follows the layout header, while jif spans from the header transform on the
  /// left to the middle transform on the right and ends at the panel's bottom.
  /// </summary>
  public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel panel)
  {
    _header._root.topAnchor.target = layout.headerTransform;
    jif.leftAnchor.target = layout.headerTransform;
    jif.rightAnchor.target = layout.middleTransform;
    jif.bottomAnchor.target = panel.transform;
  }

  /// <summary>
  /// _historyData must be set before showing runs, since showing hands it to every panel.
  /// </summary>
  public void show(PvpHistoryData historyData)
  {
    _historyData = historyData;
    base.controller.Open (GUIEnum.MainContents.VersusHistoryDetail);
  }

  private void Awake()
  {
    setupUnitSimpleViews ();
  }

  /// <summary>
  /// Each null yield skips one frame, so init and the height copy read widget sizes only after
  /// several frames have passed.
  /// </summary>
  private IEnumerator Start() { 
    _defenseInfo.setupDragScrollView(_scrollView);
    yield return null;
    yield return null;
    _attackInfo.init();
    yield return null;
    yield return null;
    yield return null;
    _defenseInfo._root.height = jig.height;
  }
  
  protected override void showing() 
  {
    _scrollView.verticalScrollBar.value = 0f;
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
    public UIWidget _root;

    [SerializeField]
    private UILabel _vsNameLabel;

    [SerializeField]
    private UILabel _rankingPointLabel;

    [SerializeField]
    private UILabel _dateLabel;

    public void set(PvpHistoryData data)
    {
      CastleData castleData = ShareFactoryDB.Instance.GetCastleData();
      // The title always uses the player's castle user name, with the word chosen by the record's
      // pvpType: DEFENSE gives 防衛戦, any other type gives 攻城戦.
      _vsNameLabel.text = string.Format("{0}の{1}", castleData.UserName, (data.pvpType == PVP_TYPE.DEFENSE) ? "防衛戦" : "攻城戦");
      // Non-negative values get a leading plus and negatives keep their minus, e.g. 1200 gives
      // +1,200, 0 gives +0 and -35 gives -35.
      _rankingPointLabel.text = ((0 <= data.rankingPoint) ? "+" : string.Empty) + data.rankingPoint.ToString("#,###0");
      DateTime date = data.time;
      // Each part is zero-padded to two digits, e.g. month 1, day 3, hour 9, minute 5 gives 01/03
      // 09：05, with a full-width colon.
      _dateLabel.text = string.Format("{0:D2}/{1:D2} {2:D2}：{3:D2}", date.Month, date.Day, date.Hour, date.Minute);
    }
  }
    
  [Serializable]
  private abstract partial class InfoBase
  {
    public abstract PVP_TYPE pvpType {
      get;
    }

    public UISprite _root;

    [SerializeField]
    protected UISprite _you;

    [SerializeField]
    protected UILabel _resultLabel;

    [SerializeField]
    protected UILabel _nameLabel;

    [SerializeField]
    protected UILabel _rankLabel;

    [SerializeField]
    protected UILabel _rankingLabel;
    /// <summary>
    /// Rank and ranking come from the record's defense or attack fields, depending on this panel's
    /// side. A ranking of 0 or less shows --位; otherwise, e.g., 1234 shows 1,234位.
    /// </summary>
    public virtual void set(PvpHistoryData data)
    {
      setYou(data);
      int num;
      if (pvpType == PVP_TYPE.DEFENSE)
      {
        _rankLabel.text = data.defenseRank.ToString();
        num = data.defenseRanking;
      }
      else
      {
        _rankLabel.text = data.attackRank.ToString();
        num = data.attackRanking;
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
      // A panel is the player's when the record's type matches the panel's side, e.g. a DEFENSE
      // record marks the defense panel as the player's and the attack panel as the opponent's.
      bool isYou = data.pvpType == pvpType;
      _root.spriteName = (isYou ? "SliceWindow_30" : "SliceWindow_13");
      _you.gameObject.SetActive(isYou);
      string resultString = data.GetResultString(isYou);
      Color32 resultColor = data.GetResultColor(isYou);
      _resultLabel.text = string.Format("{0}{1}[-]", Utils.UILabelColorText(resultColor), resultString);
      _nameLabel.text = ((!isYou) ? data.name : ShareFactoryDB.Instance.GetCastleData ().UserName);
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

    // 幅の基準 (表示) とデザイン時の枠
    [SerializeField]
    private UIWidget jil;

    [SerializeField]
    private UIWidget ࢹ;

    // ガーディアン交換・戦力逆転・全力モード
    [SerializeField]
    private UILabel jii;

    [SerializeField]
    private UILabel ࢱ;

    [SerializeField]
    private UILabel jij;

    // 戦闘時間・割合
    [SerializeField]
    private UILabel ࠔ;

    [SerializeField]
    private UILabel jik;

    [SerializeField]
    private UILabel ࠃ;

    // スペシャルアタック名と説明
    [SerializeField]
    private UILabel ࠁ;

    [SerializeField]
    private UILabel ࠋ;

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
      // The current scale is divided out of ࢹ's width before mapping it onto jil's width, e.g. jil
      // 600 and ࢹ 400 at scale 0.5 give 600 / 800 = 0.75 on all three axes.
      float num = jil.width / (ࢹ.width / localScale.x);
      _scaleRoot.transform.localScale = new Vector3(num, num, num);
    }

    public override void set(PvpHistoryData data)
    {
      base.set(data);
      jii.text = ((!data.isExchangeMaster) ? "×" : "○");
      ࢱ.text = ((!data.isReverse) ? "×" : "○");
      jij.text = ((!data.isFullPowerMode) ? "×" : "○");
      ࠔ.text = string.Concat(data.battleTime / 1000, "秒");
      jik.text = string.Concat(data.destroyRate, "%");
      ࠃ.text = string.Concat(data.hpRate, "%");
      // Element 0 of attackTroopsDataList is the leader; elements 1 to 4 fill the four member
      // views.
      TroopsData leader = data.attackTroopsDataList[0];
      _leaderView.setDataFromTroopsInfo(leader);
      _leaderView.ࡶ = UNIT_SLOT_TYPE.LEADER;
      SpecialAttackParameterInfomation specialAttack = leader.TroopsInfo.SpecialAttack;
      ࠁ.text = string.Empty;
      ࠋ.text = string.Empty;
      if (specialAttack != null)
      {
        ࠁ.text = specialAttack.name;
        ࠋ.text = specialAttack.info;
      }
      for (int i = 0; i < 4; i++)
      {
        // Slots past the end of the list get null, e.g. a list of 3 fills members 0 and 1 with
        // entries 1 and 2 and passes null to members 2 and 3.
        TroopsData troops = (data.attackTroopsDataList.Length <= i + 1) ? null : data.attackTroopsDataList[i + 1];
        GUI_TownB_UnitSimpleView view = _memberViews[i];
        view.setTroopsDataShowWeaponInfo(troops);
      }
    }

    public void setupSimpleViews(GUI_TownB_UnitSimpleView prefab, UIScrollView scrollView)
    {
      // Existing children under both roots are destroyed first, so calling this again replaces the
      // views rather than adding more.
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
      GUI_TownB_MainContentController controller = GUI_TownB_MainContentController.instance;
      GUI_TownB_TroopsStatus troopsStatus = controller.getContents<GUI_TownB_TroopsStatus>();
      
      // After a 0.3 press, plays the long-press action and opens troop status for the data the
      // view holds at that moment, so handlers bound once keep working after set changes records.
      kgUIEventListener.Get(_leaderView.gameObject).addLongPressedEvt(0.3f, delegate (UnityEngine.GameObject go, bool pressed)
      {
        if (pressed)
        {
          ShareAction.Instance.GameAction(Share.ACTION.LONG_PRESS, null);
          troopsStatus.Show(_leaderView.data as TroopsData, false);
        }
      }, true);

      var _pvpAttackUnitViews = _memberViews;
      for (int i = 0; i < _pvpAttackUnitViews.Length; i++)
      {
        // view is declared inside the loop, so each handler captures its own view and not the last
        // one.
        var view = _pvpAttackUnitViews[i];
        kgUIEventListener.Get(view.gameObject).addLongPressedEvt(0.3f, delegate (UnityEngine.GameObject go, bool pressed)
        {
          if (pressed)
          {
            ShareAction.Instance.GameAction(Share.ACTION.LONG_PRESS, null);
            troopsStatus.Show(view.data as TroopsData, false);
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
        // Defense view i gets entry i and a flag that is true when i is at or above
        // breakthroughCount, e.g. breakthroughCount 2 passes false for views 0 and 1 and true from
        // view 2 on.
        _TownB_PvpDefenseDetail.set(i, data.defenseDataList[i], data.breakthroughCount <= i);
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
