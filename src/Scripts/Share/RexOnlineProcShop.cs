/*
 * Coroutines that send shop, bonus and sell requests to the server and apply the results to the
 * local player data. Each request waits until the shared RexOnlineProc.busy flag is clear, sets
 * it, starts one call on a network helper (BonusNpc, Shop, Generic or Sell), polls that helper's
 * isDone every frame, then clears the flag. A failure becomes a game-specific result code paired
 * with a SERVER_CODE. In the looping methods, connection and maintenance errors show a dialog and
 * send the request again, while fatal errors end the coroutine without calling the callback. A
 * jewel purchase chains a purchase call, an optional consume call and a jewel balance check before
 * it reports back.
 */
using Share;
using RS;
using Ionic.Zlib;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// オンライン手続き管理クラス
/// </summary> 
public partial class RexOnlineProc : SingletonMonoBehaviour<RexOnlineProc>
{
    // ショップの処理中か
    static bool _ongoingShopProc = false;
    // ショップのリストを取り直す必要があるか
    static bool dirty = false;
    // 登録した生年月
    static int shopheroId = 0;
    /// <summary>
    /// Set together with shopheroId and dirty only after Shop_GetList succeeds, so they hold the
    /// hero and birth value last accepted by the server.
    /// </summary>
    static int shopbirth = 0;

    /// <summary>
    /// 出生報酬取得
    /// </summary>
    /// <param name="callback">コールバック</param>
    static public IEnumerator GetBonus( Share.BonusNpcData data, System.Action< SERVER_CASTLE_CODE, SERVER_CODE, System.Action > callback )
    {
        // Only a FAIRY bonus sends its enum value to the server; every other bonus type sends 0.
        var bonusType = 0;
        if(data.bonusType == BONUS_NPC_TYPE.FAIRY){
            bonusType = (int)BONUS_NPC_TYPE.FAIRY;
        }
        else{
            bonusType = 0;
        }
        
        // Both codes start at OK and are only overwritten on failure, so a successful request
        // reports OK/OK to the callback.
        SERVER_CASTLE_CODE server_result = SERVER_CASTLE_CODE.OK;     // サーバコード(ゲーム内)
        SERVER_CODE server_code = SERVER_CODE.OK;                     // サーバコード(Code)
        
        // Each pass sends the request once; the loop repeats only when a connection or maintenance
        // error resets the codes and continues.
        while ( true )
        {
            // 処理開始
            while (RexOnlineProc.busy)
            {
                yield return null;
            }
            // Claiming the shared flag before the call keeps any other coroutine that uses this
            // pattern from starting a request until this one has finished.
            RexOnlineProc.busy = true;
            BonusNpc.getBounusNpc(RexOnlineProc.Instance, bonusType);

            while (!BonusNpc.isDone())
            {
                yield return null;
            }

            // The flag is released before error handling; if it stayed set, the continue below
            // would spin forever in the wait loop at the top.
            RexOnlineProc.busy = false;

            if ( IsServerError() || BonusNpc.isError() )
            {
                // An out parameter is always assigned, so this call overwrites server_code even
                // when it returns false; every branch below assigns server_code again.
                if ( IsServerResultError( out server_code ) )
                {
                    // A server result code is reused as the game code, and PROC_ERROR marks it as
                    // a processing failure rather than a network one.
                    server_result = (SERVER_CASTLE_CODE)server_code;
                    server_code = SERVER_CODE.PROC_ERROR;
                }
                else if ( IsWebError() )
                {
                    server_result = SERVER_CASTLE_CODE.CONTACT_ERROR;
                    server_code = SERVER_CODE.CANT_CONNECTION;
                }
                else
                {
                    // When neither the server result nor the web layer reports the problem, the
                    // helper's own error code is used.
                    server_result = (SERVER_CASTLE_CODE)BonusNpc.getErrorCode();
                    server_code = SERVER_CODE.PROC_ERROR;
                }
                // 失敗ダイアログ表示
                yield return RexOnlineProc.Instance.StartCoroutine( ShareErrorDialog( (int)server_result, server_code, 2 ) );
                // After the dialog, these two codes are cleared back to OK so that a successful
                // retry is not reported as an error.
                if ( server_result == SERVER_CASTLE_CODE.CONTACT_ERROR || server_result == SERVER_CASTLE_CODE.MAINTENANCE_ERROR )
                {
                    server_result = SERVER_CASTLE_CODE.OK;
                    server_code = SERVER_CODE.OK;
                    continue;
                }
                // A fatal code ends the coroutine here, so the callback is not invoked; a
                // non-fatal code falls through to the break and is passed to the callback.
                if ( IsFatalError( (int)server_result ) )
                {
                    yield break;
                }
            }
            else
            {
                // The local balance is only changed after the server accepted the request, by
                // adding the bonus value to the current amount.
                SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
                if(data.bonusType == BONUS_NPC_TYPE.FAIRY){
                    // For example, a jewel count of 100 and a Value1 of 50 produce SetJewel(150).
                    playerData.SetJewel(playerData.jewel + data.Value1);
                }else if(data.bonusType == BONUS_NPC_TYPE.NORMAL){
                    if(data.KindOfBonus == BONUS_TYPE.GOLD){
                        playerData.SetGold(playerData.gold + data.Value1);
                    }else if(data.KindOfBonus == BONUS_TYPE.JEWEL){
                    }else if(data.KindOfBonus == BONUS_TYPE.CUT_PLANT_TIME){
                    }
                }
            }
            break;
        }
        // Unlike the shop methods, this callback is null-checked, and its third argument is always
        // null.
        if (callback != null)
        {
            callback( server_result, server_code,null);
        }
    }
    
