/*
 * Represents one requirement a weapon places on the troops that equip it, as a condition kind plus
 * an enum value stored as an int. IsSatisfy compares that value with the matching field of the
 * troops' parameter or detail information, and a NONE condition accepts any troops.
 */
namespace Share
{
    using System;
    using UnityEngine;

    [Serializable]
    public class WeaponEquipmentCondition
    {
        [SerializeField]
        private WEAPON_CONDITION_TYPE conditionType;
        [SerializeField]
        private int conditionNo;

        public WeaponEquipmentCondition()
        {
            this.conditionType = WEAPON_CONDITION_TYPE.NONE;
        }

        /// <summary>
        /// Unlike the other constructors, this one always stores a troops type as a condition, with
        /// no NONE check.
        /// </summary>
        public WeaponEquipmentCondition(TROOPS_TYPE troopsType)
        {
            this.conditionType = WEAPON_CONDITION_TYPE.TROOPS_TYPE;
            this.conditionNo = (int) troopsType;
        }

        public WeaponEquipmentCondition(ATTACK_ICON_TYPE iconType)
        {
            // A NONE icon gives an empty condition and leaves conditionNo at 0.
            if (iconType == ATTACK_ICON_TYPE.NONE)
            {
                this.conditionType = WEAPON_CONDITION_TYPE.NONE;
            }
            else
            {
                this.conditionType = WEAPON_CONDITION_TYPE.ATTACK_TYPE;
                this.conditionNo = (int) iconType;
            }
        }

        public WeaponEquipmentCondition(ELEMENT_TYPE elementType)
        {
            if (elementType == ELEMENT_TYPE.NONE)
            {
                this.conditionType = WEAPON_CONDITION_TYPE.NONE;
            }
            else
            {
                this.conditionType = WEAPON_CONDITION_TYPE.ELEMENT;
                this.conditionNo = (int) elementType;
            }
        }

        public bool IsSatisfy(TroopsInformation troops)
        {
            // The kind selects which troop value is compared; NONE and any other kind fall through
            // to true.
            switch (this.type)
            {
                case WEAPON_CONDITION_TYPE.ELEMENT:
                    return (this.no == ((int) troops.ParamInfo.Element));

                case WEAPON_CONDITION_TYPE.ATTACK_TYPE:
                    return (this.no == ((int) troops.ParamInfo.AttackIcon));

                case WEAPON_CONDITION_TYPE.TROOPS_TYPE:
                    return (this.no == ((int) troops.DetailInfo.TroopsType));
            }
            return true;
        }

        public WEAPON_CONDITION_TYPE type =>
            this.conditionType;

        public int no =>
            this.conditionNo;
    }
}
