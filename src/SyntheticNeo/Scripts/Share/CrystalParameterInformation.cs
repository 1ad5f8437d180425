/*
 * Describes one crystal recipe: the guardian it produces, its personality, the material numbers it
 * needs, and two production times for normal and near success. Related data is not stored here; it
 * is fetched by number from the shared guardian, item and factory databases on every access.
 * makeTimeSpan picks the shorter creation time, progressTime formats it with productTimeText, and
 * descriptionInPutOn combines that with the level required for the production category.
 */
namespace Share
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;

    [Serializable]
    public class CrystalParameterInformation
    {
        [SerializeField]
        private int id;
        [SerializeField]
        private int productTimeCategoryNo;
        [SerializeField]
        private int guardianNo;
        [SerializeField]
        public PERSONALITY _Personality;
        [SerializeField]
        private int[] materialNos;
        [SerializeField]
        private ProductTime normalSuccessProductTime;
        [SerializeField]
        private ProductTime almostSuccessProductTime;
        /// <summary>
        /// Static pattern array shared by every instance and passed to ShareUtils.ToTimeString by
        /// progressTime; its entries use placeholders from {0} to {3}.
        /// </summary>
        public static string[] productTimeText = new string[] { "{0}日{1}時間", "{1}時間{2}分", "{2}分", "{3} 秒" };

        public CrystalParameterInformation(int id, int productTimeCategoryNo, int guardianNo, PERSONALITY plant, int[] materialNos, ProductTime normalSuccessProductTime, ProductTime almostSuccessProductTime)
        {
            this.id = id;
            this.productTimeCategoryNo = productTimeCategoryNo;
            this.guardianNo = guardianNo;
            this._Personality = plant;
            // Copies the caller's array into a new one, so later changes to the argument do not
            // reach this recipe.
            this.materialNos = ((from x in (IEnumerable<int>)materialNos select x).ToArray<int>());
            this.normalSuccessProductTime = normalSuccessProductTime;
            this.almostSuccessProductTime = almostSuccessProductTime;
        }

        /// <summary>
        /// Replaces both production times after construction; makeTimeSpan, progressTime and
        /// descriptionInPutOn read the new values from then on.
        /// </summary>
        public void SetProductTime(ProductTime NormalSuccessProductTime, ProductTime AlmostSuccessProductTime)
        {
            this.normalSuccessProductTime = NormalSuccessProductTime;
            this.almostSuccessProductTime = AlmostSuccessProductTime;
        }

        public int getID =>
            this.id;

        public int productCategory =>
            this.productTimeCategoryNo;

        public int guardian =>
            this.guardianNo;

        public GuardianInformation guardianInfo =>
            ShareDefenseDB.ins.GetGuardianInfoByNo(this.guardianNo);

        public PERSONALITY plant =>
            this._Personality;

        public int[] materials =>
            this.materialNos;

        public ItemMaterialParameterInformation[] materialInfos
        {
            get
            {
                // A null or empty material list yields null rather than an empty array, so callers
                // must check for null.
                if ((this.materials == null) || (this.materials.Length == 0))
                {
                    return null;
                }
                int[] materials = this.materials;
                // Looks up each number as a weapon material on every access, keeping the order of
                // the materials; nothing is cached.
                return materials.Select<int, ItemMaterialParameterInformation>(no => ShareItemDB.Instance.GetWeaponMaterialInfoByNo(no)).ToArray<ItemMaterialParameterInformation>();
            }
        }

        public ProductTime normalSuccessProductTimeEx =>
            this.normalSuccessProductTime;

        public ProductTime almostSuccessProductTimeEx =>
            this.almostSuccessProductTime;

        public TimeSpan makeTimeSpan
        {
            get
            {
                TimeSpan ts;
                // Takes the shorter creation time of the two outcomes, for example normal 2 hours
                // against near success 90 minutes gives 90 minutes; when the spans are equal, the
                // near-success one is taken.
                if (this.normalSuccessProductTime.spanTime < this.almostSuccessProductTime.spanTime)
                {
                    ts = this.normalSuccessProductTime.spanTime;
                }
                else
                {
                    ts = this.almostSuccessProductTime.spanTime;
                }
                return ts;
            }
        }

        public string descriptionInPutOn
        {
            get
            {
                // Builds two lines: the first carries requireFactoryLevel and the second carries
                // progressTime.
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("研究所のレベルが{0}で研究可能\n", this.requireFactoryLevel);
                builder.AppendFormat("研究には最短{0}かかる", this.progressTime);
                return builder.ToString();
            }
        }

        public string progressTime =>
            ShareUtils.ToTimeString(this.makeTimeSpan, productTimeText);

        /// <summary>
        /// Looks up the level in the factory database by this recipe's production category number.
        /// </summary>
        public int requireFactoryLevel =>
            ShareFactoryDB.Instance.GetEnablePlantLevel(this.productCategory);

        /// <summary>
        /// Pairs a creation time with a decomposition time, each kept as ShareTime and converted
        /// back to TimeSpan on read; only the creation time feeds makeTimeSpan.
        /// </summary>
        [Serializable]
        public class ProductTime
        {
            [SerializeField]
            private ShareTime crystalCreateTime;
            [SerializeField]
            private ShareTime decomposeTime;

            public ProductTime(TimeSpan crystalCreateTime, TimeSpan decomposeTime)
            {
                this.crystalCreateTime = new ShareTime(crystalCreateTime);
                this.decomposeTime = new ShareTime(decomposeTime);
            }

            public TimeSpan spanTime =>
                this.crystalCreateTime.ToTimeSpan();

            public TimeSpan decomposeSpanTime =>
                this.decomposeTime.ToTimeSpan();
        }
    }
}