    /// <summary>
    /// ショップアイテム一覧取得
    /// </summary>
    /// <param name="callback">コールバック</param>
    static public IEnumerator Shop_GetList( int heroId, int birth, System.Action< ShopItemData[], SERVER_CHARGE_CODE, SERVER_CODE > callback )
    {        
        // With no retry loop here, each call makes exactly one request.
        SERVER_CHARGE_CODE server_result = SERVER_CHARGE_CODE.OK;     // サーバコード(ゲーム内)
        SERVER_CODE server_code = SERVER_CODE.OK;                     // サーバコード(Code)

        // 処理開始
        while ( RexOnlineProc.busy )
        {
            yield return null;
        }
        RexOnlineProc.busy = true;
        // The hero id and birth value are sent to the server; the item list itself is fetched
        // afterwards by Shop_UpdateJewelInfos.
        Shop.setRatingInfo( RexOnlineProc.Instance, heroId, birth );

        while ( !Shop.isDone() )
        {
            yield return null;
        }

        RexOnlineProc.busy = false;

        // Every error path clears _ongoingShopProc before reporting.
        if ( IsServerError() || Shop.isError() )
        {
            if ( IsServerResultError( out server_code ) )
            {
                server_result = (SERVER_CHARGE_CODE)server_code;
                server_code = SERVER_CODE.PROC_ERROR;
            }
            else if ( IsWebError() )
            {
                server_result = SERVER_CHARGE_CODE.CONTACT_ERROR;
                server_code = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                server_result = (SERVER_CHARGE_CODE)Shop.getErrorCode();
                server_code = SERVER_CODE.PROC_ERROR;
            }
            
            _ongoingShopProc = false;
            
            // 失敗ダイアログ表示
            if ( IsFatalError( (int)server_result ) )
            {
                // Only fatal codes show a dialog here, and on that path the callback is not
                // invoked.
                yield return RexOnlineProc.Instance.StartCoroutine( ShareErrorDialog( (int)server_result, server_code, 0 ) );
            }
            else
            {
                // Non-fatal errors go straight to the callback with a null item array and no
                // dialog.
                callback( null, server_result, server_code );
            }
        }
        else
        {
            // On success the callback is handed to Shop_UpdateJewelInfos, so this method does not
            // invoke it itself on this path.
            dirty = true;
            shopheroId = heroId;
            shopbirth = birth;
            SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
            // 新ショップからとりいそでいれておく
            playerData.RegistBirth(heroId, birth);
            // ジュエル情報を取得
            yield return RexOnlineProc.Instance.StartCoroutine( Shop_UpdateJewelInfos( callback ) );
        }
    }
    
