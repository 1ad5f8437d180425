/*
 * Copies a defense party's list entry under the key waveList, storing an empty list when the party
 * has none.
 */
using System.Collections.Generic;

namespace RS
{
    /// <summary>
    /// 防衛ウェーブリストデータ
    /// </summary>
    public class WaveList : JSONSupport
    {
        /// <summary>
        /// コンストラクタ
        /// 外部データからインスト
        /// </summary>
        /// <param name="party"></param>
        public WaveList(GenericDefenseParty party)
        {
            // The fallback keeps waveList present even when the party dictionary has no list.
            this.m_dict = new Dictionary<string, object>()
            {
                { "waveList", JSONSupport.getList(party.getDictionary(), "list") ?? new List<object>() }
            };
        }

        public List<object> getList()
        {
            return this.getList("waveList");
        }
    }
}
