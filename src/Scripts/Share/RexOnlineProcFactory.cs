/*
 * Coroutines send factory requests to the server for level-ups, level-up skips, and production
 * starts and skips, and change local data only after the server accepts the request. Each request
 * waits for the class-wide busy flag to clear and then sets it. It starts the call through the
 * matching ManagerBase type, polls isDone once per frame, and clears the flag again. On failure
 * the error becomes a feature-specific code, the shared error dialog runs, and the request is
 * either resent, ended silently, or reported through the callback. On success the code adjusts
 * player jewels or gold, updates facility data in ShareFactoryDB, sends the matching notify call,
 * and schedules or cancels a local notification. The notification's ID is stored in Save under a
 * key that the start and skip coroutines share.
 */
using UnityEngine;
using System;
using System.Collections;
using Share;
using RS;

public partial class RexOnlineProc : SingletonMonoBehaviour<RexOnlineProc>
{
    //-------------------------------------------------------------------------
    /// <summary>
    /// バラックレベルアップスキップ処理
    /// </summary>
    //-------------------------------------------------------------------------
    public static IEnumerator BarracksLevelupSkip(Action<SERVER_BARRACKS_CODE, SERVER_CODE> callback)
    {
        // Declared outside the loop so the values from the last pass survive the break and reach
        // the final callback. On the success path both still hold OK from the reset at the top of
        // that pass.
        SERVER_CODE serverResult;
        SERVER_BARRACKS_CODE serverCode;

        while (true)
        {
            // Reset on every pass, so a retry after a server or busy error starts from OK instead
            // of carrying the previous failure forward.
            serverResult = SERVER_CODE.OK;
            serverCode = SERVER_BARRACKS_CODE.OK;

            // 同期リクエストを投げる
            while (busy)
            {
                // Yields one frame at a time while another request holds the busy flag. Coroutines
                // resume on Unity's main thread, and nothing yields between this check and setting
                // the flag, so two waiters cannot both take it.
                yield return null;
            }
            busy = true;

            // Only starts the request. The outcome is read afterwards through the
            // ManagerBase<Barracks> status calls, once isDone turns true.
            Barracks.skipLvlUp(SingletonMonoBehaviour<RexOnlineProc>.Instance);

            while (!ManagerBase<Barracks>.isDone())
            {
                yield return null;
            }
            // Released before the error checks, so the dialog below runs with the flag free and a
            // retry pass or another waiting coroutine can take it again.
            busy = false;

            // Success needs both the shared server status and this manager's own error flag to be
            // clear. Only then does control leave the loop and local data get changed.
            if (!RexOnlineProc.IsServerError() && 
                !ManagerBase<Barracks>.isError())
            {
                // サーバーエラー以外
                break;
            }

            // エラーなのでダイアログ表示してwebapiからやり直し
            if (RexOnlineProc.IsServerResultError(out serverResult))
            {
                // サーバーから返ってきたエラー
                serverCode = (SERVER_BARRACKS_CODE)serverResult;
                // The server's numeric result is reinterpreted as a barracks code, so the values
                // of the two enums must line up. serverResult is then overwritten so the caller
                // sees PROC_ERROR together with the specific code.
                serverResult = SERVER_CODE.PROC_ERROR;
            }
            else
            if (RexOnlineProc.IsWebError())
            {
                // WEBエラー or 圏外or unknown
                serverCode      = SERVER_BARRACKS_CODE.ERROR_SERVER;
                // A network failure is folded into ERROR_SERVER, which the check below treats as
                // resendable.
                serverResult    = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                // Neither a server result nor a web failure, so the manager's own error number is
                // cast into the barracks enum.
                serverCode      = (SERVER_BARRACKS_CODE)ManagerBase<Barracks>.getErrorCode();
                serverResult    = SERVER_CODE.PROC_ERROR;
            }
            // The dialog coroutine is awaited before the retry decision, so the user has dismissed
            // the message before a resend or exit.
            yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(ShareErrorDialog((int)serverCode, serverResult, 2));

            if ((serverCode == SERVER_BARRACKS_CODE.ERROR_SERVER)       ||       // サーバー通信中　→　再度defaultを取り直し
                (serverCode == SERVER_BARRACKS_CODE.ERROR_SERVER_BUSY)  )        // サーバBusy　→　再度defaultを取り直し
            {
                // Goes back to the busy wait and sends the whole request again. The loop has no
                // counter, so this repeats for as long as one of these two codes comes back.
                continue;
            }
            else
            if (IsFatalError((int)serverCode))
            {
                // A fatal code ends the coroutine without invoking the callback, so the caller
                // gets no reply on this path.
                yield break;
            }

            // Any other error goes to the caller, and the coroutine ends with player and facility
            // data untouched.
            callback(serverCode, serverResult);
            yield break;
        }

        // コスト分のジュエルを減らす
        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
        BarracksData barracksData = ShareFactoryDB.Instance.GetBarracksData();       
        // The jewel price is derived from the stored level-up end time and read before the
        // completion notice is sent. For example, a price of 120 against a balance of 500 leaves
        // 380.
        int jewel = ShareShop.Instance.GetFactoryLevelUpRequireJewel(barracksData.LevelUpEndTime);
        playerData.SetJewel(playerData.jewel - jewel);

        // 完了処理
        ShareFactoryDB.Instance.NotifyCompleteBarracksLevelUp(Barracks.getLevel());

        // ローカル通知削除
        if(Save.chkKV("BarrackLevelup"))
        {
            // Runs only when chkKV finds a saved ID. That ID belongs to the completion
            // notification scheduled when the level-up began, which the skip makes pointless.
            string ID = Save.getKV("BarrackLevelup");
            Notification.cancelLocalNotification(ID);
            // Clearing the key means a later skip finds nothing to cancel.
            Save.clrKV("BarrackLevelup");
        }

        // Both codes are still OK here, because the loop exits through break only before any error
        // assignment.
        callback(serverCode, serverResult);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// 防衛施設レベルアップ処理
    /// </summary>
    //-------------------------------------------------------------------------
    public static IEnumerator DefenseLevelUp(Action<SERVER_DEFENSE_CODE, SERVER_CODE> callback)
    {
        // Same request, dialog and retry flow as the barracks skip, driven by ManagerBase<Defense>
        // and the defense code enum.
        SERVER_CODE serverResult;
        SERVER_DEFENSE_CODE serverCode;

        while (true)
        {
            serverResult = SERVER_CODE.OK;
            serverCode = SERVER_DEFENSE_CODE.OK;

            // 同期リクエストを投げる
            while (busy)
            {
                yield return null;
            }
            busy = true;

            // Starts the defense level-up. The new end time is read from Defense after success.
            Defense.startLvlUp(SingletonMonoBehaviour<RexOnlineProc>.Instance);

            while (!ManagerBase<Defense>.isDone())
            {
                yield return null;
            }
            busy = false;

            if (!RexOnlineProc.IsServerError() && 
                !ManagerBase<Defense>.isError())
            {
                // サーバーエラー以外
                break;
            }

            // エラーなのでダイアログ表示してwebapiからやり直し
            if (RexOnlineProc.IsServerResultError(out serverResult))
            {
                // サーバーから返ってきたエラー
                serverCode = (SERVER_DEFENSE_CODE)serverResult;
                serverResult = SERVER_CODE.PROC_ERROR;
            }
            else
            if (RexOnlineProc.IsWebError())
            {
                // WEBエラー or 圏外or unknown
                serverCode      = SERVER_DEFENSE_CODE.ERROR_SERVER;
                serverResult    = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                // The fallback error number comes from the defense manager, cast into the defense
                // enum.
                serverCode      = (SERVER_DEFENSE_CODE)ManagerBase<Defense>.getErrorCode();
                serverResult    = SERVER_CODE.PROC_ERROR;
            }
            yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(ShareErrorDialog((int)serverCode, serverResult, 2));

            if ((serverCode == SERVER_DEFENSE_CODE.ERROR_SERVER)       ||       // サーバー通信中　→　再度defaultを取り直し
                (serverCode == SERVER_DEFENSE_CODE.ERROR_SERVER_BUSY)  )        // サーバBusy　→　再度defaultを取り直し
            {
                continue;
            }
            else
            if (IsFatalError((int)serverCode))
            {
                yield break;
            }

            callback(serverCode, serverResult);
            yield break;
        }
        // Reached only after the server accepted the level-up, so the gold charge and the end time
        // below match what the server recorded.
        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
        var defenseData = ShareFactoryDB.Instance.GetDefenseData();

        // コスト分のゴールドを減らす
        playerData.SetGold(playerData.gold - defenseData.LevelUpCost);

        // Converts the server's Unix end time so the local defense data counts down to the same
        // moment the server set.
        DateTime levelupTime    = RexOnlineProc.UnixTimeToSystemDate(Defense.getLevelUpTime());
        // Starting the level-up here is what gives DefenseLevelupSkip a LevelUpEndTime from which
        // to price the skip later.
        defenseData.StartLevelUp(levelupTime);

        // 完了処理
        ShareFactoryDB.Instance.NotifyStartDefenseLevelUp();

        // ローカル通知追加
        var localNotificationID = Notification.setLocalNotification(Defense.getLevelUpTime() * 1000L,
                                                                "無限∞ナイツ",
                                                                "防衛施設のレベルアップが完了しました！",
                                                                "防衛施設のレベルアップが完了しました！");
        
        // The notification time is the same Unix value multiplied by 1000L, which forces long
        // arithmetic. A value of 3,000,000 becomes 3,000,000,000 without wrapping at the int
        // limit. Storing the ID under this key lets DefenseLevelupSkip cancel it, and a second
        // start replaces the stored ID.
        Save.setKV("DefenseLevelup", localNotificationID);

        callback(serverCode, serverResult);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// 防衛施設レベルアップスキップ処理
    /// </summary>
    //-------------------------------------------------------------------------
    public static IEnumerator DefenseLevelupSkip(Action<SERVER_DEFENSE_CODE, SERVER_CODE> callback)
    {
        SERVER_CODE serverResult;
        SERVER_DEFENSE_CODE serverCode;
        // Same loop as the other skips. Local state changes only after the server confirms the
        // skip.
        while (true)
        {
            serverResult = SERVER_CODE.OK;
            serverCode = SERVER_DEFENSE_CODE.OK;

            // 同期リクエストを投げる
            while (busy)
            {
                yield return null;
            }
            busy = true;

            // Sends the defense skip. The jewel cost is not sent here; it is computed locally
            // afterwards.
            Defense.skipLvlUp(SingletonMonoBehaviour<RexOnlineProc>.Instance);

            while (!ManagerBase<Defense>.isDone())
            {
                yield return null;
            }
            busy = false;

            if (!RexOnlineProc.IsServerError() && 
                !ManagerBase<Defense>.isError())
            {
                // サーバーエラー以外
                break;
            }

            // エラーなのでダイアログ表示してwebapiからやり直し
            if (RexOnlineProc.IsServerResultError(out serverResult))
            {
                // サーバーから返ってきたエラー
                serverCode = (SERVER_DEFENSE_CODE)serverResult;
                serverResult = SERVER_CODE.PROC_ERROR;
            }
            else
            if (RexOnlineProc.IsWebError())
            {
                // WEBエラー or 圏外or unknown
                serverCode      = SERVER_DEFENSE_CODE.ERROR_SERVER;
                serverResult    = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                serverCode      = (SERVER_DEFENSE_CODE)ManagerBase<Defense>.getErrorCode();
                serverResult    = SERVER_CODE.PROC_ERROR;
            }
            yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(ShareErrorDialog((int)serverCode, serverResult, 2));

            if ((serverCode == SERVER_DEFENSE_CODE.ERROR_SERVER)       ||       // サーバー通信中　→　再度defaultを取り直し
                (serverCode == SERVER_DEFENSE_CODE.ERROR_SERVER_BUSY)  )        // サーバBusy　→　再度defaultを取り直し
            {
                continue;
            }
            else
            if (IsFatalError((int)serverCode))
            {
                yield break;
            }

            callback(serverCode, serverResult);
            yield break;
        }

        // コスト分のジュエルを減らす
        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();      
        DefenseData defenseData = ShareFactoryDB.Instance.GetDefenseData();
        // The price is derived from the end time set by DefenseLevelUp, before the completion
        // notice sets the new level.
        int jewel = ShareShop.Instance.GetFactoryLevelUpRequireJewel(defenseData.LevelUpEndTime);
        playerData.SetJewel(playerData.jewel - jewel);

        // 完了処理
        ShareFactoryDB.Instance.NotifyCompleteDefenseLevelUp(Defense.getLevel());
        
        // ローカル通知削除
        if(Save.chkKV("DefenseLevelup"))
        {
            // Reads the ID saved by DefenseLevelUp so that notification no longer fires after the
            // skip.
            string ID = Save.getKV("DefenseLevelup");
            Notification.cancelLocalNotification(ID);
            Save.clrKV("DefenseLevelup");
        }

        callback(serverCode, serverResult);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// プラントレベルアップ処理
    /// </summary>
    //-------------------------------------------------------------------------
    public static IEnumerator PlantLevelUp(Action<SERVER_PLANT_CODE, SERVER_CODE> callback)
    {
        // Follows the same flow as DefenseLevelUp, but for the plant, using its own manager, code
        // enum and Save key.
        SERVER_CODE serverResult;
        SERVER_PLANT_CODE serverCode;

        while (true)
        {
            serverResult = SERVER_CODE.OK;
            serverCode = SERVER_PLANT_CODE.OK;

            // 同期リクエストを投げる
            while (busy)
            {
                yield return null;
            }
            busy = true;

            // Starts the plant level-up. The end time comes back through Plant.getLevelUpTime
            // after success.
            Plant.startLvlUp(SingletonMonoBehaviour<RexOnlineProc>.Instance);

            while (!ManagerBase<Plant>.isDone())
            {
                yield return null;
            }
            busy = false;

            if (!RexOnlineProc.IsServerError() && 
                !ManagerBase<Plant>.isError())
            {
                // サーバーエラー以外
                break;
            }

            // エラーなのでダイアログ表示してwebapiからやり直し
            if (RexOnlineProc.IsServerResultError(out serverResult))
            {
                // サーバーから返ってきたエラー
                serverCode = (SERVER_PLANT_CODE)serverResult;
                serverResult = SERVER_CODE.PROC_ERROR;
            }
            else
            if (RexOnlineProc.IsWebError())
            {
                // WEBエラー or 圏外or unknown
                serverCode      = SERVER_PLANT_CODE.ERROR_SERVER;
                serverResult    = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                serverCode      = (SERVER_PLANT_CODE)ManagerBase<Plant>.getErrorCode();
                serverResult    = SERVER_CODE.PROC_ERROR;
            }
            yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(ShareErrorDialog((int)serverCode, serverResult, 2));

            if ((serverCode == SERVER_PLANT_CODE.ERROR_SERVER)       ||       // サーバー通信中　→　再度defaultを取り直し
                (serverCode == SERVER_PLANT_CODE.ERROR_SERVER_BUSY)  )        // サーバBusy　→　再度defaultを取り直し
            {
                continue;
            }
            else
            if (IsFatalError((int)serverCode))
            {
                yield break;
            }

            callback(serverCode, serverResult);
            yield break;
        }

        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
        var plantData = ShareFactoryDB.Instance.GetPlantData();

        // Converted once here and passed to StartLevelUp. The notification below uses the raw Unix
        // value scaled to a long.
        DateTime levelupTime    = RexOnlineProc.UnixTimeToSystemDate(Plant.getLevelUpTime());

        // Gold is charged by the plant's own LevelUpCost, read from the same data object that
        // StartLevelUp then updates.
        playerData.SetGold(playerData.gold - plantData.LevelUpCost);

        plantData.StartLevelUp(levelupTime);

        // 完了処理
        ShareFactoryDB.Instance.NotifyStartPlantLevelUp();

        // ローカル通知追加
        var localNotificationID = Notification.setLocalNotification(Plant.getLevelUpTime() * 1000L,
                                                                "無限∞ナイツ",
                                                                "研究所のレベルアップが完了しました！",
                                                                "研究所のレベルアップが完了しました！");
        
        // PlantLevelupSkip looks up this key to cancel the notification, and a later start
        // overwrites the stored ID.
        Save.setKV("PlantLevelup", localNotificationID);      

        callback(serverCode, serverResult);
    }
    
    //-------------------------------------------------------------------------
    /// <summary>
    /// プラントレベルアップスキップ処理
    /// </summary>
    //-------------------------------------------------------------------------
    public static IEnumerator PlantLevelupSkip(Action<SERVER_PLANT_CODE, SERVER_CODE> callback)
    {   
        // Same retry and error mapping as the other plant requests.
        SERVER_CODE serverResult;
        SERVER_PLANT_CODE serverCode;

        while (true)
        {
            serverResult = SERVER_CODE.OK;
            serverCode = SERVER_PLANT_CODE.OK;

            // 同期リクエストを投げる
            while (busy)
            {
                yield return null;
            }
            busy = true;

            // Sends the plant level-up skip. Success is judged through ManagerBase<Plant>.
            Plant.skipLvlUp(SingletonMonoBehaviour<RexOnlineProc>.Instance);

            while (!ManagerBase<Plant>.isDone())
            {
                yield return null;
            }
            busy = false;

            if (!RexOnlineProc.IsServerError() && 
                !ManagerBase<Plant>.isError())
            {
                // サーバーエラー以外
                break;
            }

            // エラーなのでダイアログ表示してwebapiからやり直し
            if (RexOnlineProc.IsServerResultError(out serverResult))
            {
                // サーバーから返ってきたエラー
                serverCode = (SERVER_PLANT_CODE)serverResult;
                serverResult = SERVER_CODE.PROC_ERROR;
            }
            else
            if (RexOnlineProc.IsWebError())
            {
                // WEBエラー or 圏外or unknown
                serverCode      = SERVER_PLANT_CODE.ERROR_SERVER;
                serverResult    = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                serverCode      = (SERVER_PLANT_CODE)ManagerBase<Plant>.getErrorCode();
                serverResult    = SERVER_CODE.PROC_ERROR;
            }
            yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(ShareErrorDialog((int)serverCode, serverResult, 2));

            if ((serverCode == SERVER_PLANT_CODE.ERROR_SERVER)       ||       // サーバー通信中　→　再度defaultを取り直し
                (serverCode == SERVER_PLANT_CODE.ERROR_SERVER_BUSY)  )        // サーバBusy　→　再度defaultを取り直し
            {
                continue;
            }
            else
            if (IsFatalError((int)serverCode))
            {
                yield break;
            }

            callback(serverCode, serverResult);
            yield break;
        }

        // コスト分のジュエルを減らす
        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
        var plantData = ShareFactoryDB.Instance.GetPlantData();     
        // The price is computed from the end time that PlantLevelUp stored, before the completion
        // notice records the new level.
        int jewel = ShareShop.Instance.GetFactoryLevelUpRequireJewel(plantData.LevelUpEndTime);
        playerData.SetJewel(playerData.jewel - jewel);

        // 完了処理
        ShareFactoryDB.Instance.NotifyCompletePlantLevelUp(Plant.getLevel());
        
        // ローカル通知削除
        if(Save.chkKV("PlantLevelup"))
        {
            // Cancels the notification saved by PlantLevelUp and removes its key, so it does not
            // fire after the level was completed early.
            string ID = Save.getKV("PlantLevelup");
            Notification.cancelLocalNotification(ID);
            Save.clrKV("PlantLevelup");
        }

        callback(serverCode, serverResult);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// プラント生産開始処理
    /// </summary>
    //-------------------------------------------------------------------------
    public static IEnumerator PlantProduction(int crystalUID, Action<SERVER_PLANT_CODE, SERVER_CODE> callback)
    {
        // The crystal is looked up once, before the loop, so every retry resends the same guardian
        // and category values.
        CrystalParameterInformation      crystalParamInfo = ShareItemDB.Instance.GetCrystalInfoByUid(crystalUID);
        SERVER_CODE serverResult;
        SERVER_PLANT_CODE serverCode;
        while (true)
        {
            serverResult = SERVER_CODE.OK;
            serverCode = SERVER_PLANT_CODE.OK;

            // 同期リクエストを投げる
            while (busy)
            {
                yield return null;
            }
            busy = true;

            // The final argument selects the armor item type. PlantProduction_Defence differs by
            // sending the guardian type instead.
            Plant.startProduct(SingletonMonoBehaviour<RexOnlineProc>.Instance, crystalParamInfo.guardian, crystalParamInfo.productCategory, (int)EQUIP_ITEM_TYPE.ARMOR);

            while (!ManagerBase<Plant>.isDone())
            {
                yield return null;
            }
            busy = false;

            if (!RexOnlineProc.IsServerError() && 
                !ManagerBase<Plant>.isError())
            {
                // サーバーエラー以外
                break;
            }

            // エラーなのでダイアログ表示してwebapiからやり直し
            if (RexOnlineProc.IsServerResultError(out serverResult))
            {
                // サーバーから返ってきたエラー
                serverCode = (SERVER_PLANT_CODE)serverResult;
                serverResult = SERVER_CODE.PROC_ERROR;
            }
            else
            if (RexOnlineProc.IsWebError())
            {
                // WEBエラー or 圏外or unknown
                serverCode      = SERVER_PLANT_CODE.ERROR_SERVER;
                serverResult    = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                serverCode      = (SERVER_PLANT_CODE)ManagerBase<Plant>.getErrorCode();
                serverResult    = SERVER_CODE.PROC_ERROR;
            }
            yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(ShareErrorDialog((int)serverCode, serverResult, 2));

            if ((serverCode == SERVER_PLANT_CODE.ERROR_SERVER)       ||       // サーバー通信中　→　再度defaultを取り直し
                (serverCode == SERVER_PLANT_CODE.ERROR_SERVER_BUSY)  )        // サーバBusy　→　再度defaultを取り直し
            {
                continue;
            }
            else
            if (IsFatalError((int)serverCode))
            {
                yield break;
            }

            callback(serverCode, serverResult);
            yield break;
        }

        // StartProduction receives both the remaining span (server end time minus ShareTime.Now)
        // and the end time itself. With an end of 10:30 and a local clock of 10:00, the span is 30
        // minutes. The false flag marks this run as the non-guardian kind.
        var plantData = ShareFactoryDB.Instance.GetPlantData();

        // 生産開始は終了時間を取る
        plantData.StartProduction(crystalParamInfo.guardian, crystalParamInfo.productCategory, false,
                                    RexOnlineProc.UnixTimeToSystemDate(Plant.getProductTime()) - ShareTime.Now,
                                    RexOnlineProc.UnixTimeToSystemDate(Plant.getProductTime()));

        // イベント通知
        ShareFactoryDB.Instance.NotifyStartPlantResearch();

        // カスタム用
        ShareItemDB.Instance.DeleteCrystal(crystalParamInfo);

        // 新規フラグを削除する
        ShareFlagDB.instance.GetNewCrystalUidList().Remove(crystalParamInfo.getID);

         // 数値設定
        UpdateTownCountProperties();
        
        // ローカル通知追加
        var localNotificationID = Notification.setLocalNotification(Plant.getProductTime() * 1000L,
                                                                "無限∞ナイツ",
                                                                "武具素材の錬成が完了しました！",
                                                                "武具素材の錬成が完了しました！");
        // Saved under PlantProduct, the key PlantProductionSkip cancels. PlantProduction_Defence
        // writes the same key, so whichever started last owns the stored ID.
        Save.setKV("PlantProduct", localNotificationID);

        callback(serverCode, serverResult);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// プラント防衛生産開始処理
    /// </summary>
    //-------------------------------------------------------------------------
    public static IEnumerator PlantProduction_Defence(int crystalUID, Action<SERVER_PLANT_CODE, SERVER_CODE> callback)
    {
        // The same crystal lookup as PlantProduction, done before the loop so retries reuse it.
        CrystalParameterInformation      crystalParamInfo = ShareItemDB.Instance.GetCrystalInfoByUid(crystalUID);
        SERVER_CODE serverResult;
        SERVER_PLANT_CODE serverCode;
        while (true)
        {
            serverResult = SERVER_CODE.OK;
            serverCode = SERVER_PLANT_CODE.OK;

            // 同期リクエストを投げる
            while (busy)
            {
                yield return null;
            }
            busy = true;

            // Identical request apart from the guardian item type, which is what sets this
            // production apart from PlantProduction.
            Plant.startProduct(SingletonMonoBehaviour<RexOnlineProc>.Instance, crystalParamInfo.guardian, crystalParamInfo.productCategory, (int)EQUIP_ITEM_TYPE.GUARDIAN);

            while (!ManagerBase<Plant>.isDone())
            {
                yield return null;
            }
            busy = false;

            if (!RexOnlineProc.IsServerError() && 
                !ManagerBase<Plant>.isError())
            {
                // サーバーエラー以外
                break;
            }

            // エラーなのでダイアログ表示してwebapiからやり直し
            if (RexOnlineProc.IsServerResultError(out serverResult))
            {
                // サーバーから返ってきたエラー
                serverCode = (SERVER_PLANT_CODE)serverResult;
                serverResult = SERVER_CODE.PROC_ERROR;
            }
            else
            if (RexOnlineProc.IsWebError())
            {
                // WEBエラー or 圏外or unknown
                serverCode      = SERVER_PLANT_CODE.ERROR_SERVER;
                serverResult    = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                serverCode      = (SERVER_PLANT_CODE)ManagerBase<Plant>.getErrorCode();
                serverResult    = SERVER_CODE.PROC_ERROR;
            }
            yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(ShareErrorDialog((int)serverCode, serverResult, 2));

            if ((serverCode == SERVER_PLANT_CODE.ERROR_SERVER)       ||       // サーバー通信中　→　再度defaultを取り直し
                (serverCode == SERVER_PLANT_CODE.ERROR_SERVER_BUSY)  )        // サーバBusy　→　再度defaultを取り直し
            {
                continue;
            }
            else
            if (IsFatalError((int)serverCode))
            {
                yield break;
            }

            callback(serverCode, serverResult);
            yield break;
        }

        // Passes true where PlantProduction passes false, and computes the same remaining span and
        // end time from Plant.getProductTime.
        var plantData = ShareFactoryDB.Instance.GetPlantData();

        // 生産開始は終了時間を取る
        plantData.StartProduction(crystalParamInfo.guardian, crystalParamInfo.productCategory, true, 
                                    RexOnlineProc.UnixTimeToSystemDate(Plant.getProductTime()) - ShareTime.Now,
                                    RexOnlineProc.UnixTimeToSystemDate(Plant.getProductTime()));

        // イベント通知
        ShareFactoryDB.Instance.NotifyStartPlantResearch();

        // カスタム用
        ShareItemDB.Instance.DeleteCrystal(crystalParamInfo);

        // 新規フラグを削除する
        ShareFlagDB.instance.GetNewCrystalUidList().Remove(crystalParamInfo.getID);

        // 数値設定
        UpdateTownCountProperties();

        // ローカル通知追加
        var localNotificationID = Notification.setLocalNotification(Plant.getProductTime() * 1000L,
                                                                "無限∞ナイツ",
                                                                "ガーディアンの錬成が完了しました！",
                                                                "ガーディアンの錬成が完了しました！");
        // Shares the PlantProduct key with PlantProduction, so either kind of production can be
        // cancelled by PlantProductionSkip.
        Save.setKV("PlantProduct", localNotificationID);

        callback(serverCode, serverResult);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// プラント生産スキップ処理
    /// </summary>
    //-------------------------------------------------------------------------
    public static IEnumerator PlantProductionSkip(Action<SERVER_PLANT_CODE, SERVER_CODE> callback)
    {
        // Same loop as the other plant requests. Data changes only after the server accepts the
        // skip.
        SERVER_CODE serverResult;
        SERVER_PLANT_CODE serverCode;
        while (true)
        {
            serverResult = SERVER_CODE.OK;
            serverCode = SERVER_PLANT_CODE.OK;

            // 同期リクエストを投げる
            while (busy)
            {
                yield return null;
            }
            busy = true;

            // Sends the production skip. The charge is computed locally from the remaining
            // production time afterwards.
            Plant.skipProduct(SingletonMonoBehaviour<RexOnlineProc>.Instance);

            while (!ManagerBase<Plant>.isDone())
            {
                yield return null;
            }
            busy = false;

            if (!RexOnlineProc.IsServerError() && 
                !ManagerBase<Plant>.isError())
            {
                // サーバーエラー以外
                break;
            }

            // エラーなのでダイアログ表示してwebapiからやり直し
            if (RexOnlineProc.IsServerResultError(out serverResult))
            {
                // サーバーから返ってきたエラー
                serverCode = (SERVER_PLANT_CODE)serverResult;
                serverResult = SERVER_CODE.PROC_ERROR;
            }
            else
            if (RexOnlineProc.IsWebError())
            {
                // WEBエラー or 圏外or unknown
                serverCode      = SERVER_PLANT_CODE.ERROR_SERVER;
                serverResult    = SERVER_CODE.CANT_CONNECTION;
            }
            else
            {
                serverCode      = (SERVER_PLANT_CODE)ManagerBase<Plant>.getErrorCode();
                serverResult    = SERVER_CODE.PROC_ERROR;
            }
            yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(ShareErrorDialog((int)serverCode, serverResult, 2));

            if ((serverCode == SERVER_PLANT_CODE.ERROR_SERVER)       ||       // サーバー通信中　→　再度defaultを取り直し
                (serverCode == SERVER_PLANT_CODE.ERROR_SERVER_BUSY)  )        // サーバBusy　→　再度defaultを取り直し
            {
                continue;
            }
            else
            if (IsFatalError((int)serverCode))
            {
                yield break;
            }

            callback(serverCode, serverResult);
            yield break;
        }

        // コスト分のジュエルを減らす
        SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
        var plantData = ShareFactoryDB.Instance.GetPlantData();
        // The remaining time is read before CompleteProduction runs, so the charge uses the time
        // left at the moment of the skip. For example, a price of 50 against 200 jewels leaves
        // 150.
        int jewel = ShareShop.Instance.GetProductCompleteRequireJewel(plantData.ProductionRemainingTime);
        playerData.SetJewel(playerData.jewel - jewel);

        // 完了処理
        plantData.CompleteProduction();
        // The completion notice is sent after CompleteProduction, so anything reacting to it sees
        // the production already finished.
        ShareFactoryDB.Instance.NotifyCompletePlantResearch();

        // ローカル通知削除
        if(Save.chkKV("PlantProduct"))
        {
            // Reads the ID stored by whichever production start ran last, cancels that
            // notification, and clears the key.
            string ID = Save.getKV("PlantProduct");
            Notification.cancelLocalNotification(ID);
            Save.clrKV("PlantProduct");
        }

        callback(serverCode, serverResult);
    }
}