    /// <summary>
    /// ジュエル購入
    /// </summary>
    /// <param name="callback">コールバック</param>
    static public IEnumerator Shop_BuyJewel( ShopItemData data, System.Action< SERVER_CHARGE_CODE, SERVER_CODE > callback )
    {        
        SERVER_CHARGE_CODE server_result = SERVER_CHARGE_CODE.OK;     // サーバコード(ゲーム内)
        SERVER_CODE server_code = SERVER_CODE.OK;                     // サーバコード(Code)
        // Set when a purchase has gone far enough to need the jewel balance refreshed from the
        // server; when it stays false, the refresh step is skipped and the callback gets the
        // current codes.
        bool resetflg = false;

        while ( true )
        {
            // 処理開始
            while ( RexOnlineProc.busy )
            {
                yield return null;
            }
            RexOnlineProc.busy = true;
            // int.Parse throws on a null or non-numeric goods_id_number, so that field must hold a
            // plain integer.
            Shop.buyJewel( RexOnlineProc.Instance, int.Parse(data.goods_id_number) );

            while ( !Shop.isDone() )
            {
                yield return null;
            }

            RexOnlineProc.busy = false;

            if ( IsServerError() || Shop.isError() )
            {
                if ( IsServerResultError( out server_code ) )
                {
                    server_result = (SERVER_CHARGE_CODE)server_code;
                    server_code = SERVER_CODE.PROC_ERROR;
                }
                else if ( IsWebError() )
                {
                    server_result = SERVER_CHARGE_CODE.CONTACT_ERROR;
                    server_code = SERVER_CODE.CANT_CONNECTION;
                }
                else
                {
                    server_result = (SERVER_CHARGE_CODE)Shop.getErrorCode();
                    server_code = SERVER_CODE.PROC_ERROR;
                }
                // 失敗ダイアログ表示
                if ( server_result == SERVER_CHARGE_CODE.NOT_SUPPORTED_ERROR )
                {
                    yield return RexOnlineProc.Instance.StartCoroutine( ShareErrorDialog( (int)server_result, server_code, 0 ) );
                    // This code is reported to the caller as OK/OK after its dialog, and none of
                    // the later steps run.
                    callback( SERVER_CHARGE_CODE.OK, SERVER_CODE.OK );
                    yield break;
                }
                // 購入の結果コードは画面が知らせる (ダイアログは通信・システムのエラーだけ)
                if ( server_code != SERVER_CODE.PROC_ERROR || (int)server_result >= (int)SERVER_CODE.SYSTEM_ERROR )
                    yield return RexOnlineProc.Instance.StartCoroutine( ShareErrorDialog( (int)server_result, server_code, 2 ) );
                // Connection and maintenance errors clear both codes and re-send the purchase from
                // the start of the outer loop.
                if ( server_result == SERVER_CHARGE_CODE.CONTACT_ERROR || server_result == SERVER_CHARGE_CODE.MAINTENANCE_ERROR )
                {
                    server_result = SERVER_CHARGE_CODE.OK;
                    server_code = SERVER_CODE.OK;
                    continue;
                }
                if ( IsFatalError( (int)server_result ) )
                {
                    yield break;
                }
                // A non-fatal purchase error leaves the loop with resetflg still false, so the
                // callback receives that error without any consume or refresh step.
                break;
            }

            // This check runs only after the purchase call reported no error. An error code of
            // 200003 sends the whole purchase request again.
            if( Shop.getErrorCode() == 200003) {
                continue;
            }
            // A code of 200008 skips the consume call and goes straight to the balance refresh; a
            // code of 200001 does neither and ends with the codes unchanged.
            if( Shop.getErrorCode() == 200008) {//消費前に7日間限定プランが見つかったぱたーん
                resetflg = true;
            }else if( Shop.getErrorCode() == 200001) {//消費型じゃなかったぱたーん
            }else{
                // Any other code runs the consume step for the same goods id, with its own retry
                // loop.
                bool isGetJewelComsumeBeforeError = false;
                while ( true )
                {
                    while ( RexOnlineProc.busy )
                    {
                        yield return null;
                    }
                    RexOnlineProc.busy = true;
                    // This uses the same busy, poll and classify pattern as the purchase call, but
                    // against the consume endpoint.
                    Shop.buyJewelConsume( RexOnlineProc.Instance, int.Parse(data.goods_id_number) );
                
                    while ( !Shop.isDone() )
                    {
                        yield return null;
                    }
                
                    RexOnlineProc.busy = false;
                
                    if ( IsServerError() || Shop.isError() )
                    {
                        if ( IsServerResultError( out server_code ) )
                        {
                            server_result = (SERVER_CHARGE_CODE)server_code;
                            server_code = SERVER_CODE.PROC_ERROR;
                        }
                        else if ( IsWebError() )
                        {
                            server_result = SERVER_CHARGE_CODE.CONTACT_ERROR;
                            server_code = SERVER_CODE.CANT_CONNECTION;
                        }
                        else
                        {
                            server_result = (SERVER_CHARGE_CODE)Shop.getErrorCode();
                            server_code = SERVER_CODE.PROC_ERROR;
                        }
                        // 失敗ダイアログ表示
                        yield return RexOnlineProc.Instance.StartCoroutine( ShareErrorDialog( (int)server_result, server_code, 2 ) );
                        if ( server_result == SERVER_CHARGE_CODE.CONTACT_ERROR || server_result == SERVER_CHARGE_CODE.MAINTENANCE_ERROR )
                        {
                            // Only connection and maintenance errors repeat the consume call;
                            // unlike the other retries, the codes are not reset to OK here.
                            isGetJewelComsumeBeforeError = true;
                            continue;
                        }
                        if ( IsFatalError( (int)server_result ) )
                        {
                            yield break;
                        }
                    }
                    // Success and non-fatal consume errors both leave this loop, so the refresh
                    // and the payment report below still run after a non-fatal consume error.
                    break;
                }
                // Only this branch reaches the payment report below, so the 200008 and 200001
                // paths send none.
                resetflg = true;
                // 2021/01/14 Partytrackにデータを送る
                Partytrack.sendPayment(data.goods_id_number, 1, "JPY", (double)data.price);
            }
            break;
        }

        // The balance is taken from a server check rather than computed from the purchase, and
        // only this success branch sets the codes back to OK.
        if(resetflg){
            SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();

            while ( true )
            {
                while (RexOnlineProc.busy)
                {
                    yield return null;
                }
                RexOnlineProc.busy = true;


                // The "jewel" key selects what Generic.check fetches; its result is read from
                // Generic.Jewel after isDone.
                Generic.check(RexOnlineProc.Instance, "jewel");
                while (!Generic.isDone())
                {
                    yield return null;
                }
                RexOnlineProc.busy = false;
                if (IsServerError() || Generic.isError())
                {
                    if (IsServerResultError(out server_code))
                    {
                        server_result = (SERVER_CHARGE_CODE)server_code;
                        server_code = SERVER_CODE.PROC_ERROR;
                    }
                    else if (IsWebError())
                    {
                        server_result = SERVER_CHARGE_CODE.CONTACT_ERROR;
                        server_code = SERVER_CODE.CANT_CONNECTION;
                    }
                    else
                    {
                        server_result = (SERVER_CHARGE_CODE)Generic.getErrorCode();
                        server_code = SERVER_CODE.PROC_ERROR;
                    }
                    // 失敗ダイアログ表示
                    yield return RexOnlineProc.Instance.StartCoroutine(ShareErrorDialog((int)server_result, server_code, 2));
                    // The retry keeps the error codes set, but a later success overwrites them
                    // with OK/OK.
                    if ( server_result == SERVER_CHARGE_CODE.CONTACT_ERROR || server_result == SERVER_CHARGE_CODE.MAINTENANCE_ERROR )
                    {
                        continue;
                    }
                    // A non-fatal check error falls through to the break, so the callback gets
                    // that error even though the purchase itself went through.
                    if ( IsFatalError( (int)server_result ) )
                    {
                        yield break;
                    }
                }
                else
                {
                    ShareAction.Instance.GameAction(ACTION.BUY, null);
                    // The purchase total is the stored puarchase_amount plus the item price; for
                    // example, 1000 + 480 passes 1480 as the second argument next to the server's
                    // castle_jewel value.
                    int playerJewel = playerData.puarchase_amount + data.price;


                    playerData.SetJewel(Generic.Jewel.castle_jewel, playerJewel);

                    server_result = SERVER_CHARGE_CODE.OK;
                    server_code = SERVER_CODE.OK;
                }
                break;
            }
        }
        // Every path that does not end on a fatal error reaches this call; this callback is not
        // null-checked, unlike the one in GetBonus.
        callback(server_result, server_code);
    }

