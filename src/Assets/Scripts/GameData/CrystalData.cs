/*
 * Holds crystal, guardian, sell-price and weapon-material tables as a ScriptableObject and offers
 * static lookups over them. Every getter reloads the asset through LoadAsset and substitutes an
 * empty array when the asset is null, so lookups built on FirstOrDefault return null for missing
 * keys. A crystal number leads to a CrystalParam, whose GuardianParameterId selects guardian stat
 * rows by level and whose MaterialDropId selects weapon-material rate rows. The Safe variants fall
 * back to lower levels or to the first table entry, so they return null only when the relevant
 * table is empty.
 */
using System;
using System.Linq;
using UnityEngine;

public class CrystalData : ScriptableObject
{
    [Serializable]
    public class CrystalParam
    {
        /// <summary>
        /// Key matched by GetCrystalParam; with duplicate numbers the first row wins.
        /// </summary>
        public int No;
        public Share.RARITY Rarity;
        /// <summary>
        /// Matched against GuadianParam.ParameterId in GetGuadianParamByCrystalNo.
        /// </summary>
        public int GuardianParameterId;
        /// <summary>
        /// Matched against WeaponMaterialSelectRateParam.MaterialDropId in
        /// GetWeaponMaterialRateParamsByCrystalNo.
        /// </summary>
        public int MaterialDropId;
    }
    [SerializeField]
    public CrystalParam[] crystallParams;

    [Serializable]
    public class CrystalPriceParam
    {
        /// <summary>
        /// Lookup key for GetCrystalPriceParam; the first row with a given rarity wins.
        /// </summary>
        public Share.RARITY Rarity;
        public int CrystalSellingPrice;
        public int GuardianSellingPrice;
    }
    [SerializeField]
    public CrystalPriceParam[] CrystalSellParams;

    [Serializable]
    public class GuadianParam
    {
        [Serializable]
        public class VitarityParam
        {
			public int MinValue;
			public int MaxValue;
			public int SelectRate;
		}

        [Serializable]
        public class AttackParam
        {
			public int MinValue;
			public int MaxValue;
			public int SelectRate;
        }

        [Serializable]
        public class MoveSpeedParam
        {
			public float MinValue;
			public float MaxValue;
			public int SelectRate;
        }

        [Serializable]
        public class SkillParam
        {
			public int SkillNum;
			public int SelectRate;
        }

        /// <summary>
        /// ParameterId and Level together identify a row in GetGuadianParam.
        /// </summary>
        public int ParameterId;
        public int Level;
        public VitarityParam[] VitarityParams;
        public AttackParam[] AttackParams;
        public MoveSpeedParam[] MoveSpeedParams;
        public SkillParam[] SkillParams;

