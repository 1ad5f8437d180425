/*
 * Provides the gacha list, banner downloads and draws through a lazily created singleton. Online
 * it forwards to RexOnlineProc coroutines; offline it builds the results itself. The offline list
 * uses DummyData first, then GachaDataForPreview, then three built-in entries, and hides EVENT
 * gachas during a new game. Offline draws during a new game return the tutorial's first default
 * unit instead of a random one. Banners are downloaded as AssetBundles and kept on the GachaData
 * passed in, so later calls with the same object skip the download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


// ガチャ関連クラス
public class ShareGacha {
 
    private static ShareGacha instance = null;
    private ShareDummyData m_dummyData;
    private Share.GachaData[] m_gachaData;

    // コンストラクタ
    private ShareGacha() {
        Awake();
    }

    // インスタンスの取得
    public static ShareGacha Instance {
        get {
            if( instance == null ) {
                instance = new ShareGacha();
            }
            return instance;
        }
    }

    // インスタンスの削除
    public static void RemoveInstance() {
        instance = null;
    }

    // ダミーデータデータベース
    public ShareDummyData DummyData {
        // When set, this supplies the offline gacha list and takes priority over
        // GachaDataForPreview.
        get { return m_dummyData; }
        set { m_dummyData = value; }
    }

    // ガチャプレビュー用のガチャデータ
    public Share.GachaData[] GachaDataForPreview {
        get { return m_gachaData; }
        set { m_gachaData = value; }
    }

    // 起動時処理
    private void Awake() {
        // なし
    }

    // ガチャデータの取得
    public void GetGacaDataAsync(Action<Share.GachaData[], Share.SERVER_CODE> a_cb) {
        if( RexOnlineProc.IsEnabled() ) {
            RexOnlineProc.Instance.StartCoroutine(
                RexOnlineProc.Gacha_GetGacaData( a_cb) );
        }
        else {
            List<Share.GachaData> dummyGachaDataList = new List<Share.GachaData>();
            if( DummyData != null ) {
                dummyGachaDataList.AddRange( DummyData.GachaData );
            }
            else if( GachaDataForPreview != null ) {
                dummyGachaDataList.AddRange( GachaDataForPreview );
            }
            else {
                // Fallback list when nothing was injected: one friend-point gacha and two jewel
                // gachas.
                dummyGachaDataList.Add( new Share.GachaData( Share.GACHA_TYPE.FRIEND, 1, Share.GACHA_CONSUME_PT_TYPE.FRIEND_POINT, 200, 2200, "testGachaRate.html", string.Empty ) );
                dummyGachaDataList.Add( new Share.GachaData( Share.GACHA_TYPE.RARE, 1001, Share.GACHA_CONSUME_PT_TYPE.JEWEL, 500, 5000, "testGachaRate.html", string.Empty ) );
                dummyGachaDataList.Add( new Share.GachaData( Share.GACHA_TYPE.EVENT, 2001, Share.GACHA_CONSUME_PT_TYPE.JEWEL, 500, 5000, "testGachaRate.html", string.Empty ) );
            }

            // ゲーム開始時はイベントガチャを除外
            Share.GachaData[] a_gachaData = null;
            // The EVENT filter applies to injected lists as well as to the fallback.
            if( SingletonMonoBehaviour<RexStayProc>.Instance.IsNewGame ) {
                a_gachaData = dummyGachaDataList.Where( i => i.GachaType != Share.GACHA_TYPE.EVENT ).ToArray();
            }
            else {
                a_gachaData = dummyGachaDataList.ToArray();
            }

            a_cb( a_gachaData, Share.SERVER_CODE.OK );
        }
    }

    // ガチャのバナーの取得
    public IEnumerator GetBannerAsync(Share.GachaData a_gachaData, Action<AssetBundle> a_cb) {
        // The body runs only when the enumerator is driven, for example by StartCoroutine. A
        // bundle that is already loaded is passed to the callback without yielding.
        if( a_gachaData.Texture != null ) {
            a_cb( a_gachaData.Texture );
        }
        else {
            // D4 pads the ID to four digits: ID 1 gives gacha_0001.unity3d and ID 1001 gives
            // gacha_1001.unity3d.
            string path = SharePathManager.instance.GetGachaBannerPath() + string.Format( "gacha_{0:D4}.unity3d", a_gachaData.GachaId );
            Debug.Log( "gacha banner : " + path );
            WWW a_www = new WWW( path );
            yield return a_www;
            if( string.IsNullOrEmpty( a_www.error ) ) {
                a_gachaData.Texture = a_www.assetBundle;
                a_cb( a_www.assetBundle );
            }
            else {
                // On failure nothing is kept, so the next call downloads again; the callback
                // receives null.
                a_gachaData.Texture = null;
                a_cb( null );
            }
        }
    }

    // ガチャの実行
    public void ExecGachaAsync(Share.GachaData a_gachaData, int a_gachaNum, Action<Share.TurnGachaData[], Share.ReceivedItemInformation[], Share.SERVER_CASTLE_CODE, Share.SERVER_CODE> a_cb) {
        if( RexOnlineProc.IsEnabled() ) {
            RexOnlineProc.Instance.StartCoroutine(
                RexOnlineProc.Gacha_ExecGacha( a_gachaData, a_gachaNum, a_cb ) );
        }
        else {
            if( SingletonMonoBehaviour<RexStayProc>.Instance.IsNewGame ) {
                // チュートリアルプレイにガチャを引かせない
                Share.NewGameTutorialData newGameTutorialData = ShareTutorial.NowInstance.GetNewGameTutorialData();
                int turnGachaTroopsNo = 0;
                Share.RARITY turnGachaTroopsRarity = Share.RARITY.R;
                // If the tutorial's first default unit is not found, the result falls back to unit
                // No 0 with rarity R.
                Share.TroopsData turnGachaTroopsData = ShareTroopsDB.inst.GetTroopsDataByUid( newGameTutorialData.DefaultTroopsUid(0) );
                if( turnGachaTroopsData != null ) {
                    turnGachaTroopsNo = turnGachaTroopsData.No;
                    turnGachaTroopsRarity = turnGachaTroopsData.TroopsParam.Rarity;
                }
                List<Share.TurnGachaData> a_turnGachaList = new List<Share.TurnGachaData>();
                a_turnGachaList.Add( new Share.TurnGachaData( turnGachaTroopsNo, turnGachaTroopsRarity, true, 0 ) );
                Share.TurnGachaData[] a_tutorialTurnGachaData = a_turnGachaList.ToArray();
                Share.ReceivedItemInformation[] a_tutorialReceivedItemInfo = new Share.ReceivedItemInformation[0];
                a_cb( a_tutorialTurnGachaData, a_tutorialReceivedItemInfo, Share.SERVER_CASTLE_CODE.OK, Share.SERVER_CODE.OK );
                return;
            }

            Share.RARITY a_minRarity;
            Share.RARITY a_maxRarity;
            // フレンドガチャなら
            if( a_gachaData.GachaType == Share.GACHA_TYPE.FRIEND ) {
                a_minRarity = Share.RARITY.N;
                a_maxRarity = Share.RARITY.R;
            }
            else {
                a_minRarity = Share.RARITY.R;
                a_maxRarity = Share.RARITY.UR;
            }

            // One result per requested draw, so an a_gachaNum of 0 gives an empty array.
            Share.TurnGachaData[] a_turnGachaData = Enumerable.Range( 0, a_gachaNum ).Select( _ => {
                Share.TroopsInformation a_troopsInfo = ShareTroopsDB.inst.GetAnyRareTroopsInfo( a_minRarity, a_maxRarity, true );
                // Range(0, 2) yields 0 or 1, so each draw has a 50% chance of equipping a weapon.
                bool a_isEquipWeapon = UnityEngine.Random.Range( 0, 2 ) == 1;
                return new Share.TurnGachaData( a_troopsInfo.ParamInfo.No, a_troopsInfo.ParamInfo.Rarity, a_isEquipWeapon, 0 );
            } ).ToArray();

            // Offline draws also grant 1..5 random received items, which are sorted before the
            // callback.
            Share.ReceivedItemInformation[] a_newReceivedItemInfo = Enumerable.Range( 0, UnityEngine.Random.Range( 1, 6 ) ).Select( _ => {
                return ShareDummyData.GenDummyReceivedItemInfo( ShareTroopsDB.inst.GetInfos(), ShareDefenseDB.ins.GetGuardianInfos(), ShareItemDB.Instance.GetWeaponParamInfos(), ShareItemDB.Instance.GetWeaponMaterialParamInfos(), ShareItemDB.Instance.GetEvolutionMaterialParamInfos() );
            } ).ToArray();

            a_newReceivedItemInfo = Share.ReceivedItemInformation.Sort( a_newReceivedItemInfo );

            a_cb( a_turnGachaData, a_newReceivedItemInfo, Share.SERVER_CASTLE_CODE.OK, Share.SERVER_CODE.OK );
        }
    }

}
