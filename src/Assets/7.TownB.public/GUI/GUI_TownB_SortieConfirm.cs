/*
 * Shows the sortie confirmation screen: the chosen quest and stage, one of the player's troop
 * parties plus the chosen helper, and buttons and swipes to page through the parties before
 * starting the sortie. Awake builds two party panels once, and they swap roles on every page turn.
 * StartTween swaps them, fills the newly visible panel through SetPartyData, and drives
 * UpdateTween to slide and cross-fade both. OnEnable resets the selection to -1 and then assigns
 * the stored party index through SelectedNum, so the first fill happens without animation. While
 * the screen is enabled, a coroutine refreshes the quest's remaining time every 0.3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Share;

public class GUI_TownB_SortieConfirm : MonoBehaviour
{
	[SerializeField] private Transform              rootTransformForAnimation;
	[SerializeField] private GameObject             partySlotPrefab;
	[SerializeField] private GUI_TownB_WorldMap     worldMapScreen;
    [SerializeField] private GUI_TownB_HelperSelect helperSelectScreen;
	[SerializeField] private UIButton               nextPartyButton;
	[SerializeField] private UIButton               prevPartyButton;
	[SerializeField] private UIToggle[]             partyMarkToggles;
	[SerializeField] private Transform              partyListTransform;
	[SerializeField] private GUI_TownB_QuestTitle   questTitle;
	[SerializeField] private GUI_TownB_StageButton  stageButton;
	[SerializeField] private Transform              partyRootTransform;
	[SerializeField] private GameObject             partyContentsPrefab;
	
	/// <summary>
	/// Panel that holds the selected party. It trades places with partyContentsHidden in
	/// SwitchPartySlot on every page turn.
	/// </summary>
	private GUI_TownB_SortieParty partyContentsShowing;
	private GUI_TownB_SortieParty partyContentsHidden;
	
	// 汎用のコンテナ用
	private GUI_TownB_SortieParty tmpParty1;
	/// <summary>
	/// During a page tween, tmpParty1 is the panel that was visible and fades out, and tmpParty2 is
	/// the one that was hidden and fades in. UpdateTween reads both.
	/// </summary>
	private GUI_TownB_SortieParty tmpParty2;
	
	private GUI_TownB_Properties        properties;
	private GUI_TownB_MainContentController  mainContent;
	private int                              troopsPartyNum;
	/// <summary>
	/// Resting local position of the first panel, captured in Awake. Both panels are offset from it
	/// while tweening.
	/// </summary>
	private Vector3                          revisedPosition;
	/// <summary>
	/// Reloaded in every OnEnable. It is null until the first enable, and the SelectedNum setter
	/// ignores assignments until then.
	/// </summary>
	private TroopsPartyInformation[]         troopsPartyInforamtions;
	private kgGesture                        gesture;

    // 現在どのタブを表示しているか
    #region public variables
    private int selectedNum = -1;
    public int SelectedNum {
        get {
            return selectedNum;
        }
        // Clamps to the range [0, Length-1]: with 3 parties, 5 becomes 2 and -1 becomes 0.
        // Assigning the current value does nothing, so "next" on the last party has no effect.
        set {
            if (troopsPartyInforamtions == null) {
                return;
            }
            
            int num = troopsPartyInforamtions.Length;
            if (value < 0) {
                value = 0;
            }
            
            if (value > num - 1) {
                value = num - 1;
            }
            
            if (selectedNum == value) {
                return;
            }
            
            // True when a party was already displayed, meaning selectedNum was not the -1 reset
            // value. Only then is the change animated; otherwise the panel is filled directly.
            bool firstShown = !(selectedNum == -1);
            bool toRight    = selectedNum < value;
            
            selectedNum = value;
            
            if (firstShown) {
                // Moving to a higher index tweens 0 to -1, so the old panel slides left to -80 and
                // the new one comes in from +80. A lower index does the reverse.
                if (toRight) {
                    StartTween(0.0f, -1.0f, iTween.EaseType.easeOutQuad, false);
                } else {
                    StartTween(0.0f, 1.0f, iTween.EaseType.easeOutQuad, true);
                }
            } else {
                SetPartyData(SelectedNum);
            }
        }
    }
    #endregion

	#region unity events

	/// <summary>
	/// Awake runs once, so the two panels and the event subscriptions in ObserveEvt are created
	/// only once, however often the screen is re-enabled.
	/// </summary>
	void Awake() {
		gesture    = this.GetComponent<kgGesture>();
		properties = SingletonMonoBehaviour<GUI_TownB_Properties>.Instance;
		mainContent = GUI_TownB_MainContentController.instance;
		
		
		partyContentsShowing = NGUITools.AddChild(partyRootTransform.gameObject,
		                                          partyContentsPrefab)
			.GetComponent<GUI_TownB_SortieParty>();
		
		partyContentsShowing.name = "partySlotA";
		
		partyContentsHidden = NGUITools.AddChild(partyRootTransform.gameObject,
		                                         partyContentsPrefab)
			.GetComponent<GUI_TownB_SortieParty>();
		
		partyContentsHidden.name = "partySlotB";
		
		// The second panel starts fully transparent; only the tween brings it into view.
		partyContentsHidden.widget.alpha = 0;
		
		revisedPosition = partyContentsShowing.transform.localPosition;
		
		ObserveEvt();
	}
	
	/// <summary>
	/// selectedNum must be reset to -1 before the assignment three lines down. That makes the
	/// setter take its no-animation path and fill the panel immediately.
	/// </summary>
	void OnEnable() {
		gesture.enabled  = true;
		selectedNum       = -1;
		
		troopsPartyInforamtions = ShareTroopsDB.inst.GetParties();
		troopsPartyNum          = troopsPartyInforamtions.Length;
		SelectedNum             = ShareFactoryDB.Instance.GetCastleData().SelectedTroopsPartyIndex;

		// Pop-in effect: the animation root starts at 90% scale, and iTween scales this object to
		// full size over 0.2 seconds.
		rootTransformForAnimation.localScale = 0.9f * Vector3.one;
		iTween.ScaleTo( this.gameObject, iTween.Hash(
			"scale"     , Vector3.one     ,
			"islocal"   , true            ,
			"time"      , 0.2f            ,
			"easetype"  , iTween.EaseType.easeOutCubic
		) );
		
		// Both panels receive the helper, so whichever panel is visible after a swap shows it.
		// SetPartyData fills only the five party slots.
		partyContentsShowing.SetHelperData(properties.selectedHelperTroopsData.HelperTrpData);
		partyContentsHidden.SetHelperData(properties.selectedHelperTroopsData.HelperTrpData);

		// The group is cleared while the value is set, so each toggle takes its own on/off state
		// apart from its group; the group is then restored. Marks past the party count are hidden.
		for (int i = 0; i < partyMarkToggles.Length; i++) {
			int tmp = partyMarkToggles[i].group;
			partyMarkToggles[i].group = 0;
			partyMarkToggles[i].value = (i == SelectedNum);
			partyMarkToggles[i].group = tmp;
			
			partyMarkToggles[i].gameObject.SetActive(i < troopsPartyNum);
		}

		Vector3 tmpPos = partyListTransform.localPosition;
		tmpPos.x = 0;
		// Centres the row of marks by shifting it left by half of 32 per party: 3 parties gives
		// 32*3/2 = 48, and 5 gives 80.
		partyListTransform.localPosition = tmpPos - Vector3.right*(32*troopsPartyNum/2);

		SetQuestAndStageInfo();
		SetPartyData(SelectedNum);

		// The time-left updater is restarted each time the screen is enabled.
		StopCoroutine(UpdateBonusTimeLimit());
		StartCoroutine(UpdateBonusTimeLimit());
	}

	#endregion

    #region function
    private void ObserveEvt() {
        if (gesture != null) {
            // Swiping left acts as "next" and swiping right as "previous". Swipes count only while
            // properties.isButtonUse is true, and each one reports a TAP action first.
            gesture.swipeEvt += (direction) => {
                if (!SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isButtonUse) {
                    return;
                }

                if (direction == kgGesture.Direction.left) {
                    ShareAction.Instance.GameAction(ACTION.TAP, null);
                    OnClickNextButton();
                } else if (direction == kgGesture.Direction.right) {
                    ShareAction.Instance.GameAction(ACTION.TAP, null);
                    OnClickPrevButton();
                }
            };
        }
        var main = GUI_TownB_MainContentController.instance;
        // Swiping is turned off while the main content controller shows something over this screen
        // and turned back on when that closes. Both handlers act only while this screen is active.
        main.onEnableEvt += () => {
            if (!this.gameObject.activeSelf) {
                return;
            }
            
            gesture.enabled = false;
        };
        main.onDisableEvt += () => {
            if (!this.gameObject.activeSelf) {
                return;
            }
            
            gesture.enabled = true;
        };
    }
    
    /// <summary>
    /// Chooses the quest array for the current quest type, then shows the selected quest and stage
    /// using the indexes stored in properties. Any type other than the three listed leaves
    /// questArray null.
    /// </summary>
    void SetQuestAndStageInfo() {
        QUEST_TYPE questType = properties.QuestType;
        int questIndex = properties.selectedQuestIndex;
        int stageIndex = properties.selectedStageIndex;
        
        QuestData[] questArray = null;
        WorldMapData worldMapData = ShareQuestDB.Instance.GetWorldMapData();
        switch (questType) {
            case QUEST_TYPE.NORMAL:
                questArray = worldMapData.normalQuests;
                break;
            case QUEST_TYPE.SPECIAL:
                questArray = worldMapData.specialQuests;
                break;
            case QUEST_TYPE.TECHNICAL:
                questArray = worldMapData.technicalQuests;
                break;
        }
        
        
        questTitle.questData = questArray[questIndex];
        questTitle.questType = questType;

        stageButton.stageData = questArray[questIndex].stages[stageIndex];
    }
    
    /// <summary>
    /// Builds five TroopsData entries from the party's troop uids and fills the visible panel. It
    /// shows "next" only when this is not the last party and "previous" only when it is not the
    /// first.
    /// </summary>
    void SetPartyData(int selectedIndex) {
        
        var troopsDB        = ShareTroopsDB.inst;
        var selectedPartyIn = troopsPartyInforamtions[SelectedNum];
        
        TroopsData[] troopsDataList = new TroopsData[5];
        for (int i = 0; i < 5; i++) {
            int troopsUid = selectedPartyIn.GetTroopsUid(i);
            troopsDataList[i] = troopsDB.GetTroopsDataByUid(troopsUid);
        }
        
        partyContentsShowing.SetPartyData(troopsDataList);
        
        nextPartyButton.gameObject.SetActive (selectedIndex < troopsPartyNum - 1);
        prevPartyButton.gameObject.SetActive (selectedIndex > 0);

        
        // Labels are 1-based: index 0 shows "パーティー1".
        partyContentsShowing.partyIndex = "パーティー" + (selectedIndex + 1);
        
        partyMarkToggles[SelectedNum].value = true;
        
        // Rebound on every call because the visible panel changes with each swap. When the edit
        // screen closes, town buttons are enabled again and the panel is refilled with the edited
        // party.
        partyContentsShowing.onClickEditButton = () => {
            mainContent.isTownButtonEnabled = false;
            mainContent.getContents<GUI_TownB_EditParty>().show(SelectedNum , false);
            
            mainContent.onDisableAtOnce += () => {
                mainContent.isTownButtonEnabled = true;
                SetPartyData(SelectedNum);
            };
        };
    }
    
    public void OnClickNextButton() {
        SelectedNum ++;
    }
    
    public void OnClickPrevButton() {
        SelectedNum --;
    }
    
    /// <summary>
    /// The order matters here. References are captured before the swap so the old visible panel
    /// becomes tmpParty1, and the new visible panel is filled before the 0.15-second value tween
    /// starts calling UpdateTween.
    /// </summary>
    private void StartTween(float from, float to, iTween.EaseType easeType, bool toRight) {
        tmpParty1 = partyContentsShowing;
        tmpParty2 = partyContentsHidden;
        
        SwitchPartySlot();
        
        SetPartyData(this.SelectedNum);
        
        var hash = iTween.Hash("from"    , from              ,
                               "to"      , to                ,
                               "time"    , 0.15f             ,
                               "onupdate", "UpdateTween"     ,
                               "easetype", easeType
        );
        iTween.ValueTo(this.gameObject, hash);
    }
    
    /// <summary>
    /// At value -0.5, the old panel has alpha 0.5 at revisedPosition-40, and the new one has alpha
    /// 0.5 at revisedPosition+40, always 80 units to the right of the old one. At -1, the new panel
    /// sits at revisedPosition.
    /// </summary>
    private void UpdateTween(float value) {
        float absValue = Mathf.Abs(value);
        Vector3 updateVector = 80.0f*Vector3.right;
        
        tmpParty1.widget.alpha = (1-absValue);
        tmpParty1.trans.localPosition = revisedPosition + updateVector*value;
        
        tmpParty2.widget.alpha = absValue;
        tmpParty2.trans.localPosition = tmpParty1.trans.localPosition + ((value < 0 ? 1 : -1) * updateVector);
    }

    /// <summary>
    /// Cancel returns to the helper selection screen.
    /// </summary>
    public void OnClickCancelButton() {
        this.gameObject.SetActive(false);

        helperSelectScreen.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Starts the sortie only after the world map's time check calls back. It stores the chosen
    /// party index in properties first, then runs the sortie start delegates.
    /// </summary>
    public void OnClickSortieButton() {
        worldMapScreen.CheckTimeOverQuest(() => {
            properties.SelectedTroopsPartyIndex = SelectedNum;
            EventDelegate.Execute(properties.sortieStartButton);
        });
    }
    
    
    #endregion

    #region utility functions
    void SwitchPartySlot() {
        var tmpParty       = partyContentsShowing;
        partyContentsShowing = partyContentsHidden;
        partyContentsHidden  = tmpParty;
    }
    #endregion

    #region IEnumerators
    /// <summary>
    /// Loops without end. Unity stops the coroutine when this GameObject is deactivated, and
    /// OnEnable starts it again.
    /// </summary>
    IEnumerator UpdateBonusTimeLimit() {
        var wait = new WaitForSeconds(0.3f);

        while (true) {
            questTitle.UpdateTimeLeft();

            yield return wait;
        }
    }
    #endregion
}
