/*
 * Base component for a shop row view that exposes a category ID and a shop ID set by subclasses;
 * setItemData is virtual and empty here, so subclasses supply the setup.
 */
using UnityEngine;

public class GUI_TownB_ShopItemViewBase : MonoBehaviour
{
    /// <summary>
    /// カテゴリ
    /// </summary>
    protected int m_categoryID;
    public int categoryID { get { return m_categoryID; } }
    /// <summary>
    /// プレイヤーIDごとのインクリメンタルID
    /// </summary>
    protected int m_shopID;
    public int shopID { get { return m_shopID; } }

    /// <summary>
    /// セットアップ
    /// </summary>
    public virtual void setItemData(Share.ShopItemData a_itemData,string a_needText,string a_tgtValue ,string a_getValueText)
    {
    }
}
