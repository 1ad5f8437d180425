/*
 * Wraps dictionaries for party lists, party members, unit synthesis results, evolution results and
 * weapon crafting results, reading values through JSONSupport getters keyed by string. PartyList
 * and PartyListItem are mutable. PartyList holds a "partyList" list of member dictionaries and
 * resets "partyListCnt" to that list's length whenever a party is added or removed through its
 * methods. The three result classes are read-only views over a dictionary supplied by the caller.
 * Numbers written by this code are boxed as long.
 */
using System.Collections.Generic;

namespace RS
{
    using UnityEngine;
    
    /// <summary>
    /// パーティーリストデータ
    /// </summary>
    public class PartyList : JSONSupport
    {
        /// <summary>
        /// コンストラクタ
        /// 既存のデータからインスト
        /// </summary>
        /// <param name="dic"></param>
        public PartyList(Dictionary<string, object> dic)
        {
            // The caller's dictionary is kept by reference, so later edits through this object are
            // visible to anything else holding it.
            m_dict = dic;
        }

        /// <summary>
        /// コンストラクタ
        /// 外部データからインスト
        /// </summary>
        /// <param name="party"></param>
        public PartyList(GenericOffenseParty party)
        {
            // Counts are stored as long, the same type that addParty, deleteParty and
            // setMainPartyNo write. The "partyList" entry is taken from the "list" key of the
            // party's own dictionary.
            this.m_dict = new Dictionary<string, object>()
            {
                { "mainPartyNo", (long)party.MainPartyNo },
                { "partyListCnt", (long)party.ListCnt },
                { "partyList", JSONSupport.getList(party.getDictionary(), "list")}
            };
        }

        /// <summary>
        /// メインパーティーのID
        /// </summary>
        public int mainPartyNo
        {
            get
            {
                return this.getInt("mainPartyNo");
            }
        }

        /// <summary>
        /// パーティーリストの数
        /// </summary>
        public int partyListCnt
        {
            get
            {
                return this.getInt("partyListCnt");
            }
        }

        /// <summary>
        /// パーティーリストのパラメータ取得
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public PartyListItem partyList( int no )
        {
            // Wraps the no-th list entry in a new PartyListItem on each call.
            return new PartyListItem(this.getListItem("partyList", no));
        }
        public void addParty( PartyListItem obj )
        {
            this.getList("partyList").Add(obj.getDictionary());
            // The count is recomputed from the list rather than incremented. With three parties in
            // the list, an add sets partyListCnt to 4 even if the stored count had drifted.
            this.m_dict["partyListCnt"] = (long)this.getList("partyList").Count; 
        }
        public void deleteParty( int no )
        {
            // RemoveAt throws ArgumentOutOfRangeException for an index outside the list, and then
            // the count line is never reached. Later entries shift down by one, so any index a
            // caller held for them becomes stale.
            this.getList("partyList").RemoveAt(no);
            this.m_dict["partyListCnt"] = (long)this.getList("partyList").Count; 
        }
        public List<object> getList()
        {
            // Returns the live list. Adding or removing through it does not update partyListCnt,
            // which only addParty and deleteParty keep in step.
            return this.getList("partyList");
        }
        public void setMainPartyNo( int setinfo )
        {
            // The number is stored without checking that it names an existing party.
            this.m_dict["mainPartyNo"] = (long)setinfo;
        }
    }

    /// <summary>
    /// パーティーリストデータの中身       /// </summary>
    public class PartyListItem : JSONSupport
    {
        public PartyListItem(Dictionary<string, object> dic)
        {
            m_dict = dic;
        }

        /// <summary>
        /// The constructor writes all six values directly, zeros included, whereas the unit setters
        /// below go through setZeroToNull.
        /// </summary>
        public PartyListItem(int partyId, long leaderUTroopsIdx, long subUTroopsIdx1, long subUTroopsIdx2, long subUTroopsIdx3, long subUTroopsIdx4)
        {
            this.m_dict = new Dictionary<string, object>()
            {
                { "partyId", (long)partyId },
                { "leaderUTroopsIdx", leaderUTroopsIdx },
                { "subUTroopsIdx1", subUTroopsIdx1 },
                { "subUTroopsIdx2", subUTroopsIdx2 },
                { "subUTroopsIdx3", subUTroopsIdx3 },
                { "subUTroopsIdx4", subUTroopsIdx4 },
            };
        }

