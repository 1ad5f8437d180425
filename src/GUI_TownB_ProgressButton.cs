/*
 * Shows a running factory level-up or plant research timer and lets the player finish it with
 * jewels. init supplies the factory data. While the object is enabled, a coroutine refreshes the
 * time display and the jewel cost once a second, checking every frame until data arrives. Both
 * rush buttons open the same confirm dialog. On confirm, the code picks one of four jewel methods
 * by factory type and progress type. Each method checks the balance, sends an async request with
 * the communicating flag set, hides the dialog and reports the result. afterCompleteProc stops the
 * loop and deactivates the object.
 */
using System;
using System.Collections;
using evrovel.unity;
using Share;
using UnityEngine;

public partial class GUI_TownB_ProgressButton : MonoBehaviour
{
    public enum ProgressType
    {
        levelUp,
        research
    }

    [SerializeField]
    private FACTORY_TYPE type;

    [SerializeField]
    private ProgressType progressType;

    [SerializeField]
    private UIButton _subRush;

    [SerializeField]
    private GUI_TownB_ProgressTime progressTime;

    [SerializeField]
    private UIButton _rush;

    [SerializeField]
    private UILabel jewelLabel;

    [SerializeField]
    private UILabel subRushCost;

    private FactoryBaseData _data;

    private int _requireJewel;

    /// <summary>
    /// Ends the update loop at its next check. OnEnable clears it again.
    /// </summary>
    private bool isUpdateStop;

    private IEnumerator _coroutine;

    private Color appColor;

    private GUI_TownB_AlertConfirmBuy _alertConfirmBuy;

    private void Awake()
    {
        appColor = jewelLabel.color;
        observeEvt();
    }

    private void OnEnable()
    {
        isUpdateStop = false;

        // OnDisable drops the reference, so each new enable starts a fresh loop.
        if (_coroutine == null)
        {
            _coroutine = updateCoroutine();
            StartCoroutine(_coroutine);
        }
        else
        {
            updateUi();
        }

    }

    private void OnDisable()
    {
        _coroutine = null;
    }

    private IEnumerator updateCoroutine()
    {
        while (true)
        {
            if (isUpdateStop)
            {
                break;
            }

            // With no data yet, the loop waits a single frame instead of a full second before
            // checking again.
            if (_data == null)
            {
                yield return null;
                continue;
            }

            updateUi();

            yield return new WaitForSeconds(1f);
        }
    }

    public void show()
    {
        GameObject selfObj = gameObject;

        // Does nothing if the object is already active. Otherwise activation runs OnEnable, which
        // starts the loop.
        if (selfObj.activeSelf)
        {
            return;
        }

        selfObj.SetActive(true);
    }

    public void init(Share.FactoryBaseData data)
    {
        _data = data;
    }

    public void afterCompleteProc(FACTORY_TYPE fac, ProgressType type)
    {
        if (_alertConfirmBuy != null)
        {
            _alertConfirmBuy.hide(fac, type);
        }

        isUpdateStop = true;

        gameObject.SetActive(false);
    }

    private void observeEvt()
    {
        var contents = GUI_TownB_AlertWindowEx.Instance.contents;
        _alertConfirmBuy = contents.alertConfirmBuy;

        var buttonAry = new UIButton[] { _subRush, _rush };

        foreach (var button in buttonAry)
        {
            UIEventListener.Get(button.gameObject).onClick += (_) =>
            {
                // A Color32 alpha of 1 out of 255 leaves the label almost invisible while the
                // dialog is open. OnComplete and the confirm path both restore the saved colour.
                jewelLabel.color = (Color)new Color32(0, 0, 0, 1);
                System.Action OnComplete = () =>
                {
                    jewelLabel.color = this.appColor;
                };
                //デリゲートを確認画面に追加。
                _alertConfirmBuy.thisWindow.onClose += OnComplete;
                _alertConfirmBuy.show(type, progressType, _requireJewel, () =>
                {
                    // Barracks and defense always level up. Plant chooses between level-up and
                    // research by progressType. Any other factory type only restores the label
                    // colour.
                    switch (type)
                    {
                        case FACTORY_TYPE.BARRACKS:
                            LevelUpBaracksUsingJewel();
                            break;
                        case FACTORY_TYPE.PLANT:
                            {
                                switch (progressType)
                                {
                                    case ProgressType.levelUp:
                                        LevelUpPlantJewel();
                                        break;
                                    case ProgressType.research:
                                        CompleteResearchJewel();
                                        break;
                                }
                                break;
                            }
                        case FACTORY_TYPE.DEFENSE:
                            LevelUpDefenseJewel();
                            break;
                    }

                    jewelLabel.color = this.appColor;
                }, OnComplete);
            };
        }
    }