    /// <summary>
    /// 人口購入
    /// </summary>
    /// <param name="callback">コールバック</param>
    static public IEnumerator Shop_BuyPopulation( ShopItemData data, ShareShop.ShopCallback callback )
    {        
        // Population purchases use SERVER_SHOP_CODE for the game-side code instead of the charge
        // codes used for jewels.
        SERVER_SHOP_CODE server_result = SERVER_SHOP_CODE.OK;     // サーバコード(ゲーム内)
        SERVER_CODE server_code = SERVER_CODE.OK;                 // サーバコード(Code)

        while ( true )
        {
            // 処理開始
            while ( RexOnlineProc.busy )
            {
                yield return null;
            }
            RexOnlineProc.busy = true;
            // Convert.ToInt64 throws FormatException on a non-numeric goods id.
            Shop.buyPopulation( RexOnlineProc.Instance, System.Convert.ToInt64(data.goods_id_number) );

            while ( !Shop.isDone() )
            {
                yield return null;
            }

            RexOnlineProc.busy = false;

            if ( IsServerError() || Shop.isError() )
            {
                if ( IsServerResultError( out server_code ) )
                {
                    server_result = (SERVER_SHOP_CODE)server_code;
                    server_code = SERVER_CODE.PROC_ERROR;
                }
                else if ( IsWebError() )
                {
                    server_result = SERVER_SHOP_CODE.CONTACT_ERROR;
                    server_code = SERVER_CODE.CANT_CONNECTION;
                }
                else
                {
                    server_result = (SERVER_SHOP_CODE)Shop.getErrorCode();
                    server_code = SERVER_CODE.PROC_ERROR;
                }
                // 失敗ダイアログ表示
                if ( server_result != SERVER_SHOP_CODE.BUY_POPULATION_OVER )
                {
                    // Reached only for codes other than BUY_POPULATION_OVER; that code skips the
                    // dialog, the retry and the fatal check and goes straight to the callback as a
                    // non-fatal result.
                    yield return RexOnlineProc.Instance.StartCoroutine( ShareErrorDialog( (int)server_result, server_code, 2 ) );
                    if ( server_result == SERVER_SHOP_CODE.CONTACT_ERROR || server_result == SERVER_SHOP_CODE.MAINTENANCE_ERROR )
                    {
                        server_result = SERVER_SHOP_CODE.OK;
                        server_code = SERVER_CODE.OK;
                        continue;
                    }
                    if ( IsFatalError( (int)server_result ) )
                    {
                        yield break;
                    }
                }
            }
            else
            {
                // The jewel and population values are set to the server's totals rather than
                // adjusted locally, so the local copy matches the server after the purchase.
                Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
                // トータル人口情報更新
                playerData.SetJewel( (int)Shop.getBuyResult().jewelTotal );
                playerData.SetPopulation( Shop.getBuyResult().populationTotal );
            }
            break;
        }
        
        callback( server_result, server_code );
    }
    
