/*
 * Links a crystal number, looked up in the weapon table, to a fixed six-slot list of material
 * numbers, plus a point value and a maximum. The looked-up weapon entry is cached between reads.
 */
namespace Share
{
    using System;
    using System.Linq;
    using UnityEngine;

    [Serializable]
    public class WeaponRecipeParameterInformation
    {
        [SerializeField]
        private int crystalNo;
        [SerializeField]
        private int[] materialNos;
        [SerializeField]
        private int point;
        [SerializeField]
        private int expMax;
        [NonSerialized]
        private WeaponParameterInformation _RecipeCrystal;
        public const int REQUIRE_WEAPON_MATERIAL_COUNT = 6;

        public WeaponRecipeParameterInformation(int crystalNo, int[] materialNos, int point, int expMax)
        {
            this.crystalNo = crystalNo;
            // The list always has six slots, so [3, 5] becomes [3, 5, 0, 0, 0, 0], and entries
            // past the sixth are dropped.
            this.materialNos = new int[REQUIRE_WEAPON_MATERIAL_COUNT];
            for (int i = 0; (i < REQUIRE_WEAPON_MATERIAL_COUNT) && (i < materialNos.Length); i++)
            {
                this.materialNos[i] = materialNos[i];
            }
            this.point = point;
            this.expMax = expMax;
        }

        public int crystalNoInRecipe =>
            this.crystalNo;

        /// <summary>
        /// Returns a copy, so callers cannot change the stored numbers.
        /// </summary>
        public int[] usedMaterialNos =>
            this.materialNos.ToArray<int>();

        public int getPoint =>
            this.point;

        public int Max =>
            this.expMax;

        public WeaponParameterInformation recipeCrystal
        {
            get
            {
                // The cached entry is fetched again when it is missing or its id differs from
                // crystalNo. Because the field is NonSerialized, it is also empty after
                // deserialization, and a null result is not kept, so a missing entry is looked up
                // on every read.
                if ((this._RecipeCrystal == null) || (this._RecipeCrystal.id != this.crystalNo))
                {
                    this._RecipeCrystal = ShareItemDB.Instance.GetWeaponParamInfoByNo(this.crystalNo);
                }
                return this._RecipeCrystal;
            }
        }
    }
}
