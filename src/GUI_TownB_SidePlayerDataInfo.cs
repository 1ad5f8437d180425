using System;
using UnityEngine;
using Share;

public partial class GUI_TownB_SidePlayerDataInfo : GUI_TownB_SideContents
{
    /// <summary>
    /// アイテム用オブジェクト親
    /// </summary>
    [SerializeField]
    private UIGrid _infoHolder;
    /// <summary> 項目アイテム </summary>
    [SerializeField]
    private Sprite _sprite;
    /// <summary> 項目情報 </summary>
    [SerializeField]
    private Val _val;
    /// <summary> Widget キャッシュ </summary>
    private UIWidget _widget;

    /// <summary> Widget </summary>
    private UIWidget widget
    {
        get
        {
            // Looked up once and cached; Unity's null check also catches a destroyed component.
            if (this._widget == null)
            {
                this._widget = this.GetComponent<UIWidget>();
            }
            return this._widget;
        }
    }

    /// <summary>
    /// 出現位置情報更新
    /// </summary>
    /// <param name="_"> 出現位置情報 </param>
    public override void setupLayout(GUI_TownB_ContentsLayout _)
    {
        this.widget.leftAnchor.target = _.middleTransform;
        this.widget.rightAnchor.target = _.middleTransform;
    }
    void OnEnable()
    {
        this.updatePlayerData();
        // Added on enable and removed in OnDisable, so updates arrive only while the panel is
        // enabled.
        SharePlayerDB.instance.PlayerUpdateEvt += updatePlayerData;
        Color vsTutorialCompletedColor;
        var pvpTutorialData = ShareTutorial.NowInstance.GetPvpTutorialData();
        // Medal icons, including inactive children, are greyed until the PvP tutorial is finished.
        if (pvpTutorialData.IsFinished)
        {
            vsTutorialCompletedColor = Color.white;
        }
        else
        {
            vsTutorialCompletedColor = Color.gray;
        }
        foreach (var vsMedal in this._sprite._vsMedal.GetComponentsInChildren<UIWidget>(true))
        {
            vsMedal.color = vsTutorialCompletedColor;
        }
    }
    void OnDisable()
    {
        SharePlayerDB.instance.PlayerUpdateEvt -= updatePlayerData;
    }
    /// <summary>
    /// データ更新処理
    /// </summary>
    public void updatePlayerData()
    {
        var p_data = SharePlayerDB.instance.GetPlayerData();
        var UIDataFormat = "#,###0";
        this._val._jewelLabel.text = p_data.jewel.ToString(UIDataFormat);
        this._val._goldLabel.text = p_data.gold.ToString(UIDataFormat);
        this._val._populationLabel.text = p_data.population.ToString(UIDataFormat);
        // Needs at least three vsMedals; with vs_medal 2, medals 0 and 1 use VersusMedal_01 and
        // medal 2 uses VersusMedal_02.
        for (var i = 0; i < 3; ++i)
        {
            var go = this._val.vsMedals[i];
            var val = p_data.vs_medal;            // 対人戦勝利数
            go.spriteName = i < val ? "VersusMedal_01" : "VersusMedal_02";
        }
        this._val._frindPlabel.text = p_data.friend_value.ToString(UIDataFormat);


        // 人口アップゲージ
        var castle = ShareFactoryDB.Instance.GetCastleData();
        var populationMaxVal = castle.maxPopulation;
        var percentVal = 0.0;
        // A max of zero or less leaves the gauge at 0 instead of dividing by zero; population 150
        // of 200 gives 0.75.
        if (populationMaxVal > 0)
        {
            percentVal = (double)p_data.population / (double)populationMaxVal;
        }
        this._val._populationProgressBar.value = (float)percentVal;
    }
    /// <summary>
    /// 項目表示制御
    /// </summary>
    /// <param name="value"> どの項目を表示するか </param>
    public void showItems(DataType value = DataType.all)
    {
        // Row visibility must be set before alignItem counts the active children.
        this.show(true);
        this._sprite._jewel.gameObject.SetActive(checkBit(value, DataType.jewel));
        this._sprite._gold.gameObject.SetActive(checkBit(value, DataType.gold));
        this._sprite._population.gameObject.SetActive(checkBit(value, DataType.population));
        this._sprite._vsMedal.gameObject.SetActive(checkBit(value, DataType.vsMedal));
        // The default all excludes gold and friendP, so those rows stay hidden unless requested.
        this._sprite._friendP.gameObject.SetActive(checkBit(value, DataType.frientP));
        this.alignItem(value);
    }
    /// <summary>
    /// アイテム配置
    /// </summary>
    /// <param name="value"> どの項目を表示するか </param>
    private void alignItem(DataType value = DataType.all)
    {
        this._infoHolder.Reposition();
        var itemSize = 54;
        var map_offset = new Vector3(0, -35, 0);
        this._infoHolder.transform.localPosition = map_offset;

        var activeNum = 0;
        for (int i = 0; i < this._infoHolder.transform.childCount; i++)
        {
            var child = this._infoHolder.transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                activeNum++;
            }
        }
        // 54 per visible row plus 14, e.g. three rows give 176.
        this.widget.height = itemSize * activeNum + 14;
    }
    /// <summary>
    /// ビットチェック
    /// </summary>
    /// <param name="bitMask"> ビット列 </param>
    /// <param name="flag"> 判定 </param>
    /// <returns> 指定フラグが立っていればtrue </returns>
    private bool checkBit(DataType bitMask, DataType flag)
    {
        // True if any bit of flag is set, so a combined flag passes when only part of it matches.
        return !((bitMask & flag) == 0);
    }

    /// <summary>
    /// Values combine with |, e.g. jewel | gold equals jewelAndGold, which is 3.
    /// </summary>
    [System.Flags]
    public enum DataType
    {
        /// <summary> 宝石のみ </summary>
        jewel = 1 << 0,
        /// <summary> 金のみ </summary>
        gold = 1 << 1,
        /// <summary> 人口のみ </summary>
        population = 1 << 2,
        /// <summary> 対戦メダルのみ </summary>
        vsMedal = 1 << 3,
        /// <summary> 友情ポイントのみ </summary>
        frientP = 1 << 4,
        /// <summary> 宝石と金のみ </summary>
        jewelAndGold = jewel | gold,
        /// <summary> 宝石と友情ポイントのみ </summary>
        jewelAndFriendP = jewel | frientP,
        /// <summary> 既定の項目表示 </summary>
        all = jewel | population | vsMedal,
    }
    /// <summary>
    /// アイテム格納用
    /// </summary>
    [Serializable]
    private partial class Sprite
    {
        /// <summary> 宝石 </summary>
        public UIWidget _jewel;
        /// <summary> 金 </summary>
        public UIWidget _gold;
        /// <summary> 人口 </summary>
        public UIWidget _population;
        /// <summary> 対戦メダル </summary>
        public UIWidget _vsMedal;
        /// <summary> 友情ポイント </summary>
        public UIWidget _friendP;
    }
    /// <summary>
    /// 情報格納
    /// </summary>
    [Serializable]
    private partial class Val
    {
        /// <summary> 人口アップゲージ </summary>
        public UIProgressBar _populationProgressBar;
        /// <summary> 宝石数 </summary>
        public UILabel _jewelLabel;
        /// <summary> 金額 </summary>
        public UILabel _goldLabel;
        /// <summary> 人口 </summary>
        public UILabel _populationLabel;
        /// <summary> 対戦メダル </summary>
        public UISprite[] vsMedals;
        /// <summary> 友情ポイント </summary>
        public UILabel _frindPlabel;
    }
}
