/// <summary>
/// クエストボタンのタイトル
/// </summary>
public partial class GUI_TownB_QuestTitle : GUI_TownB_QuestButton
{
    /// <summary>クエスト種別のアイコン</summary>
    [UnityEngine.SerializeField] private UISprite spriteName;
    /// <summary>クエスト種別の名前</summary>
    [UnityEngine.SerializeField] private UILabel titleName;

    #region Method
    /// <summary>
    /// The inherited status sprite is hidden for the whole lifetime of this title.
    /// </summary>
    private void Awake()
    {
        statusSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the setter is overridden; reading questType still uses the base getter.
    /// </summary>
    public override Share.QUEST_TYPE questType
    {
        set
        {
            // The base setter runs first, so the background slice is set before the icon and the
            // title text.
            base.questType = value;

            spriteName.spriteName = GUI_SpriteName.instance.GetQuestIconType(value);

            switch (value)
            {
                case Share.QUEST_TYPE.NORMAL: titleName.text = "ノーマルクエスト"; break;
                case Share.QUEST_TYPE.TECHNICAL: titleName.text = "テクニカルクエスト"; break;
                case Share.QUEST_TYPE.SPECIAL: titleName.text = "スペシャルクエスト"; break;
                // Other types keep the previous title text.
                default: break;
            }
        }
    }
    #endregion
}
