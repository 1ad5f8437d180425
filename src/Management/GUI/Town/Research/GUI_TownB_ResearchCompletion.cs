/*
 * Shows a completion popup whose OK button fetches the finished production result from the server.
 * It requests a guardian or weapon materials, depending on the plant data's special flag. While
 * the request runs, the server-communicating flag is set and the button's default color is
 * replaced. On failure a server error alert appears on top and the color is restored; on success
 * the item window shows the result, and closing it calls onOk.
 */
using System;
using System.Linq;
using evrovel;
using Share;
using UnityEngine;

public partial class GUI_TownB_ResearchCompletion : MonoBehaviour
{
	[SerializeField]
	private UIButton _okBtn;
	private Color originColor;
	private static Action _onOk;
	private Action okCallback = () => {};
	private int depth = 650;
	/// <summary>
	/// Listeners are attached once per instance in Awake, so repeated show calls do not stack
	/// handlers.
	/// </summary>
	private void Awake()
    {
        observeEvt();
    }
	public void show(Action a)
	{
		gameObject.SetActive(true);
		okCallback = a;
	}
	public void hide()
	{
		gameObject.SetActive(false);
        // Cleared on hide, and onOk checks for null, so an OK that arrives after hide only
        // restores the color.
        okCallback = null;
	}
	void observeEvt()
	{
        GUI_TownB_GetItem getItem = GUI_TownB_AlertWindowEx.Instance.contents.alertLoginBonusItem;

        UIEventListener.Get(_okBtn.gameObject).onClick += (GameObject _null) => {

            ShareProduction sp = ShareProduction.Instance;
            PlantData pd = ShareFactoryDB.Instance.GetPlantData();
            // The original color is saved on every press, so both the error path and onOk can
            // restore it.
            originColor = _okBtn.defaultColor;
            _okBtn.defaultColor = new Color32(0, 0, 0, 1);
            
            var titleText = "錬成結果";

            if (pd.IsSpecialProduction)
            {
                SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
                sp.GetProductedGuardianAsync((gd, plantCode, resultCode) =>
                {
                    SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
                    if (plantCode != SERVER_PLANT_CODE.OK || resultCode != SERVER_CODE.OK)
                    {
                        GUI_TownB_AlertBasic alt = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                        alt.thisWindow.panelDepth = 1000; //一番上にすると
                        alt.showServerCommonError(0, resultCode, () => _okBtn.defaultColor = originColor);
                        return;
                    }
                    getItem.thisWindow.panelDepth = depth;
                    getItem.show(titleText, gd.GuardianInfo, 1, onOk);
                });
            }
            else
            {
                SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
                sp.GetProductedWeaponMaterialsAsync((array, plantCode, resultCode) =>
                {
                    SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
                    if (plantCode != SERVER_PLANT_CODE.OK || resultCode != SERVER_CODE.OK)
                    {
                        GUI_TownB_AlertBasic alt = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                        alt.thisWindow.panelDepth = 1000; //一番上にすると
                        alt.showServerCommonError(0, resultCode, () => _okBtn.defaultColor = originColor);
                        return;
                    }

                    // Each entry pairs a material number with a count; the number is replaced by
                    // its material info and the count is kept.
                    Pair<ItemMaterialParameterInformation, int>[] data = array.Select(
                        o => 
                        {
                            var dat = ShareItemDB.Instance.GetWeaponMaterialInfoByNo(o.first);
                            return Pair.New(dat, o.second);
                        }
                        ).ToArray();

                    getItem.depth = depth;
                    getItem.show(titleText, data, onOk);
                });
            }
        };
	}
	void onOk()
	{
		_okBtn.defaultColor = originColor;
        if (okCallback != null)
        {
            okCallback();
        }
	}
}
