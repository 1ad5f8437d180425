/*
 * Defines the gacha records passed between the gacha service and its callers. GachaData keeps its
 * settings in private [SerializeField] fields, so Unity can serialise them while code sees
 * read-only properties. It also carries a downloaded banner AssetBundle, which Dispose unloads.
 * TurnGachaData describes one draw result and looks up its unit lazily from ShareTroopsDB.
 * GachaBannerInformation is a serialisable holder for the banner sets given to its constructor.
 */
using System;
using UnityEngine;

namespace Share {
    // ガチャデータクラス
    [Serializable]
    public class GachaData : IDisposable {
        public const int MULTI_DRAW_COUNT = 11;

        /// <summary>
        /// Nothing is checked; costs and names are stored as given. GachaId is also used to build
        /// the banner file name.
        /// </summary>
        public GachaData(GACHA_TYPE a_gachaType,
                         int a_gachaId,
                         GACHA_CONSUME_PT_TYPE a_consumePtType,
                         int a_pt1Draw,
                         int a_pt10Draw,
                         string a_linkName,
                         string a_poolName) {
            m_gachaType = a_gachaType;
            m_gachaId = a_gachaId;
            m_consumePtType = a_consumePtType;
            m_pt1Draw = a_pt1Draw;
            m_pt10Draw = a_pt10Draw;
            m_linkName = a_linkName;
            m_poolName = a_poolName;
        }
        // ガチャの種類
        [SerializeField]
        private GACHA_TYPE m_gachaType;
        public GACHA_TYPE GachaType {
            get { return m_gachaType; }
        }
        // ガチャのID
        [SerializeField]
        private int m_gachaId;
        public int GachaId {
            get { return m_gachaId; }
        }
        // コインの種類
        [SerializeField]
        private GACHA_CONSUME_PT_TYPE m_consumePtType;
        public GACHA_CONSUME_PT_TYPE ConsumePtType {
            get { return m_consumePtType; }
        }
        // 1回で消費するポイント
        [SerializeField]
        private int m_pt1Draw;
        public int Pt1Draw {
            get { return m_pt1Draw; }
        }
        // 10回で消費するポイント
        [SerializeField]
        private int m_pt10Draw;
        public int Pt10Draw {
            get { return m_pt10Draw; }
        }
        // リンク先
        [SerializeField]
        private string m_linkName;
        public string LinkName {
            get { return m_linkName; }
        }
        // ガチャプール名
        [SerializeField]
        private string m_poolName;
        public string PoolName {
            get { return m_poolName; }
        }

        // 画像
        private AssetBundle m_texture;
        /// <summary>
        /// Not marked [SerializeField], so the bundle exists only at runtime and is not serialised.
        /// ShareGacha.GetBannerAsync fills it.
        /// </summary>
        public AssetBundle Texture {
            get { return m_texture; }
            set { m_texture = value; }
        }
        // 画像
        public Texture2D BannerTexture {
            get {
                // Returns null when no bundle is loaded or when its mainAsset is not a Texture2D.
                if( Texture == null ) return null;

                return Texture.mainAsset as Texture2D;
            }
        }

        // 削除
        public void Dispose() {
            if( Texture != null ) {
                // Unload(true) also destroys assets already loaded from the bundle, so a Texture2D
                // obtained from BannerTexture can no longer be used afterwards.
                Texture.Unload( true );
            }
        }
    }

    // ガチャの結果データ
    public class TurnGachaData {
        // コンストラクタ
        public TurnGachaData(int a_troopsNo, RARITY a_rarity, bool a_IsWeaponEquip, int a_limitOver) {
            TroopsNo = a_troopsNo;
            Rarity = a_rarity;
            IsEquipWeapon = a_IsWeaponEquip;
            LimitOver = a_limitOver;
        }

        // 兵舎No
        private int m_TroopsNo;
        public int TroopsNo {
            get { return m_TroopsNo; }
            private set { m_TroopsNo = value; }
        }
        // 兵舎のレアリティ
        private RARITY m_rarity;
        public RARITY Rarity {
            get { return m_rarity; }
            private set { m_rarity = value; }
        }
        // 武器装備の有無
        private bool m_IsEquipWeapon;
        public bool IsEquipWeapon {
            get { return m_IsEquipWeapon; }
            private set { m_IsEquipWeapon = value; }
        }
        // リミットオーバー値
        private int m_LimitOver;
        public int LimitOver {
            get { return m_LimitOver; }
            private set { m_LimitOver = value; }
        }

        // 兵舎情報
        private TroopsInformation m_troopsInfo;
        public TroopsInformation TroopsInfo {
            get {
                if( m_troopsInfo == null ) {
                    // Looked up by TroopsNo on the first read and kept; a null result is looked up
                    // again next time.
                    m_troopsInfo = ShareTroopsDB.inst.GetTroopsInfoByNo( TroopsNo );
                }
                return m_troopsInfo;
            }
        }

        // 兵舎のLv1データ
        public TroopsData TroopsLevel1Data {
            get {
                // Not kept between reads: each read asks the parameter info for level-1 data, then
                // overwrites its LimitExceedCount with this result's LimitOver.
                TroopsInformation a_troopsInfo = TroopsInfo;
                TroopsData a_troopsData = a_troopsInfo.ParamInfo.GetTroopsLevel1Data();
                a_troopsData.LimitExceedCount = LimitOver;
                return a_troopsData;
            }
        }
    }

    // ガチャバナー情報
    [Serializable]
    public class GachaBannerInformation {
        [SerializeField]
        private BannerData m_langitudeWideBanner;
        [SerializeField]
        private BannerData m_languageNormalBanner;
        [SerializeField]
        private BannerData[] m_forNormalBanner;
        [SerializeField]
        private BannerData[] m_forWideBanner;
        [SerializeField]
        private BannerData[] m_forSmallBanner;

        public GachaBannerInformation(BannerData a_landscapeWideBanner,
                                      BannerData a_languageNormalBanner,
                                      BannerData[] a_forNormalBanner,
                                      BannerData[] a_forWideBanner,
                                      BannerData[] a_forSmallBanner) {
            // The constructor's a_landscapeWideBanner is stored in m_langitudeWideBanner and read
            // back through LandscapeWideBannerData.
            m_langitudeWideBanner = a_landscapeWideBanner;
            m_languageNormalBanner = a_languageNormalBanner;
            // The arrays are stored by reference, so later changes to the caller's arrays show
            // through the properties.
            m_forNormalBanner = a_forNormalBanner;
            m_forWideBanner = a_forWideBanner;
            m_forSmallBanner = a_forSmallBanner;
        }

        public BannerData LandscapeWideBannerData {
            get { return m_langitudeWideBanner; }
        }
        public BannerData LanguageNormalBannerData {
            get { return m_languageNormalBanner; }
        }
        public BannerData[] ForNormalBannerData {
            get { return m_forNormalBanner; }
        }
        public BannerData[] ForWideBannerData {
            get { return m_forWideBanner; }
        }
        public BannerData[] ForSmallBannerData {
            get { return m_forSmallBanner; }
        }
    }
}
