/*
 * Wraps every friend operation in a lazily created singleton. When RexOnlineProc.IsEnabled() is
 * true it forwards the request to RexOnlineProc as a coroutine; otherwise it answers at once with
 * OK codes and randomly generated friend data. Results always come back through the caller's
 * callback, so online calls finish on a later frame and offline calls finish before the method
 * returns. Friend-point checks compare the player's friend_value from SharePlayerDB with
 * FRIEND_POINT_LIMIT in both modes.
 */
using System;
using System.Linq;


// フレンドデータベースクラス(NOSQL)
public class ShareFriendDB {
    /// <summary>
    /// The single shared instance, created on the first read of Instance and cleared by
    /// RemoveInstance.
    /// </summary>
    private static ShareFriendDB instance = null;


    // コンストラクタ
    private ShareFriendDB() {
        Awake();
    }


    // インスタンスの取得
    public static ShareFriendDB Instance {
        get {
            if( instance == null ) {
                instance = new ShareFriendDB();
            }
            return instance;
        }
    }


    // インスタンスの削除
    public static void RemoveInstance() {
        // Dropping the reference makes the next Instance read build a fresh object, while callers
        // that still hold the old one keep using it.
        instance = null;
    }


    // 起動時処理
    private void Awake() {
        // なし
    }


    // フレンド情報の取得
    public void GetFriendInfoAsync(Action<Share.FriendData[], Share.FriendData[], Share.SERVER_CODE> a_cb) {
        // In online mode RexOnlineProc runs the request as a coroutine on its own MonoBehaviour
        // and calls a_cb when the reply arrives.
        if( RexOnlineProc.IsEnabled() ) {
            RexOnlineProc.Instance.StartCoroutine(
                RexOnlineProc.Friend_GetFriendInfo( a_cb ) );
        }
        else {
            Share.TroopsInformation[] a_troopsInfos = ShareTroopsDB.inst.GetInfos();
            Share.CastleRankInformation a_castleRankInfo = ShareFactoryDB.Instance.GetCastleData().GetRankingInfo();

            // The first list's length limit comes from the castle rank's friendMax, or is 100 when
            // there is no rank info.
            int a_rankMax = ( a_castleRankInfo != null ) ? a_castleRankInfo.friendMax : 100;

            // UnityEngine.Random.Range on ints excludes the upper bound, so the count is 1 to
            // a_rankMax inclusive. With the default that is 1..100 entries, never an empty array.
            Share.FriendData[] a_datas1 =
                Enumerable.Range( 0, UnityEngine.Random.Range( 1, a_rankMax + 1 ) )
                    .Select( x => ShareDummyData.GenDummyFriendData( a_troopsInfos, ShareItemDB.Instance.GetWeaponParamInfos() ) ).ToArray();

            // The second list gets 1..20 entries, because Range(1, 21) excludes 21.
            Share.FriendData[] a_datas2 =
                Enumerable.Range( 0, UnityEngine.Random.Range( 1, 21 ) )
                    .Select( y => ShareDummyData.GenDummyFriendData( a_troopsInfos, ShareItemDB.Instance.GetWeaponParamInfos() ) ).ToArray();

            a_cb( a_datas1, a_datas2, Share.SERVER_CODE.OK );
        }
    }

    // フレンド情報の削除
    public void DeleteFriendAsync(Share.FriendData a_data, Action<Share.SERVER_FRIEND_CODE, Share.SERVER_CODE> a_cb) {
        if( RexOnlineProc.IsEnabled() ) {
            RexOnlineProc.Instance.StartCoroutine(
                RexOnlineProc.Friend_DeleteFriend( a_data, a_cb ) );
        }
        else {
            // Offline, no deletion takes place: a_data is ignored and the callback reports success
            // at once.
            a_cb( Share.SERVER_FRIEND_CODE.OK, Share.SERVER_CODE.OK );
        }
    }

    // フレンド申請の承認
    public void AcceptFriendAsync(Share.FriendData a_data, Action<Share.SERVER_FRIEND_CODE, Share.SERVER_CODE> a_cb) {
        if( RexOnlineProc.IsEnabled() ) {
            RexOnlineProc.Instance.StartCoroutine(
                RexOnlineProc.Friend_AcceptFriend( a_data, a_cb ) );
        }
        else {
            // Offline, a_data is ignored and the acceptance is reported as successful at once.
            a_cb( Share.SERVER_FRIEND_CODE.OK, Share.SERVER_CODE.OK );
        }
    }

    // フレンド申請の拒否
    public void RejectFriendAsync(Share.FriendData[] a_datas, Action<Share.SERVER_FRIEND_CODE, Share.SERVER_CODE> a_cb) {
        if( RexOnlineProc.IsEnabled() ) {
            RexOnlineProc.Instance.StartCoroutine(
                RexOnlineProc.Friend_RejectFriend( a_datas, a_cb ) );
        }
        else {
            // Offline, a_datas is ignored and the rejection is reported as successful at once.
            a_cb( Share.SERVER_FRIEND_CODE.OK, Share.SERVER_CODE.OK );
        }
    }

