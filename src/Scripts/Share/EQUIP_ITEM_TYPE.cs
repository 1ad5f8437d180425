namespace Share
{
    //! 研究所で錬成するものの種類 (startProduct の productType)
    public enum EQUIP_ITEM_TYPE
    {
        ARMOR = 1,      // 武具素材
        GUARDIAN = 2,   // ガーディアン
    }
}
