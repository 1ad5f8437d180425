/*
 * Drives the defense-line editor screen. It keeps two edit views that take turns as the visible
 * panel and the incoming panel, three mini maps, and a page number from 1 to 3 that selects which
 * wall is edited. show stores the requested wall. showing then calls refresh, which loads the
 * defense data, fills the visible view and resets the page, so the first page assignment only sets
 * buttons and highlights. Later page changes fill the hidden view, slide it in and flip viewIndex.
 * Troop, guardian, wall-swap and auto-setting edits write into _defenseInfo, redraw what they
 * touch and set ShareDefenseDB.ins.isAddBossGuardian, which show clears.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 配置GUIの制御を行うクラス.
/// 編成シーン,配置シーン,プレビューシーンが編成GUIの進行を行う
/// </summary>
public partial class GUI_TownB_EditDefense : GUI_TownB_Contents
{
    /// <summary>
    /// ボタンが持つオブジェクト
    /// </summary>
    [System.Serializable]
    private class Buttons
    {
        public UIButton previous;
        public UIButton next;
        /// <summary>
        /// swap1_2 and swap2_3 exchange walls 0 and 1, and walls 1 and 2, of the defense data
        /// through swapWall.
        /// </summary>
        public UIButton swap1_2;
        public UIButton swap2_3;
        public UIButton autoSetting;    // 自動編成ボタン
        public UIButton preview;        // プレビューボタン
    }

    /// <summary>
    /// 防衛ウィンドウをビューの前後で分かれて構成
    /// </summary>
    private GUI_TownB_EditView<GUI_TownB_EditDefenseProperties>[] _views = new GUI_TownB_EditView<GUI_TownB_EditDefenseProperties>[2];
    /// <summary>
    /// Indexed by zero-based wall index; refresh and the pageNo setter index entries 0 to 2
    /// directly, so at least three mini maps are needed.
    /// </summary>
    [SerializeField]
    GUI_TownB_WallMiniMapView[] _miniViews;
    [SerializeField]
    GUI_TownB_EditDefenseProperties[] _props;
    /// <summary>
    /// setupDefenseInfo reads the first two panels, one for each entry of _views.
    /// </summary>
    [SerializeField]
    GUI_TownB_PageIndicator _indicator;
    [SerializeField]
    private Buttons _buttons;
    [SerializeField]
    UIWidget _wallInfoPanel;
    [SerializeField]
    UIWidget _editArea;
    /// <summary>
    /// Replaced on every refresh with the object from ShareDefenseDB.ins.GetDefenseInfo; edits
    /// write into it through its own methods.
    /// </summary>
    Share.DefenseInformation _defenseInfo;

    /// <summary>
    /// ビュー入れ替えアニメーション中か
    /// </summary>
    private bool _isSwapping;

    /// <summary>
    /// 今見えているビューのIndex 0-1
    /// </summary>
    private int _viewIndex;
    private int viewIndex
    {
        set
        {
            // The value wraps modulo 2, so ++viewIndex in swapEditView alternates 0, 1, 0.
            _viewIndex = value % 2;
        }
        get { return _viewIndex; }
    }
    private int viewIndexNext
    {
        // The other of the two views (0 gives 1, 1 gives 0): the hidden one that receives the next
        // wall before a slide.
        get { return (viewIndex + 1) % 2; }
    }

    /// <summary>
    /// ページ番号1以上3以下
    /// </summary>
    private int _pageNo;
	public int pageNo
    {
        set
        {
            // Page changes requested during the slide animation are dropped, not queued, so a
            // second change cannot refill the incoming view mid-animation.
            if (_isSwapping) return;
            int oldPageNo = _pageNo;
            // Clamps to 1..3, so for example 4 becomes 3; on page 3 that equals the old page and
            // nothing slides.
            if (value < 1)
            {
                value = 1;
            }
            int max = 3;
            if (value > max)
            {
                value = max;
            }
            // Both buttons are re-enabled first, then the one pointing past an end is hidden; on
            // page 2 both stay visible.
            _buttons.previous.gameObject.SetActive(true);
            _buttons.next.gameObject.SetActive(true);
            if (value == 1)
            {
                _buttons.previous.gameObject.SetActive(false);
            }
            if (value == max)
            {
                _buttons.next.gameObject.SetActive(false);
            }
            _pageNo = value;
            _indicator.activePageNumber = _pageNo;

            // An old page of 0 marks the initial assignment from setupDefenseInfo. It only sets
            // the mini map highlight, with no refill or animation, because the visible view was
            // already filled there.
            if (oldPageNo == 0)
            {
                foreach (var mm in _miniViews)
                {
                    mm.isActive = false;
                }
                _miniViews[value - 1].isActive = true;
            }
            else if (oldPageNo != value)
            {
                _miniViews[oldPageNo - 1].isActive = false;
                _miniViews[value - 1].isActive = true;
                // The hidden view is filled before the slide so it arrives showing the new wall;
                // for example, going from page 3 to page 2 loads wall index 1 and slides left.
                updateEditView(value - 1, viewIndexNext);

                int dirType;
                if( oldPageNo > value ) {
                    dirType = (int)GUI_TownB_EditView.Direction.left;
                } else {
                    dirType = (int)GUI_TownB_EditView.Direction.right;
                }
                swapEditView((GUI_TownB_EditView.Direction)dirType);
            }

            // Read through the getter after _pageNo is stored, so the underline follows the
            // clamped page.
            side.WallCostInfo.showUnderLine(pageNo - 1);
        }
        get
        {
            return _pageNo;
        }
    }

    /// <summary>
    /// 画面を開く.
    /// </summary>
    /// <param name="no"></param>
    private int _wallNo;
    /// <summary>
    /// no is a zero-based wall index; showing turns it into page no + 1. The edit flag is reset
    /// here and set again by each edit below.
    /// </summary>
    public void show(int no)
    {
        _wallNo = no;
		controller.Open( GUIEnum.MainContents.EditDefense );

        // 作戦編成の編集フラグを未編集へ
        ShareDefenseDB.ins.isAddBossGuardian = false;
    }

    public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel panel)
    {
        _wallInfoPanel.leftAnchor.target = layout.middleTransform;
        _wallInfoPanel.topAnchor.target = layout.middleTransform;

        _editArea.rightAnchor.target = layout.middleTransform;
        _editArea.bottomAnchor.target = layout.middleTransform;
    }

    kgGesture _kgGesture;
    /// <summary>
    /// Fetched in Awake so the component exists when observeEvt, called from Start, subscribes to
    /// its swipe event.
    /// </summary>
    private void Awake()
    {
        _kgGesture = GetComponent<kgGesture>();
    }


    private void Start()
    {
        observeEvt();
    }

    private void OnEnable()
    {
        side.WallCostInfo.show(true);
        side.WallCostInfo.updateUi();
    }

    private void OnDisable()
    {
        side.hide();
    }


    /// <summary>
    /// Converts the stored zero-based wall into a page number; for example, wall 0 opens page 1.
    /// </summary>
    protected override void showing()
    {
        refresh(_wallNo + 1);
    }

    /// <summary>
    /// Refuses to close while the wall cost is over the castle limit and hands back the alert title
    /// and text; the preview button reuses this check.
    /// </summary>
    public override bool checkClose(out string title, out string content)
    {
        title = string.Empty;
        content = string.Empty;

        if (side.WallCostInfo.isOverCastleLimit)
        {
            title = "コストオーバーです";
            content = "城壁コストが上限コスト以下になるように\n武将を入れ替えてください。";
            
            return false;
        }

        return true;
    }

    /// <summary>
    /// 通信が挟まる設定
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public override bool checkCloseAsync(System.Action<bool> action)
    {
        // コストを満たしているので配置設定を反映して、エラーは無さそうなので成功コールバック
        GUI_ServerCommunicate.Instance.communicating = true;
        // The communicating flag is raised before the request and lowered first thing in the
        // callback, whatever the result.
        ShareDefenseDB.ins.ApplyDefenseAsync( 
            delegate(Share.SERVER_DEFENSE_CODE defenseCode, Share.SERVER_CODE serverCode)
            {
                GUI_ServerCommunicate.Instance.communicating = false;

                // If either code is not OK, the call counts as a failure: a server error alert is
                // shown and action receives false.
                if (defenseCode != Share.SERVER_DEFENSE_CODE.OK || serverCode != Share.SERVER_CODE.OK)
                {
                    GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                    alert.closeOnly = false; // 呼び出し時に指定されたコールバックによって獄所に戻るので false
                    alert.showServerCommonError((int)defenseCode, serverCode, null);

                    // 失敗
                    action(false);
                }
                else
                {
                    action(true);
                }
            }
        );

        // Returns true at once; the real outcome arrives later through action.
        return true;
    }

    #region Event-Method

    /// <summary>
    /// 武将交換
    /// </summary>
    /// <param name="troops"></param>
    public void exchangeTroops(Share.TroopsData troops)
    {
        // 交換前の武将.
        int oldTroopsUid = troops != null ? troops.Uid : 0;

        // スロットの武将を交換.
        GUI_TownB_EditDefenseProperties prop = _views[viewIndex].view;
        // The edited slot is the one last tapped in the visible view (prop.slotIndex); the passed
        // troops' Uid, or 0 for null, is written into it.
        Share.CastleWallInformation castleWallInfo = _defenseInfo.GetCastelWallInfo(prop.wallIndex);

        // 更新後の武将Uid.
        int sameSlotIndex = castleWallInfo.SetTroopsUid(prop.slotIndex, oldTroopsUid);

        GUI_TownB_WallMiniMapView mm = _miniViews[prop.wallIndex];
        mm.exchangeTroops(troops, prop.slotIndex);

        //編成画面の再作成（スロット交換前の武将を生成し、交換を行う）
        prop.setTroopsData(prop.slotIndex, troops);

        // 重複したので入れ替える
        if (sameSlotIndex >= 0)
        {
            // The code treats a non-negative result from SetTroopsUid as another slot of the same
            // wall whose content changed; that slot's troops are re-read by Uid and redrawn in
            // both the view and the mini map.
            Share.TroopsData dupTroops = ShareTroopsDB.inst.GetTroopsDataByUid(castleWallInfo.GetTroopsUid(sameSlotIndex));
            prop.setTroopsData(sameSlotIndex, dupTroops);
            mm.exchangeTroops(dupTroops, sameSlotIndex);
        }

        // The shown HP is the base DefensePower plus this wall's addition HP, recomputed after the
        // slot change.
        int hp = _defenseInfo.GetCastleWallAdditionHp( prop.wallIndex);
        prop.setHp(ShareFactoryDB.Instance.GetDefenseData().DefensePower, hp);

        // 作戦編成の編集フラグを編集に
        ShareDefenseDB.ins.isAddBossGuardian = true;
    }

    /// <summary>
    /// 使用する守護御武将の交換
    /// </summary>
    /// <param name="guardian"> 守護御武将データ</param>
    public void exhangeGuardian(Share.GuardianData guardian)
    {
        // guardian is dereferenced at once, so it must be non-null. Its UniqNo becomes the wall's
        // guardianUid, while the mini map receives its GuardianNo.
        GUI_TownB_EditDefenseProperties prop = _views[viewIndex].view;
        int guardianUid = guardian.UniqNo;
        Share.CastleWallInformation castleWallInfo = _defenseInfo.GetCastelWallInfo(prop.wallIndex);
        castleWallInfo.guardianUid = guardianUid;
        prop.exhangeGuardian(guardian);

        int hp = _defenseInfo.GetCastleWallAdditionHp(prop.wallIndex);
        prop.setHp(ShareFactoryDB.Instance.GetDefenseData().DefensePower, hp);

        GUI_TownB_WallMiniMapView mm = _miniViews[prop.wallIndex];
        mm.exchangeGurdian(guardian.GuardianNo);

        // 作戦編成の編集フラグを編集に
        ShareDefenseDB.ins.isAddBossGuardian = true;
    }

    #endregion Event-Method

    /// <summary>
    /// The defense data is reloaded first because setupDefenseInfo and all three updateMiniMap
    /// calls read _defenseInfo; the default of 1 opens the first page.
    /// </summary>
    private void refresh(int no = 1)
    {
        loadDefenseData();
        setupDefenseInfo(no);
        for (int i = 0; i < 3; i++) // 最大の作戦数
        {
            updateMiniMap(i);
        }
    }

    /// <summary>
    /// 防衛データをとってくる
    /// </summary>
    private void loadDefenseData()
    {
        ShareDefenseDB db = ShareDefenseDB.ins;
        _defenseInfo = (Share.DefenseInformation)db.GetDefenseInfo();
    }

    /// <summary>
    /// 防衛データを元に画面を設定
    /// </summary>
    private void setupDefenseInfo(int no = 1)
    {
        // The two views are created only on the first refresh, from the first two property panels;
        // later refreshes reuse them.
        if (_views[0] == null)
        {
			// ビュー初期化
            for (int i = 0; i < 2; i++)
            {
                GUI_TownB_EditDefenseProperties prop = _props[i];
                prop.setupSimpleViews();
                // The panel's Start reads _editDefense.controller, so this reference has to be in
                // place before that Start runs.
                prop._editDefense = this;
                _views[i] = new GUI_TownB_EditView<GUI_TownB_EditDefenseProperties>(prop);
            }
        }
        // The visible view gets wall no-1 and the other view is hidden. Resetting _pageNo to 0
        // sends the next assignment down the setter's initial path. For example, no = 2 shows wall
        // index 1 on page 2.
        updateEditView(no-1, viewIndex);
        _views[viewIndexNext].hide();
        _pageNo = 0;
        pageNo = no;
    }

    /// <summary>
    /// 防衛ラインのミニ防衛マップ
    /// </summary>
    /// <param name="wallIndex">防衛ライン番号</param>
    private void updateMiniMap(int wallIndex)
    {
        ShareTroopsDB ts = ShareTroopsDB.inst;
        Share.CastleWallInformation castleWallInfo = _defenseInfo.GetCastelWallInfo(wallIndex);
        // 武将インデクス
        int[] troopsUids = castleWallInfo.GetTroopsUids();
        // troopsIds stays null when the wall has no troop Uids, and the mini map treats null as a
        // guardian line; a Uid with no troops data maps to No 0, which hides that slot.
        int[] troopsIds = null;
        if (troopsUids != null)
        {
            troopsIds = troopsUids.Select(troopsUid =>
            {
                Share.TroopsData troops = ts.GetTroopsDataByUid(troopsUid);
                return troops == null ? 0 : troops.No;
            }).ToArray();
        }

        Share.GuardianData guardian = ShareDefenseDB.ins.GetGuardianDataByUid(castleWallInfo.guardianUid);
        // Guardian No 0 is passed when guardianUid matches no guardian.
        int guardianIndex = guardian != null ? guardian.GuardianNo : 0;

        _miniViews[wallIndex].SetDataNo(troopsIds, guardianIndex);
    }

    /// <summary>
    /// 編集中のウィンドウの更新
    /// </summary>
    /// <param name="wallNo">防衛ライン番号</param>
    /// <param name="viewIndex">更新するビューのIndex</param>
    private void updateEditView( int wallNo, int viewIndex)
    {
        // The viewIndex parameter shadows the property, so the caller chooses which of the two
        // views is filled.
        GUI_TownB_EditDefenseProperties prop = _views[viewIndex].view;
        Share.CastleWallInformation castleWallInfo = _defenseInfo.GetCastelWallInfo( wallNo);
        prop.setWallinfo(castleWallInfo);
    }

    private void observeEvt()
    {
        ShareAction shareAction = ShareAction.Instance;
        // 前へ
        _buttons.previous.onClick.Add(new EventDelegate(delegate()
		{ 
			// Steps go through the clamping setter, so no bounds check is needed here.
			--pageNo; 
		}));
        // 次へ
        _buttons.next.onClick.Add(new EventDelegate(delegate()
		{ 
			++pageNo;
		}));

        _buttons.swap1_2.onClick.Add(new EventDelegate(delegate()
        {
            // Walls are zero-based here, so swap1_2 swaps indices 0 and 1.
            swapWall(0, 1);
        }));
        _buttons.swap2_3.onClick.Add(new EventDelegate(delegate()
        {
            swapWall(1, 2);
        }));

        _kgGesture.swipeEvt += delegate(kgGesture.Direction dir)
        {
            // swapEditView clears isButtonUse while it animates, so swipes during a slide are
            // ignored.
            if (!SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse) return;

            switch (dir)
            {
                // A left swipe goes to the previous page and a right swipe to the next.
                case kgGesture.Direction.left:
                    shareAction.GameAction(Share.ACTION.SELECT);
                    pageNo--;
                    break;
                case kgGesture.Direction.right:
                    shareAction.GameAction(Share.ACTION.SELECT);
                    pageNo++;
                    break;
            }
        };

        _indicator.onClick += delegate(int index)
        {
            shareAction.GameAction(Share.ACTION.SELECT);
            // index is assigned as a page number, so the setter's 1..3 clamp applies.
            pageNo = index;
        };
        
        for( int i=0; i<_miniViews.Length; i++)
        {
            GUI_TownB_WallMiniMapView view = _miniViews[i];
            // noIndex copies i because a for loop has one shared variable, and without the copy
            // every handler would see its final value.
            int noIndex = i;
            UIEventListener.Get(view.gameObject).onClick += delegate(GameObject obj)
            {
                shareAction.GameAction(Share.ACTION.SELECT);
                pageNo = noIndex+1;
            };

            UIEventListener.BoolDelegate onPress = UIEventListener.Get(view.gameObject).onPress;
            // Delegate.Combine keeps any handler already on onPress and appends the scale
            // feedback.
            UIEventListener.Get(view.gameObject).onPress = (UIEventListener.BoolDelegate)System.Delegate.Combine(onPress, new UIEventListener.BoolDelegate(
                delegate(GameObject obj, bool isPressed)
                {
                    // When pressed, the mini map shrinks to 0.9; on release it jumps to 1.1 and
                    // iTween eases it back to 1 over 0.15 seconds with easeOutBack.
                    if( isPressed )
                    {
                        obj.transform.localScale = Vector3.one*0.9f;
                    }
                    else
                    {
                        obj.transform.localScale = Vector3.one * 1.1f;
                        iTween.ScaleTo(obj, iTween.Hash("scale", Vector3.one, "time", 0.15f, "easetype", iTween.EaseType.easeOutBack));
                    }
                }
            ));
        }

        

        // 自動編成ボタン
        UIEventListener.Get(_buttons.autoSetting.gameObject).onClick += delegate(GameObject go)
        {
            // ランダムに編成
            ShareDefenseDB.ins.RandomEditDefenseInfo();
            // Refreshing at the current page rebuilds the views and mini maps from the randomized
            // data without changing the page.
            refresh(pageNo);
            side.WallCostInfo.updateUi();

            // dirtyフラグを編集済みに
            ShareDefenseDB.ins.isAddBossGuardian = true;
        };
        // プレビューボタン
        UIEventListener.Get(_buttons.preview.gameObject).onClick += delegate(GameObject go)
        {
            string title;
            string content;
            // Preview is refused with the same cost-over message as closing, and the alert's panel
            // depth is set to 1000 before it is shown.
            if (!checkClose(out title, out content))
            {
                // コストオーバー表示
                GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                alert.thisWindow.panelDepth = 1000;
                alert.show(title, content);
                return;
            }
            EventDelegate.Execute(SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.PreviewButton);
        };
    }

    /// <summary>
    /// ビューを入れ替えるアニメーション
    /// </summary>
    /// <param name="dirType">アニメーションの向き</param>
    private void swapEditView(GUI_TownB_EditView.Direction dirType)
    {
        // _isSwapping and isButtonUse are restored only in the fade-in callback, so page changes
        // and swipes stay blocked until the incoming view has finished.
        _isSwapping = true;
        SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse = false;
        GUI_TownB_EditView<GUI_TownB_EditDefenseProperties> prev = _views[viewIndex];
        prev.fadeout(dirType);
        GUI_TownB_EditView<GUI_TownB_EditDefenseProperties> next = _views[viewIndexNext];
        next.fadein(dirType, delegate(){
            SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse = true;
            _isSwapping = false;
        });
        // viewIndex flips right away, not in the callback, so _views[viewIndex] already refers to
        // the incoming view during the animation.
        ++viewIndex;
    }


    /// <summary>
    /// 作戦の入れ替え
    /// </summary>
    private void swapWall(int targetIndex, int otherIndex)
    {
        // After the data swap, the visible view is reloaded only when it shows one of the two
        // walls; for example, on page 2, swap2_3 (indices 1 and 2) reloads wall index 1.
        _defenseInfo.SwapWall(targetIndex, otherIndex);

        if (pageNo - 1 == targetIndex || pageNo - 1 == otherIndex)
        {
            updateEditView(pageNo - 1, viewIndex);
        }

        updateMiniMap(targetIndex);
        updateMiniMap(otherIndex);
        side.WallCostInfo.updateUi();

        side.WallCostInfo.showUnderLine(pageNo - 1);

        // 作戦編成の編集フラグを編集に
        ShareDefenseDB.ins.isAddBossGuardian = true;
    }
}