    // フレンドの検索
    public void SearchFriendAsyc(int a_friendCode, Action<Share.FriendData, Share.SERVER_FRIEND_CODE, Share.SERVER_CODE> a_cb) {
        Share.SharePlayerData a_player = SharePlayerDB.instance.GetPlayerData();
        // A search for one's own ID is caught before the mode check, so it never reaches
        // RexOnlineProc. It is reported as SEARCH_SELF with null data and SERVER_CODE.OK.
        if( a_player.ID == a_friendCode ) {
            a_cb( null, Share.SERVER_FRIEND_CODE.SEARCH_SELF, Share.SERVER_CODE.OK );
            return;
        }

        if( RexOnlineProc.IsEnabled() ) {
            RexOnlineProc.Instance.StartCoroutine(
                RexOnlineProc.Friend_SearchFriend( a_friendCode, a_cb ) );
        }
        else {
            // The offline search ignores a_friendCode and builds a random friend with null as the
            // weapon table. A null result from the generator is reported as SEARCH_NOT_EXIST.
            Share.FriendData a_data = ShareDummyData.GenDummyFriendData( ShareTroopsDB.inst.GetInfos(), null );
            Share.SERVER_FRIEND_CODE a_code = Share.SERVER_FRIEND_CODE.OK;
            if( a_data == null ) {
                a_code = Share.SERVER_FRIEND_CODE.SEARCH_NOT_EXIST;
            }
            a_cb( a_data, a_code, Share.SERVER_CODE.OK );
        }
    }

    // フレンドの申請
    public void ApplyFriendAsync(int a_friendCode, Action<Share.SERVER_FRIEND_CODE, Share.SERVER_CODE> a_cb) {
        if( RexOnlineProc.IsEnabled() ) {
            RexOnlineProc.Instance.StartCoroutine(
                RexOnlineProc.Friend_ApplyFriend( a_friendCode, a_cb, false ) );
        }
        else {
            a_cb( Share.SERVER_FRIEND_CODE.OK, Share.SERVER_CODE.OK );
        }
    }

    // 招待者のフレンド情報取得
    public void InviteinvaitAsync( int ptext, Action<Share.FriendData, Share.SERVER_FRIEND_CODE, Share.SERVER_CODE> cb ) {
        if( RexOnlineProc.IsEnabled() ) {
            RexOnlineProc.Instance.StartCoroutine(
                RexOnlineProc.Others_InviteCode( ptext, cb ) );
        }
        else {
            // Offline, the invite code ptext is ignored and a random friend record is built
            // instead.
            int dummyFriendCode = UnityEngine.Random.Range( 0, 1000 );
            string dummyName = "フレンド";
            int dummyLevel = UnityEngine.Random.Range( 1, 1000 );
            DateTime a_endTime = Share.ShareTime.Now;
            // The last-login date is random, between January 1 of the current year and the day
            // before today.
            DateTime dummyDateTime = ShareDummyData.GenDummyDateTime( a_endTime.Year, 1, 1, a_endTime.Year, a_endTime.Month, a_endTime.Day - 1 );
            Share.TroopsInformation dummyUnitData = ShareTroopsDB.inst.GetAnyTroopsInfo();
            int dummyUnitId = dummyUnitData.ParamInfo.No;
            // Limit-over is drawn from 1..LimitExceedCountMax of a randomly chosen unit.
            int dummyLimitOver = UnityEngine.Random.Range( 1, dummyUnitData.ParamInfo.LimitExceedCountMax + 1 );
            int dummyTitleNo = UnityEngine.Random.Range( 0, 11 );
            int dummyEnhanceExtend = 1;

            // dummyLevel is passed as both the player level and the unit level. The constructor
            // then lowers the unit level to what the limit-over count allows.
            Share.FriendData a_data = new Share.FriendData( dummyFriendCode,
                                                            dummyName,
                                                            dummyLevel,
                                                            dummyDateTime,
                                                            dummyUnitId,
                                                            dummyLevel,
                                                            dummyLimitOver,
                                                            dummyEnhanceExtend,
                                                            ShareUtils.GetRandomBool( 1, 1 ) );
            // Range excludes 190704, which gives 190700..190703. 190700 becomes 0 and the result
            // is cast to SERVER_FRIEND_CODE, so the offline path randomly yields 0 or one of three
            // other codes.
            int dummyErrorCode = UnityEngine.Random.Range( 190700, 190704 );
            if( dummyErrorCode == 190700 ) {
                dummyErrorCode = 0;
            }
            cb( a_data, (Share.SERVER_FRIEND_CODE)dummyErrorCode, Share.SERVER_CODE.OK );
        }
    }

    // ステータスフレンド情報をセット
    public void SetStatusFriendAsync( Action<Share.SERVER_CODE> a_cb ) {
        if( RexOnlineProc.IsEnabled() ) {
            RexOnlineProc.Instance.StartCoroutine(
                RexOnlineProc.Friend_SetStatusFriend( a_cb ) );
        }
        else {
            a_cb( Share.SERVER_CODE.OK );
        }
    }

    // フレンドかどうかを取得
    public bool IsFriend(int a_friendCode) {
        if( RexOnlineProc.IsEnabled() ) {
            return RexOnlineProc.IsFriend( a_friendCode );
        }
        // Offline, the answer comes from ShareUtils.GetRandomBool and does not depend on
        // a_friendCode.
        return ShareUtils.GetRandomBool( 1, 1 );
    }

    // フレンドポイントが最大値に達しているかどうか
    public bool IsFullFriendPoint() {
        // Uses <=, so a balance exactly at the limit counts as full.
        return ShareFriendDB.FRIEND_POINT_LIMIT <= SharePlayerDB.instance.GetPlayerData().friend_value;
    }

    // フレンドポイントが変動した場合に最大値を超えるかどうか
    public bool IsOverFriendPoint(int a_value) {
        // Uses strict <. With friend_value 999999990, a_value 9 reaches exactly the limit and is
        // not over, while 10 is over.
        return ShareFriendDB.FRIEND_POINT_LIMIT < SharePlayerDB.instance.GetPlayerData().friend_value + a_value;
    }

    // フレンドポイントの最大値
    public const int FRIEND_POINT_LIMIT = 999999999;

}
