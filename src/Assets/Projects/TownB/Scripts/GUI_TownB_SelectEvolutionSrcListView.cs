/*
 * Drives the troop list for picking the source troop of an evolution. The constructor works out
 * each given troop's evolution state once, keyed by uid, and updateUi reads it for every cell
 * drawn. A NO_EVOLUTION troop is dimmed and flagged LIMIT_POWER_UP, and checkSelectTroops accepts
 * only views whose flag is NONE.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GUI_TownB_SelectEvolutionSrcListView : GUI_TownB_TroopsListView{
    Dictionary<int,Share.EVOLUTION_TROOPS_STATE> _canEvolutionLst;
    public GUI_TownB_SelectEvolutionSrcListView(Share.TroopsData[] troopsLst) : base (GUIEnum.UnitSimpleViewType.normal){
        var ins = ShareCombine.Instance;
        // ToDictionary throws on a duplicate uid, and updateUi can only draw troops that were in
        // this array, because it looks states up by key.
        _canEvolutionLst = troopsLst.ToDictionary (a => a.Uid, a => ins.CheckCanEvolutionTroops (a));
    }

    public override void updateUi(int cnt, Share.TroopsData[] data, GUI_TownB_UnitSimpleView[] view){
        base.updateUi (cnt, data, view);
        var len = Mathf.Min (data.Length, view.Length);
        for (int i = 0; i < len; i++) {
            var simpleView = view [i];
            var troopsData = data [i];
            var evoState = _canEvolutionLst [troopsData.Uid];
            if( evoState == Share.EVOLUTION_TROOPS_STATE.NO_EVOLUTION){
                simpleView.lvg = 2;
                simpleView.showInfoLabel("進化限界");
                simpleView.selectError = Share.SELECT_ERROR.LIMIT_POWER_UP;
            }else{
                simpleView.lvg = 0;
                simpleView.hideInfoLabel ();
                simpleView.selectError = Share.SELECT_ERROR.NONE;
                // A troop lacking material is dimmed with lvg 1 but keeps NONE, so it can still be
                // selected.
                if (evoState == Share.EVOLUTION_TROOPS_STATE.LACK_MATERIAL) {
                    simpleView.lvg = 1;
                }
                // The in-use label is shown only as information and does not block selection.
                if (_equipTroopsUid.Any (a => a == troopsData.Uid)) {
                    simpleView.showInfoLabelWithFrame ("使用中", Color.red, 92);
                }
            }
        }
    }

    public override void Dispose ()
    {
        base.Dispose ();
    }

    public override bool checkSelectTroops(GUI_TownB_UnitSimpleView simpleView ,out string msg,out string remark){
        msg = string.Empty; remark = string.Empty;
        return simpleView.selectError == Share.SELECT_ERROR.NONE;
    }
}
