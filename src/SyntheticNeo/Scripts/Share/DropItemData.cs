/*
 * Describes one drop reward as a kind plus a number, a level, an amount and a priority, with a
 * spawn unit type and a one-off flag. The integer constructor maps a numeric drop code onto one of
 * the Set methods. Each Set method rewrites type, number, level and amount together, so only one
 * kind is held at a time. The has and drop-number properties all read through CheckDropNo, which
 * hides the number unless the kind matches, and rarity looks that number up in the matching shared
 * database.
 */
namespace Share
{
    using System;
    using System.Linq;
    using UnityEngine;

    [Serializable]
    public class DropItemData
    {
        [SerializeField]
        private DROP_TYPE type;
        [SerializeField]
        private int no;
        [SerializeField]
        private int troopsLevel;
        [SerializeField]
        private bool oneOffItem;
        [SerializeField]
        private int value;
        [SerializeField]
        private int priority;
        [SerializeField]
        private SwipeSpawnPoint.SPAWN_UNIT_TYPE spawnUnitType;

        /// <summary>
        /// Leaves every field at its default, so the drop is DROP_TYPE.NONE with number 0 and every
        /// has property false.
        /// </summary>
        public DropItemData()
        {
        }

        public DropItemData(int priority, int unitType, int dropType, int id, int troopsLevel, bool isOneOffItem = false)
        {
            this.priority = priority;
            this.spawnUnitType = (SwipeSpawnPoint.SPAWN_UNIT_TYPE) unitType;
            // Codes 1 to 6 follow the DROP_TYPE order GOLD, EVOLUTION_MATERIAL, TROOPS, WEAPON,
            // CRYSTAL, WEAPON_MATERIAL, and for gold the id is the amount. An unknown code, or an
            // id that the database lookup does not find for codes 2, 4, 5 and 6, calls no setter,
            // and the drop stays NONE.
            switch (dropType)
            {
                case 1:
                    this.SetGold(id);
                    break;

                case 2:
                    if (ShareItemDB.Instance.GetEvolutionMaterialInfoByNo(id) != null)
                    {
                        this.SetEvolutionMaterial(id, 1);
                    }
                    break;

                case 3:
                    // Troops are always set here; an unknown number becomes 0 inside SetTroops
                    // instead of being skipped.
                    this.SetTroops(id, 1, false);
                    break;

                case 4:
                    if (ShareItemDB.Instance.GetWeaponParamInfoByNo(id) != null)
                    {
                        this.SetWeapon(id, SUCCESS_GRADE.NORMAL);
                    }
                    break;

                case 5:
                    if (ShareDefenseDB.ins.GetGuardianInfoByNo(id) != null)
                    {
                        // Only the crystal case uses the troopsLevel argument, as the crystal's
                        // level.
                        this.SetCrystal(id, troopsLevel);
                    }
                    break;

                case 6:
                    if (ShareItemDB.Instance.GetWeaponMaterialInfoByNo(id) != null)
                    {
                        this.SetWeaponMaterial(id, 1);
                    }
                    break;
            }
            // Set after the switch so it overrides the false that SetTroops writes for code 3.
            this.oneOffItem = isOneOffItem;
        }

        public DROP_TYPE dropType =>
            this.type;

        public int dropNo =>
            this.no;

        public int troopsLv =>
            this.troopsLevel;

        public int valueInt =>
            this.value;

        public int dropPriority =>
            this.priority;

        /// <summary>
        /// Zero-based position taken from the one-based priority: priority 1 gives index 0, and
        /// priority 0 gives -1.
        /// </summary>
        public int dropIndex =>
            (this.dropPriority - 1);

        public SwipeSpawnPoint.SPAWN_UNIT_TYPE unitType =>
            this.spawnUnitType;

        public int dropWeaponNo =>
            this.CheckDropNo(DROP_TYPE.WEAPON);