        /// <summary>
        /// 体力の設定値の中で最小の物
        /// </summary>
        public int VitarityMin
        {
            get
            {
                // Returns 0 when the array is null or empty; otherwise the first entry seeds the
                // result and smaller MinValues replace it, so MinValues 5, 3, 8 give 3.
                int ret = 0;
                if (this.VitarityParams != null && this.VitarityParams.Length > 0) {
                    for (int index = 0; index < this.VitarityParams.Length; index++) {
                        VitarityParam item = this.VitarityParams[index];
                        if (index == 0 || ret > item.MinValue) {
                            ret = item.MinValue;
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// 攻撃力の設定値の中で最小の物
        /// </summary>
        public int AttackMin
        {
            get
            {
                // Same scan as VitarityMin over AttackParams, with 0 for a null or empty array.
                int ret = 0;
                if (this.AttackParams != null && this.AttackParams.Length > 0) {
                    for(int index = 0; index < this.AttackParams.Length; index++) {
                        AttackParam item = this.AttackParams[index];
                        if (index == 0 || ret > item.MinValue) {
                            ret = item.MinValue;
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// 移動力の設定値の中で最小の物
        /// </summary>
        public float MoveSpeedMin
        {
            get
            {
                // Same scan over MoveSpeedParams as floats; MinValues 1.5, 0.8 give 0.8, and a
                // null or empty array gives 0.
                float ret = 0f;
                if(this.MoveSpeedParams != null && this.MoveSpeedParams.Length > 0) {
                    for(int index=0; index < this.MoveSpeedParams.Length; index++) {
                        MoveSpeedParam item = this.MoveSpeedParams[index];
                        if(index == 0 || ret > item.MinValue) {
                            ret = item.MinValue;
                        }
                    }
                }
                return ret;
            }
        }
    }
    [SerializeField]
    public GuadianParam[] GuadianParams;

    [Serializable]
    public class GuadianSkillSelectRateParam
    {
		public int SkillNo;
		public int Rate;
	}
    [SerializeField]
    public GuadianSkillSelectRateParam[] GuadianSkillRateParams;

    /// <summary>
    /// Generic key/value pair with an int Value; the concrete subclasses below fix the key type and
    /// carry the Serializable attribute.
    /// </summary>
    public class ProductTimePair<T> {
        public T Key;
        public int Value;
    }

    [Serializable]
    public class StringToProductTimeParam : ProductTimePair<string> { }
    [Serializable]
    public class IntParameterToProductTimeParam : ProductTimePair<int> { }
    [Serializable]
    public class FloatParameterToProductTimeParam : ProductTimePair<float> { }
    [Serializable]
    public class SkillTypeToProductTimeParam : ProductTimePair<Share.GUARDIAN_SKILL_TYPE> { }
    [Serializable]
    public class RarityToProductTimeParam : ProductTimePair<Share.RARITY> { }

    [SerializeField]
    public IntParameterToProductTimeParam[] VitarityProductTimeParams;
    [SerializeField]
    public IntParameterToProductTimeParam[] AttackProductTimeParams;
    [SerializeField]
    public FloatParameterToProductTimeParam[] MoveSpeedProductTimeParams;
    [SerializeField]
    public SkillTypeToProductTimeParam[] SkillTypeProductTimeParams;
    [SerializeField]
    public RarityToProductTimeParam[] RarityProductTimeParams;

    #region WeaponMaterialSelectCount
    [Serializable]
    public class WeaponMaterialSelectCountParam
    {
        /// <summary>
        /// Key searched by GetWeaponMaterialCountParam and, counting down, by
        /// SafeGetWeaponMaterialCountParam.
        /// </summary>
        public int Level;
        public int Count;
    }

    [SerializeField]
    public WeaponMaterialSelectCountParam[] WeaponMaterialSelectParams;
    #endregion WeaponMaterialSelectCount

    #region WeaponMaterialSelectRate
    [Serializable]
    public class WeaponMaterialSelectRateParam
    {
        public int MaterialDropId;
        public int WeaponMaterialNo;
        public int Rate;
        public int SelectCountLimt;
    }

    [SerializeField]
    public WeaponMaterialSelectRateParam[] WeaponMaterialRateParams;
    #endregion WeaponMaterialSelectRate


    /// <summary>
    /// Passed to RexAssetBundle.Load with the "GameData" bundle name on every LoadAsset call.
    /// </summary>
    public static string path = "GameData/CrystalDataAsset";

    public static CrystalData LoadAsset()
    {
        // The as cast yields null if the loaded object is not CrystalData, which the getters below
        // turn into empty arrays.
        return RexAssetBundle.Load(path, "GameData") as CrystalData;
    }

    /// <summary>
    /// Falls back to the first crystal row when the number is unknown; null only when the crystal
    /// table is empty.
    /// </summary>
    public static CrystalData.CrystalParam SafeGetCrystalParam( int crystalNo )
    {
        CrystalData.CrystalParam ret = CrystalData.GetCrystalParam( crystalNo );
        
        // 無かったら最初の要素を返す
        return ret ?? CrystalData.GetCrystalParams().FirstOrDefault();
    }


    public static CrystalData.CrystalParam GetCrystalParam( int crystalNo )
    {
        return CrystalData.GetCrystalParams().FirstOrDefault(p => p.No == crystalNo);
    }

    public static CrystalData.CrystalParam[] GetCrystalParams() {
        var data = CrystalData.LoadAsset();
        return data != null ? data.crystallParams : new CrystalData.CrystalParam[] { };
    }

    /// <summary>
    /// The price depends only on rarity; returns 0 when no price row has that rarity.
    /// </summary>
    public static int GetGoldSellCrystal( int guardianNo, Share.RARITY rarity ) {
        return CrystalData.GetCrystalPriceParam(rarity)?.CrystalSellingPrice ?? 0;
    }
    public static int GetGoldSellGuardian( int guardianNo, Share.RARITY rarity ) {
        return CrystalData.GetCrystalPriceParam(rarity)?.GuardianSellingPrice ?? 0;
    }
    public static CrystalData.CrystalPriceParam GetCrystalPriceParam( Share.RARITY rarity ) {
        return CrystalData.GetCrystalPriceParams().FirstOrDefault(p => p.Rarity == rarity);
    }
    public static CrystalData.CrystalPriceParam[] GetCrystalPriceParams() {
        var data = CrystalData.LoadAsset();
        return data != null ? data.CrystalSellParams : new CrystalData.CrystalPriceParam[] { };
    }

    /// <summary>
    /// Tries the exact row first; if it is missing, searches lower levels down to 1 under the same
    /// or a fallback parameter id, and returns null if nothing is found.
    /// </summary>
    public static CrystalData.GuadianParam GetGuadianParamByCrystalNo( int crystalNo, int level )
    {
        var info = CrystalData.GetCrystalParam( crystalNo );
        // An unknown crystal number looks up parameter id 0.
        int parameterId = info != null ? info.GuardianParameterId : 0;

        var ret = CrystalData.GetGuadianParam( parameterId, level );
        if (ret == null) {
            var param = CrystalData.GetGuadianParams();
            // If the id exists but not at this level, the search starts one level lower. For rows
            // of id 7 at levels 1–3, a request for level 5 tries 4, then finds 3.
            if ( param.Count( p => p.ParameterId == parameterId ) > 0 ) {
                level--;
            } else {
                // If the id has no rows at all, the first table row's id is used and the search
                // starts at the requested level itself.
                var item = param.FirstOrDefault();
                if (item != null) {
                    parameterId = item.ParameterId;
                }
            }
            // Stops at level 1; a starting level of 0 or below searches nothing and leaves ret
            // null.
            for ( ; level > 0; level-- ) {
                ret = CrystalData.GetGuadianParam( parameterId, level );
                if ( ret != null ) {
                    break;
                }
            }
        }

        return ret;
    }

    private static CrystalData.GuadianParam GetGuadianParam( int parameterId, int level )
    {
        // Both the parameter id and the level must match; the first such row is returned.
        return CrystalData.GetGuadianParams().FirstOrDefault(i => (i.ParameterId == parameterId && i.Level == level));
    }

    public static CrystalData.GuadianParam[] GetGuadianParams()
    {
        var data = CrystalData.LoadAsset();
        return data != null ? data.GuadianParams : new CrystalData.GuadianParam[] { };
    }

    public static CrystalData.WeaponMaterialSelectCountParam[] GetWeaponMaterialCountParams()
    {
        var data = LoadAsset();
        return data != null ? data.WeaponMaterialSelectParams : new WeaponMaterialSelectCountParam[] { };
    }

    /// <summary>
    /// 安全にWeaponMaterialSelectCountParamを取得する
    /// </summary>
    public static CrystalData.WeaponMaterialSelectCountParam SafeGetWeaponMaterialCountParam( int level )
    {
        // Counts down from the requested level to 1 and returns the first existing row; with
        // levels 1, 3, 5 present, a request for 4 returns level 3.
        for( ; level > 0; level-- ) {
            WeaponMaterialSelectCountParam ret = GetWeaponMaterialCountParam(level);
            if( ret != null ) {
                return ret;
            }
        }
        
        // 無かったら最初の要素を返す
        return GetWeaponMaterialCountParams().FirstOrDefault();
    }

    /// <summary>
    /// defenseLV属性値からSelectCountを返す
    /// </summary>
    public static CrystalData.WeaponMaterialSelectCountParam GetWeaponMaterialCountParam( int level )
    {
        return GetWeaponMaterialCountParams().FirstOrDefault(p => p.Level == level);
    }

    public static CrystalData.WeaponMaterialSelectRateParam[] GetWeaponMaterialRateParams() {
        var data = LoadAsset();
        return data != null ? data.WeaponMaterialRateParams : new WeaponMaterialSelectRateParam[] { };
    }

    /// <summary>
    /// The defenseLv argument is ignored; the call forwards to the one-argument overload.
    /// </summary>
    [Obsolete("Use SafeGetWeaponMaterialRateParamsByCrystalNo(int) instead.")]
    public static CrystalData.WeaponMaterialSelectRateParam[] SafeGetWeaponMaterialRateParamsByCrystalNo( int crystalNo, int defenseLv ) {
        return SafeGetWeaponMaterialRateParamsByCrystalNo(crystalNo);
    }

    public static CrystalData.WeaponMaterialSelectRateParam[] SafeGetWeaponMaterialRateParamsByCrystalNo( int crystalNo ) {
        // SafeGetCrystalParam already falls back to the first crystal, so crystal is null only
        // when the crystal table is empty.
        CrystalParam crystal = SafeGetCrystalParam(crystalNo);
        WeaponMaterialSelectRateParam[] ret = (crystal != null) ? GetWeaponMaterialRateParamsByCrystalNo( crystal.No ) : null;
        
        // 無かったら最初の要素を返す
        if( ret == null || ret.Length == 0 ) {
            CrystalData.WeaponMaterialSelectRateParam item = CrystalData.GetWeaponMaterialRateParams().FirstOrDefault();
            if (item != null) {
                // Uses every rate row that shares the first rate row's MaterialDropId; if the rate
                // table is empty, ret stays null or empty.
                ret = CrystalData.GetWeaponMaterialRateParams(item.MaterialDropId);
            }
        }
        return ret;
    }

    public static CrystalData.WeaponMaterialSelectRateParam[] GetWeaponMaterialRateParamsByCrystalNo( int crystalNo ) {
        CrystalParam c = GetCrystalParam(crystalNo);
        // An unknown crystal number filters on MaterialDropId 0.
        int materialDropId = c != null ? c.MaterialDropId : 0;
        return GetWeaponMaterialRateParams(materialDropId);
    }

    public static CrystalData.WeaponMaterialSelectRateParam[] GetWeaponMaterialRateParams( int materialDropId ) {
        // Returns all matching rows in table order, or an empty array when none match.
        return GetWeaponMaterialRateParams().Where(p => p.MaterialDropId == materialDropId).ToArray();
    }
}
