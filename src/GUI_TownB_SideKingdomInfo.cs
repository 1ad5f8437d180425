/*
 * Shows the castle rank in a label, refreshed on every enable, and anchors the widget's left,
 * right and top edges to the layout's middle transform.
 */
using UnityEngine;
using Share;

public partial class GUI_TownB_SideKingdomInfo : GUI_TownB_SideContents
{
    [SerializeField]
    UILabel _levelLabel;

    void OnEnable()
    {
        var castle = ShareFactoryDB.Instance.GetCastleData();
        this._levelLabel.text = castle.Rank.ToString();
    }
    public override void setupLayout(GUI_TownB_ContentsLayout layout)
    {
        var widget = this.GetComponent<UIWidget>();
        widget.leftAnchor.target = layout.middleTransform;
        widget.rightAnchor.target = layout.middleTransform;
        widget.topAnchor.target = layout.middleTransform;
    }
}
