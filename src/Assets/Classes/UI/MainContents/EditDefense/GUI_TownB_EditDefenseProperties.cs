/*
 * Builds and fills the edit panel for one defense wall. setupSimpleViews creates five troop slots
 * and one guardian slot from prefabs. setWallinfo then shows either the guardian slot or the troop
 * slots, depending on the wall's isGuardian flag. Start wires taps: a troop tap stores slotIndex
 * and opens the troops list for that wall and slot, and GUI_TownB_EditDefense.exchangeTroops later
 * reads slotIndex to know which slot to change. setupSimpleViews must run before setWallinfo and
 * Start, which index the created views.
 */
using UnityEngine;
using System.Linq;
using evrovel.unity;

/// <summary>
/// 守護武将と防衛武将のInfoを表示するSimpleViewを管理するクラス
/// </summary>
public class GUI_TownB_EditDefenseProperties : MonoBehaviour
{
    [System.Serializable]
    private class Setup
    {
        public UISprite parentOfSimpleViews;
        public UISprite indexSpritePrefab;
        public GUI_TownB_UnitSimpleView unitSimpleViewPrefab;
        public GUI_TownB_GuardianSimpleView guardianSimpleViewPrefab;
        public UnityEngine.RectOffset simpleViewsMergin;
        /// <summary>
        /// unitMargin is the gap between neighbouring troop slots; addDepth is passed to addDepth
        /// on every created slot.
        /// </summary>
        public float unitMargin = 2f;
        public int addDepth = 20;
    }
    [SerializeField]
    Setup _setup;

	#region Labels
	[System.Serializable]
	public class Labels
	{
        public UILabel title;
        public UILabel hp;
    }
	#endregion
	[SerializeField]
	Labels _labels;
	
	#region Properties 
    
    /// <summary>
    /// 防衛武将情報を表すユニットボタンGUI
    /// </summary>
    GUI_TownB_UnitSimpleView[] _unitSimpleViews;

    /// <summary>
    /// 守護武将情報を表すユニットボタンGUI
    /// </summary>
    GUI_TownB_GuardianSimpleView _guardianSimpleView;

	public int _wallNo;
    public int wallNo
    {
        get { return _wallNo; }
        private set 
        {
            _wallNo = value;
            // A wall number of 3 gets the final-line title; any other number is formatted into the
            // numbered title.
            if (_wallNo == 3)
            {
                _labels.title.text = string.Format("最終防衛ライン");
            }
            else
            {
                _labels.title.text = string.Format("防衛ライン{0}", _wallNo);
            }
        }
    }
    /// <summary>
    /// 0スタートの作戦番号
    /// </summary>
    public int wallIndex
    {
        // Zero-based form of wallNo (wallNo 1 gives 0); GUI_TownB_EditDefense uses it to index
        // _miniViews and GetCastelWallInfo.
        get { return _wallNo - 1; }
    }

	/// <summary>
	/// 選択した枠位置（城壁から紐づく武将）
	/// </summary>
	public int slotIndex
	{
		// Set only by a troop-slot tap in observeUiEvent; until then it is 0.
		get { return _slotIndex; }
		private set{ _slotIndex = value;}
	}
	int _slotIndex;
	/// <summary>
	/// 組み込む武将達（城壁の実体）
	/// </summary>
	Share.CastleWallInformation _wallInfo;

    public GUI_TownB_EditDefense _editDefense { get; set; }

    #endregion Properties

    private void Start()
    {
        observeUiEvent();
    }

    /// <summary>
    /// 防衛ライン情報から画面を設定する
    /// </summary>
    /// <param name="info">防衛ライン情報</param>
    public void setWallinfo(Share.CastleWallInformation info)
    {
        _wallInfo = info;
        // Assigned through its setter, so the title label updates together with the data.
        wallNo = info.wallNo;

        // 出撃中防衛ラインの場合
        if (info.isGuardian)
        {
            // For a guardian line, all five troop slots are hidden and only the guardian slot is
            // shown.
            foreach (GUI_TownB_UnitSimpleView view in _unitSimpleViews)
            {
                view.hide();
            }

            // 守護御武将状態の表示
            Share.GuardianData g = info.getGuardianData();
            _guardianSimpleView.setDataFromGuardianData(g);
            _guardianSimpleView.show();
        }
        else       // 待機中防衛ラインの場合
        {
            _guardianSimpleView.hide();

            // SimpleViewに武将情報を設定する
            Share.TroopsData[] troops = info.GetTroops();
            // Only as many slots as GetTroops returns are filled and shown, so that array may hold
            // at most five entries; slots beyond it are left untouched.
            for (int i = 0; i < troops.Length; i++)
            {
                GUI_TownB_UnitSimpleView unitView = _unitSimpleViews[i];
                setTroopsData(i, troops[i]);
                unitView.show();
            }   
        }

        // 防衛HPを設定
        Share.DefenseInformation defense = ShareDefenseDB.ins.GetDefenseInfo();
        // The base is the factory DefensePower; the addition comes from the current defense info
        // for this wall's index.
        int hp = defense.GetCastleWallAdditionHp(info.index);
        setHp(ShareFactoryDB.Instance.GetDefenseData().DefensePower, hp);
    }

