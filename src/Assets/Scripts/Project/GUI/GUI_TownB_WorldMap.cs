/*
 * Runs the world-map quest selection screen. On enable it reads the quest list for the selected
 * quest type from ShareQuestDB's world map data and fills the pooled quest buttons in reverse
 * order. It then shows only the map points and route lines those quests use. StartSelect slides
 * the quest panel in, zooms the map toward the current quest's point and moves the player marker
 * there. Choosing a quest builds the stage list and swaps the two panels, and choosing a stage
 * checks population before helper selection opens. The selected type and quest index live on the
 * shared GUI_TownB_Properties singleton, and isButtonUse stays false while the panels slide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public partial class GUI_TownB_WorldMap : MonoBehaviour
{
	[SerializeField]
	Transform questListRoot;

	[SerializeField]
	GameObject questListObject;

	[SerializeField]
	Transform questListPanel;

	[SerializeField]
	GUI_TownB_QuestButton[] questButtons;

	[SerializeField]
	UIScrollView questScrollView;

	[SerializeField]
	Transform stageListRoot;

	[SerializeField]
	GameObject stageListObject;

	[SerializeField]
	Transform stageListPanel;

	[SerializeField]
	GUI_TownB_StageButton[] stageButtons;

	[SerializeField]
	UIScrollView stageScrollView;

	[SerializeField]
	GUI_TownB_QuestTitle questTitle;

	[SerializeField]
	UIButton questTypeChangeButton;

	[SerializeField]
	UIButton technicalQuestButton;

	[SerializeField]
	UIButton specialQuestButton;

	[SerializeField]
	Transform mapRoot;

	/// <summary>
	/// Map point transforms per quest type, indexed by a quest's MapNo after ShareUtils.ClampIndex;
	/// point i above 0 pairs with routeLines[i - 1].
	/// </summary>
	public Transform[] normalMapPoints;

	public Transform[] specialMapPoints;

	public Transform[] technicalMapPoints;

	[SerializeField]
	GameObject mapObject;

	[SerializeField]
	Transform playerMarker;

	[SerializeField]
	GameObject mapOverlay;

	[SerializeField]
	GameObject mapDecoration;

	/// <summary>
	/// Line i - 1 is shown together with map point i, so point 0 has no line of its own.
	/// </summary>
	[SerializeField]
	GameObject[] routeLines;

	[SerializeField]
	string[] areaNames;

	[SerializeField]
	GameObject normalMap;

	[SerializeField]
	GameObject technicalMap;

	[SerializeField]
	GameObject specialMap;

	[SerializeField]
	GUI_TownB_AlertWindow alertWindow;

	[SerializeField]
	GUI_TownB_HelperSelect helperSelect;

	[SerializeField]
	GUI_TownB_SortieConfirm sortieConfirm;

	[SerializeField]
	Transform popupRoot;

	[SerializeField]
	UIButton closeButton;

	[SerializeField]
	UISprite questIconSprite;

	[SerializeField]
	UILabel questTypeLbl;

	[SerializeField]
	UISprite questListWindowSprite;

	[SerializeField]
	UISprite stageListWindowSprite;

	[SerializeField]
	UISprite normalQuestMark;

	[SerializeField]
	UISprite technicalQuestMark;

	[SerializeField]
	UISprite specialQuestMark;

	[SerializeField]
	UISprite questScrollUpArrow;

	[SerializeField]
	UISprite questScrollDownArrow;

	[SerializeField]
	UISprite stageScrollUpArrow;

	[SerializeField]
	UISprite stageScrollDownArrow;

	UIRoot uiRoot;

	Share.QUEST_TYPE previousQuestType;

	Share.QuestData[][] questDataByType;

	Transform[][] mapPointsByType;

	/// <summary>
	/// ZoomMap reads only the x component of this and zoomInScale, while OnClickCloseBox assigns
	/// this whole vector back as the map scale.
	/// </summary>
	Vector3 zoomOutScale = new Vector3(0.35f, 0.35f, 0f);

	Vector3 zoomInScale = new Vector3(1.02f, 1.02f, 0f);

	/// <summary>
	/// Off-screen slot shared by both list panels, recomputed in each OnEnable from the shown
	/// position and the current screen width.
	/// </summary>
	Vector3 hiddenPanelPosition;

	/// <summary>
	/// Captured in Awake from the quest panel's scene position, and used as the on-screen target
	/// for both panels.
	/// </summary>
	Vector3 shownPanelPosition;

	UIScrollBar questScrollBar;

	UIScrollBar stageScrollBar;

	bool skipAnimation;

	/// <summary>
	/// Starts as an empty delegate, so OnDisable can invoke it without a null check, even after
	/// every added handler has been removed again.
	/// </summary>
	System.Action onDisableHandlers = delegate
	{
	};

	/// <summary>
	/// Snapshot of the quest buttons left active by CreateQuestList, which UpdateBonusTimeLimit
	/// walks on each tick.
	/// </summary>
	GUI_TownB_QuestButton[] activeQuestButtons;

	/// <summary>
	/// Kept so that CreateQuestList can stop the previous refresh loop before starting a new one,
	/// leaving one loop per rebuild.
	/// </summary>
	IEnumerator bonusTimeLimitCoroutine;

	public event Action onDisableEvt
	{
		add
		{
            this.onDisableHandlers += value;
		}
		remove
		{
            this.onDisableHandlers -= value;
		}
	}

	GUI_TownB_Properties TownProperties
	{
		get
		{
			return SingletonMonoBehaviour<GUI_TownB_Properties>.Instance;
		}
	}

	/// <summary>
	/// Looked up once on the properties object and then cached.
	/// </summary>
	UIRoot Root
	{
		get
		{
			if (uiRoot == null)
			{
				uiRoot = TownProperties.GetComponent<UIRoot>();				
			}
			return uiRoot;
		}
	}

	/// <summary>
	/// Stored on the shared properties, so the chosen type is still there the next time this screen
	/// is enabled.
	/// </summary>
	public Share.QUEST_TYPE QuestType
	{
		get
		{
			return TownProperties.QuestType;
		}
		set
		{
			TownProperties.QuestType = value;
		}
	}

	int CurrentQuestIndex
	{
		get
		{
			return TownProperties.selectedQuestIndex;
		}
		set
		{
			TownProperties.selectedQuestIndex = value;
		}
	}

	/// <summary>
	/// Turning this on snaps the map straight to full zoom on the current point.
	/// </summary>
	public bool SkipAnimation
	{
		get
		{
			return skipAnimation;
		}
		set
		{
			skipAnimation = value;
			if (value)
			{
				ZoomMap(1f);
			}
		}
	}

	/// <summary>
	/// Runs before the first OnEnable moves the panel away, so shownPanelPosition holds the panel's
	/// authored position.
	/// </summary>
	void Awake()
	{
		shownPanelPosition = questListPanel.localPosition;
		questScrollBar = questScrollView.verticalScrollBar as UIScrollBar;
		stageScrollBar = stageScrollView.verticalScrollBar as UIScrollBar;
		questScrollView.onDragFinished = OnDragFinishedQuestScrollView;
		stageScrollView.onDragFinished = OnDragFinishedStageScrollView;
	}

	void OnEnable()
	{
		// When the stored type has no quests, fall back to the normal type and its first quest so
		// the lookups below have data.
		if (CurrentQuests == null || CurrentQuests.Length <= 0)
		{
			QuestType = Share.QUEST_TYPE.NORMAL;
			CurrentQuestIndex = 0;
		}
		questScrollView.ResetPosition();
		hiddenPanelPosition = shownPanelPosition;
		// -Screen.width / 2 is integer division before the scale is applied: at width 1281 with
		// adjustment 1 this gives -640 - 500 = -1140.
		hiddenPanelPosition.x = -Screen.width / 2 * Root.pixelSizeAdjustment - 500f;
		questListPanel.localPosition = hiddenPanelPosition;
		mapObject.SetActive(true);
		// The marker starts a quarter screen width right of centre and one screen height down,
		// then StartSelect moves it up to the quest point.
		playerMarker.localPosition = new Vector3((float)Screen.width * 0.25f, (float)(-(float)Screen.height), 0f);
		stageListPanel.gameObject.SetActive(true);
		stageListPanel.localPosition = hiddenPanelPosition;
		CurrentMap.SetActive(true);
		Share.WorldMapData worldMapData = ShareQuestDB.Instance.GetWorldMapData();
		Share.QuestData[] technicalQuests = worldMapData.technicalQuests;
		Share.QuestData[] specialQuests = worldMapData.specialQuests;
		technicalQuestButton.gameObject.SetActive(technicalQuests != null && technicalQuests.Length > 0);
		specialQuestButton.gameObject.SetActive(specialQuests != null && specialQuests.Length > 0);
		// The special button moves up into the technical slot at -84 when the technical button is
		// hidden; otherwise it sits below at -168.
		specialQuestButton.transform.localPosition = new Vector3(0f, (float)(technicalQuestButton.gameObject.activeSelf ? -168 : -84), 0f);
		// The type switcher appears only when at least one type besides normal has quests.
		questTypeChangeButton.gameObject.SetActive(technicalQuestButton.gameObject.activeSelf || specialQuestButton.gameObject.activeSelf);
		closeButton.gameObject.SetActive(true);
		CreateQuestList();
	}

	void OnDisable()
	{
        this.onDisableHandlers();
	}

	/// <summary>
	/// With animation, the panel slides in after 1 s, the zoom runs for 1.5 s and the marker moves
	/// for 2 s. SkipAnimation zeroes the delay and the zoom time, but the marker still takes 2 s.
	/// </summary>
	public void StartSelect()
	{
		float delay = SkipAnimation ? 0f : 1f;
		iTween.MoveTo(questListPanel.gameObject, iTween.Hash(new object[]
		{
			"position",
			shownPanelPosition,
			"islocal",
			true,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeOutCubic,
			"delay",
			delay
		}));
		float time = SkipAnimation ? 0f : 1.5f;
		// ValueTo calls ZoomMap by name on this object each frame, passing the value as it eases
		// from 0 to 1.
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			0f,
			"to",
			1f,
			"time",
			time,
			"easetype",
			iTween.EaseType.easeInOutCubic,
			"onupdate",
			"ZoomMap"
		}));
		playerMarker.gameObject.SetActive(true);
		iTween.MoveTo(playerMarker.gameObject, iTween.Hash(new object[]
		{
			"position",
			CurrentMapPoints[CurrentMapPointIndex].localPosition,
			"islocal",
			true,
			"time",
			2f
		}));
		ToggleQuestTypeChangeButtons();
	}

	/// <summary>
	/// Example for zoom 0.5 with the point at (200,100), width 1280 and adjustment 1. The scale is
	/// 0.35 + 0.67 * 0.5 = 0.685, the target is (-200 + 320, -100) = (120, -100), and the lerp
	/// gives (60, -50).
	/// </summary>
	void ZoomMap(float zoom)
	{
		float x = zoomOutScale.x;
		float num = x + (zoomInScale.x - x) * zoom;
		mapRoot.localScale = new Vector3(num, num, 1f);
		Vector3 vector = -CurrentMapPoints[CurrentMapPointIndex].localPosition;
		vector.x += (float)Screen.width * 0.25f * Root.pixelSizeAdjustment;
		mapRoot.localPosition = Vector3.Lerp(Vector3.zero, vector, zoom);
	}

	void ShowStageSelect()
	{
		base.StartCoroutine(ShowStageSelectCoroutine());
	}

	/// <summary>
	/// The quest panel leaves in 0.3 s and the stage panel enters after a 0.3 s delay, so input
	/// stays locked for the 0.6 s the two slides take together.
	/// </summary>
	IEnumerator ShowStageSelectCoroutine()
	{
		TownProperties.isButtonUse = false;
		iTween.MoveTo(questListPanel.gameObject, iTween.Hash(new object[]
		{
			"position",
			hiddenPanelPosition,
			"islocal",
			true,
			"time",
			0.3f,
			"easetype",
			iTween.EaseType.easeOutCubic
		}));
		iTween.MoveTo(stageListPanel.gameObject, iTween.Hash(new object[]
		{
			"position",
			shownPanelPosition,
			"islocal",
			true,
			"time",
			0.3f,
			"easetype",
			iTween.EaseType.easeOutCubic,
			"delay",
			0.3f
		}));
		yield return new WaitForSeconds(0.6f);
		TownProperties.isButtonUse = true;
		yield break;
	}

	/// <summary>
	/// Quests are placed in reverse, so with 5 quests button 0 shows quest 4. A map point shared by
	/// several quests takes its icon from the first of them handled here, which is the
	/// highest-indexed one.
	/// </summary>
	void CreateQuestList()
	{
		// Stops the previous time-left loop so that repeated rebuilds do not stack loops.
		if (bonusTimeLimitCoroutine != null)
		{
			base.StopCoroutine(bonusTimeLimitCoroutine);
			bonusTimeLimitCoroutine = null;
		}
		questIconSprite.spriteName = QuestIconSpriteName;
		questTypeLbl.text = QuestTypeLabel;
		questIconSprite.MakePixelPerfect();
		questListWindowSprite.spriteName = ListWindowSpriteName;
		questTypeLbl.text = QuestTypeLabel;
		// Map point indices used by the current quests; any point left out of it is hidden below.
		List<int> list = new List<int>();
		for (int i = 0; i < questButtons.Length; i++)
		{
			if (i >= CurrentQuests.Length)
			{
				questButtons[i].gameObject.SetActive(false);
			}
			else
			{
				questButtons[i].gameObject.SetActive(true);
				Share.QuestData questData = CurrentQuests[CurrentQuests.Length - 1 - i];
				questButtons[i].questData = questData;
				questButtons[i].questType = QuestType;
				int num = questData.MapNo;
				num = ShareUtils.ClampIndex(num, CurrentMapPoints.Length);
				if (!list.Contains(num))
				{
					UISprite component = CurrentMapPoints[num].GetComponent<UISprite>();
					component.spriteName = GUI_SpriteName.instance.GetWorldIconType(questData.worldType);
					if (num <= CurrentMapPoints.Length - 1)
					{
						CurrentMapPoints[num].gameObject.SetActive(true);
						// Route lines are toggled only for points 1 to questButtons.Length - 1,
						// using line index num - 1.
						if (num > 0 && num < questButtons.Length)
						{
							routeLines[num - 1].SetActive(true);
						}
					}
				}
				list.Add(num);
			}
		}
		// Hides every point of the current type that no displayed quest uses, together with its
		// route line.
		for (int j = 0; j < CurrentMapPoints.Length; j++)
		{
			if (!list.Contains(j))
			{
				CurrentMapPoints[j].gameObject.SetActive(false);
				if (j > 0 && j < questButtons.Length)
				{
					routeLines[j - 1].SetActive(false);
				}
			}
		}
		activeQuestButtons = (from button in questButtons
		where button.gameObject.activeSelf
		select button).ToArray<GUI_TownB_QuestButton>();
		// The view is enabled for the reset and then stays enabled only when shouldMoveVertically
		// is true. The scroll bar is shown or hidden to match.
		questScrollView.enabled = true;
		questScrollView.ResetPosition();
		questScrollBar.value = 0f;
		questScrollView.enabled = questScrollView.shouldMoveVertically;
		questScrollBar.gameObject.SetActive(questScrollView.enabled);
		// Updates the arrows for the reset scroll position.
		OnDragFinishedQuestScrollView();
		// Pulls the stored index back into range when the new list is shorter; with an empty list
		// it becomes -1.
		if (CurrentQuestIndex >= CurrentQuests.Length)
		{
			CurrentQuestIndex = CurrentQuests.Length - 1;
		}
		bonusTimeLimitCoroutine = UpdateBonusTimeLimit();
		base.StartCoroutine(bonusTimeLimitCoroutine);
	}

	/// <summary>
	/// Refreshes remaining time on the active quest buttons, and on the stage title once it holds a
	/// quest, every 0.3 s, reusing one WaitForSeconds. It runs until CreateQuestList stops it or
	/// the game object is deactivated.
	/// </summary>
	IEnumerator UpdateBonusTimeLimit()
	{
		WaitForSeconds earlyUpdate = new WaitForSeconds(0.3f);
		while (true)
		{
			if (activeQuestButtons == null)
			{
				yield return earlyUpdate;
			}
			else
			{
				GUI_TownB_QuestButton[] array = activeQuestButtons;
				for (int i = 0; i < array.Length; i++)
				{
					GUI_TownB_QuestButton questButton = array[i];
					questButton.UpdateTimeLeft();
				}
				if (questTitle.questData != null)
				{
					questTitle.UpdateTimeLeft();
				}
				yield return earlyUpdate;
			}
		}
	}

	/// <summary>
	/// Stage buttons are filled in reverse, like the quest buttons. questTitle receives the quest,
	/// which lets UpdateBonusTimeLimit also refresh its time left.
	/// </summary>
	void CreateStageList(int questIndex)
	{
		stageListWindowSprite.spriteName = ListWindowSpriteName;
		Share.StageData[] stages = CurrentQuests[questIndex].stages;
		questTitle.questData = CurrentQuests[questIndex];
		questTitle.questType = QuestType;
		for (int i = 0; i < stageButtons.Length; i++)
		{
			if (i >= stages.Length)
			{
				stageButtons[i].gameObject.SetActive(false);
			}
			else
			{
				stageButtons[i].gameObject.SetActive(true);
				stageButtons[i].stageData = stages[stages.Length - 1 - i];
			}
		}
		stageScrollView.enabled = true;
		stageScrollView.ResetPosition();
		stageScrollBar.value = 0f;
		stageScrollView.enabled = stageScrollView.shouldMoveVertically;
		stageScrollBar.gameObject.SetActive(stageScrollView.enabled);
		OnDragFinishedStageScrollView();
	}

	/// <summary>
	/// The panel refill and the map crossfade run at the same time, each lasting about 0.6 s.
	/// </summary>
	void ChangeQuestType()
	{
		base.StartCoroutine(ChangeQuestTypeCoroutine());
		base.StartCoroutine(ChangeMap());
	}

	IEnumerator ChangeQuestTypeCoroutine()
	{
		TownProperties.isButtonUse = false;
		iTween.MoveTo(questListPanel.gameObject, iTween.Hash(new object[]
		{
			"position",
			hiddenPanelPosition,
			"islocal",
			true,
			"time",
			0.3f,
			"easetype",
			iTween.EaseType.easeOutCubic,
			"oncompletetarget",
			base.gameObject
		}));
		// The second tween waits 0.3 s until the panel is off-screen, and its onstart then calls
		// CreateQuestList, so the list is rebuilt while hidden.
		iTween.MoveTo(questListPanel.gameObject, iTween.Hash(new object[]
		{
			"onstart",
			"CreateQuestList",
			"onstarttarget",
			base.gameObject,
			"position",
			shownPanelPosition,
			"islocal",
			true,
			"time",
			0.3f,
			"easetype",
			iTween.EaseType.easeOutCubic,
			"delay",
			0.3f
		}));
		yield return new WaitForSeconds(0.6f);
		TownProperties.isButtonUse = true;
		yield break;
	}

	/// <summary>
	/// The overlay fades in over 0.3 s, the maps are swapped while it is opaque, and it fades out
	/// over another 0.3 s before being deactivated.
	/// </summary>
	IEnumerator ChangeMap()
	{
		GameObject gameObject = mapOverlay;
		gameObject.SetActive(true);
		TweenAlpha.Begin(gameObject, 0.3f, 1f);
		yield return new WaitForSeconds(0.3f);
		ToggleQuestTypeChangeButtons();
		// PreviousMap is hidden only when the type actually changed.
		if (previousQuestType != QuestType)
		{
			PreviousMap.SetActive(false);
		}
		CurrentMap.SetActive(true);
		MoveMap(CurrentMapPoints[CurrentMapPointIndex].localPosition);
		TweenAlpha.Begin(gameObject, 0.3f, 0f);
		yield return new WaitForSeconds(0.3f);
		gameObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Moves the marker to the point and the map root to the negated point shifted right by a
	/// quarter screen width, which is the same framing ZoomMap gives at zoom 1.
	/// </summary>
	void MoveMap(Vector3 target)
	{
		iTween.MoveTo(playerMarker.gameObject, iTween.Hash(new object[]
		{
			"position",
			target,
			"islocal",
			true,
			"time",
			1.5f,
			"easetype",
			iTween.EaseType.easeOutSine
		}));
		target *= -1f;
		target.x += (float)Screen.width * 0.25f * Root.pixelSizeAdjustment;
		iTween.MoveTo(mapRoot.gameObject, iTween.Hash(new object[]
		{
			"position",
			target,
			"time",
			1.5f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeInOutCubic
		}));
	}

	void ToggleQuestTypeChangeButtons()
	{
		normalQuestMark.gameObject.SetActive(QuestType == Share.QUEST_TYPE.NORMAL);
		technicalQuestMark.gameObject.SetActive(QuestType == Share.QUEST_TYPE.TECHNICAL);
		specialQuestMark.gameObject.SetActive(QuestType == Share.QUEST_TYPE.SPECIAL);
	}

	/// <summary>
	/// Tints every child widget with the button's default or disabled color, depending on its
	/// current enabled state.
	/// </summary>
	void UpdateButtonChildrenColor(UIButton button)
	{
		UIWidget[] componentsInChildren = button.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget uiwidget in componentsInChildren)
		{
			uiwidget.color = (button.isEnabled ? button.defaultColor : button.disabledColor);
		}
	}

	/// <summary>
	/// Saves the old type for ChangeMap and then selects the last quest of the new type, because
	/// CurrentQuests already reads the new type.
	/// </summary>
	public void OnClickNormalQuestChangeButton()
	{
		previousQuestType = QuestType;
		QuestType = Share.QUEST_TYPE.NORMAL;
		CurrentQuestIndex = CurrentQuests.Length - 1;
		ChangeQuestType();
	}

	public void OnClickTechnicalQuestChangeButton()
	{
		previousQuestType = QuestType;
		QuestType = Share.QUEST_TYPE.TECHNICAL;
		CurrentQuestIndex = CurrentQuests.Length - 1;
		ChangeQuestType();
	}

	public void OnClickSpecialQuestChangeButton()
	{
		previousQuestType = QuestType;
		QuestType = Share.QUEST_TYPE.SPECIAL;
		CurrentQuestIndex = CurrentQuests.Length - 1;
		ChangeQuestType();
	}

	/// <summary>
	/// The time check runs against the quest index already stored, before the clicked button's
	/// questIndex is written.
	/// </summary>
	public void OnClickQuestButton()
	{
		CheckTimeOverQuest(delegate
		{
			// UIButton.current is read inside the callback, which CheckTimeOverQuest calls
			// directly in the same click when the quest is still open.
			UIButton button = UIButton.current;
			GUI_TownB_QuestButton component = button.GetComponent<GUI_TownB_QuestButton>();
			TownProperties.selectedQuestIndex = component.questIndex;
			MoveMap(CurrentMapPoints[CurrentMapPointIndex].localPosition);
			CreateStageList(CurrentQuestIndex);
			ShowStageSelect();
		});
	}

	public void OnClickBackQuestButton()
	{
		base.StartCoroutine(OnClickBackQuestButtonCoroutine());
	}

	IEnumerator OnClickBackQuestButtonCoroutine()
	{
		TownProperties.isButtonUse = false;
		iTween.MoveTo(stageListPanel.gameObject, iTween.Hash(new object[]
		{
			"position",
			hiddenPanelPosition,
			"islocal",
			true,
			"time",
			0.3f,
			"easetype",
			iTween.EaseType.easeOutCubic
		}));
		iTween.MoveTo(questListPanel.gameObject, iTween.Hash(new object[]
		{
			"position",
			shownPanelPosition,
			"islocal",
			true,
			"time",
			0.3f,
			"easetype",
			iTween.EaseType.easeOutCubic,
			"delay",
			0.3f
		}));
		yield return new WaitForSeconds(0.6f);
		TownProperties.isButtonUse = true;
		yield break;
	}

	/// <summary>
	/// When the stage needs more population than the player has, the recovery popup opens first,
	/// and its callback then opens helper selection.
	/// </summary>
	public void OnClickStageButton()
	{
		CheckTimeOverQuest(delegate
		{
			UIButton button = UIButton.current;
			GUI_TownB_StageButton component = button.GetComponent<GUI_TownB_StageButton>();
			int stageIndex = component.stageIndex;
			TownProperties.selectedStageIndex = stageIndex;
			Share.StageData stageData = CurrentQuests[CurrentQuestIndex].stages[stageIndex];
			Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			if (stageData.population <= playerData.population)
			{
				helperSelect.gameObject.SetActive(true);
			}
			else
			{
				GUI_TownB_AlertConfirmBuy confirmBuy = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBuy;
				confirmBuy.showRecoverPopulation(delegate
				{
					helperSelect.gameObject.SetActive(true);
				});
			}
		});
	}

	/// <summary>
	/// Stops tweens on this object, then resets the map to its zoomed-out scale at the origin, so
	/// the next StartSelect zooms in from that state.
	/// </summary>
	public void OnClickCloseBox()
	{
		iTween.Stop(base.gameObject, true);
		TownProperties.isButtonUse = true;
		TownProperties.townMapRoot = true;	// 開くときに隠した街を戻す
		base.gameObject.SetActive(false);
		mapRoot.localScale = zoomOutScale;
		mapRoot.localPosition = Vector3.zero;
		helperSelect.gameObject.SetActive(false);
		sortieConfirm.gameObject.SetActive(false);
		popupRoot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Up arrow shows when the bar is above 0 and the down arrow when it is below 1. At value 0,
	/// only the down arrow is shown.
	/// </summary>
	void OnDragFinishedQuestScrollView()
	{
		bool canScroll = questScrollView.shouldMoveVertically;
		bool flag = canScroll && questScrollBar.value > 0f;
		bool flag2 = canScroll && questScrollBar.value < 1f;
		questScrollUpArrow.gameObject.SetActive(flag);
		questScrollDownArrow.gameObject.SetActive(flag2);
	}

	void OnDragFinishedStageScrollView()
	{
		bool canScroll = stageScrollView.shouldMoveVertically;
		bool flag = canScroll && stageScrollBar.value > 0f;
		bool flag2 = canScroll && stageScrollBar.value < 1f;
		stageScrollUpArrow.gameObject.SetActive(flag);
		stageScrollDownArrow.gameObject.SetActive(flag2);
	}

	/// <summary>
	/// An expired quest shows an alert. Its confirm fetches the world map from the server while the
	/// communicating flag is set, then closes on error or reopens the screen through a fade on
	/// success.
	/// </summary>
	public void CheckTimeOverQuest(Action onAvailable)
	{
		if (CurrentQuests[CurrentQuestIndex].IsTimeOver())
		{
			GUI_TownB_Fade fade = GUI_TownB_MainContentController.instance.fade;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("このクエストは");
			stringBuilder.AppendLine("現在プレイすることができません。");
			GUI_TownB_AlertWindowEx.Instance.contents.alertBasic.show("開催期間外です", stringBuilder.ToString(), delegate
			{
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
				ShareQuestDB.Instance.GetWorldMapDataAsync(delegate(Share.WorldMapData worldMapData, Share.SERVER_CODE serverCode)
				{
					SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
					if (serverCode != Share.SERVER_CODE.OK)
					{
						GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
						alert.thisWindow.panelDepth = 1000;
						alert.showServerCommonError(0, serverCode, new Action(OnClickCloseBox));
					}
					else
					{
						fade.fadeout(0.2f, delegate
						{
							OnClickCloseBox();
							// Reactivation reruns OnEnable, which rebuilds the quest list from
							// ShareQuestDB before StartSelect animates again.
							base.gameObject.SetActive(true);
							StartSelect();
							fade.fadeIn(0.2f, null);
						});
					}
				});
			});
		}
		else
		{
			onAvailable();
		}
	}

	/// <summary>
	/// Read fresh from ShareQuestDB on each access; gives null for a type that has no case here.
	/// </summary>
	Share.QuestData[] CurrentQuests
	{
		get
		{
			Share.QuestData[] result = null;
			Share.WorldMapData worldMapData = ShareQuestDB.Instance.GetWorldMapData();
			switch (QuestType)
			{
			case Share.QUEST_TYPE.NORMAL:
				result = worldMapData.normalQuests;
				break;
			case Share.QUEST_TYPE.TECHNICAL:
				result = worldMapData.technicalQuests;
				break;
			case Share.QUEST_TYPE.SPECIAL:
				result = worldMapData.specialQuests;
				break;
			}
			return result;
		}
	}

	/// <summary>
	/// MapNo of the selected quest, passed through ShareUtils.ClampIndex with the current point
	/// count.
	/// </summary>
	int CurrentMapPointIndex
	{
		get
		{
			int pointIndex = CurrentQuests[CurrentQuestIndex].MapNo;
			return ShareUtils.ClampIndex(pointIndex, CurrentMapPoints.Length);
		}
	}

	Transform[] CurrentMapPoints
	{
		get
		{
			Transform[] result = null;
			switch (QuestType)
			{
			case Share.QUEST_TYPE.NORMAL:
				result = normalMapPoints;
				break;
			case Share.QUEST_TYPE.TECHNICAL:
				result = technicalMapPoints;
				break;
			case Share.QUEST_TYPE.SPECIAL:
				result = specialMapPoints;
				break;
			}
			return result;
		}
	}

	GameObject CurrentMap
	{
		get
		{
			GameObject gameObject = null;
			switch (QuestType)
			{
			case Share.QUEST_TYPE.NORMAL:
				gameObject = normalMap;
				break;
			case Share.QUEST_TYPE.TECHNICAL:
				gameObject = technicalMap;
				break;
			case Share.QUEST_TYPE.SPECIAL:
				gameObject = specialMap;
				break;
			}
			return gameObject;
		}
	}

	/// <summary>
	/// Resolves from previousQuestType, which only the type-change handlers set.
	/// </summary>
	GameObject PreviousMap
	{
		get
		{
			GameObject result = null;
			switch (previousQuestType)
			{
			case Share.QUEST_TYPE.NORMAL:
				result = normalMap;
				break;
			case Share.QUEST_TYPE.TECHNICAL:
				result = technicalMap;
				break;
			case Share.QUEST_TYPE.SPECIAL:
				result = specialMap;
				break;
			}
			return result;
		}
	}

	string QuestIconSpriteName
	{
		get
		{
			string result = string.Empty;
			result = GUI_SpriteName.instance.GetQuestIconType(QuestType);
			return result;
		}
	}

	/// <summary>
	/// Gives null for any type that has no label here.
	/// </summary>
	string QuestTypeLabel
	{
		get
		{
			Share.QUEST_TYPE quest_TYPE = QuestType;
			if (quest_TYPE == Share.QUEST_TYPE.NORMAL)
			{
				return "ノーマルクエスト";
			}
			if (quest_TYPE == Share.QUEST_TYPE.TECHNICAL)
			{
				return "テクニカルクエスト";
			}
			if (quest_TYPE != Share.QUEST_TYPE.SPECIAL)
			{
				return null;
			}
			return "スペシャルクエスト";
		}
	}

	/// <summary>
	/// Gives an empty string for any type that has no case here.
	/// </summary>
	string GetQuestChangeButtonSpriteName(Share.QUEST_TYPE questType)
	{
		string result = string.Empty;
		switch (questType)
		{
		case Share.QUEST_TYPE.NORMAL:
			result = "QuestButton_01";
			break;
		case Share.QUEST_TYPE.TECHNICAL:
			result = "QuestButton_07";
			break;
		case Share.QUEST_TYPE.SPECIAL:
			result = "QuestButton_06";
			break;
		}
		return result;
	}

	/// <summary>
	/// Uses the current type's integer value as a position in the declared value list. With three
	/// values numbered 0 to 2, the type after 2 wraps to 0.
	/// </summary>
	Share.QUEST_TYPE NextQuestType
	{
		get
		{
			Array values = Enum.GetValues(typeof(Share.QUEST_TYPE));
			int num = (int)QuestType;
			int num2 = (num + 1) % values.Length;
			return (Share.QUEST_TYPE)((int)values.GetValue(num2));
		}
	}

	/// <summary>
	/// Position 0 wraps to the last declared value; every other position steps back by one.
	/// </summary>
	Share.QUEST_TYPE PreviousQuestType
	{
		get
		{
			Array values = Enum.GetValues(typeof(Share.QUEST_TYPE));
			int num = (int)QuestType;
			int num2 = (num > 0) ? ((num - 1) % values.Length) : (values.Length - 1);
			return (Share.QUEST_TYPE)((int)values.GetValue(num2));
		}
	}

	/// <summary>
	/// Shared by the quest and stage list windows, and null for any type that has no case here.
	/// </summary>
	string ListWindowSpriteName
	{
		get
		{
			Share.QUEST_TYPE quest_TYPE = QuestType;
			if (quest_TYPE == Share.QUEST_TYPE.NORMAL)
			{
				return "SliceWindow_24";
			}
			if (quest_TYPE == Share.QUEST_TYPE.TECHNICAL)
			{
				return "SliceWindow_26";
			}
			if (quest_TYPE != Share.QUEST_TYPE.SPECIAL)
			{
				return null;
			}
			return "SliceWindow_25";
		}
	}
}
