using System.Linq;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// スクリプタブルオブジェクト：NPC Message Data
public class NpcMessageData : ScriptableObject
{
    #region:================================ Members
    /// Navi用テキストリスト.
    [SerializeField]
    public NpcTextParam[] NaviMessageData;

    /// ポップアップ用テキストリスト.
    [SerializeField]
    public NpcTextParam[] PopUpMessageData;
    #endregion:==============================

    /// データパス：RexAssetBundle.Load用.
    public static string AssetPath = "GameData/NpcMessageDataAsset";

    /// 読込.
    public static NpcMessageData LoadAsset()
    {
        return RexAssetBundle.Load(@AssetPath, "GameData") as NpcMessageData;
    }

    /// NPCのテキストパラメータを取得.
    public static NpcTextParam[] GetNpcTextParams(int type)
    {
        var dataTable = NpcMessageData.LoadAsset();
        if (dataTable == null)
        {
            return new NpcTextParam[0];
        }

        var table = type == 0 ? dataTable.NaviMessageData : dataTable.PopUpMessageData;

        return table;
    }

    /// NPCのテキストパラメータから指定NoのMessageを取得(指定されたNoのパラメータが見つからなかった場合、typeが同じだった最初の要素を返す).
    public static NpcTextParam SafeGetNpcTextParamByNo(int type, int no)
    {
        var param = NpcMessageData.GetNpcTextParams(type).FirstOrDefault(p => p.No == no) ?? NpcMessageData.GetNpcTextParams(type).FirstOrDefault();

        return param;
    }

    /// NPCのテキストパラメータから指定Typeと一致するNoを配列で取得(指定Typeと一致するパラメータが見つからなかった場合、tableの最初の要素のTypeを元に組み換え).
    public static int[] GetNpcTextNos(int tableType, int paramType)
    {
        var table = NpcMessageData.GetNpcTextParams(tableType).Where(p => p.Type == paramType).ToArray();
        if (table.Length == 0)
        {
            var tmpParam = NpcMessageData.GetNpcTextParams(tableType).FirstOrDefault();
            if (tmpParam != null)
            {
                table = NpcMessageData.GetNpcTextParams(tableType).Where(p => p.Type == tmpParam.Type).ToArray();
            }
        }

        return table.Select(p => p.No).ToArray();
    }

    [System.Serializable]
    public class NpcTextParam
    {
        /// Message Type.
        public int Type;

        /// Message No.
        public int No;

        /// メッセージ本文.
        [Multiline(2)]
        public string Text;
    }
}
