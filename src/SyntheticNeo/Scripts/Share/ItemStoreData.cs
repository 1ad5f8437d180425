/*
 * Tracks how many of one item are held, with a cost kept only for crystals. Changes to the count
 * go through Increment and Decrement, which never let it drop below 0, and clone copies the entry
 * with a new count.
 */
namespace Share
{
    using System;
    using UnityEngine;
    [Serializable]
    public class ItemStoreData
    {
        public const int SALE_MAX = 0x63;
        [SerializeField]
        private int itemNo;
        [SerializeField]
        private int hold;
        [SerializeField]
        private ITEM_TYPE type;
        [SerializeField]
        private int crystalCost;
        [SerializeField]
        private int troopsLevel;

        public ItemStoreData(int no, int hold, ITEM_TYPE type)
        {
            this.itemNo = no;
            this.hold = hold;
            this.type = type;
        }

        /// <summary>
        /// Sets the type to CRYSTAL through the other constructor before recording the cost.
        /// </summary>
        public ItemStoreData(int no, int hold, int crystalCost) : this(no, hold, ITEM_TYPE.CRYSTAL)
        {
            this.crystalCost = crystalCost;
        }

        public ItemStoreData clone(int newHold)
        {
            ItemStoreData data = new ItemStoreData(this.no, newHold, this.type);
            // Only crystals carry their cost into the copy; other types keep 0.
            if (this.type == ITEM_TYPE.CRYSTAL)
            {
                data.crystalCost = this.crystalCostEx;
            }
            return data;
        }

        public void Decrement(int value)
        {
            // Negates the value and reuses Increment, so the same floor applies: hold 3 with
            // Decrement(5) gives 0.
            this.Increment(-value);
        }

        public void Increment(int value)
        {
            this.hold += value;
            if (this.hold < 0)
            {
                this.hold = 0;
            }
        }

        public int crystalCostEx =>
            this.crystalCost;

        public int holdCount =>
            this.hold;

        public ITEM_TYPE itemType =>
            this.type;

        public int no =>
            this.itemNo;

        /// <summary>
        /// Non-crystal items always report NORMAL. A crystal's grade is read from the weapon table
        /// under the same number, with NORMAL when no entry exists.
        /// </summary>
        public SUCCESS_GRADE successGrade
        {
            get
            {
                if (this.itemType != ITEM_TYPE.CRYSTAL)
                {
                    return SUCCESS_GRADE.NORMAL;
                }
                WeaponParameterInformation info = ShareItemDB.Instance.GetWeaponParamInfoByNo(this.no);
                return ((info == null) ? SUCCESS_GRADE.NORMAL : info.successGrade);
            }
        }
    }
}