    /// <summary>
    /// 武勲メダル枚数購入
    /// </summary>
    /// <param name="callback">コールバック</param>
    static public IEnumerator Shop_BuyVsMedal( ShopItemData data, ShareShop.ShopCallback callback )
    {        
        SERVER_SHOP_CODE server_result = SERVER_SHOP_CODE.OK;     // サーバコード(ゲーム内)
        SERVER_CODE server_code = SERVER_CODE.OK;                 // サーバコード(Code)

        while ( true )
        {
            // 処理開始
            while ( RexOnlineProc.busy )
            {
                yield return null;
            }
            RexOnlineProc.busy = true;
            // The flow matches Shop_BuyPopulation, except that the over-limit code exempt from the
            // dialog is BUY_VS_MEDAL_OVER.
            Shop.buyVsMedal( RexOnlineProc.Instance,  System.Convert.ToInt64(data.goods_id_number) );

            while ( !Shop.isDone() )
            {
                yield return null;
            }

            RexOnlineProc.busy = false;

            if ( IsServerError() || Shop.isError() )
            {
                if ( IsServerResultError( out server_code ) )
                {
                    server_result = (SERVER_SHOP_CODE)server_code;
                    server_code = SERVER_CODE.PROC_ERROR;
                }
                else if ( IsWebError() )
                {
                    server_result = SERVER_SHOP_CODE.CONTACT_ERROR;
                    server_code = SERVER_CODE.CANT_CONNECTION;
                }
                else
                {
                    server_result = (SERVER_SHOP_CODE)Shop.getErrorCode();
                    server_code = SERVER_CODE.PROC_ERROR;
                }
                // 失敗ダイアログ表示
                if ( server_result != SERVER_SHOP_CODE.BUY_VS_MEDAL_OVER )
                {
                    yield return RexOnlineProc.Instance.StartCoroutine( ShareErrorDialog( (int)server_result, server_code, 2 ) );
                    if ( server_result == SERVER_SHOP_CODE.CONTACT_ERROR || server_result == SERVER_SHOP_CODE.MAINTENANCE_ERROR )
                    {
                        server_result = SERVER_SHOP_CODE.OK;
                        server_code = SERVER_CODE.OK;
                        continue;
                    }
                    if ( IsFatalError( (int)server_result ) )
                    {
                        yield break;
                    }
                }
            }
            else
            {
                Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
                // 武勲メダル枚数更新
                playerData.SetJewel( (int)Shop.getBuyResult().jewelTotal );
                // Both jewelTotal and vsMedalTotal are cast to int before they are stored.
                playerData.SetVsMedal((int)Shop.getBuyResult().vsMedalTotal);
            }
            break;
        }
        
        callback( server_result, server_code );
    }