        /// <summary>
        /// Each has property is true only when the kind matches and the stored number is above 0,
        /// so a material stored with number 0 after a failed lookup counts as absent.
        /// </summary>
        public bool hasWeapon =>
            (this.dropWeaponNo > 0);

        public int dropCrystalNo =>
            this.CheckDropNo(DROP_TYPE.CRYSTAL);

        public bool hasCrystal =>
            (this.dropCrystalNo > 0);

        public int dropEvolutionMaterialNo =>
            this.CheckDropNo(DROP_TYPE.EVOLUTION_MATERIAL);

        public bool hasEvolutionMaterial =>
            (this.dropEvolutionMaterialNo > 0);

        public int dropWeaponMaterialNo =>
            this.CheckDropNo(DROP_TYPE.WEAPON_MATERIAL);

        public bool hasWeaponMaterial =>
            (this.dropWeaponMaterialNo > 0);

        public int dropTroopsNo =>
            this.CheckDropNo(DROP_TYPE.TROOPS);

        public bool hasTroops =>
            (this.dropTroopsNo > 0);

        public bool isOneOffItem
        {
            get => 
                this.oneOffItem;
            set => 
                this.oneOffItem = value;
        }

        /// <summary>
        /// Returns the amount only for gold; other kinds also keep a count of 1 or more in value,
        /// but report 0 here.
        /// </summary>
        public int dropGold
        {
            get
            {
                if (this.dropType != DROP_TYPE.GOLD)
                {
                    return 0;
                }
                return this.value;
            }
        }

        /// <summary>
        /// Checks the kinds in turn and asks the matching database for the rarity. A missing entry
        /// falls back to RARITY.N, except a crystal whose guardian is not found, which gives
        /// RARITY.UR; gold and NONE also give RARITY.N.
        /// </summary>
        public RARITY rarity
        {
            get
            {
                if (this.hasTroops)
                {
                    TroopsInformation troopsInfoByNo = ShareTroopsDB.inst.GetTroopsInfoByNo(this.dropTroopsNo);
                    return ((troopsInfoByNo == null) ? RARITY.N : troopsInfoByNo.ParamInfo.Rarity);
                }
                if (this.hasCrystal)
                {
                    GuardianInformation guardianInfoByNo = ShareDefenseDB.ins.GetGuardianInfoByNo(this.dropCrystalNo);
                    return ((guardianInfoByNo == null) ? RARITY.UR : guardianInfoByNo.RareList);
                }
                ShareItemDB instance = ShareItemDB.Instance;
                if (this.hasWeapon)
                {
                    WeaponParameterInformation weaponParamInfoByNo = instance.GetWeaponParamInfoByNo(this.dropWeaponNo);
                    return ((weaponParamInfoByNo == null) ? RARITY.N : weaponParamInfoByNo.rarity);
                }
                if (this.hasEvolutionMaterial)
                {
                    ItemMaterialParameterInformation evolutionMaterialInfoByNo = instance.GetEvolutionMaterialInfoByNo(this.dropEvolutionMaterialNo);
                    return ((evolutionMaterialInfoByNo == null) ? RARITY.N : evolutionMaterialInfoByNo.rarity);
                }
                if (this.hasWeaponMaterial)
                {
                    ItemMaterialParameterInformation weaponMaterialInfoByNo = instance.GetWeaponMaterialInfoByNo(this.dropWeaponMaterialNo);
                    return ((weaponMaterialInfoByNo == null) ? RARITY.N : weaponMaterialInfoByNo.rarity);
                }
                return RARITY.N;
            }
        }

        public void SetEvolutionMaterial(int no, int num = 1)
        {
            this.type = DROP_TYPE.EVOLUTION_MATERIAL;
            ItemMaterialParameterInformation evolutionMaterialInfoByNo = ShareItemDB.Instance.GetEvolutionMaterialInfoByNo(no);
            // An unknown number is stored as 0, which makes hasEvolutionMaterial false even though
            // the type is set.
            this.no = (evolutionMaterialInfoByNo == null) ? 0 : evolutionMaterialInfoByNo.id;
            this.troopsLevel = 0;
            // Counts below 1 are raised to 1, so num 0 or -3 stores 1.
            if (num < 1)
            {
                num = 1;
            }
            this.value = num;
        }

