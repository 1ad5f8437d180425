/*
 * Serializable data classes for PvP ranking queries and results, and for banner assets. The filter
 * classes take their values in the constructor and expose them read-only, except the filter ID,
 * which stays 0 until set. PvpGetRankingPostData collects the parameters of a ranking request and
 * can print them one per line. PvpRankingData looks up its leader troops lazily from
 * ShareTroopsDB, and BannerData holds an AssetBundle that Dispose unloads together with the assets
 * loaded from it.
 */
namespace Share
{
    using System;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// PVPランキングフィルタデータ
    /// </summary>
    [System.Serializable]
    public class PvpRankingFilter
    {
        /// <summary>取得種別</summary>
        [SerializeField]
        private PVP_FETCH_TYPE _fetchType;
        /// <summary>取得種別</summary>
        public PVP_FETCH_TYPE fetchType { get { return this._fetchType; } }

        /// <summary>フィルタ種別</summary>
        [SerializeField]
        private int _filterType;
        /// <summary>フィルタ種別</summary>
        public int filterType { get { return this._filterType; } }

        /// <summary>抽出条件を表す任意の文字列</summary>
        [SerializeField]
        private string _value;
        /// <summary>抽出条件を表す任意の文字列</summary>
        public string value { get { return this._value; } }

        /// <summary>ランキングフィルタID</summary>
        [SerializeField]
        private int _filterId;
        /// <summary>ランキングフィルタID</summary>
        public int filterId { get { return this._filterId; } set { this._filterId = value; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_fetchType">The fetch type.</param>
        /// <param name="_filterType">The filter type.</param>
        /// <param name="_value">The value.</param>
        public PvpRankingFilter(PVP_FETCH_TYPE _fetchType, int _filterType, string _value)
        {
            // The private fields are marked SerializeField so Unity serialization can fill them
            // while code only reads them; filterId is not set here and keeps 0 until assigned
            // through its setter.
            this._fetchType = _fetchType;
            this._filterType = _filterType;
            this._value = _value;
        }
    }

    /// <summary>
    /// PVPフィルタデータ
    /// </summary>
    [Serializable]
    public class PvpFilter
    {
        /// <summary>フィルタ種別</summary>
        [SerializeField]
        private int filterType;
        /// <summary>フィルタ種別</summary>
        public int FilterType { get { return this.filterType; } }

        /// <summary>抽出条件を表す任意の文字列</summary>
        [SerializeField]
        private string _value;
        /// <summary>抽出条件を表す任意の文字列</summary>
        public string value { get { return this._value; } }

        /// <summary>フィルタID</summary>
        [SerializeField]
        private int _filterId;
        /// <summary>フィルタID</summary>
        public int filterId { get { return this._filterId; } set { this._filterId = value; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_filterType">The filter type.</param>
        /// <param name="_value">The value.</param>
        public PvpFilter(int _filterType, string _value)
        {
            // As in PvpRankingFilter, the filter ID is left at 0 here and set separately.
            this.filterType = _filterType;
            this._value = _value;
        }
    }

    /// <summary>
    /// PVPランキング取得指定情報
    /// </summary>
    public class PvpGetRankingPostData
    {
        /// <summary>ランキング種別ID</summary>
        private int _rankingId;

        /// <summary>ランキング種別ID</summary>
        public int rankingId { get { return this._rankingId; } set { this._rankingId = value; } }

        /// <summary>ランキング種別</summary>
        private int _rankingType;

        /// <summary>ランキング種別</summary>
        public int rankingType { get { return this._rankingType; } set { this._rankingType = value; } }

        /// <summary>ランキングフィルタID</summary>
        private int _rankingFilterId;

        /// <summary>ランキングフィルタID</summary>
        public int rankingFilterId { get { return this._rankingFilterId; } set { this._rankingFilterId = value; } }

        /// <summary>取得種別</summary>
        private PVP_FETCH_TYPE _fetchType;

        /// <summary>取得種別</summary>
        public PVP_FETCH_TYPE fetchType { get { return this._fetchType; } set { this._fetchType = value; } }

        /// <summary>フィルタ種別</summary>
        private int _filterType;

        /// <summary>フィルタ種別</summary>
        public int FilterType { get { return this._filterType; } set { this._filterType = value; } }

        /// <summary>フィルタID</summary>
        private int _filterId;

        /// <summary>フィルタID</summary>
        public int FilterId { get { return this._filterId; } set { this._filterId = value; } }

        /// <summary>取得開始インデックス</summary>
        private int _startIdx;

        /// <summary>取得開始インデックス</summary>
        public int StartIdx { get { return this._startIdx; } set { this._startIdx = value; } }

        /// <summary>取得数</summary>
        private int _paging;

        /// <summary>取得数</summary>
        public int Paging { get { return this._paging; } set { this._paging = value; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PvpGetRankingPostData()
        {
            // These three IDs start at -1 instead of 0; rankingId, rankingType, StartIdx and
            // Paging stay at 0, and fetchType at its default value, until set.
            this._filterType = -1;
            this._filterId = -1;
            this._rankingFilterId = -1;
        }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Writes one Name:value pair per line with no newline after paging, and fetchType
            // prints as its enum name. Example: a freshly constructed object prints FilterType:-1
            // and FilterId:-1.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("RankingId:{0}\n", this.rankingId);
            sb.AppendFormat("RankingType:{0}\n", this.rankingType);
            sb.AppendFormat("RankingFilterId:{0}\n", this.rankingFilterId);
            sb.AppendFormat("FetchType:{0}\n", this.fetchType);
            sb.AppendFormat("FilterType:{0}\n", this._filterType);
            sb.AppendFormat("FilterId:{0}\n", this._filterId);
            sb.AppendFormat("startIdx:{0}\n", this.StartIdx);
            sb.AppendFormat("paging:{0}", this.Paging);
            return sb.ToString();
        }
    }

    /// <summary>
    /// PVPランキングデータ
    /// </summary>
    [System.Serializable]
    public class PvpRankingData
    {
        /// <summary>ユーザーID</summary>
        [SerializeField]
        private int _userId;
        /// <summary>ユーザーID</summary>
        public int Id { get { return this._userId; } }

        /// <summary>ランキング</summary>
        [SerializeField]
        private int _rankingNo;
        /// <summary>ランキング</summary>
        public int rankingNo { get { return this._rankingNo; } }

        /// <summary>バトルポイント</summary>
        [SerializeField]
        private int _battlePoint;
        /// <summary>バトルポイント</summary>
        public int battlePoint { get { return this._battlePoint; } }

        /// <summary>ユーザー名</summary>
        [SerializeField]
        private string _name;
        /// <summary>ユーザー名</summary>
        public string userName { get { return this._name; } }

        /// <summary>ユーザーランク</summary>
        [SerializeField]
        private int _userRank;
        /// <summary>ユーザーランク</summary>
        public int userRank { get { return this._userRank; } }

        /// <summary>ユーザー称号ID</summary>
        [SerializeField]
        private int _titleId;
        /// <summary>ユーザー称号ID</summary>
        public int titleID { get { return this._titleId; } }

        /// <summary>表示中フラグ</summary>
        [SerializeField]
        private bool _viewFlag;
        /// <summary>表示中フラグ</summary>
        public bool viewFlag { get { return this._viewFlag; } }

        /// <summary>称号IDに対応する部隊情報</summary>
        [System.NonSerialized]
        private TroopsInformation _leaderTroops;
        /// <summary>
        /// 称号IDに対応する部隊情報
        /// </summary>
        public TroopsInformation leaderTroops
        {
            get
            {
                // Cached on first read, but a null lookup result is not kept, so every later read
                // asks ShareTroopsDB again. The field is NonSerialized, so a deserialized object
                // looks it up anew.
                if (this._leaderTroops == null)
                {
                    this._leaderTroops = ShareTroopsDB.inst.GetTroopsInfoByNo(titleID);
                }
                return this._leaderTroops;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_userId">User ID.</param>
        /// <param name="_rankingNo">Ranking no.</param>
        /// <param name="_battlePoint">Battle point.</param>
        /// <param name="_name">Name.</param>
        /// <param name="_userRank">User rank.</param>
        /// <param name="_titleId">ユーザー称号ID</param>
        /// <param name="_viewFlag">Current view flag.</param>
        public PvpRankingData(int _userId, int _rankingNo, int _battlePoint, string _name, int _userRank, int _titleId, bool _viewFlag)
        {
            // Every field is set only here, since the class exposes no setters.
            this._userId = _userId;
            this._rankingNo = _rankingNo;
            this._battlePoint = _battlePoint;
            this._name = _name;
            this._userRank = _userRank;
            this._titleId = _titleId;
            this._viewFlag = _viewFlag;
        }
    }

    /// <summary>
    /// バナーデータ
    /// </summary>
    [Serializable]
    public class BannerData : IDisposable
    {
        /// <summary>アセットバンドル</summary>
        private AssetBundle bundle;
        /// <summary>アセットバンドル</summary>
        public AssetBundle Bundle { get { return this.bundle; } private set { this.bundle = value; } }

        /// <summary>遷移先URL</summary>
        private string _url;
        /// <summary>遷移先URL</summary>
        public string url { get { return this._url; } private set { this._url = value; } }

        /// <summary>テクスチャ</summary>
        public Texture2D texture { get { if (this.Bundle == null) return null; return this.Bundle.mainAsset as Texture2D; } }

        // コンストラクタ
        public BannerData(AssetBundle _bundle, string _url)
        {
            // The bundle is only stored here; texture reads its mainAsset on each access and gives
            // null when the bundle is null or the main asset is not a Texture2D.
            this.Bundle = _bundle;
            this.url = _url;
        }

        /// <summary>
        /// リソースの開放
        /// </summary>
        public void Dispose()
        {
            if (this.Bundle != null)
            {
                // Unload(true) also destroys the assets already loaded from the bundle, so a
                // Texture2D obtained through texture is no longer usable after Dispose.
                this.Bundle.Unload(true);
            }
        }
    }
}
