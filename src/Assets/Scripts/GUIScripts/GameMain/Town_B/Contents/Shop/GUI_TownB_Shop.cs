/*
 * Shop entry panel in the town UI. Awake wires each shop button to open its shop type through the
 * shared controller, and one more button to a not-available alert. While enabled, the panel shows
 * every player-data item in the side panel at y 0. It also enables the medal button's animation
 * only when the PvP tutorial is unlocked. Disabling restores the side panel's position and hides
 * it.
 */
using System;
using Share;
using UnityEngine;

public class GUI_TownB_Shop : GUI_TownB_Contents
{
  [SerializeField]
  private UIButton _jewelButton;

  [SerializeField]
  private UIButton _populationButton;

  [SerializeField]
  private UIButton _goldButton;

  [SerializeField]
  private UIButton _vsMedalButton;

  [SerializeField]
  private UIButton _expansionButton;

  [SerializeField]
  private UIButton _unavailableButton;
    
  public override void setupLayout (GUI_TownB_ContentsLayout layout, UIPanel panel)
  {
    UIWidget widget = GetComponent<UIWidget>();
    // All four anchors target the layout's middle transform, so the widget follows that area on
    // every side.
    widget.leftAnchor.target = layout.middleTransform;
    widget.rightAnchor.target = layout.middleTransform;
    widget.bottomAnchor.target = layout.middleTransform;
    widget.topAnchor.target = layout.middleTransform;
  }

  private void Awake()
  {
    btClickListener(_jewelButton, Share.SHOP_TYPE.JEWEL);
    btClickListener(_goldButton, Share.SHOP_TYPE.GOLD);
    btClickListener(_populationButton, Share.SHOP_TYPE.POPULATION);
    btClickListener(_vsMedalButton, Share.SHOP_TYPE.VS_MEDAL);
    btClickListener(_expansionButton, Share.SHOP_TYPE.EXPANSION_STORE_FRAME);
    UIEventListener.Get(_unavailableButton.gameObject).onClick += delegate(UnityEngine.GameObject go) {
      GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
      // Alert depth is derived from the controller panel, e.g. panel depth 10 gives the alert
      // window depth 9.
      alert.thisWindow.panelDepth = controller.panel.depth - 1;
      alert.show("処理が未実装です", "現在利用できません。", (Action)null);
    };
  }

  private void btClickListener(UIButton button, Share.SHOP_TYPE shopType)
  {
    // The delegate captures this local, so each button opens the shop type it was registered with.
    Share.SHOP_TYPE type = shopType;
    UIEventListener.Get(button.gameObject).onClick += delegate(GameObject go) {
      controller.OpenShop(type);
    };
  }
    
  private void OnEnable()
  {
      side.setY(side.PlayerDataInfo, 0f);
      GUI_TownB_SidePlayerDataInfo.DataType dt = GUI_TownB_SidePlayerDataInfo.DataType.all;
      side.PlayerDataInfo.showItems(dt);
    bool isActivePvp = ShareTutorial.NowInstance.GetPvpTutorialData().IsUnlocked;
    GUI_BasicButtonAnimation buttonAnimation = _vsMedalButton.GetComponent<GUI_BasicButtonAnimation> ();
    buttonAnimation.enable = isActivePvp;
  }

  private void OnDisable()
  {
      side.restoreY(side.PlayerDataInfo);
      side.hide();
  }
}
