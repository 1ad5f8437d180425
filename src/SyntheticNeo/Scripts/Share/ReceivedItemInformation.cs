/*
 * Records one received reward as a type, a number, a level and an exceed-limit level, and offers a
 * static sort over such records.
 */
namespace Share
{
    using System;
    using System.Linq;
    using UnityEngine;

    [Serializable]
    public class ReceivedItemInformation
    {
        [SerializeField]
        private RECEIVED_ITEM_TYPE type;
        [SerializeField]
        private int _No;
        [SerializeField]
        private int _Level;
        [SerializeField]
        private int _ExceedLimitLevel;

        /// <summary>
        /// Stores the values as given, with no range checks.
        /// </summary>
        public ReceivedItemInformation(RECEIVED_ITEM_TYPE type, int no, int level, int exceedLimitLevel)
        {
            this.type = type;
            this._No = no;
            this._Level = level;
            this._ExceedLimitLevel = exceedLimitLevel;
        }

        public RECEIVED_ITEM_TYPE itemType =>
            this.type;

        public int no =>
            this._No;

        public int level =>
            this._Level;

        public int exceedLimitLevel =>
            this._ExceedLimitLevel;

        /// <summary>
        /// Builds three keys, item type then number then level, each with the flag false, and
        /// passes them in that order to ShareUtils.OrdersBy; the result is materialized into a new
        /// array.
        /// </summary>
        public static ReceivedItemInformation[] Sort(ReceivedItemInformation[] src)
        {
            ShareUtils.OrderInfo<ReceivedItemInformation> key = new ShareUtils.OrderInfo<ReceivedItemInformation>(x => x.itemType, false);
            ShareUtils.OrderInfo<ReceivedItemInformation> r = new ShareUtils.OrderInfo<ReceivedItemInformation>(x => x.no, false);
            ShareUtils.OrderInfo<ReceivedItemInformation> r2 = new ShareUtils.OrderInfo<ReceivedItemInformation>(x => x.level, false);
            return ShareUtils.OrdersBy<ReceivedItemInformation>(src, new ShareUtils.OrderInfo<ReceivedItemInformation>[] { key, r, r2 }).ToArray<ReceivedItemInformation>();
        }
    }
}
