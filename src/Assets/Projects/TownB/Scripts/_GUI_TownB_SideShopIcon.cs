/*
 * Shows the side panel icon and title for a shop type by mapping each handled SHOP_TYPE to a title
 * text and a sprite name; a type with no case leaves both empty. setupLayout anchors the sprite's
 * left and right edges to the layout's middle transform.
 */
using UnityEngine;

public partial class GUI_TownB_SideShopIcon : GUI_TownB_SideContents {
    [SerializeField]
    UILabel _infoText;
    [SerializeField]
    UISprite _sprite;

    public void showIcon(Share.SHOP_TYPE type){
        // The panel is shown before its contents are set, so it is visible even when the type has
        // no case.
        show ();
        var titleText = string.Empty;
        var iconString = string.Empty;
        switch (type) {
        case Share.SHOP_TYPE.JEWEL:
            titleText = "聖霊石";
            iconString = "Shop_Jewel_01";
            break;

        case Share.SHOP_TYPE.GOLD:
            titleText = "ゴールド";
            iconString = "Shop_Gold_01";
            break;

        case Share.SHOP_TYPE.POPULATION:
            titleText = "人 口";
            iconString = "Shop_Population_01";
            break;

        case Share.SHOP_TYPE.VS_MEDAL:
            titleText = "VSメダル";
            iconString = "Shop_VSMedal_01";
            break;

        case Share.SHOP_TYPE.EXPANSION_STORE_FRAME:
            titleText = "所持枠拡張";
            iconString = "Shop_TroopsSlot_01";
            break;
        }
        // Both values are written after the switch, so an unhandled type clears any earlier title
        // and sprite.
        _infoText.text = titleText;
        _sprite.spriteName = iconString;
    }

    public override void setupLayout(GUI_TownB_ContentsLayout layout){
        _sprite.leftAnchor.target = layout.middleTransform;
        _sprite.rightAnchor.target = layout.middleTransform;
    }

}
