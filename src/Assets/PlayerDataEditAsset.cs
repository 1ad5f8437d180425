using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Share;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// スクリプタブルオブジェクト：プレイヤーデータ編集用
public class PlayerDataEditAsset : ScriptableObject
{
	#region:============================== Member
	/// PlayerDataコンポーネントを設定.
	public PlayerData PlayerData
	{
		set
		{
			this._playerData = value;
		}
	}
	#endregion:=============================

    public bool EditPartyInofs()
    {
        if (this._playerData != null)
        {
            var trpData = this._playerData.TrpDataMiniSets;
            var trpParty = this._playerData.TrpPartys;

            if (trpData != null && trpData.Length > 0)
            {
                if (trpParty == null || trpParty.Length == 0)
                {
                    //どうにかUidが０何で、与えられてないようなので、どうしても救うだめから与えます。
                    var first = trpData.FirstOrDefault(a => a.TroopsNo != 0);
                    var uid = first != null ? first.Uid : 0;

                    var datas = new List<TroopsPartyInformation>();

                    var max = CommonData.MaxPartyNum;

                    for (var i = 0; i < max; i++)
                    {
                        var data = new TroopsPartyInformation(i);
                        data.SetLeaderTroopsUid(uid);
                        datas.Add(data);
                    }

                    trpParty = datas.ToArray();
                    this._playerData.BarracksProperties.TroopsPartyInfos = trpParty;
                }

                foreach (var data in trpParty)
                {
                    var kari = _debugPartyEditTable.FirstOrDefault(a => a.PartyNo == data.PartyNo && a.Leader.No > 0);
                    if (kari == null)
                    {
                        continue;
                    }

                    var trpNo = kari.Leader.No;
                    var trpLv = Mathf.Max(kari.Leader.Level, 1);
                    var res = trpData.FirstOrDefault(a => a.TroopsNo == trpNo && a.Level == trpLv);

                    var resUid = res != null ? res.Uid : 0;
                    if (resUid == 0)
                    {
                        continue;
                    }

                    data.SetLeaderTroopsUid(resUid);
                    
                    for (int i = 0; i < 4; i++)
                    {
                        if (i < kari.Subs.Length)
                        {
                            trpNo = kari.Subs[i].No;
                            trpLv = Mathf.Max(kari.Subs[i].Level, 1);
                            res = trpData.FirstOrDefault(a => a.TroopsNo == trpNo && a.Level == trpLv);

                            resUid = res != null ? res.Uid : 0;
                        }
                        else
                        {
                            resUid = 0;
                        }
                        
                        data.SetSubTroopsUid(i, resUid);
                    }
                    Debug.Log("Edit Party "+data.PartyNo+" End");
                }
            }
            Debug.Log("Edit Party All End");

            return true;
        }
        return false;
    }

    #region:=============================== Member
    // テスト用プレイヤーデータプロパティ
    [SerializeField]
    private PlayerData _playerData;
    
    /// パーティー編集用情報.
    [SerializeField]
    private DebugPartyEditParameter[] _debugPartyEditTable;
    
    /// パーティー編集用情報.
    [System.Serializable]
    class DebugPartyEditParameter
    {
        /// パーティー番号（1～PartyMaxNum）.
        public int PartyNo;
        
        /// 部隊長.
        public Troops Leader;
        
        /// 副隊長.
        public Troops[] Subs;
        
        /// 部隊情報.
        [System.Serializable]
        public class Troops
        {
            public int No;
            public int Level;
        }
    }
    #endregion:==========================
}