    /// <summary>
    /// 収納箱枠購入
    /// </summary>
    /// <param name="callback">コールバック</param>
    static public IEnumerator Shop_BuyStoreFrame( ShopStoreFrameData data, ShareShop.ShopCallback callback )
    {        
        SERVER_SHOP_CODE server_result = SERVER_SHOP_CODE.OK;     // サーバコード(ゲーム内)
        SERVER_CODE server_code = SERVER_CODE.OK;                 // サーバコード(Code)

        while ( true )
        {
            // 処理開始
            while ( RexOnlineProc.busy )
            {
                yield return null;
            }
            RexOnlineProc.busy = true;
            // Unlike the population and medal purchases, every failure here shows the dialog,
            // since no result code is exempt.
            Shop.buyBox( RexOnlineProc.Instance, System.Convert.ToInt64(data.goods_id_number) );

            while ( !Shop.isDone() )
            {
                yield return null;
            }

            RexOnlineProc.busy = false;

            if ( IsServerError() || Shop.isError() )
            {
                if ( IsServerResultError( out server_code ) )
                {
                    server_result = (SERVER_SHOP_CODE)server_code;
                    server_code = SERVER_CODE.PROC_ERROR;
                }
                else if ( IsWebError() )
                {
                    server_result = SERVER_SHOP_CODE.CONTACT_ERROR;
                    server_code = SERVER_CODE.CANT_CONNECTION;
                }
                else
                {
                    server_result = (SERVER_SHOP_CODE)Shop.getErrorCode();
                    server_code = SERVER_CODE.PROC_ERROR;
                }

                // 失敗ダイアログ表示
                yield return RexOnlineProc.Instance.StartCoroutine( ShareErrorDialog( (int)server_result, server_code, 2 ) );
                if ( server_result == SERVER_SHOP_CODE.CONTACT_ERROR || server_result == SERVER_SHOP_CODE.MAINTENANCE_ERROR )
                {
                    server_result = SERVER_SHOP_CODE.OK;
                    server_code = SERVER_CODE.OK;
                    continue;
                }
                if ( IsFatalError( (int)server_result ) )
                {
                    yield break;
                }
            }
            else
            {
                Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
                // 収納箱枠情報更新
                playerData.SetJewel( (int)Shop.getBuyResult().jewelTotal );
                // cnt is the new capacity and is stored as the maximum for whichever storage type
                // the server returns.
                int num = Shop.getBuyResult().cnt;
                // A boxType that matches none of the three cases leaves every storage limit
                // unchanged, though the jewel total above has already been applied.
                switch( (ShopStoreFrameData.FRAME_TYPE)Shop.getBuyResult().boxType )
                {
                    case ShopStoreFrameData.FRAME_TYPE.TROOPS:
                        playerData.SetMaxTroopsStoreNum( num );
                        break;
                    case ShopStoreFrameData.FRAME_TYPE.GUARDIAN:
                        playerData.SetMaxGuardianStoreNum( num );
                        break;
                    case ShopStoreFrameData.FRAME_TYPE.ITEM:
                        playerData.SetMaxItemStoreNum( num );
                        break;
                }
            }
            break;
        }
        
        callback( server_result, server_code );
    }

