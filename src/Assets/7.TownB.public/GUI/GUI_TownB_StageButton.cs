/*
 * Fills a stage button's labels and icons from a StageData, and greys the button out when the
 * player's population is below the stage's requirement. The stageData setter passes each field
 * through small write-only properties. CheckPlay then tints every child widget collected in Start,
 * leaving the population label white and colouring its text instead.
 */
using UnityEngine;
using Share;

public partial class GUI_TownB_StageButton : MonoBehaviour {
    [SerializeField] private GUI_BasicButtonAnimation bgAnimation;
    
    public int stageIndex;
    public UIButton  uiButton;

    private bool isPlayable;

    [SerializeField] private UISprite questStatus;
    [SerializeField] private UILabel  stageName;
    [SerializeField] private UILabel  numOfBattle;
    [SerializeField] private UILabel  needPopulation;
    [SerializeField] private UISprite elementTypeSprite;
    [SerializeField] private UISprite populationCheck;
    [SerializeField] private UISprite timeCheck;
    [SerializeField] private UISprite bossIcon;

    private UIWidget[] allChildWidget;
    
    #region unity override
    /// <summary>
    /// Collected once. GetComponentsInChildren includes this object's own UIWidget, and widgets
    /// added later are not included.
    /// </summary>
    void Start () {
        ///配下にあるUIWidgetのみ取得
        allChildWidget = GetComponentsInChildren<UIWidget>();
    }
    #endregion
    
    #region property
    public int completeStatus {
        set {
            questStatus.spriteName = GUI_SpriteName.instance.GetQuestStatus (value);
        }
    }
    
    public string name {
        set {
            stageName.text = value;
        }
    }
    
    public int numberOfBattle {
        set {
            // Wraps the number in NGUI colour tags; [-] ends the colour.
            numOfBattle.text = "[3c2b07]" + value.ToString() + "[-]";
        }
    }
    
    long population_ = 0;
    public long population {
        set {
            this.population_ = value;
            // The format adds thousands separators: 1234567 shows as "1,234,567", and 0 shows as
            // "0".
            needPopulation.text = "[3c2b07]" + string.Format("{0:#,###0}", value) + "[-]";
        }
        get {
            return population_;
        }
    }
    
    public ELEMENT_TYPE elementType {
        set {
            elementTypeSprite.spriteName = GUI_SpriteName.instance.GetElementType(value);
        }
    }
    
    public bool conditionPopulationClear {
        set {
            populationCheck.gameObject.SetActive(value);
        }
    }
    
    public bool conditionTimeClear {
        set {
            timeCheck.gameObject.SetActive(value);
        }
    }
    
    public bool boss {
        set {
            bossIcon.gameObject.SetActive (value);
        }
    }

    public StageData stageData {
        set {
            completeStatus         = value.status;
            name                   = value.name;
            this.stageIndex        = value.stageIndex;
            numberOfBattle         = value.battle;
            population             = value.population;
            elementType            = value.elementType;
            conditionTimeClear     = value.isConditionTimeClear;
            conditionPopulationClear = value.isConditionPopulationClear;
            this.stageIndex        = value.stageIndex;
            boss                   = value.isBoss;
			// The population check runs only while the button component is enabled. Otherwise the
			// widget colours are left as they are.
			if (uiButton.enabled) {
				CheckPlay(value.population);
			}
        }
    }
	
	/// <summary>
	/// A stage counts as playable when the player's population is at least the stage's requirement,
	/// so equality passes. If it is not playable, every widget except the population label is
	/// tinted dark grey at 0.3. The label stays white, and its number turns red instead.
	/// </summary>
	void CheckPlay(long stagePop) {
		var castle = ShareFactoryDB.Instance.GetCastleData();
		bool enable = SharePlayerDB.instance.GetPlayerData().population >= stagePop;
		bgAnimation.enable = enable; 

		foreach (var wid in allChildWidget) {
			if ((wid.gameObject) != needPopulation.gameObject) {
				wid.color = enable ? Color.white : new Color (0.3f, 0.3f, 0.3f, 1.0f);
			}else {
				wid.color = Color.white;
				if (enable) {
					needPopulation.text = "[3c2b07]" + string.Format("{0:#,###0}", population) + "[-]";
				}else {
					needPopulation.text = "[FF0000]"
 + string.Format("{0:#,###0}", population) + "[-]";
				}
			}
		}
	}
    #endregion
}
