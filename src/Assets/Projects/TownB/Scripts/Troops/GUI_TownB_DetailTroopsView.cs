/*
 * Shows the detail panel for one troop: level, skill level, attack, sortie gauge and the
 * experience bar. Awake captures the attack label's colour as the base text colour, turns both
 * value labels white so their colour comes from inline tags, and creates a single simple view from
 * the prefab. setTroopsData fills every label, and setWeaponInfo then rewrites attack and sortie
 * as "before → after" pairs coloured by the change. A long press on the simple view is passed on
 * to longPressedEvt subscribers.
 */
using UnityEngine;
using System;
using evrovel.unity;

public partial class GUI_TownB_DetailTroopsView:MonoBehaviour{

    [SerializeField]
    Setup _setup;
    [SerializeField]
    UIProgressBar _scRequireProgress;
    [SerializeField]
    UILabel _levelLabel;
    [SerializeField]
    UILabel _skillLvLabel;
    [SerializeField]
    UILabel _attackLabel;
    [SerializeField]
    UILabel _sortieLabel;
    [SerializeField]
    UILabel _restExpLabel;

    GUI_TownB_UnitSimpleView _simpleView;
    Color _orgColor;

    Action<Share.TroopsData> _longPressedEvt;
    public event Action<Share.TroopsData> longPressedEvt{
        add{ _longPressedEvt += value;}
        remove{ _longPressedEvt -= value;}
    }

    #region public

    public void setTroopsData(Share.TroopsData data, bool isSkip = false){    
        _simpleView.setDataFromTroopsInfo (data);
        var releaseTroops = data.TroopsInfo;
        // The colour tag opened here is closed by the "[-]" markers in the formats below.
        var grayColor = Utils.UILabelColorText(new Color32(0x50,0x40,0x1f,0));
        var maxString = data.IsLevelMax ? "最大" : data.Level.ToString();
        if (data.CanExceedLimit) {
            var blueColor = Utils.UILabelColorText (Share.TroopsData.SPECIAL_COLOR);
            // The blue tag is opened twice, so the level and the limit-exceed maximum are both
            // blue, with both tags and the outer grey one closed by the markers.
            _levelLabel.text = string.Format ("{0}{1}{2}[-]/{1}{3}[-][-]", grayColor, blueColor, maxString,data.LimitExceedMaxLevel);
        } else {
            _levelLabel.text = string.Format ("{0}{1}/{2}[-]", grayColor, maxString, data.LimitExceedMaxLevel);
        }
        var spInfo = releaseTroops.SpecialAttack;
        // A troop with no special attack, or with a special type of 0, shows "--/--".
        if (spInfo != null && spInfo.SpecialType != 0) {
            _skillLvLabel.text = string.Format ("{0}/{1}", data.SkillLevel, spInfo.SkillLevelMax);
        } else {
            _skillLvLabel.text = "--/--";
        }

        // isSkip switches to the weapon attack and town sortie values in place of BattleAttack and
        // BaseSortieGauge.
        _attackLabel.text = string.Format("{0}{1}[-]", Utils. UILabelColorText (_orgColor), isSkip ? data.AttackWithWeapon : data.BattleAttack);
        _sortieLabel.text = string.Format("{0}{1}[-]", Utils. UILabelColorText (_orgColor), isSkip ? data.TownSortieGauge : data.BaseSortieGauge);
        if (!data.IsLevelMax) {
            _restExpLabel.text = data.onceExp.ToString ();
            var nextExp = ShareTroopsDB.inst.GetTotalExpRequireNextLevelUp( data.Level,data.No, data.LimitExceedCount);
            // A requirement of 0 is replaced by 10000 so the division below never divides by zero.
            if (nextExp == 0) nextExp = 10000;
            // The bar shows one minus the stored fraction, e.g. onceExp 250 of a requirement of
            // 1000 gives 0.75.
            _scRequireProgress.value = 1.0f-(float)data.onceExp/(float)nextExp;
        } else {
            _restExpLabel.text = "--";
            _scRequireProgress.value = 0;
        }
    }


    public void setWeaponInfo(Share.WeaponParameterInformation info){
        // Works from the troop last given to setTroopsData and does nothing if the view holds no
        // TroopsData.
        var troops = _simpleView.data as Share.TroopsData;
        if( troops == null ){
            return;
        }    
        setParameter (_attackLabel, troops.AttackWithWeapon,        troops.GetAttackWithWeapon (info));
        setParameter (_sortieLabel, troops.TownSortieGauge,   troops.GetSortieGaugeWithWeapon (info));
    }

    /// <summary>
    /// A rise colours the new value blue and a drop red, while no change keeps the base colour;
    /// e.g. 100 → 120 shows 120 in blue.
    /// </summary>
    void setParameter(UILabel label, int orgParam, int addParam){
        var diff = addParam - orgParam;
        var color = 0 < diff ? 
            (Color)new Color32 (0,102,255,17) : 
            (diff < 0 ? Color.red : _orgColor);
        label.text = string.Format("{0}{1}　→　{2}{3}[-][-]", Utils. UILabelColorText (_orgColor), orgParam,Utils. UILabelColorText (color),addParam);
    }
    #endregion

    #region private

    void Awake(){
        // The colour must be read before the labels are turned white, or the base colour would be
        // lost.
        _orgColor = _attackLabel.color;
        _attackLabel.color = Color.white;
        _sortieLabel.color = Color.white;
        setupSimpleView ();
    }

    void setupSimpleView(){
        // Existing children are destroyed first so the parent holds only the one simple view
        // created here.
        Utils.DestroyAllChildren (_setup.parentSimpleView);
        _simpleView = NGUITools.AddChild (_setup.parentSimpleView.gameObject, _setup.prefab.gameObject).GetComponent<GUI_TownB_UnitSimpleView>();
        _simpleView.name = _setup.prefab.name;
        _simpleView.addDepth (5);
        _simpleView.addButtonComponent ();
        _simpleView.ࡨ = GUIEnum.UnitSimpleViewType.withWeapon;
        observeEvt ();
    }

    void observeEvt(){
        _simpleView.onLongPressed += (obj) => {
            _longPressedEvt(obj.data as Share.TroopsData);
        };
    }

    [Serializable]
    class Setup{
        public Transform parentSimpleView;
        public GUI_TownB_UnitSimpleView prefab;
    }
    #endregion


}