        /// <summary>
        /// パーティーのID
        /// </summary>
        public int partyId
        {
            get
            {
                return this.getInt("partyId");
            }
            set
            {
                // Stored as long to match what the constructor writes.
                this.m_dict["partyId"] = (long)value;
            }
        }
        /// <summary>
        /// リーダーのユニットＩＤ
        /// </summary>
        public long leaderUTroopsIdx
        {
            get
            {
                return this.getLong("leaderUTroopsIdx");
            }
            set
            {
                // Writes through setZeroToNull instead of assigning m_dict directly as partyId
                // does. The four sub unit setters follow the same pattern.
                this.setZeroToNull("leaderUTroopsIdx", value);
            }
        }
        /// <summary>
        /// サポーター1のユニットID
        /// </summary>
        public long subUTroopsIdx1
        {
            get
            {
                return this.getLong("subUTroopsIdx1");
            }
            set
            {
                this.setZeroToNull("subUTroopsIdx1", value);
            }
        }
        /// <summary>
        /// サポーター2のユニットＩＤ
        /// </summary>
        public long subUTroopsIdx2
        {
            get
            {
                return this.getLong("subUTroopsIdx2");
            }
            set
            {
                this.setZeroToNull("subUTroopsIdx2", value);
            }
        }
        /// <summary>
        /// サポーター3のユニットＩＤ
        /// </summary>
        public long subUTroopsIdx3
        {
            get
            {
                return this.getLong("subUTroopsIdx3");
            }
            set
            {
                this.setZeroToNull("subUTroopsIdx3", value);
            }
        }
        /// <summary>
        /// サポーター4のユニットＩＤ
        /// </summary>
        public long subUTroopsIdx4
        {
            get
            {
                return this.getLong("subUTroopsIdx4");
            }
            set
            {
                this.setZeroToNull("subUTroopsIdx4", value);
            }
        }

    }

    /// <summary>
    /// 合成結果データ
    /// </summary>
    public class SynthResult : JSONSupport
    {
        public SynthResult(Dictionary<string, object> dic)
        {
            // Keeps the given dictionary without copying or checking it, and each property reads
            // its key on demand.
            m_dict = dic;
        }

        /// <summary>
        /// 合成度
        /// </summary>
        public int synthResult
        {
            get
            {
                return this.getInt("synthResult");
            }
        }
        /// <summary>
        /// レベル
        /// </summary>
        public int nowLvl
        {
            get
            {
                // The value comes from the "troopsLvl" key, not from a key named after the
                // property.
                return this.getInt("troopsLvl");
            }
        }
        /// <summary>
        /// 特殊攻撃レベル
        /// </summary>
        public int spAttackLvl
        {
            get
            {
                return this.getInt("spAttackLvl");
            }
        }
        /// <summary>
        /// 現在の経験値
        /// </summary>
        public int exp
        {
            get
            {
                return this.getInt("exp");
            }
        }
        /// <summary>
        /// 獲得した獲得経験値
        /// </summary>
        public int expTotal
        {
            get
            {
                return this.getInt("expTotal");
            }
        }
        /// <summary>
        /// 現在の限界突破数
        /// </summary>
        public int limitBreakCnt
        {
            get
            {
                return this.getInt("limitBreakCnt");
            }
        }
        /// <summary>
        /// 限界突破数の合計
        /// </summary>
        public int limitBreakCntTotal
        {
            get
            {
                return this.getInt("limitBreakCntTotal");
            }
        }

    }

    /// <summary>
    /// 進化結果データ
    /// </summary>
    public class EvoResult : JSONSupport
    {
        public EvoResult(Dictionary<string, object> dic)
        {
            // Like SynthResult, this keeps the caller's dictionary and reads each field when it is
            // accessed.
            m_dict = dic;
        }

        /// <summary>
        /// 兵タイプ
        /// </summary>
        public int troopsNo
        {
            get
            {
                return this.getInt("troopsNo");
            }
        }
        /// <summary>
        /// ユニットＩＤ
        /// </summary>
        public long uTroopsIdx
        {
            get
            {
                // The unit index is read as long, while every other field in this class is read as
                // int.
                return this.getLong("uTroopsIdx");
            }
        }
        /// <summary>
        /// レベル
        /// </summary>
        public int nowLvl
        {
            get
            {
                // Reads "troopsLvl", the same key SynthResult.nowLvl uses.
                return this.getInt("troopsLvl");
            }
        }
        /// <summary>
        /// 特殊攻撃レベル
        /// </summary>
        public int spAttackLvl
        {
            get
            {
                return this.getInt("spAttackLvl");
            }
        }
        /// <summary>
        /// ディフェンス上限オーバー
        /// </summary>
        public int isDefenseCostOver
        {
            get
            {
                // Exposed as an int read with getInt rather than as a bool.
                return this.getInt("isDefenseCostOver");
            }
        }
        /// <summary>
        /// 残りの限界突破数
        /// </summary>
        public int limitBreakCnt
        {
            get
            {
                return this.getInt("limitBreakCnt");
            }
        }
    }

    /// <summary>
    /// 制作武器データ
    /// </summary>
    public class GenWeaponResult : JSONSupport
    {
        public GenWeaponResult(Dictionary<string, object> dic)
        {
            // Keeps the caller's dictionary as is; both properties read from it on each access.
            m_dict = dic;
        }

        /// <summary>
        /// 武器No
        /// </summary>
        public int weaponNo
        {
            get
            {
                return this.getInt("weaponNo");
            }
        }

        /// <summary>
        /// 合成結果
        /// </summary>
        public int successType
        {
            get
            {
                // Read as a plain int through getInt, like weaponNo.
                return this.getInt("successType");
            }
        }

    }

}
