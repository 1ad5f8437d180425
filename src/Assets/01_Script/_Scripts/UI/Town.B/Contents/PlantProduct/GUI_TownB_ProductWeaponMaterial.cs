/*
 * Weapon material production screen built on the plant product base. Besides the crystal summary
 * and the almost-success time range, it lists the crystal's materials in a ring scroll view,
 * highest rarity first. showing sorts the materials, sets the ring count, fills the widgets
 * currently available and resets the position to 0. The ring's update event refills widgets from
 * the same sorted array as the user scrolls. The increase button requests weapon material
 * production; on success it returns to town and closes, otherwise it shows the common server error
 * alert.
 */
using System.Linq;
using Share;
using UnityEngine;

public class GUI_TownB_ProductWeaponMaterial : GUI_TownB_PlantProductBase {
    #region Unity Inspector
    [SerializeField]
    /// <summary> 素材リストリングスクロールビュー. </summary>
    kgRingScrollView _materialList = null;
    #endregion

    /// <summary> 降順でソートされている素材配列. </summary>
    ItemMaterialParameterInformation[] _baseMaterials;

    /// <summary> 素材の生産時間. </summary>
    protected override CrystalParameterInformation.ProductTime productTime {
        get {
            return this.crystal.almostSuccessProductTimeEx;
        }
    }

    #region public in Methods
    /// <summary> 表示.
    /// </summary>
    public void show(Share.CrystalParameterInformation crystal) {
        if (crystal == null) {
            throw new System.ArgumentNullException("crystal");
        }

        this.crystal = crystal;
        this.controller.Open(GUIEnum.MainContents.ProductWeaponMaterial);
    }
    #endregion

    #region protected in Methods
    protected override void showing() {
        base.showing();

        //ソート.
        this._baseMaterials = this.crystal.materialInfos.OrderByDescending((mat) => (int)mat.rarity).ToArray();

        //表示.
        this._materialList.count = this._baseMaterials.Length;
        // The count is set from the sorted array before any positioning, so every widget index
        // below maps into _baseMaterials.
        this._materialList.updatePosition(this._materialList._scrollBarSize);

        int startIndex;
        UIWidget[] widgets;
        // startIndex is the array index of the first returned widget, so widget i shows material
        // startIndex + i; e.g. startIndex 3 puts material 3 on widgets[0].
        this._materialList.getAvailableWidget(out startIndex, out widgets);

        for (int i = 0; i < widgets.Length; i++) {
            UIWidget widget = widgets[i];
            int n = i + startIndex;
            var comp = widget.GetComponentInChildren<GUI_TownB_ItemInfoViewS>();
            // Every material is set with -1 and false, the same arguments the update event uses.
            comp.setItemMaterial(this._baseMaterials[n], -1, false);
        }

        // After the initial fill, the position goes back to 0.
        this._materialList.updatePosition(0);
    }

    protected override void observeEvt() {
        base.observeEvt();

        //リング項目の更新イベント.
        this._materialList.updateWidgetsEvt += (n, widgets) => {
            for (int i = 0; i < widgets.Length; i++) {
                UIWidget widget = widgets[i];
                int index = i + n;
                var comp = widget.GetComponentInChildren<GUI_TownB_ItemInfoViewS>();
                comp.setItemMaterial(this._baseMaterials[index], -1, false);
            }
        };
    }

    protected override void onProduct() {
        GUI_ServerCommunicate.Instance.communicating = true;
        ShareProduction.Instance.StartWeaponMaterialsProductionAsync(this.crystal.getID, (code, apiCode) => {
            GUI_ServerCommunicate.Instance.communicating = false;
            if (code != SERVER_PLANT_CODE.OK || apiCode != SERVER_CODE.OK) {
                ShareAction.Instance.GameAction(ACTION.TAP, null);
                var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                // Here the alert depth is taken from the controller's fade, one below it.
                alert.thisWindow.panelDepth = this.controller.fade.depth - 1;
                alert.showServerCommonError((int)code, apiCode, null);
            } else {
                ShareAction.Instance.GameAction(ACTION.START, "Crystal");
                SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.BackTown(false);

                this.controller.Close(true);
            }
        });
    }

    /// <summary>
    /// Adds nothing beyond the base view setup.
    /// </summary>
    protected override void setupSimpleView() {
        base.setupSimpleView();
    }
    #endregion
}
