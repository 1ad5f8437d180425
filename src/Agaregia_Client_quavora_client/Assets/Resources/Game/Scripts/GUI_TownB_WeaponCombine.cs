/*
 * Wires two buttons of a town menu panel to other contents through the shared controller: one
 * opens equipment selection in the troops list, the other opens recipe selection in the item list.
 * setupLayout anchors the panel to the header and to the given panel.
 */
using UnityEngine;
using evrovel.unity;

/// <summary>
/// アイテムタウンメニュー
/// </summary>
public class GUI_TownB_WeaponCombine : GUI_TownB_Contents
{
    #region コンストラクタ
    public GUI_TownB_WeaponCombine()
    {
    }
    #endregion

    #region UnityMethods
    private void Awake()
    {
        // 装備合成ボタン
        UIButton swicthButton = transform.findComponentInChildren<UIButton>("EquipmentButton");
        // The local variable is reused for the second button, but neither handler reads it.
        UIEventListener.Get(swicthButton.gameObject).onClick += delegate(GameObject go)
        {
            controller.getContents<GUI_TownB_TroopsList>().showEquipmentSelect();
        };

        // 製作ボタン
        swicthButton = transform.findComponentInChildren<UIButton>("ProductionButton");
        UIEventListener.Get(swicthButton.gameObject).onClick += delegate(GameObject go)
        {
            controller.getContents<GUI_TownB_ItemList>().showSelectRecipe();
        };
    }
    #endregion

    #region 親クラスオーバーライド
    /// <summary>
    /// レイアウトのセットアップ
    /// </summary>
    /// <param name='layout'>
    /// TopMenuとBottomMenuの情報を持つクラス
    /// </param>
    /// <param name='anchor'>
    /// 基準アンカー
    /// </param>
    public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel anchor)
    {
        // Only the top, left and right anchors are retargeted. The bottom anchor keeps the target
        // the widget already has.
        UIWidget widget = GetComponent<UIWidget>();
        widget.topAnchor.target = layout.headerTransform;
        widget.leftAnchor.target = anchor.transform;
        widget.rightAnchor.target = anchor.transform;
    }
    #endregion
}
