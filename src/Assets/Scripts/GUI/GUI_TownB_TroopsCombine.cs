/*
 * Shows two buttons that both open the troops list, each first switching the list into a different
 * source-selection mode, power-up or evolution.
 */
using UnityEngine;

public class GUI_TownB_TroopsCombine : GUI_TownB_Contents {
  [SerializeField] UIButton bt_powerup;
  [SerializeField] UIButton bt_evolution;

  void Awake() {
    // Looks up the list once and shares it between both handlers, so its mode is already set
    // before Open shows it.
    var targetList = controller.getContents<GUI_TownB_TroopsList>();
    var nextGUI = GUIEnum.MainContents.TroopsList;
    UIEventListener.Get(bt_powerup.gameObject).onClick += (_) => {
      targetList.listType_ = GUI_TownB_TroopsList.ListType.powerUpSrcSelect;
      controller.Open(nextGUI);
    };
    UIEventListener.Get(bt_evolution.gameObject).onClick += (_) => {
      targetList.listType_ = GUI_TownB_TroopsList.ListType.evolutionSrcSelect;
      controller.Open(nextGUI);
    };
  }

  /// <summary>
  /// Pins the top to the layout's middle and stretches the sides to the parent panel.
  /// </summary>
  public override void setupLayout (GUI_TownB_ContentsLayout _layout, UIPanel parentPanel) {
    var widget = GetComponent<UIWidget>();
    widget.topAnchor.target = _layout.middleTransform;
    widget.leftAnchor.target = parentPanel.transform;
    widget.rightAnchor.target = parentPanel.transform;
  }
}
