/*
 * Fills two labels on each enable with the monthly purchase caps that ShareShop reports for the
 * arguments 15 and 19.
 */
using UnityEngine;

public partial class GUI_TownB_BuyLimitInfo : MonoBehaviour
{
    [SerializeField]
    private UILabel _under15Label;
    [SerializeField]
    private UILabel _under19Label;

    private void OnEnable()
    {
        var instance = ShareShop.Instance;

        int limit15 = instance.GetLimitPurchasedAmount(15);
        int limit19 = instance.GetLimitPurchasedAmount(19);

        // The #,###0 pattern groups thousands, so 5000 is shown as 5,000.
        string outFormat = "１ヶ月{0:#,###0}円まで";

        _under15Label.text = string.Format(outFormat, limit15);
        _under19Label.text = string.Format(outFormat, limit19);
    }
}