    /// <summary>
    /// 駒売却
    /// </summary>
    /// <param name="callback">コールバック</param>
    static public IEnumerator Shop_SellTroops( int castle_id, TroopsData[] datas, ShareShop.SellCallback callback )
    {   
        SERVER_CASTLE_CODE server_result = SERVER_CASTLE_CODE.OK;     // サーバコード(ゲーム内)
        SERVER_CODE server_code = SERVER_CODE.OK;                     // サーバコード(Code)

        // 処理開始
        while ( RexOnlineProc.busy )
        {
            yield return null;
        }
        RexOnlineProc.busy = true;
        // The sell list is cleared first so that entries left from an earlier sale are not sent
        // again.
        Sell.ClearSellList();
        // Each troop's Uid is turned into a server index with the TROOPS type before it is queued.
        foreach ( TroopsData troops in datas ) Sell.AddSellListTroops( GetuIdx( troops.Uid, uIdxType.TROOPS ) );
        Sell.sell( RexOnlineProc.Instance );

        while ( !Sell.isDone() )
        {
            yield return null;
        }

        RexOnlineProc.busy = false;

        if ( IsServerError() || Sell.isError() )
        {
            if ( IsServerResultError( out server_code ) )
            {
                server_result = (SERVER_CASTLE_CODE)server_code;
                server_code = SERVER_CODE.PROC_ERROR;
            }
            else if ( IsWebError() )
            {
                server_result = SERVER_CASTLE_CODE.CONTACT_ERROR;
                server_code = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                server_result = (SERVER_CASTLE_CODE)Sell.getErrorCode();
                server_code = SERVER_CODE.PROC_ERROR;
            }

            // 失敗ダイアログ表示
            yield return RexOnlineProc.Instance.StartCoroutine( ShareErrorDialog( (int)server_result, server_code ) );
        }
        else
        {
            // There is no retry loop, and every error shows a dialog whether or not it is fatal.
            Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
            // ゴールド情報更新
            playerData.SetGold( Sell.getGoldResult() );
            // The troops are removed from the local database only after the server confirmed the
            // sale, and the gold is set to the absolute amount the server returned.
            ShareTroopsDB.inst.DeleteTroopsData( datas );
        }
        
        // The callback runs on both success and failure, including fatal errors, unlike the
        // looping purchase methods.
        callback( server_result, server_code );
    }
}
