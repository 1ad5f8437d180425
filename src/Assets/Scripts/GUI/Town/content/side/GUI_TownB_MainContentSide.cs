/*
 * Holds the side-area panels of the town main menu as serialized fields, each tagged with a
 * SideAttribute that carries a prefab name, a content name and a position offset. Reflection over
 * these fields lets restoreY find a given panel's attribute and move it back to that offset's Y.
 * It also lets setupLayout pass a layout to every tagged panel after anchoring this widget to the
 * layout's header. hide deactivates every child and then this object. setY stores the negated
 * value, so callers pass a downward distance as a positive number.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//********************************************************
//
// メインメニューサイドエリア
//
//********************************************************
public class GUI_TownB_MainContentSide : MonoBehaviour
{
    //==============================
    // フィールド
    //==============================

    [Side("StoreInfo.prefab", "1_StoreInfo" )]
    [SerializeField] private GUI_TownB_StoreInfo storeInfo; //店情報

    /// <summary>
    /// The offset arguments are X then Y. restoreY reads only Y, so it returns this panel to local
    /// y -50.
    /// </summary>
    [Side("SortInfo.prefab", "2_SortInfo", 0f, -50f )]
    [SerializeField] private GUI_TownB_SortInfo sortInfo; //ソート情報

    /// <summary>
    /// WallCostInfo and PartyCostInfo carry the same offset, so restoreY puts both at the same
    /// height.
    /// </summary>
    [Side("WallCostInfo.prefab", "3_WallCostInfo", 75, -145f)]
    [SerializeField] private GUI_TownB_WallCostInfo wallCostInfo; //使用中のコンテンツの壁コスト情報

    [Side("PartyCostInfo.prefab", "4_PartyCostInfo", 75, -145f)]
    [SerializeField] private GUI_TownB_PartyCostInfo partyCostInfo; //編成中のパーティ情報

    [Side("TabInfo.prefab", "5_TabInfo", 77f, -30f)]
    [SerializeField] private GUI_TownB_TabInfo tabInfo; //タブ情報

    [Side("TabInfoSingleLabel.prefab", "6_TabInfoSingleLabel", 80f)]
    [SerializeField] private GUI_TownB_TabInfoSingleLabel tabInfoSingleLabel; //タブ情報

    [Side("PlayerDataInfo.prefab", "7_PlayerDataInfo", 78f)]
    [SerializeField] private GUI_TownB_SidePlayerDataInfo playerDataInfo; //プレイヤー情報

    [Side("ShopIcon.prefab", "9_ShopIcon", 74f, -70f )]
    [SerializeField] private GUI_TownB_SideShopIcon shopIcon; //ショップアイコン

    [Side("CombineInfo.prefab", "10_CombineInfo", 105f, -400f)]
    [SerializeField] private GUI_TownB_SideCombineInfo combineInfo; //合体情報

    [Side("SellInfo.prefab", "11_SellInfo", 80f, -460f)]
    [SerializeField] private GUI_TownB_SideSellInfo sellInfo; //売却情報

    [Side("KingdomInfo.prefab", "13_KingdomInfo", 0f, -72f )]
    [SerializeField] private GUI_TownB_SideKingdomInfo kingdomInfo; //王国情報

    //==============================
    // プロパティ
    //==============================
    /// <summary>ソート情報を取得</summary>
    public GUI_TownB_SortInfo SortInfo { get { return sortInfo; } }

    /// <summary>店情報を取得</summary>
    public GUI_TownB_StoreInfo StoreInfo { get { return storeInfo; } }

    /// <summary>壁情報を取得</summary>
    public GUI_TownB_WallCostInfo WallCostInfo { get { return wallCostInfo; } }

    /// <summary>コスト情報を取得</summary>
    public GUI_TownB_PartyCostInfo PartyCostInfo { get { return partyCostInfo; } }

    /// <summary>タブ情報を取得</summary>
    public GUI_TownB_TabInfo TabInfo { get { return tabInfo; } }

    /// <summary>タブ情報(1ボタン)を取得</summary>
    public GUI_TownB_TabInfoSingleLabel TabInfoSingleLabel{ get { return tabInfoSingleLabel; } }

    /// <summary>プレイヤー&王国情報を取得</summary>
    public GUI_TownB_SidePlayerDataInfo PlayerDataInfo { get { return playerDataInfo; } }

    /// <summary>ショップアイコンを取得</summary>
    public GUI_TownB_SideShopIcon ShopIcon { get { return shopIcon; } }

    /// <summary>合体情報を取得</summary>
    public GUI_TownB_SideCombineInfo CombineInfo { get { return combineInfo; } }

    /// <summary>売却情報を取得</summary>
    public GUI_TownB_SideSellInfo SellInfo { get { return sellInfo; } }

    /// <summary>王国情報を取得</summary>
    public GUI_TownB_SideKingdomInfo KingdomInfo { get { return kingdomInfo; } }

    //==============================
    // メソッド
    //==============================
    /// <summary>
    /// 非表示
    /// </summary>
    public void hide()
    {
        //表示中のサブメニュー一覧
        int count = transform.childCount;
        // Deactivating a child does not change childCount, so the count read before the loop stays
        // valid.
        for( int i = 0 ; i < count ; ++i )
        {
            transform.GetChild(i).gameObject.SetActive(false);
        } //以上繰り返し
        //表示中サブメニュー
        this.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Y座標設定
    /// </summary>
    /// <param name="target">対象オブジェクト</param>
    /// <param name="val">設定値</param>
    public void setY( GUI_TownB_SideContents target, float val )
    {
        var trsf = target.transform;
        Vector3 pos = trsf.localPosition;
        // Negated: a val of 50 puts the panel at local y -50.
        pos.y = -val;
        trsf.localPosition = pos;
    }

    /// <summary>
    /// Y座標の元に戻す
    /// </summary>
    /// <param name="target">対象オブジェクト</param>
    public void restoreY( GUI_TownB_SideContents target )
    {
        GUI_TownB_SideContents content = target;

        // サイドコンテンツのフィールドのうち、対象とするものを選び出す
        var field = getSideContentFields().FirstOrDefault(f => f.GetValue(this) == content);
        // If target is not held by any side-content field, nothing moves.
        if (field == null)
            return;

        // アトリビュートを選び出す
        SideAttribute attr = Attribute.GetCustomAttribute(field, typeof(SideAttribute)) as SideAttribute;
        // A matching field without a SideAttribute leaves the panel where it is.
        if (attr == null)
            return;

        // 座標を設定する
        setY(content, -attr.offset.y);
    }

    /// <summary>
    /// サイドメニューのフィールドを取得する
    /// </summary>
    /// <returns></returns>
    private IEnumerable<FieldInfo> getSideContentFields()
    {
        // メンバを選びだす条件を組み立てる
        BindingFlags flag = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.SetField;

        // サイドコンテンツクラスのサブクラスかどうかチェック
        return this.GetType().GetFields(flag).Where(a => a.FieldType.IsSubclassOf(typeof(GUI_TownB_SideContents)));
    }

    //************************************
    /// <summary>
    /// サイドメニュー情報を定義します。
    /// </summary>
    //************************************
    public class SideAttribute : Attribute
    {
        /// <summary>
        /// These values are fixed by the constructor through private setters.
        /// </summary>
        public string prefabName { get; private set; }
        public string contentName { get; private set; }
        public Vector3 offset { get; private set; }

        //-----------------------------------
        /// <summary>
        /// サイドメニュー情報を定義します。
        /// </summary>
        /// <param name="prefabName">プレハブ名</param>
        /// <param name="contentName">コンテンツ名</param>
        /// <param name="offsetX">オフセットx</param>
        /// <param name="offsetY">オフセットy</param>
        //-----------------------------------
        public SideAttribute( string prefabName, string contentName, float offsetX = 0f, float offsetY = 0f )
        {
            this.prefabName = prefabName;
            this.contentName = contentName;
            // Z is always 0. Within this class only offset.y is read, by restoreY.
            offset = new Vector3( offsetX, offsetY, 0f );
        }
    }

    /// <summary>
    /// All four anchors of this object's UIWidget follow the layout's header transform. The layout
    /// is then forwarded to each tagged panel.
    /// </summary>
    public void setupLayout(GUI_TownB_ContentsLayout layout)
    {
        // This needs a UIWidget on the same GameObject.
        UIWidget widget = GetComponent<UIWidget>();
        widget.leftAnchor.target = layout.headerTransform;
        widget.rightAnchor.target = layout.headerTransform;
        widget.bottomAnchor.target = layout.headerTransform;
        widget.topAnchor.target = layout.headerTransform;

        // Only fields whose declared type is a strict subclass of GUI_TownB_SideContents are
        // visited. IsSubclassOf is false for the base type itself.
        foreach (var field in getSideContentFields())
        {
            SideAttribute attr = Attribute.GetCustomAttribute(field, typeof(SideAttribute)) as SideAttribute;
            if (attr == null)
                continue;

            // Every tagged field must be assigned in the inspector before setupLayout runs. The
            // value is cast with as and then used directly.
            GUI_TownB_SideContents content = field.GetValue(this) as GUI_TownB_SideContents;
            content.setupLayout(layout);

        }
    }
}
