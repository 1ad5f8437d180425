/*
 * Guardian production screen built on the plant product base. show stores the crystal and asks the
 * controller to open this content. showing then fills the inherited crystal view, the
 * normal-success time range and an extra guardian view created under its own layer. The increase
 * button sets the server-communicating flag and requests guardian production for the crystal ID.
 * Only when both result codes are OK does it return to town and close the content; otherwise it
 * shows the common server error alert one depth below the controller panel.
 */
using System;
using evrovel.unity;
using Share;
using UnityEngine;
using Utils = evrovel.unity.Utils;

public partial class GUI_TownB_ProductGuardian : GUI_TownB_PlantProductBase {
    #region Unity Inspector
    [SerializeField]
    /// <summary> 単純ガーディアンコンポーネント. </summary>
    GUI_TownB_GuardianSimpleView _simpleGuardianPrefab = null;
    [SerializeField]
    /// <summary> 単純ガーディアンを置く層. </summary>
    UIWidget _productGuardianConfirmLayer = null;
    #endregion

    /// <summary> 単純ガーディアンコンポーネント. </summary>
    GUI_TownB_GuardianSimpleView _simpleGuardian = null;

    /// <summary> ガーディアンの生産時間. </summary>
    protected override CrystalParameterInformation.ProductTime productTime {
        get {
            return this.crystal.normalSuccessProductTimeEx;
        }
    }

    public GUI_TownB_ProductGuardian() {}

    /// <summary> 表示. </summary>
    public void show(Share.CrystalParameterInformation crystal) {
        // A null crystal throws before anything is stored or opened, so showing is never reached
        // through this path without a crystal.
        if (crystal == null) {
            throw new System.ArgumentNullException("crystal");
        }

        this.crystal = crystal;
        this.controller.Open(GUIEnum.MainContents.ProductGuardian);
    }

    protected override void showing() {
        base.showing();
        this._simpleGuardian.setCrystal(this.crystal);
    }

    #region Private In Methods
    protected override void onProduct() {
        GUI_ServerCommunicate.Instance.communicating = true;
        ShareProduction.Instance.StartGuardianProductionAsync(this.crystal.getID, (code, apiCode) => {
            // The communicating flag is cleared first, on both the failure and the success branch.
            GUI_ServerCommunicate.Instance.communicating = false;
            // Either code alone failing is enough to take the error branch.
            if (code != SERVER_PLANT_CODE.OK || apiCode != SERVER_CODE.OK) {
                ShareAction.Instance.GameAction(ACTION.TAP, null);
                var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                alert.thisWindow.panelDepth = this.controller.panel.depth - 1;
                alert.showServerCommonError((int)code, apiCode, null);
            } else {
                ShareAction.Instance.GameAction(ACTION.START, "Crystal");
                SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.BackTown(false);

                this.controller.Close(true);
            }
        });
    }

    /// <summary>
    /// Base runs first, so the crystal view exists before the guardian view is added.
    /// </summary>
    protected override void setupSimpleView() {
        base.setupSimpleView();

        GameObject comp = NGUITools.AddChild(this._productGuardianConfirmLayer.gameObject, this._simpleGuardianPrefab.gameObject);
        // Unlike the child search in the base, GetComponent here needs the view on the instance
        // root itself.
        this._simpleGuardian = comp.GetComponent<GUI_TownB_GuardianSimpleView>();
    }
    #endregion
}
