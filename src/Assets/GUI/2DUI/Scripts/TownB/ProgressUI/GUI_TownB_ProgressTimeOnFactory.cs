/*
 * Keeps the time display for one facility's level-up or research on screen while that process
 * runs. Start reads the facility's data from ShareFactoryDB and keeps the object active only if
 * the chosen process is already running. Awake subscribes to that process's start and complete
 * events, and OnDestroy unsubscribes. onStart runs a coroutine that passes the end time and
 * duration to the sibling GUI_TownB_ProgressTime once per second. onComplete stops that coroutine
 * and hides the object.
 */
using System;
using System.Collections;
using UnityEngine;
using Share;

/// <summary>
/// プログレスバー上の時間表示
/// </summary>
public class GUI_TownB_ProgressTimeOnFactory : MonoBehaviour
{
    [SerializeField] private Share.FACTORY_TYPE facType;
    [SerializeField] private GUI_TownB_ProgressButton.ProgressType pType;

    GameObject obj;
    GUI_TownB_ProgressTime time;
    Share.FactoryBaseData baseData;

    bool isEnd;

    /// <summary>
    /// Holds the running coroutine so that OnEnable can resume it after reactivation and onStart
    /// can avoid starting a second one.
    /// </summary>
    IEnumerator coUpdate;



    void Awake()
    {
        

        obj = gameObject;
        time = GetComponent<GUI_TownB_ProgressTime>();

        observeEvt();
    }
    void OnEnable()
    {
        // Unity stops a GameObject's coroutines when it is deactivated, so the stored iterator is
        // restarted here and continues from where it was suspended.
        if (coUpdate != null)
            StartCoroutine(coUpdate);
    }

    void Start()
    {
        // baseData is set in Start, not Awake. Until then, the coroutine waits one frame per loop
        // while baseData is null.
        var db = ShareFactoryDB.Instance;

        switch (facType)
        {
            case Share.FACTORY_TYPE.BARRACKS:
                baseData  = db. GetBarracksData();
                break;

            case Share.FACTORY_TYPE.PLANT:
                baseData = db.GetPlantData();
                break;

            case Share.FACTORY_TYPE.DEFENSE:
                baseData = db.GetDefenseData();
                break;

        }


        // Research reads IsProducing from PlantData, and the as-cast yields a PlantData only when
        // baseData is one.
        switch (pType)
        {
            case GUI_TownB_ProgressButton.ProgressType.levelUp:
                obj.SetActive(baseData.IsLevelUp);
                if (baseData.IsLevelUp)
                    onStart();

                break;
            case GUI_TownB_ProgressButton.ProgressType.research:
                Share.PlantData data = baseData as Share.PlantData;
                obj.SetActive(data.IsProducing);
                if (data.IsProducing)
                    onStart();

                break;
        }

    }




    void OnDestroy()
    {
        // Removes the handlers so that the shared ShareFactoryDB events no longer reference this
        // component once it is destroyed.
        removeEvt();
    }