    private void updateUi()
    {
        switch (progressType)
        {
            case ProgressType.levelUp:
                {
                    // Level-up takes its timer from the start time and the required duration, and
                    // its jewel cost from the end time.
                    var compTime = _data.LevelUpStartTime;
                    progressTime.setTimeInfo(compTime, _data.NecessareyLevelUpTime);
                    _requireJewel = ShareShop.Instance.GetFactoryLevelUpRequireJewel(_data.LevelUpEndTime);
                    break;
                }
            case ProgressType.research:
                {
                    // Research needs _data to be a PlantData; any other data gives null here.
                    var plantData = _data as PlantData;
                    progressTime.setTimeInfo(plantData.ProductionStartTime, plantData.ProductionTime);
                    _requireJewel = ShareShop.Instance.GetProductCompleteRequireJewel(plantData.ProductionCount);
                    break;
                }
        }

        // Shows the cost with a multiplication sign, so 25 reads ×25.
        subRushCost.text = "×" + _requireJewel;
    }

    private void LevelUpBaracksUsingJewel()
    {
        var shareFacility = ShareFactoryDB.Instance;

        // The cost is recomputed at confirm time instead of reusing the last value from updateUi.
        int requireJewelNum = ShareShop.Instance.GetFactoryLevelUpRequireJewel(_data.LevelUpEndTime);

        if (!checkJewel(requireJewelNum))
        {
            return;
        }

        GUI_ServerCommunicate.Instance.communicating = true;
        shareFacility.LevelUpBaracksUsingJewelAsync((localResult, serverResult) =>
        {
            GUI_ServerCommunicate.Instance.communicating = false;

            _alertConfirmBuy.hide();

            checkServerCode((int)localResult, serverResult);
        });
    }

    private void LevelUpPlantJewel()
    {
        var factoryDB = ShareFactoryDB.Instance;

        int requireJewelNum = ShareShop.Instance.GetFactoryLevelUpRequireJewel(_data.LevelUpEndTime);

        if (!checkJewel(requireJewelNum))
        {
            return;
        }

        GUI_ServerCommunicate.Instance.communicating = true;
        factoryDB.LevelUpPlantUsingJewelAsync((localResult, serverResult) =>
        {
            GUI_ServerCommunicate.Instance.communicating = false;

            _alertConfirmBuy.hide();

            checkServerCode((int)localResult, serverResult);
        });
    }

    private void LevelUpDefenseJewel()
    {
        var factoryDB = ShareFactoryDB.Instance;

        int requireJewelNum = ShareShop.Instance.GetFactoryLevelUpRequireJewel(_data.LevelUpEndTime);

        if (!checkJewel(requireJewelNum))
        {
            return;
        }

        GUI_ServerCommunicate.Instance.communicating = true;
        factoryDB.LevelUpDefenseUsingJewelAsync((localResult, serverResult) =>
        {
            GUI_ServerCommunicate.Instance.communicating = false;

            _alertConfirmBuy.hide();

            checkServerCode((int)localResult, serverResult);
        });
    }

    private void CompleteResearchJewel()
    {
        var productDB = ShareProduction.Instance;
        // Research reads the current plant data from ShareFactoryDB, not the _data passed to init.
        var plantData = ShareFactoryDB.Instance.GetPlantData();

        int requireJewelNum = ShareShop.Instance.GetProductCompleteRequireJewel(plantData.ProductionCount);

        if (!checkJewel(requireJewelNum))
        {
            return;
        }

        GUI_ServerCommunicate.Instance.communicating = true;
        productDB.PlantEndUsingJewelAsync((localResult, serverResult) =>
        {
            GUI_ServerCommunicate.Instance.communicating = false;

            _alertConfirmBuy.hide();

            checkServerCode((int)localResult, serverResult);
        });
    }

    private bool checkJewel(int reqCost)
    {
        var playerData = SharePlayerDB.instance.GetPlayerData();

        // The cost may equal the balance, so 30 jewels cover a cost of 30. When jewels are short,
        // the lack-of-jewels alert opens at depth 1000 and no request is sent.
        if (reqCost <= playerData.jewel)
        {
            return true;
        }
        else
        {
            GUI_TownB_AlertLackJewel lackJewel = GUI_TownB_AlertWindowEx.Instance.contents.alertLackJewel;
            lackJewel.thisWindow.panelDepth = 1000;
            lackJewel.show();
        }

        return false;
    }

    /// <summary>
    /// サーバーからのエラーコードかチェック
    /// </summary>
    private void checkServerCode(int localResultCode, SERVER_CODE serverResultCode)
    {
        // Success needs both codes to be zero and triggers the BUY action. Any nonzero code
        // triggers TAP and shows the common error alert at depth 1000.
        if (localResultCode == 0 && serverResultCode == 0)
        {
            ShareAction.Instance.GameAction(ACTION.BUY);
            return;
        }

        ShareAction.Instance.GameAction(ACTION.TAP);
        var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
        alert.thisWindow.panelDepth = 1000;
        alert.showServerCommonError(localResultCode, serverResultCode);
    }
}