    /// <summary>
    /// 防衛力を設定
    /// </summary>
    /// <param name="hp"></param>
    public void setHp(int hp, int hpAdd)
    {
        // Both values are capped at 9999999, and the addition appears only when positive: (120000,
        // 3500) shows 120000+3500, while (120000, 0) shows 120000.
        int hpMax = 9999999;
        if (hp > hpMax)
        {
            hp = hpMax;
        }
        if (hpAdd > hpMax)
        {
            hpAdd = hpMax;
        }
        string hpText = hp.ToString();
        if (hpAdd > 0)
        {
            hpText = string.Concat(hpText, "+", hpAdd.ToString());
        }
        _labels.hp.text = hpText;
    }

    /// <summary>
    /// ユニットボタンを武将情報で更新する
    /// </summary>
    /// <param name="index">対象ユニットのインデックス</param>
    /// <param name="troops">対象武将情報</param>
    public void setTroopsData(int index, Share.TroopsData troops)
    {
        GUI_TownB_UnitSimpleView target = _unitSimpleViews[index];
        // A null troops is still passed to the view before the early return, so empty slots are
        // redrawn too.
        target.setDataFromTroopsInfo(troops);
        if (troops == null)
        {
            return;
        }
        target.ࡶ = Share.UNIT_SLOT_TYPE.SUB;
    }

    /// <summary>
    /// 守護御武将ユニットボタンを生成した守護御武将情報で設定する.
    /// </summary>
    /// <param name="guardian">守護御武将情報</param>
    public void exhangeGuardian(Share.GuardianData guardian)
    {
        _guardianSimpleView.setDataFromGuardianData(guardian);
    }

    private void observeUiEvent( )
    {
        ShareAction shareAction = ShareAction.Instance;
        GUI_TownB_MainContentController contentCtrl = _editDefense.controller;
        
        // Tapping the guardian slot opens the guardian selection list for this wall's index.
        _guardianSimpleView.onClick += delegate(GUI_TownB_SimpleView view)
        {
            shareAction.GameAction(Share.ACTION.TAP);
            contentCtrl.getContents<GUI_TownB_GuardianList>().showSelectDefense(_wallInfo.index);
        };

        _guardianSimpleView.onLongPressed += delegate(GUI_TownB_SimpleView view)
        {
            // A long press on an empty slot does nothing; otherwise the status screen receives the
            // slot's data.
            if (view.data == null) return;
            shareAction.GameAction(Share.ACTION.LONG_PRESS);
            _editDefense.controller.getContents<GUI_TownB_GuardianStatus>().show(_guardianSimpleView.data as Share.GuardianData, true);
        };

        for (int i = 0; i < _unitSimpleViews.Length; i++)
        {
            // slotIndex copies i so each handler keeps its own slot. The tap stores it in the
            // property before opening the troops list, and the later exchange relies on that
            // value.
            int slotIndex = i;
            _unitSimpleViews[i].onClick += delegate(GUI_TownB_SimpleView view)
            {
                shareAction.GameAction(Share.ACTION.TAP);
                this.slotIndex = slotIndex;
                contentCtrl.getContents<GUI_TownB_TroopsList>().showSelectDefense(_wallInfo.index, slotIndex);
            };

            _unitSimpleViews[i].onLongPressed += delegate(GUI_TownB_SimpleView view)
            {
                if (view.data == null) return;
                shareAction.GameAction(Share.ACTION.LONG_PRESS);
                contentCtrl.getContents<GUI_TownB_TroopsStatus>().Show(view.data as Share.TroopsData, true);
            };
        }
    }

