/*
 * Drives the troop list for filling a position on one castle wall of a defense setup. The
 * constructor reads that wall's current troop uids, the uids returned by TroopsUids for the wall
 * and position, and three cost figures from the defense info. updateUi marks troops already on the
 * wall with their position number, or with a "selected" label for the position being edited, and
 * flags other troops as blocked or over cost. checkSelectTroops turns the flag stored on a view
 * into a message and remark, and Dispose clears the labels on the views it marked.
 */
using UnityEngine;
using evrovel.unity.linq;
using System.Linq;
using SelectError = Share.SELECT_ERROR;

public class GUI_TownB_SelectDefenseTroopsListView : GUI_TownB_TroopsListView{
    
    GUI_TownB_TroopsList.SelectDefenseInfo _defenseInfo;
    Share.CastleWallInformation _castleWallInfo;
    int[] _useTroops;
    GUI_TownB_UnitSimpleView[] _useView;
    int[] _useTroopsUids;
    int _nCost;
    int _nUsedCost;
    int _nAddCost;

    public GUI_TownB_SelectDefenseTroopsListView(GUI_TownB_TroopsList.SelectDefenseInfo info) : base(GUIEnum.UnitSimpleViewType.defense){
        // Sets the sort options this list offers.
        sortTypes = new[]{
            Share.SORT_TROOPS_TYPE.RARITY,
            Share.SORT_TROOPS_TYPE.ELEMENT,
            Share.SORT_TROOPS_TYPE.UNIT,
            Share.SORT_TROOPS_TYPE.LEVEL,
            Share.SORT_TROOPS_TYPE.COST,
            Share.SORT_TROOPS_TYPE.DEFENSE_SKILL,
            Share.SORT_TROOPS_TYPE.AVAILABILITY,
            Share.SORT_TROOPS_TYPE.TROOPS_TYPE
        };
        _defenseInfo = info;
        _castleWallInfo = _defenseInfo.defenseInfo_.GetCastelWallInfo (info.castleWallId);

        _useTroopsUids = _castleWallInfo.GetTroopsUids ();
        // Parallel to _useTroopsUids: index i holds the view currently showing the troop at wall
        // index i.
        _useView = new GUI_TownB_UnitSimpleView[_useTroopsUids.Length]; 
        _useTroops = info.defenseInfo_.TroopsUids (info.castleWallId, info.pos_);

        _nCost = info.defenseInfo_.castleCost;
        _nUsedCost = info.defenseInfo_.GetCost (info.castleWallId, info.pos_);
        _nAddCost = _castleWallInfo.GetCost (info.pos_);
    }

    public int nCost{
        get{ return _nCost; }
        private set{ _nCost = value; }
    }

    public int nUsedCost{
        get{ return _nUsedCost; }
        private set{ _nUsedCost = value;}
    }

    public int nAddCost{
        get{ return _nAddCost;}
        private set{ _nAddCost  = value;}
    }

    public override void Dispose ()
    {
        // Marked views are reset before the base disposes, so no cell keeps a wall label.
        foreach (var item in _useView) {
            if (item != null) {
                item.hideInfoLabel ();
                item.lvg = 0;
            }
        }
        base.Dispose ();
    }

    public override void updateUi(int cnt, Share.TroopsData[] data, GUI_TownB_UnitSimpleView[] view){
        base.updateUi (cnt, data, view);
        var len = Mathf.Min (data.Length, view.Length);
        for (int i = 0; i < len; i++) {
            var simple = view [i];
            var troops = data [i];

            // A troop already on this wall gets its label and skips the checks below via continue,
            // so it is never flagged as cost over.
            var currentIndex = _useTroopsUids.kgIndexOf (a => a == troops.Uid);
            if (0 <= currentIndex) {
                simple.showInfoLabelWithFrame (infoText (currentIndex), Color.red,  120);
                simple.lvg = 1;
                _useView [currentIndex] = simple;
                simple.selectError = SelectError.NONE;
                continue;
            } else {
                // The troop is not on the wall, so any wall slot still pointing at this view is
                // cleared.
                var _currentIndex = _useView.kgIndexOf (a => a == simple);
                if (0 <= _currentIndex) {
                    simple.lvg = 0;
                    simple.hideInfoLabel ();
                    _useView [_currentIndex] = null;
                }
            }

            // A troop found in _useTroops is blocked with OTHER_LINE before cost is checked.
            if (_useTroops.Any (a => a == troops.Uid)) {
                simple.lvg = 1;
                simple.selectError = SelectError.OTHER_LINE;
                simple.showInfoLabel ("選択不可");
            } else if (nCost - nUsedCost - troops.TroopsParam.LeaderPoint < 0) {
                simple.lvg = 1;
                simple.selectError = SelectError.COST_OVER;
                simple.showInfoLabel ("コスト\nオーバー");
            } else {
                simple.selectError = SelectError.NONE;
                simple.lvg = 0;
                simple.hideInfoLabel ();
            }

        }
    }

    /// <summary>
    /// NONE returns true with empty strings; every other value returns false, and an error with no
    /// case here also leaves msg and remark empty.
    /// </summary>
    public override bool checkSelectTroops(GUI_TownB_UnitSimpleView simpleView ,out string msg,out string remark){
        msg = string.Empty;
        remark = string.Empty;
        switch (simpleView.selectError) {
        case SelectError.NONE:
            return true;
        case SelectError.COST_OVER:
                msg      = "コストオーバーです";
                remark  = "上限コストをオーバーするため\nこの武将を入れることはできません。";
            break;
        case SelectError.SAME_TROOPS:
                msg = "編成済みの武将です";
                remark  = "同じ武将を2体以上入れることはできません。";
            break;
        case SelectError.OTHER_LINE:
            msg     = "別ラインで編成済みの武将です";
            remark  = "別のラインで編成済みのため\nこの武将を入れることはできません。";
            break;
        }
        return false;
    }

    string infoText(int index){
        // The position being edited shows the "selected" label; any other index shows its 1-based
        // number, e.g. index 2 shows "3".
        return _defenseInfo.pos_ == index ? "選択中" :  (index+1).ToString() ;
    }
}