    /// <summary>
    /// 残り時間を更新するコルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator updateCoroutine()
    {
        while (true)
        {
            // onComplete sets isEnd. Ending here lets a later onStart create a fresh coroutine.
            if (isEnd)
                yield break;


            if(baseData == null)
            {
                yield return null;
                continue;
            }



            DateTime endDate = DateTime.MinValue;
            TimeSpan span = TimeSpan.Zero;

            // BARRACKS and DEFENSE use the level-up times whatever pType is; only PLANT tells
            // level-up apart from research.
            switch (facType)
            {
                case Share.FACTORY_TYPE.BARRACKS:
                case Share.FACTORY_TYPE.DEFENSE:
                    endDate = baseData.LevelUpStartTime;
                    span = baseData.NecessareyLevelUpTime;

                    break;

                case Share.FACTORY_TYPE.PLANT:
                    switch (pType)
                    { 
                        case GUI_TownB_ProgressButton.ProgressType.levelUp:
                            endDate = baseData.LevelUpStartTime;
                            span = baseData.NecessareyLevelUpTime;

                            break;

                        case GUI_TownB_ProgressButton.ProgressType.research:
                            PlantData plantData = baseData as PlantData;

                            endDate = plantData.ProductionStartTime;
                            span = plantData.ProductionTime;
                            break;
                    }
                    break;
            }

            // setTimeInfo treats the first argument as the finish time and span as the total
            // duration.
            time.setTimeInfo(endDate, span);
            
            // Updates once per second rather than every frame.
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// イベント監視
    /// </summary>
    //-------------------------------
    void observeEvt()
    {
        addEvt();
    }
    //-------------------------------
    // C'est fini.
    //-------------------------------


    /// <summary>
    /// 開始時コールバック
    /// </summary>
    void onStart()
    {
        // Activating first means OnEnable runs while coUpdate is still null on a fresh start, so
        // the coroutine is not started twice.
        obj.SetActive(true);

        isEnd = false;

        // If a coroutine is already held, for example when the start event fires again, it is
        // kept, and resetting isEnd keeps it looping.
        if (coUpdate == null)
        {
            coUpdate = updateCoroutine();
            StartCoroutine(coUpdate);
        }
    }

    /// <summary>
    /// 完了時コールバック
    /// </summary>
    void onComplete()
    {
        // The coroutine sees isEnd on its next pass and exits. Deactivating the object also stops
        // it at once, and clearing coUpdate lets the next onStart build a new one.
        isEnd = true;

        coUpdate = null;
        obj.SetActive(false);
    }

    /// <summary>
    /// イベントリスナー登録
    /// </summary>
    //-----------------------------------
    void addEvt()
    {
        var db = ShareFactoryDB.Instance;


        // Each facility type subscribes to its own pair of start and complete events, and PLANT
        // also splits by pType. removeEvt must mirror this switch exactly, or handlers stay
        // attached.
        switch (facType)
        {
            case Share.FACTORY_TYPE.BARRACKS:
                db.StartLevelUpBarracksEvt += onStart;
                db.LevelUpBarracksEvt += onComplete;
                break;

            case Share.FACTORY_TYPE.PLANT:
                switch (pType)
                {
                    case GUI_TownB_ProgressButton.ProgressType.levelUp:

                        db.StartLevelUpPlantEvt += onStart;
                        db.LevelUpPlantEvt += onComplete;
                        break;

                    case GUI_TownB_ProgressButton.ProgressType.research:
                        db.StartResearchEvt += onStart;
                        db.CompleteResearchEvt += onComplete;
                        break;
                }
                break;

            case Share.FACTORY_TYPE.DEFENSE:
                db.StartLevelUpDefenseEvt += onStart;
                db.LevelUpDefenseEvt += onComplete;
                break;
        }
        
    }
    /// <summary>
    /// イベントリスナー解除
    /// </summary>
    void removeEvt()
    {
        var db = ShareFactoryDB.Instance;


        switch (facType)
        {
            case Share.FACTORY_TYPE.BARRACKS:
                db.StartLevelUpBarracksEvt -= onStart;
                db.LevelUpBarracksEvt -= onComplete;
                break;

            case Share.FACTORY_TYPE.PLANT:
                switch (pType)
                {
                    case GUI_TownB_ProgressButton.ProgressType.levelUp:

                        db.StartLevelUpPlantEvt -= onStart;
                        db.LevelUpPlantEvt -= onComplete;
                        break;

                    case GUI_TownB_ProgressButton.ProgressType.research:
                        db.StartResearchEvt -= onStart;
                        db.CompleteResearchEvt -= onComplete;
                        break;
                }
                break;

            case Share.FACTORY_TYPE.DEFENSE:
                db.StartLevelUpDefenseEvt -= onStart;
                db.LevelUpDefenseEvt -= onComplete;
                break;
        }
    }
    //-----------------------------------
    // C'est fini.
    //-----------------------------------
}