    /// <summary>
    /// 武将スロット情報
    /// </summary>
    /// <returns></returns>
    private int[] getSlotIndices()
    {
        GUI_TownB_UnitSimpleView[] view = _unitSimpleViews;
        // Returns one troop Uid per slot, in slot order, with 0 for a slot holding no troops data.
        return view.Select(v =>
            {
                Share.TroopsData data = v.data as Share.TroopsData;
                return data == null ? 0 : data.Uid;
            }).ToArray();
    }

    /// <summary>
    /// SimpleViewを
    /// Prefabから生成し、並べる
    /// </summary>
    public void setupSimpleViews()
    {
        UISprite viewsParent = _setup.parentOfSimpleViews;
        // Five slots are built, so the row is five slot widths plus four margins wide; 100-wide
        // slots with a margin of 2 give 508.
        int viewCount = 5;
        float width;
        float height;
        {
            Vector2 viewSize = _setup.unitSimpleViewPrefab.size();
            width = viewSize.x * viewCount + (viewCount - 1) * _setup.unitMargin;   // viewを5つ並べるだけだから（倍低くない）
            height = viewSize.y;
            _unitSimpleViews = new GUI_TownB_UnitSimpleView[viewCount];
        }
        float posX = 0;
        for (int i = 0; i < viewCount; i++)
        {
            GameObject viewObj = NGUITools.AddChild(viewsParent.gameObject, _setup.unitSimpleViewPrefab.gameObject);
            viewObj.name = _setup.unitSimpleViewPrefab.gameObject.name + i.ToString();
            GUI_TownB_UnitSimpleView view = viewObj.GetComponent<GUI_TownB_UnitSimpleView>();
            view.addButtonComponent();
            view.addDepth(_setup.addDepth);
            view.ࡨ = GUIEnum.UnitSimpleViewType.defense;
            
            // Slots are centred on the parent at x = -width/2 + w/2 + (w + margin) * i, so with
            // the numbers above x runs -204, -102, 0, 102, 204; y is 0 because the row height
            // equals the slot height.
            Vector3 pos = new Vector3(-width / 2 + (view.size().x) / 2 + (view.size().x + _setup.unitMargin) * i, height / 2 - view.size().y / 2, 0);
            view.transform.localPosition = pos;
            posX += view.size().x + _setup.unitMargin;

            UIDragScrollView dragScrollView = viewObj.GetComponent<UIDragScrollView>();
            if (dragScrollView != null)
            {
                // Any UIDragScrollView on the copied prefab is removed at once with
                // DestroyImmediate.
                Object.DestroyImmediate(dragScrollView);
            }

            _unitSimpleViews[i] = view;

            // 配置番号
            viewObj = NGUITools.AddChild(view.gameObject, _setup.indexSpritePrefab.gameObject);
            viewObj.name = _setup.indexSpritePrefab.name;
            int panelSpriteWidth = _setup.indexSpritePrefab.width;
            // The number badge's left edge lines up with the slot's left edge and its centre sits
            // 10 units above the slot's top; its label shows the one-based slot number.
            pos = new Vector3(-(view.size().x) / 2 + (panelSpriteWidth) / 2, view.size().y / 2 + 10, 0); // 上部に位置する
            viewObj.transform.localPosition = pos;
            viewObj.transform.findComponentInChildren<UILabel>(false).text = (i+1).ToString();
        }
        UnityEngine.RectOffset merigin = _setup.simpleViewsMergin;
        // The parent sprite is sized to the row plus the configured margin on each side.
        viewsParent.width = (int)(width + merigin.left + merigin.right);
        viewsParent.height = (int)(height + merigin.top + merigin.bottom);

        GameObject obj = NGUITools.AddChild(viewsParent.gameObject, _setup.guardianSimpleViewPrefab.gameObject);
        obj.name = _setup.guardianSimpleViewPrefab.gameObject.name;
        GUI_TownB_GuardianSimpleView guardian = obj.GetComponent<GUI_TownB_GuardianSimpleView>();
        guardian.addButtonComponent();
        // Guardian x = -width/2 + gw/2 + (parentWidth - gw)/2; a width of 508, left and right
        // margins of 10 (parent 528) and a 200-wide guardian give x = 10.
        Vector3 vec = new Vector3(-width / 2 + guardian.size().x / 2 + (viewsParent.width - guardian.size().x) / 2, 0, 0);
        guardian.transform.localPosition = vec;
        guardian.addDepth(_setup.addDepth);
        _guardianSimpleView = guardian;
        // The guardian slot starts inactive until setWallinfo chooses between guardian and troop
        // display.
        obj.SetActive(false);
    }
}
