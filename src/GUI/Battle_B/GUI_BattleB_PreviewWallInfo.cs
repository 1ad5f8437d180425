/*
 * Shows a preview of the player and enemy wall troops at a world position: setting either troop
 * array fills its serialized slots with troop and element sprite names, and Hide deactivates the
 * whole object.
 */
using UnityEngine;
using Share;
using System;

public class GUI_BattleB_PreviewWallInfo : GUI_WorldToScreenPointObject
{
    [Serializable]
    private class WallUnitSlot
    {
        #pragma warning disable 0649
        public GUIImageSwitcher unitImage;
        public GUIImageSwitcher elementType;
    }

    [SerializeField]
    private WallUnitSlot[] playerUnits;

    [SerializeField]
    private WallUnitSlot[] enemyUnits;

    // *** public ***

    public TroopsData[] PlayerUnitsDatas
    {
        set
        {
            SetData(playerUnits, value);
        }
    }

    public TroopsData[] EnemyUnitDatas
    {
        set
        {
            SetData(enemyUnits, value);
        }
    }

    // *** private ***

    private void SetData(WallUnitSlot[] slotList, TroopsData[] datas)
    {
        // The slot count comes from the inspector. Troops beyond the last slot are ignored, and
        // for slots past the end of datas the unit image is deactivated while its sprite name is
        // left unchanged.
        for (int i = 0; i < slotList.Length; i++) {
            WallUnitSlot slot = slotList[i];
            if (i < datas.Length) {

                slot.unitImage.Name = GUI_SpriteName.instance.GetTroopsSlotImage(datas[i].TroopsParam.No);
                slot.elementType.Name = GUI_SpriteName.instance.GetElementType(datas[i].TroopsParam.Element);

            }
            // 表示状態設定
            slot.unitImage.gameObject.SetActive(i < datas.Length);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
