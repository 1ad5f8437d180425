/*
 * Holds one friend's profile as read-only properties and builds unit objects from it on demand.
 * The constructor first limits the unit's limit-over count and level against the unit's parameter
 * table, then stores them. TroopsInfo and TroopsData look up or build the unit lazily and keep the
 * result on the instance.
 */
using System;

namespace Share {
    // フレンドデータクラス
    public class FriendData {
        // コンストラクタ
        public FriendData(int a_friendCode,
                          string a_name,
                          int a_level,
                          DateTime a_lastLoginTime,
                          int a_unitId,
                          int a_unitLevel,
                          int a_limitOver,
                          int a_enhanceExtend,
                          bool a_isConfirm,
                          int a_weaponId = 0) {
            FriendCode = a_friendCode;
            Name = a_name;
            Level = a_level;
            LastLoginTime = a_lastLoginTime;
            UnitId = a_unitId;

            // Reading TroopsInfo here triggers the lookup by UnitId, which is why UnitId is
            // assigned above first.
            TroopsParameterInformation unitInfo = TroopsInfo.ParamInfo;
            // If the unit has no parameter info, limit-over and level are stored as given.
            if( unitInfo != null ) {
                int limitOverMax = unitInfo.LimitExceedCountMax;
                // Limit-over is clamped first because the level cap depends on it. For example,
                // with a max of 4 an input of 6 stores 4, and the level is then capped at
                // GetMaxLevelByLimitExceedCount(4).
                if( limitOverMax < a_limitOver ) {
                    a_limitOver = limitOverMax;
                }
                // リミットオーバー数で制限される最大レベルを超えていたら下げる
                int availableMaxLevel = unitInfo.GetMaxLevelByLimitExceedCount( a_limitOver );
                if( availableMaxLevel < a_unitLevel ) {
                    a_unitLevel = availableMaxLevel;
                }
            }
            LimitOver = a_limitOver;
            UnitLevel = a_unitLevel;
            EnhanceExtend = a_enhanceExtend;
            IsConfirm = a_isConfirm;
            WeaponId = a_weaponId;
        }
        // フレンドコード
        public int FriendCode {
            get;
            private set;
        }
        // ユーザー名
        public string Name {
            get;
            private set;
        }
        // レベル
        public int Level {
            get;
            private set;
        }
        // 最終ログイン日時
        public DateTime LastLoginTime {
            get;
            private set;
        }
        // ユニットID
        public int UnitId {
            get;
            private set;
        }
        // ユニットレベル
        public int UnitLevel {
            get;
            private set;
        }
        // リミットオーバー値
        public int LimitOver {
            get;
            private set;
        }
        // 拡張強化値
        public int EnhanceExtend {
            get;
            private set;
        }
        // 自軍かどうか
        public bool IsConfirm {
            get;
            private set;
        }
        private int m_weaponId;
        // 装備武器No.
        public int WeaponId {
            get { return m_weaponId; }
            private set { m_weaponId = value; }
        }

        private TroopsInformation m_unitInfo;
        public TroopsInformation TroopsInfo {
            get {
                // Only a non-null lookup is kept, so a failed lookup runs again on the next read.
                if( m_unitInfo != null ) return m_unitInfo;
                m_unitInfo = ShareTroopsDB.inst.GetTroopsInfoByNo( UnitId );
                return m_unitInfo;
            }
        }

        private TroopsData m_unitData;
        public TroopsData TroopsData {
            get {
                // The object is built once and reused, so changes made to the returned TroopsData
                // stay in place for later reads.
                if( m_unitData != null ) return m_unitData;
                m_unitData = new TroopsData( TroopsInfo );
                m_unitData.LimitExceedCount = LimitOver;
                m_unitData.Level = UnitLevel;
                // EnhanceExtend feeds the unit's SkillLevel.
                m_unitData.SkillLevel = EnhanceExtend;
                m_unitData.EquipWeapon( WeaponId );
                return m_unitData;
            }
        }
    }
}
