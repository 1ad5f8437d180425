/*
 * Displays one quest entry. Assigning questData copies its name, index, world type and status into
 * labels and sprites and sets up the bonus display, while assigning questType picks the background
 * slice. UpdateTimeLeft refreshes the bonus labels and, for special quests without an active
 * bonus, shows the free-pass limit instead. questData must be set before UpdateTimeLeft is called.
 */
using UnityEngine;
using Share;
using System;

/// <summary>
/// クエストボタン
/// </summary>
public partial class GUI_TownB_QuestButton : MonoBehaviour
{
    /// <summary>簡易Quest情報</summary>
    public int questIndex;
    /// <summary>ButtonコンポーネントへのReference</summary>
    public UIButton uiButton;
    [SerializeField] UILabel questNameLbl;
    [SerializeField] UISprite worldTypeSprite;
    [SerializeField] protected UISprite statusSprite;
    [SerializeField] UILabel staminaCostLbl;
    [SerializeField] UILabel remainTimeLbl;
    [SerializeField] UISprite questTypeSprite;

    /// <summary>使用するSpritePointer</summary>
    private GUI_SpriteName _spriteName;
    /// <summary>
    /// Fetched from GUI_SpriteName.instance on first use and then cached.
    /// </summary>
    private GUI_SpriteName spriteName { get { return _spriteName == null ? _spriteName = GUI_SpriteName.instance : _spriteName; } }

    /// <summary>クエストの名前のLable</summary>
    private string iconName
    {
        get { return questNameLbl.text; }
        set { questNameLbl.text = value; }
    }

    /// <summary>クエストの場所</summary>
    private WORLD_TYPE _worldType;
    private WORLD_TYPE worldType
    {
        get { return _worldType; }
        set
        {
            _worldType = value;
            worldTypeSprite.spriteName = spriteName.GetWorldIconType(value);
            // Resizes the widget to the new sprite's native pixel size.
            worldTypeSprite.MakePixelPerfect();
        }
    }

    /// <summary>クエストのステータス</summary>
    private int _status;
    private int status
    {
        get { return _status; }
        set
        {
            _status = value;
            statusSprite.spriteName = spriteName.GetQuestStatus(value);
        }
    }

    /// <summary>ボーナス情報ラベルのコンポーネント</summary>
    private string staminaCost
    {
        get { return staminaCostLbl.text; }
        set { staminaCostLbl.text = value; }
    }

    /// <summary>ボーナス情報ラベルのコンポーネント</summary>
    public string remainTimeText
    {
        get { return remainTimeLbl.text; }
        set { remainTimeLbl.text = value; }
    }

    /// <summary>クエスト情報</summary>
    private QuestData _questData;
    public QuestData questData
    {
        get { return _questData; }
        set
        {
            // value must not be null, because every field below is read from it.
            _questData = value;
            iconName = value.name;
            questIndex = value.questIndex;
            worldType = value.worldType;
            status = value.status;

            //ボーナス情報があるかどうか
            SetBonusData(value.QuestBonusData);
        }
    }

    private QUEST_TYPE _questType;
    public virtual QUEST_TYPE questType
    {
        get { return _questType; }
        set
        {
            _questType = value;

            // Types other than the three listed leave the sprite name empty.
            string sliceName = string.Empty;

            switch (value)
            {
                case QUEST_TYPE.NORMAL: sliceName = "SliceWindow_27"; break;
                case QUEST_TYPE.TECHNICAL: sliceName = "SliceWindow_28"; break;
                case QUEST_TYPE.SPECIAL: sliceName = "SliceWindow_29"; break;
            }

            questTypeSprite.spriteName = sliceName;
        }
    }

    #region Update
    public void UpdateTimeLeft()
    {
        if (questType != QUEST_TYPE.SPECIAL)
        {
            SetBonusData(questData.QuestBonusData);
        }
        else
        {
            if (!SetBonusData(questData.QuestBonusData))
            {
                SetSpecialTimeLimit();
            }
        }
    }
    #endregion

    #region BonusData
    /// <summary>ボーナス情報をセットアップ</summary>
    private bool SetBonusData(QuestBonusData bonusData)
    {
        // A span of zero or less counts as no bonus, the same as a null bonus.
        if (bonusData == null || !(bonusData.span > TimeSpan.Zero))
        {
            // Special quests keep the remaining-time label's state, because UpdateTimeLeft may
            // reuse that label for the free-pass limit.
            if (questType != QUEST_TYPE.SPECIAL)
            {
                remainTimeLbl.gameObject.SetActive(false);
            }
            staminaCostLbl.gameObject.SetActive(false);

            return false;
        }

        remainTimeLbl.gameObject.SetActive(true);
        staminaCostLbl.gameObject.SetActive(true);

        staminaCost = bonusData.content;
        remainTimeText = bonusData.descExpiration;

        // A true result stops UpdateTimeLeft from overwriting the label with the free-pass limit.
        return true;
    }
    #endregion

    #region SpecialQuest
    /// <summary>スペシャルクエストの時間制限情報をセットアップ</summary>
    private bool SetSpecialTimeLimit()
    {
        if(_questData.hasFreePass)
        {
            remainTimeLbl.gameObject.SetActive(true);
            remainTimeText = _questData.FreePassLimitText;
        }

        // Without a free pass, the label is left as it was.
        return (_questData.FreePassSpan > TimeSpan.Zero);
    }
    #endregion
}
