/*
 * Defines one weapon: its name, rarity, success grade, advantage kind and value, costs, and a list
 * of equip conditions. The constructor normalizes the conditions to exactly
 * REQUIRE_CONDITION_COUNT entries, padding with empty ones. IsSatisfy lets troops equip the weapon
 * only when every condition accepts them. The advantage value is stored in _MaxHp and exposed
 * through maxHp, and through Attack or SortieGauge depending on the advantage kind.
 */
namespace Share
{
    using System;
    using System.Linq;
    using UnityEngine;

    [Serializable]
    public class WeaponParameterInformation
    {
        [SerializeField]
        private int _Id;
        [SerializeField]
        private string _Name;
        [SerializeField]
        private string _Description;
        [SerializeField]
        private WEAPON_TYPE _Type;
        [SerializeField]
        private RARITY _Rarity;
        [SerializeField]
        private WEAPON_ADVANTAGE_TYPE _WeaponAdvantage;
        [SerializeField]
        private SUCCESS_GRADE _SuccessGrade;
        [SerializeField]
        private int _MaxHp;
        [SerializeField]
        private WeaponEquipmentCondition[] conditions;
        [SerializeField]
        private int energyCost;
        [SerializeField]
        private int costInSynthesis;
        [SerializeField]
        private string _ShortName;
        [SerializeField]
        private int _EquipLimit;
        [SerializeField]
        private int _GrowID;
        public const int REQUIRE_CONDITION_COUNT = 2;

        public WeaponParameterInformation(int id, string name, string description, WEAPON_TYPE type, RARITY rarity, WEAPON_ADVANTAGE_TYPE weaponAdvantage, SUCCESS_GRADE successGrade, int maxHp, int energyCost = 0, int GrowID = 0, WeaponEquipmentCondition[] conditions = null)
        {
            this._Id = id;
            this._Name = name;
            this._Description = description;
            this._Type = type;
            this._Rarity = rarity;
            this._WeaponAdvantage = weaponAdvantage;
            this._SuccessGrade = successGrade;
            this._MaxHp = maxHp;
            this._EquipLimit = energyCost;
            this._GrowID = GrowID;
            // A null list becomes two NONE conditions.
            if (conditions == null)
            {
                this.conditions = DefaultConditions();
                for (int i = 0; i < REQUIRE_CONDITION_COUNT; i++)
                {
                    this.conditions[i] = new WeaponEquipmentCondition();
                }
            }
            else
            {
                // Copies at most REQUIRE_CONDITION_COUNT entries and pads the rest with NONE. For
                // example, one element condition gives that condition plus one NONE, and three
                // conditions keep only the first two.
                this.conditions = new WeaponEquipmentCondition[REQUIRE_CONDITION_COUNT];
                for (int j = 0; j < REQUIRE_CONDITION_COUNT; j++)
                {
                    if (j < conditions.Length)
                    {
                        this.conditions[j] = conditions[j];
                    }
                    else
                    {
                        this.conditions[j] = new WeaponEquipmentCondition();
                    }
                }
            }
        }

        private WeaponEquipmentCondition[] DefaultConditions() => 
            (from _ in Enumerable.Range(0, REQUIRE_CONDITION_COUNT) select new WeaponEquipmentCondition()).ToArray<WeaponEquipmentCondition>();

        /// <summary>
        /// Every condition must pass, and NONE always passes, so a weapon with only NONE conditions
        /// suits any troops.
        /// </summary>
        public bool IsSatisfy(TroopsInformation troops) => 
            this.conditionEx.All<WeaponEquipmentCondition>(c => c.IsSatisfy(troops));

        /// <summary>
        /// Fills energy and uiCostInSynthesis, which the constructor leaves at 0.
        /// </summary>
        public void SetRequireEquipCost(int old, int add)
        {
            this.energyCost = old;
            this.costInSynthesis = add;
        }

        public int uiCostInSynthesis =>
            this.costInSynthesis;

        public int id =>
            this._Id;

        public string name =>
            this._Name;

        public string ShortName
        {
            get
            {
                if (!string.IsNullOrEmpty(this._ShortName))
                {
                    return this._ShortName;
                }
                // Without a short name, the first six characters of the name are used: a
                // nine-letter name is cut to six, and a shorter name is returned whole.
                int num = Mathf.Min(6, this._Name.Length);
                return this._Name.Substring(0, num);
            }
            set => 
                this._ShortName = value;
        }

        public string description =>
            this._Description;

        public WEAPON_TYPE type =>
            this._Type;

        public RARITY rarity =>
            this._Rarity;

        public WEAPON_ADVANTAGE_TYPE weaponAdvantage =>
            this._WeaponAdvantage;

        public SUCCESS_GRADE successGrade =>
            this._SuccessGrade;

        public int maxHp =>
            this._MaxHp;

        // 有利効果の値 (maxHp) は有利効果の種類の能力に足される
        public int Attack =>
            ((this._WeaponAdvantage == WEAPON_ADVANTAGE_TYPE.ATTACK) ? this._MaxHp : 0);

        /// <summary>
        /// For example, advantage SORTIE_GAUGE with value 30 gives SortieGauge 30 and Attack 0.
        /// </summary>
        public int SortieGauge =>
            ((this._WeaponAdvantage == WEAPON_ADVANTAGE_TYPE.SORTIE_GAUGE) ? this._MaxHp : 0);

        // 兵役を減らす有利効果の種類は無い
        public int PopulationLostReduce =>
            0;

        public WeaponEquipmentCondition[] conditionEx
        {
            get
            {
                // Fills a missing array with NONE conditions on first read, so IsSatisfy and
                // isNoCondition never receive a null array.
                if (this.conditions == null)
                {
                    this.conditions = this.DefaultConditions();
                }
                return this.conditions;
            }
        }

        public int energy =>
            this.energyCost;

        public int upGrade =>
            this._GrowID;

        public int equipLimit =>
            this._EquipLimit;

        /// <summary>
        /// True when every condition is NONE, including after conditionEx has filled a missing
        /// array.
        /// </summary>
        public bool isNoCondition() =>
            !this.conditionEx.Any<WeaponEquipmentCondition>(delegate (WeaponEquipmentCondition c) {
                return (c.type != WEAPON_CONDITION_TYPE.NONE);
            });
    }
}