        public void SetWeaponMaterial(int no, int num = 1)
        {
            this.type = DROP_TYPE.WEAPON_MATERIAL;
            ItemMaterialParameterInformation weaponMaterialInfoByNo = ShareItemDB.Instance.GetWeaponMaterialInfoByNo(no);
            // Same handling as SetEvolutionMaterial, checked against the weapon material table.
            this.no = (weaponMaterialInfoByNo == null) ? 0 : weaponMaterialInfoByNo.id;
            this.troopsLevel = 0;
            if (num < 1)
            {
                num = 1;
            }
            this.value = num;
        }

        public void SetWeapon(int no, SUCCESS_GRADE grade = SUCCESS_GRADE.NORMAL)
        {
            this.type = DROP_TYPE.WEAPON;
            WeaponParameterInformation weaponParamInfoByNo = ShareItemDB.Instance.GetWeaponParamInfoByNo(no);
            // Unlike the material setters, this keeps an unknown number as given, so hasWeapon can
            // be true while rarity falls back to RARITY.N.
            this.no = (weaponParamInfoByNo == null) ? no : weaponParamInfoByNo.id;
            this.troopsLevel = 0;
            this.value = 1;
        }

        /// <summary>
        /// Stores the guardian number without a lookup and raises the level to at least 1, so 0
        /// becomes 1; the amount is always 1.
        /// </summary>
        public void SetCrystal(int no, int exceedLimitLevel)
        {
            this.type = DROP_TYPE.CRYSTAL;
            this.no = no;
            if (exceedLimitLevel < 1)
            {
                exceedLimitLevel = 1;
            }
            this.troopsLevel = exceedLimitLevel;
            this.value = 1;
        }

        public void SetTroops(int no, int limitExceedCount = 1, bool isSpecial = false)
        {
            int target = no;
            this.type = DROP_TYPE.TROOPS;
            int maxValue = 1;
            // A number not among the existing troops becomes 0, and the level cap stays at 1.
            if (!ShareTroopsDB.inst.GetExistTroopsNos(null).Any<int>(x => x == target))
            {
                target = 0;
            }
            else
            {
                TroopsInformation troopsInfoByNo = ShareTroopsDB.inst.GetTroopsInfoByNo(target);
                // The cap is the maximum level with no limit exceed, and the requested count is
                // clamped into 0 to that cap; for example, 5 with a cap of 3 stores 3.
                maxValue = troopsInfoByNo.ParamInfo.GetMaxLevelByLimitExceedCount(0);
            }
            this.no = target;
            this.troopsLevel = Mathf.Clamp(limitExceedCount, 0, maxValue);
            this.oneOffItem = isSpecial;
            this.value = 1;
        }

        public void SetGold(int haveCnt)
        {
            this.type = DROP_TYPE.GOLD;
            this.no = 0;
            this.troopsLevel = 0;
            // The amount is clamped into 0 to 999,999,999, so a negative count stores 0.
            this.value = Mathf.Clamp(haveCnt, 0, 0x3b9ac9ff);
        }

        /// <summary>
        /// Returns the stored number only when the kind matches checkType; gold never reports a
        /// number, and any mismatch gives 0.
        /// </summary>
        public int CheckDropNo(DROP_TYPE checkType)
        {
            if ((this.dropType == checkType) && (this.dropType != DROP_TYPE.GOLD))
            {
                return this.no;
            }
            return 0;
        }

        public enum DROP_TYPE
        {
            NONE,
            GOLD,
            EVOLUTION_MATERIAL,
            TROOPS,
            WEAPON,
            CRYSTAL,
            WEAPON_MATERIAL
        }
    }
}
