/*
 * Works out once, when the object is built, which troops are in use: any troop UID found in a
 * party or in a non-guardian wall defense entry. It then fills scroll-list unit boxes from
 * TroopsData arrays. updateUi pairs each data item with a box by index and picks the shown value
 * from the sort type at listIndex. It also marks boxes whose troop is in the in-use set. Later
 * party or wall changes are not seen until a new instance is made. checkSelectTroops and Dispose
 * are virtual hooks that here accept every box and do nothing.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Share;
using GUIEnum;
using evrovel.unity;


/// <summary>
/// 町内B ユニット用ScrollListリスト.
/// 所属キャラの情報表示用UI.
/// </summary>
public class GUI_TownB_TroopsListView : IDisposable , IGUI_TownB_TroopsListView {

	/// <summary>
	/// 表示タイプ.
	/// 使用時にセットしてください.
	/// </summary>
	public UnitSimpleViewType viewType = UnitSimpleViewType.normal;

	/// <summary>
	/// 現在装備している部隊.
	/// </summary>
	protected int[] _equipTroopsUid;

	/// <summary>
	/// ソート種類.
    /// 生成時に初期化が必要.
	/// </summary>
	public SORT_TROOPS_TYPE[] sortTypes { get; protected set; }

    public GUI_TownB_TroopsListView( UnitSimpleViewType _viewType = UnitSimpleViewType.normal ) {
        viewType = _viewType;
        // Order matters because updateUi indexes this array by listIndex: 0 is RARITY, 5 is
        // ATTACK, 6 is SORTIE_GAUGE and 8 is TROOPS_TYPE.
        sortTypes = new SORT_TROOPS_TYPE[] {
            SORT_TROOPS_TYPE.RARITY ,    // レアリティ
            SORT_TROOPS_TYPE.ELEMENT,    // 属性
            SORT_TROOPS_TYPE.UNIT,       // ユニット名
            SORT_TROOPS_TYPE.LEVEL,      // LV
            SORT_TROOPS_TYPE.COST,       // キャラコスト
            SORT_TROOPS_TYPE.ATTACK,     // 力
            SORT_TROOPS_TYPE.SORTIE_GAUGE,// 出撃ゲージ数
            SORT_TROOPS_TYPE.AVAILABILITY, // 利用不可
            SORT_TROOPS_TYPE.TROOPS_TYPE,  // 兵科
        };

        // 現在編成中の部隊番号.
		TroopsPartyInformation[] partiesInfo = ShareTroopsDB.inst.GetParties();
        // 城壁の情報.
        DefenseInformation defenseInfo = ShareDefenseDB.ins.GetDefenseInfo();

        // 多重for文を回避
        IEnumerable<int> partiesAllIDInfo = partiesInfo
            .SelectMany( v => v.GetTroopsUids())
            .Distinct()
            .Where(w => w != 0); // 0を除く

        // Null entries and entries flagged isGuardian are skipped, so troops placed only as
        // guardians are not counted as in use.
        IEnumerable<int> wallAllIDInfo = defenseInfo
            .Where( v => v != null && ! v.isGuardian )
            .SelectMany( x => x.GetTroopsUids())
            .Distinct()
            .Where(y => y != 0); // 0を除く

        // 編成中と城壁配置中の部隊を統合.
        _equipTroopsUid = partiesAllIDInfo
            .Concat(wallAllIDInfo)
            .Distinct()
            .ToArray();
	}

	/// <summary>
	/// リスト更新用コールバック関数.
	/// </summary>
	/// <param name="listIndex">ソート種類のインデックス</param>
	/// <param name="troopsInfo">TroopsDataの配列.</param>
	/// <param name="guiBoxes">GUI情報. GUI_TownB_UnitSimpleViewの配列</param>
	public virtual void updateUi( int listIndex , TroopsData[] troopsInfo , GUI_TownB_UnitSimpleView[] guiBoxes ) {

        // 少ない方の数だけ更新する.
        int updateCount = Math.Min( troopsInfo.Length, guiBoxes.Length );

        // Only the first min(troops, boxes) boxes are touched. With 5 troops and 8 boxes, boxes 5
        // to 7 keep whatever they showed before.
        for ( int i = 0 ; i < updateCount ; ++i ) {

            GUI_TownB_UnitSimpleView box = guiBoxes[i];
            // 表示モードのコピー.
            box.ࡨ = viewType;

			// 表示する数値を変える
			TroopsData data = troopsInfo[i];

            box.setDataFromTroopsInfo( data);
			box.isNew = ShareFlagDB.instance.IsNewTroopsData (data.Uid);

			// listIndex must lie in 0..8 or the array access throws. RARITY, ELEMENT, UNIT, LEVEL,
			// COST and AVAILABILITY all fall to default and show rarity.
			switch( sortTypes[listIndex] ) {
			default:
                // レアリティ表示.
				box.showRarity();
				break;

			case SORT_TROOPS_TYPE.ATTACK:
                // 力の表示.
                box.showParameter(data.AttackWithWeapon);
				break;

			case SORT_TROOPS_TYPE.SORTIE_GAUGE:
                // 出撃ゲージ.
                box.showParameter(data.TownSortieGauge);
				break;

            case SORT_TROOPS_TYPE.TROOPS_TYPE:
                // 兵科を表示する.
                box.showParameter(
                    ShareTroopsDB.inst.TroopsTypeStr(data.TroopsInfo.DetailInfo.TroopsType));
                break;
            }

			// 売却時など表示しない要素は処理を飛ばす.
			if (GetType () != typeof(GUI_TownB_SelectSellTroopsListView) &&
				GetType () != typeof(GUI_TownB_SelectCombineTroopsListView)) {
				// The type check compares the exact runtime type, so selected is left alone only
				// in the sell and combine list classes themselves.
				box.selected = _equipTroopsUid.Contains(data.Uid);
			}

            // 武器選択時の場合.
            if (viewType == UnitSimpleViewType.withWeapon) {
                // 使用中の部隊か.
                bool isEquip = _equipTroopsUid.Any(v => v == data.Uid);
                // The info label is changed only in withWeapon mode. Other modes leave whatever
                // label the box already had.
                if (isEquip) {
                    // 所属キャラの場合, 使用中表示.
                    box.showInfoLabelWithFrame( "使用中" , Color.red , 92 );
                } else {
                    // 未所属.
                    box.hideInfoLabel();
                }
            }
        }
	}


	/// <summary>
	/// 部隊の編成後にそぐわない場合を弾く.
	/// </summary>
	public virtual bool checkSelectTroops( GUI_TownB_UnitSimpleView box , out string brokenImageStr , out string messageText ) {
		// Both out strings are empty and the result is always true, so every box passes unless a
		// subclass overrides this.
		brokenImageStr = string.Empty;
		messageText = string.Empty;

		return true;
	}

    public virtual void Dispose() {
    }
};
