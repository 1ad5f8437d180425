/// <summary>
///   ショップのリスト画面に並べる商品の種類ごとの処理
/// </summary>
public interface IGUI_TownB_ShopList
{
    /// <summary>
    ///   並べる商品
    /// </summary>
    Share.ShopItemData[] _ShopItems { get; }

    /// <summary>
    ///   購入上限などの情報の更新
    /// </summary>
    void refreshParameter();

    void unload();

    /// <summary>
    ///   index 番目からの商品をウィジェットに表示する
    /// </summary>
    void updateUi(int index, GUI_TownB_ShopItemData[] widgets);

    /// <summary>
    ///   index 番目の商品が選ばれた（終わったら refreshEvt を呼ぶ）
    /// </summary>
    void selectedItem(int index, System.Action refreshEvt);
}
