/*
 * Runs the peddler NPC in the town as a button. ChildInit adds a CityNpcBonus component and
 * forwards its appeal, bonus-received and time-up events to CityNpcManager, which stops or starts
 * the peddler's disappearance. A click or balloon tap opens the bonus window only while the bonus
 * state is None. bonusNpcStat keeps the button's AppearNo and the component's state in step.
 * TimeUp and UpdateTimeCount use the component that ChildInit adds, so ChildInit must run first.
 */
using System;
using System.Linq;
using UnityEngine;

public class CityPeddler : CityCharButton
{
    private const string BUNDLE_NAME = "CityPeddler";
    private const string PREFAB_PATH = "E_TM_Peddler";
    private CityNpcBonus m_npcBonus;
	private bool m_isPreview = false;

    public CityNpcBonus.NpcStat bonusNpcStat
    {
        get
        {
            var ret = CityNpcBonus.NpcStat.None;
            if (m_npcBonus != null)
            {
                ret = this.m_npcBonus._BonusNpcStat;
            }
            return ret;
        }

        // AppearNo follows the enum value even before the bonus component exists; going back to
        // None reloads the current peddler bonus from CityNpcManager.
        set
        {
            AppearNo = (int)value;
            if (m_npcBonus != null)
            {
                m_npcBonus._BonusNpcStat = value;
                if (value == CityNpcBonus.NpcStat.None)
                {
                    var data = CityNpcManager.Instance.GetCurrentBonus(Share.BONUS_NPC_TYPE.PEDDLER);
                    m_npcBonus.SetBonus(data);
                }
            }
        }
    }

    public override Vector3 ButtonPos
    {
        get
        {
            if (_CachedTransform == null)
                _CachedTransform = this.gameObject.transform;

            Vector3 pos = _CachedTransform.position;
            // The button anchor sits 1.8 units above the object's position; the transform is
            // cached on first use.
            pos.y += 1.8f;

            return pos;
        }
    }

    public bool isNpcPreview { get => this.m_isPreview; set => this.m_isPreview = value; }

    public static CityPeddler CreateInstance(GameObject parent)
    {
        var gameObj = CreateObject(BUNDLE_NAME, parent);
        // Unity's bool conversion also fails for a destroyed object; null is returned when no
        // object was made.
        if (gameObj)
        {
            var ret = gameObj.AddComponent<CityPeddler>();

            return ret;
        }

        return null;
    }

    public override string[] GetPrefabPaths()
    {
        var enumValues = ShareUtils.GetEnumValues<CityNpcBonus.NpcStat>();
        // One effect prefab per non-negative NpcStat value, numbered value + 1, so value 0 gives
        // Maps/Effects/E_TM_Peddler01.
        return enumValues
            .Where(x => x >= 0)
            .Select(x => "Maps/Effects/" + PREFAB_PATH + string.Format("{0:D2}", (int)x + 1))
            .ToArray();
    }

    public override void ChildInit()
    {
        // Base initialization runs before the bonus component is added and wired.
        base.ChildInit();

        this.m_npcBonus = this.gameObject.AddComponent<CityNpcBonus>();
        this.m_npcBonus.Init();
        this.m_npcBonus.BonusAppealEvt += () =>
	    {
            CityNpcManager.Instance.StopPeddlerDisAppear();
            ShowWindow();
        };
        this.m_npcBonus.GetBonusEvt += () =>
	    {
            CityNpcManager.Instance.StartPeddlerDisAppear(false);
        };
        this.m_npcBonus.TimeUpEvt += () =>
	    {
            CityNpcManager.Instance.StartPeddlerDisAppear(true);
        };

        // Balloon taps take the same path as button clicks.
        this.m_npcBonus.onChlickBallon = this.ButtonChildClick;
    }

    public override void ButtonChildClick()
    {
        // Clicks are ignored in preview while in NPC_TEST mode.
        if (isPreview && this.CharMode == CityMain.DEVELOP_TOWN_MODE.NPC_TEST)
        {
            return;
        }
        this.ShowWindow();
    }

    private void ShowWindow()
    {
        var type = this.bonusNpcStat;
        switch (type)
        {
            case CityNpcBonus.NpcStat.None:
                this.m_npcBonus.ShowWindow();
                break;
            default:
                break;
        }
    }

    public void TimeUp() { this.m_npcBonus.TimeUp(); }

    public void UpdateTimeCount(TimeSpan remainingTime) { this.m_npcBonus.UpdateTimeCount(remainingTime); }
}
