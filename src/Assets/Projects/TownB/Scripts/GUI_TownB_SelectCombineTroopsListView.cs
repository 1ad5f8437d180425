/*
 * Drives the troop list used to pick up to five combine materials for a base troop. The
 * constructor collects the uids of troops placed in parties or in non-guardian defense entries
 * into _equipTroopsUid, which later blocks those troops. selectTroopsUid toggles a troop in the
 * list taken from ShareCombine.Instance and then redraws the affected cells through the private
 * updateUi. _combinedUnitViews records which view shows each selected slot, so that removing an
 * earlier pick can renumber the later ones.
 */
using UnityEngine;
using System.Collections.Generic;
using evrovel.unity.linq;
using System.Linq;
using SelectError = Share.SELECT_ERROR;


public class GUI_TownB_SelectCombineTroopsListView: GUI_TownB_TroopsListView{
    Share.TroopsData _baseData;
    List<Share.TroopsData> _combinedLst;
    GUI_TownB_UnitSimpleView[] _combinedUnitViews;


    public GUI_TownB_SelectCombineTroopsListView(Share.TroopsData baseData) : base(GUIEnum.UnitSimpleViewType.withWeapon){
        _baseData = baseData;
        _combinedLst = ShareCombine.Instance.combinedTroopsLst;
        // Five slots match the cap checked in selectTroopsUid, so an index into _combinedLst stays
        // in range here while the list holds at most five entries.
        _combinedUnitViews = new GUI_TownB_UnitSimpleView[5];

        //編成に使われている武将を表示しないように。
        var trougesparty = ShareTroopsDB.inst.GetParties ();
        // Uids of 0 are dropped, and a troop placed in several parties appears only once.
        var filteredUids =  trougesparty.SelectMany (x =>  x.GetTroopsUids() ) .Distinct () .Where (x => x != 0);

        var defDef = ShareDefenseDB.ins.GetDefenseInfo ();

        // Null defense entries and guardian entries are skipped, so only the other defense
        // placements count as in use.
        var defDef2 = defDef .Where (x => x != null && !x.isGuardian)
                                .SelectMany (x => x.GetTroopsUids())
                                .Distinct()
                                .Where (x => x != 0);

        // Every troop in this merged set is drawn with the in-use label and SELECT_ERROR.USED.
        _equipTroopsUid = filteredUids.Concat (defDef2) .Distinct() .ToArray();
    }

    public override void updateUi(int cnt, Share.TroopsData[] data, GUI_TownB_UnitSimpleView[] view){
        // The base draws the cell first; the private overload then overlays the selection number
        // or status label.
        base.updateUi (cnt, data, view);
        updateUi (data, view);
    }

    /// <summary>
    /// Returns true only when the troop was already picked and has been removed; adding it, or
    /// ignoring it because five are already picked, returns false.
    /// </summary>
    public bool selectTroopsUid(Share.TroopsData troupsData , GUI_TownB_UnitSimpleView simpleView){
        var combineIndex = _combinedLst.IndexOf (troupsData);
        if (combineIndex < 0) {
            if (_combinedLst.Count < 5) {
                _combinedLst.Add (troupsData);
                updateUi (new [] { troupsData }, new[] { simpleView });
            }
        } else {
            simpleView.lvg = 0;
            _combinedLst.RemoveAt (combineIndex);
            updateUi (new [] {  troupsData }, new[] { simpleView });
            // Entries after the removed one have shifted down by one, so their views are redrawn;
            // e.g. with [A,B,C], removing A redraws B as 1 and C as 2.
            for (int i = combineIndex; i < _combinedLst.Count; i++) {
                var ss = _combinedLst [i];
                var vv = _combinedUnitViews.FirstOrDefault (a => a != null && a.data != null && a.data == ss);
                if (ss != null && vv != null) {
                    updateUi (new []{ ss }, new[]{ vv });
                }
            }
            return true;
        }
        return false;
    }

    void updateUi(Share.TroopsData[] data , GUI_TownB_UnitSimpleView[] views){
        // Only the shorter of the two arrays is walked, so mismatched lengths do not index out of
        // range.
        var len = Mathf.Min (data.Length, views.Length);
        for (int i = 0; i < len; i++) {
            var simple = views [i];
            var troops = data [i];

            var combineIndex = _combinedLst.IndexOf (troops);
            if (0 <= combineIndex) {
                // The label is the 1-based slot number, and the view is stored at that slot for
                // later renumbering.
                simple.showInfoLabelWithFrame ( (combineIndex + 1).ToString(), 46);
                simple.lvg = 1;
                simple.selectError = SelectError.NONE;
                _combinedUnitViews [combineIndex] = simple;
            } else {
                // The troop is not picked, so any slot still pointing at this view is cleared.
                var currentIndex = _combinedUnitViews.kgIndexOf (a => a == simple);
                if (0 <= currentIndex) {
                    simple.lvg = 0;
                    simple.hideInfoLabel ();
                    _combinedUnitViews [currentIndex] = null;
                }

                simple.hideInfoLabel ();
                simple.lvg = 0;
                simple.selectError = SelectError.NONE;

                // The checks run in order and the first match wins; only the in-use, locked and
                // power-up-max cases set a selectError, while the limit-exceed and skill-up cases
                // only add a label.
                if( _equipTroopsUid.Any(a=> a == troops.Uid) ){
                    simple.lvg = 1;
                    simple.showInfoLabelWithFrame ("使用中",Color.red,92);
                    simple.selectError = SelectError.USED;
                }else if( troops.IsLocked ){
                    simple.lvg = 1;
                    simple.showInfoLabel ("保護");
                    simple.selectError = SelectError.USED;
                }else if( _baseData.CanLimitExceed (troops.No)){
                    simple.showInfoLabel ("限界突破",Color.cyan);
                } else if( _baseData.CanSkillLevelUp(troops.TroopsInfo)){
                    simple.showInfoLabel ("SPアップ",Color.green);
                } else if (_baseData.IsPowerUpMax) {
                    simple.lvg = 1;
                    simple.showInfoLabel ("選択不可");
                    simple.selectError = SelectError.COMPOSITION;
                }
            }
        }
    }
}
