/// <summary>
/// Fills three labels with a 1-based party caption, the catapult frequency and the cost. It also
/// anchors its own sprite's left and right edges to the layout's middle transform.
/// </summary>
public class GUI_TownB_PartyCostInfo : GUI_TownB_SideContents
{
    [UnityEngine.SerializeField]
    UILabel costText;
    [UnityEngine.SerializeField]
    UILabel freqText;
    [UnityEngine.SerializeField]
    UILabel warningText;

    public void set(int index, int catapultFreq, int cost)
    {
        costText.text = "パーティー" + (index + 1).ToString();
        freqText.text = catapultFreq.ToString();
        warningText.text = cost.ToString();
    }

    public override void setupLayout(GUI_TownB_ContentsLayout conLayout)
    {
        var sprite = GetComponent<UISprite>();
        sprite.leftAnchor.target = conLayout.middleTransform;
        sprite.rightAnchor.target = conLayout.middleTransform;
    }
}
