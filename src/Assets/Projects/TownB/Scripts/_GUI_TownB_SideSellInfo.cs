/*
 * Runs the side panel for selling troops or guardians. Each setter counts the given items, sums
 * their gold sell price from ShareShop.Instance, shows the count against a fixed figure (10 for
 * troops, 4 for guardians) and the formatted total, and enables both buttons only when at least
 * one item is given. Click handlers on the two buttons are cleared whenever the panel is disabled,
 * so callers must attach them again after it is shown.
 */
using UnityEngine;
using evrovel.unity.linq;


public partial class GUI_TownB_SideSellInfo : GUI_TownB_SideContents {
    [SerializeField]
    UIButton _sellButton;
    [SerializeField]
    UIButton _shortButton;
    [SerializeField]
    UILabel _text;
    [SerializeField]
    UILabel _infoText;
    [SerializeField]
    UILabel _priceLabel;
    [SerializeField]
    UIWidget _box;

    int _idPrice;

    public string label {
        get { return _text.text;}
        set { _text.text = value; }
    }

    public UIButton sellButton{
        get{ return _sellButton;}
    }

    public UIButton shortButton{
        get{ return _shortButton;}
    }

    public int idPrice {
        get { 
            return _idPrice;
        }

        set {
            _idPrice = value;
            // "#,###0" groups thousands, e.g. 1234567 gives "1,234,567", and 0 still gives "0".
            _priceLabel.text = _idPrice.ToString("#,###0");
        }
    }

    public void show(string title){
        label = title;
        show ();
    }



    public void setSellTroops(Share.TroopsData[] datLst){
        int count = 0;
        int price = 0;
        // A null array is treated as empty: count and price stay 0 and the buttons are disabled.
        if (datLst != null) {
            count = datLst.Length;
            var shop = ShareShop.Instance;
            price = datLst.kgSum (a => shop.GetGoldSellTroops (a));
        }
        _infoText.text = string.Format ("{0} / {1}", count, 10);
        idPrice = price;
        enableButton (count != 0);
    }

    public void setSellGaurdians(Share.GuardianData[] a) {
        int count = 0;
        int price = 0;
        if (a != null) {
            count = a.Length;
            var shop = ShareShop.Instance;
            // Each guardian's sell price comes from ShareShop, and the prices are added into one
            // total.
            price = a.kgSum (g => shop.GetGoldSellGuardian(g));
        }
        _infoText.text = string.Format ("{0} / {1}", count, 4);
        _priceLabel.text = price.ToString ("#,###0");
		idPrice = price;
        enableButton (count != 0);
	}

    public override void setupLayout(GUI_TownB_ContentsLayout layout){
        _box.leftAnchor.target = layout.middleTransform;
        _box.rightAnchor.target = layout.middleTransform;
        _box.bottomAnchor.target = layout.middleTransform;
    }

    void OnDisable(){
        // Assigning null removes any click handler attached while the panel was shown.
        UIEventListener.Get(_sellButton.gameObject).onClick = null;
        UIEventListener.Get(_shortButton.gameObject).onClick = null;
    }

    /// <summary>
    /// Both buttons get the same state: their colliders are switched off so taps are ignored, and
    /// every child label, including inactive ones, turns grey.
    /// </summary>
    void enableButton(bool enable = true){
        sellButton.UpdateColor (enable, true);
        shortButton.UpdateColor (enable, true);
        _sellButton.collider.enabled = enable;
        _shortButton.collider.enabled = enable;
        var color = enable ? Color.white : Color.gray;
        foreach (var item in _sellButton.GetComponentsInChildren<UILabel>(true)) {
            item.color = color;
        }

        foreach (var item in _shortButton.GetComponentsInChildren<UILabel>(true)) {
            item.color = color;
        }
    }

    void disableButton(){
        enableButton (false);
    }
}
