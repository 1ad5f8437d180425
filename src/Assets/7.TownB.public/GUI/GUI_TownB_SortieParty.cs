/*
 * Shows one party panel with a leader, four sub units and a helper slot, plus the special attack
 * of the leader and of the helper and a party label. Awake creates the six unit views, places the
 * sub units, assigns slot types, and wires long-press to open troop status. SetPartyData fills
 * slots 0–4 and SetHelperData fills slot 5. The long-press handlers read the shared troopsData
 * array by slot index, so they always show whatever data is currently bound.
 */
using UnityEngine;
using System;
using evrovel.unity;
using Share;

public partial class GUI_TownB_SortieParty : MonoBehaviour {

    [SerializeField] GameObject     unitSimpleViewPrefab;
    [SerializeField] Transform      leaderTransform;
    [SerializeField] Transform      subUnitTransform;
    [SerializeField] Transform      helperUnitTransform;
    [SerializeField] UILabel        specialAttackName;
    [SerializeField] UILabel        specialAttackDescription;
    [SerializeField] UILabel        helperSpEnemyName;
    [SerializeField] UILabel        helperSpEnemyDescription;
    [SerializeField] UILabel        partyIndexLabel;
	
    //ここだけ少し特殊でアニメーション用
    public  Transform trans;
    /// <summary>
    /// Both fields are assigned from outside. The sortie confirm screen moves trans and fades
    /// widget.alpha during page tweens.
    /// </summary>
    public  UIWidget  widget;

	public Action onClickEditButton;

    /// <summary>
    /// Slot layout is 0 = leader, 1–4 = sub units, 5 = helper. Entries stay null until set, and
    /// long-press ignores null slots.
    /// </summary>
    TroopsData[]      troopsData = new TroopsData[6];
    GUI_TownB_UnitSimpleView[]     unitSimpleViews;
	GUI_TownB_MainContentController mainContent;

    #region unity events
    void Awake() {
		mainContent = GUI_TownB_MainContentController.instance;
        unitSimpleViews = new GUI_TownB_UnitSimpleView[6];
        unitSimpleViews[0] = NGUITools.AddChild(leaderTransform.gameObject     , unitSimpleViewPrefab).GetComponent<GUI_TownB_UnitSimpleView>();
        unitSimpleViews[1] = NGUITools.AddChild(subUnitTransform.gameObject    , unitSimpleViewPrefab).GetComponent<GUI_TownB_UnitSimpleView>();
        unitSimpleViews[2] = NGUITools.AddChild(subUnitTransform.gameObject    , unitSimpleViewPrefab).GetComponent<GUI_TownB_UnitSimpleView>();
        unitSimpleViews[3] = NGUITools.AddChild(subUnitTransform.gameObject    , unitSimpleViewPrefab).GetComponent<GUI_TownB_UnitSimpleView>();
        unitSimpleViews[4] = NGUITools.AddChild(subUnitTransform.gameObject    , unitSimpleViewPrefab).GetComponent<GUI_TownB_UnitSimpleView>();
        unitSimpleViews[5] = NGUITools.AddChild(helperUnitTransform.gameObject , unitSimpleViewPrefab).GetComponent<GUI_TownB_UnitSimpleView>();
        
        // 位置調整
        unitSimpleViews[1].transform.localPosition =   Vector3.right * -186;
        // The four sub units sit 124 units apart, symmetric around the centre: -186, -62, 62 and
        // 186.
        unitSimpleViews[2].transform.localPosition =   Vector3.right * -62 ;
        unitSimpleViews[3].transform.localPosition =   Vector3.right * 62  ;
        unitSimpleViews[4].transform.localPosition =   Vector3.right * 186 ;
        
        // タイプのセット
        unitSimpleViews[0].ࡶ = UNIT_SLOT_TYPE.LEADER;
        unitSimpleViews[1].ࡶ = UNIT_SLOT_TYPE.SUB;
        unitSimpleViews[2].ࡶ = UNIT_SLOT_TYPE.SUB;
        unitSimpleViews[3].ࡶ = UNIT_SLOT_TYPE.SUB;
        unitSimpleViews[4].ࡶ = UNIT_SLOT_TYPE.SUB;
        unitSimpleViews[5].ࡶ = UNIT_SLOT_TYPE.FRIEND;

        // Every view is scaled to 0.8, raised in depth and made clickable, whatever its slot.
        for (int i = 0; i < unitSimpleViews.Length; i++) {
            var temp       = unitSimpleViews[i];
            temp.ࡨ  = GUIEnum.UnitSimpleViewType.helper;
            temp.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            temp.addDepth (4);
            temp.addButtonComponent();
            
			// The index is copied for each loop pass so every closure keeps its own slot. The
			// helper slot (5) passes false as Show's second argument; the others pass true.
			int index = i;
			bool isHelper = i == 5;

            temp.onLongPressed += (view) => {
                TroopsData currentTroopsData  = troopsData[index];
                if (currentTroopsData == null) {
                    return;
                }
                ShareAction.Instance.GameAction(ACTION.LONG_PRESS, null);
				mainContent.getContents<GUI_TownB_TroopsStatus>().Show(currentTroopsData, !isHelper);
            };
        }
    }
    #endregion


    #region function
    /// <summary>
    /// Copies only the first five entries of the argument, so it needs at least five elements. The
    /// leader in slot 0 must be non-null, because its special attack is read next. Without a
    /// special attack, the name is "なし" and the description is empty.
    /// </summary>
    public void SetPartyData(TroopsData[] attackTroopsData) {
        for (int i = 0; i < 5; i++) {
            troopsData[i] = attackTroopsData[i];
            SetTroopData(unitSimpleViews[i], troopsData[i], false);
        }
        
        var param = troopsData[0].TroopsInfo.SpecialAttack;
        specialAttackName.text = (param != null) ? param.name : "なし";

        if (param == null) {
            specialAttackDescription.text = "";
        } else {

            string desc = param.info;

            specialAttackDescription.text = desc;
        }
    }
    
    // ヘルパーはこっちを呼ぶ
    public void SetHelperData(TroopsData helperTroopsData) {
        // Writes only slot 5, so the party slots set by SetPartyData are left unchanged.
        troopsData[5] = helperTroopsData;
        SetTroopData(unitSimpleViews[5], helperTroopsData, true);

        var param = helperTroopsData.TroopsInfo.SpecialAttack;
        helperSpEnemyName.text = (param != null) ? param.name : "なし";

        if (param == null) {
            helperSpEnemyDescription.text = "";
        } else {
            var text = param.info;

            helperSpEnemyDescription.text = text;
        }
    }

    void SetTroopData(GUI_TownB_UnitSimpleView view, TroopsData troopsData, bool isHelper) {
        view.setTroopsData (troopsData, false);
    }
    #endregion

    #region accecers & mutaters for unity
    public string partyIndex {
        set {
            partyIndexLabel.text = value;

        }
    }
    #endregion
    
    #region for editor
    /// <summary>
    /// Does nothing when no callback is bound. The sortie confirm screen binds one on every
    /// SetPartyData call.
    /// </summary>
    public void OnClickEditButton() {
		if (onClickEditButton != null) {
			onClickEditButton();
		}
    }
    #endregion
}
