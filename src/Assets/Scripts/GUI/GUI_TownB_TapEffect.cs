using UnityEngine;

public class GUI_TownB_TapEffect : MonoBehaviour {

  [SerializeField] UIRoot root;
  [SerializeField] Transform effect_icon;
  [SerializeField] UISpriteAnimation effect_anime;

  // Use this for initialization
  void Awake () {
    // Parks the icon far off-screen until the first tap.
    effect_icon.localPosition = Vector3.one * 9999;
  }

  // Update is called once per frame
  void Update () {
    if (Input.GetMouseButtonDown(0)) {
      // Scales screen pixels into UIRoot units.
      effect_icon.localPosition = Input.mousePosition * root.pixelSizeAdjustment;
      effect_anime.Reset();
    }
  }
}
