using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using evrovel;
using evrovel.unity;
using Share;
using UnityEngine;

/// <summary>
/// アイテム一覧表示UIの管理クラス
/// </summary>
public partial class GUI_TownB_ItemList : GUI_TownB_Contents {
    /// <summary>
    /// アイテム一覧表示の種類
    /// </summary>
    public enum ListType {
        /// <summary>
        /// 完成アイテム閲覧用
        /// </summary>
        view = 0,
        /// <summary>
        /// 作製データ選択
        /// </summary>
        selectRecipe = 1,
        /// <summary>
        /// 結晶選択
        /// </summary>
        selectCrystal = 2,
        /// <summary>
        /// 装備
        /// </summary>
        selectEquipment = 3,
        /// <summary>
        /// 売却
        /// </summary>
        selectCashOut = 4,
    }

    /// <summary>
    /// 結晶設置用パネル
    /// </summary>
    [System.Serializable]
    class PlantPanel {
        /// <summary>
        /// パネルのUIコンポーネント
        /// </summary>
        public UIPanel panel;
        /// <summary>
        /// パネルの外側エリアを押したか判定するためのコライダー
        /// </summary>
        public BoxCollider emptyArea;
        /// <summary>
        /// パネルを非表示にするボタン
        /// </summary>
        public UIButton btClose;
        /// <summary>
        /// ガーディアン結晶錬成ボタン
        /// </summary>
        public UIButton btGuardian;
        /// <summary>
        /// 武具素材結晶錬成ボタン
        /// </summary>
        public UIButton btMaterial;


        /// <summary>
        /// ボタン押下時(結晶錬成)のコールバック
        /// </summary>
        public event System.Action<bool> onClickedEvt = (bool b) => { };


        /// <summary>
        /// 初期化
        /// </summary>
        public void init() {
            UIEventListener.Get(emptyArea.gameObject).onClick += (go) => {
                // 閉じるSE
                ShareAction.Instance.GameAction(ACTION.CLOSE);

                hide();
            };

            UIEventListener.Get(btClose.gameObject).onClick += (go) => {
                hide();
            };

            UIEventListener.Get(btGuardian.gameObject).onClick += (go) => {
                onClickedEvt(true);
            };

            UIEventListener.Get(btMaterial.gameObject).onClick += (go) => {
                onClickedEvt(false);
            };
        }

        /// <summary>
        /// 表示する
        /// </summary>
        public void show(bool isVisible = true) {
            panel.gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// 非表示にする
        /// </summary>
        public void hide() {
            show(false);
        }
    }

    /// <summary>
    /// 個数選択
    /// </summary>
    [System.Serializable]
    partial class SelectSellNum {
        /// <summary>
        /// コンテンツのルートオブジェクト
        /// </summary>
        [SerializeField]
        GameObject root;
        /// <summary>
        /// 個数スライダー
        /// </summary>
        [SerializeField]
        UISlider numSlider;
        /// <summary>
        /// 個数を減らすボタン
        /// </summary>
        [SerializeField]
        UIButton btDecreaseNum;
        /// <summary>
        /// 個数を増やすボタン
        /// </summary>
        [SerializeField]
        UIButton btIncreaseNum;
        /// <summary>
        /// キャンセル
        /// </summary>
        [SerializeField]
        UIButton btClose;
        /// <summary>
        /// キャンセル
        /// </summary>
        [SerializeField]
        UIButton btCancel;
        /// <summary>
        /// 確認画面を出すボタン
        /// </summary>
        [SerializeField]
        UIButton btOk;


        /// <summary>
        /// 現在の個数
        /// </summary>
        int currentNum;
        /// <summary>
        /// 所持個数
        /// </summary>
        int haveNum;
        /// <summary>
        /// アイテム詳細画面
        /// </summary>
        GUI_TownB_ItemInfoViewS itemInfo;


        /// <summary>
        /// 確認画面表示リクエスト
        /// </summary>
        public event Action onShowConfirm = () => { };


        /// <summary>
        /// 売却アイテム
        /// </summary>
        public object sellItem {
            get {
                return sellItem_;
            }

            private set {
                sellItem_ = value;
            }
        }
        object sellItem_;

        /// <summary>
        /// 売却アイテムのタイプ
        /// </summary>
        public ITEM_TYPE sellItemType {
            get {
                return sellItemType_;
            }

            private set {
                sellItemType_ = value;
            }
        }
        ITEM_TYPE sellItemType_;

        /// <summary>
        /// 選択した売却個数
        /// </summary>
        public int sellNum {
            get {
                return currentNum;
            }

            private set {
                // 最小値は1
                if(value < 1) {
                    value = 1;
                }

                // 最大値は売却アイテムの個数
                if(haveNum < value) {
                    value = haveNum;
                }

                currentNum = value;

                if(1 < haveNum) {
                    numSlider.value = (currentNum - 1f) / (haveNum - 1f);
                    numSlider.ForceUpdate();
                }

                updateLabel();
            }
        }

        /// <summary>
        /// 売却アイテムの所持個数
        /// </summary>
        public int haveSellNum {
            get {
                return haveNum;
            }

            set {
                haveNum = value;

                numSlider.numberOfSteps = haveNum;
            }
        }

        /// <summary>
        /// 1個あたりの売却金額
        /// </summary>
        public int unitSellGold {
            get {
                return sellGold_;
            }

            private set {
                sellGold_ = value;
            }
        }

        /// <summary>
        /// 選択した個数での売却金額
        /// </summary>
        public int sellGold {
            get {
                return unitSellGold * sellNum;
            }
        }

        /// <summary>
        /// 売却アイテム名
        /// </summary>
        public string sellItemName {
            get {
                return sellItemName_;
            }

            private set {
                sellItemName_ = value;
            }
        }
        string sellItemName_;

        /// <summary>
        /// 売却アイテムが確認対象か
        /// </summary>
        public bool isRareItem {
            get {
                return isRareItem_;
            }

            private set {
                isRareItem_ = value;
            }
        }
        bool isRareItem_;

        /// <summary>
        /// 元々表示されていた個数ラベルの色
        /// </summary>
        public Color defaultSellNumColor {
            get {
                return defaultSellNumColor_;
            }

            private set {
                defaultSellNumColor_ = value;
            }
        }

        /// <summary>
        /// 個数ラベルの色
        /// </summary>
        public Color sellNumColor {
            set {
                sellNumLabel.color = value;
            }
        }



        Color defaultSellNumColor_;




        /// <summary>
        /// ゴールドでの売却金額
        /// </summary>
        int sellGold_;



        /// <summary>
        /// 表示する
        /// </summary>
        /// <param name="isVisible">表示設定</param>
        public void show(bool isVisible = true) {
            root.SetActive(isVisible);
        }

        /// <summary>
        /// 非表示にする
        /// </summary>
        public void hide() {
            show(false);

            // 個数表示の色を戻す
            sellNumLabel.color = defaultSellNumColor;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void init() {
            // 個数表示の色をキャッシュしておく
            defaultSellNumColor = sellNumLabel.color;

            // パネル生成
            evrovel.unity.Utils.DestroyAllChildren(infoPanelRoot);
            itemInfo = NGUITools.AddChild(infoPanelRoot.gameObject, prefabInfoPanel.gameObject).
                        transform.
                        findComponentInChildren<GUI_TownB_ItemInfoViewS>(false);
            itemInfo.name = prefabInfoPanel.name;

            if(!Application.isPlaying) {
                return;
            }

            // -ボタンを押下
            UIEventListener.Get(btDecreaseNum.gameObject).onClick += doClickBtDecreaseNum;

            // +ボタンを押下
            UIEventListener.Get(btIncreaseNum.gameObject).onClick += doClickBtIncreaseNum;

            // キャンセルボタンを押下
            UIEventListener.Get(btClose.gameObject).onClick += (go) => {
                // 戻るボタンを押下したとき表示されているコンテンツを非表示にする
                hide();
            };

            // キャンセルボタンを押下
            UIEventListener.Get(btCancel.gameObject).onClick += (go) => {
                // 戻るボタンを押下したとき表示されているコンテンツを非表示にする
                hide();
            };

            //バーのドラッグ中
            numSlider.onChange.Add(new EventDelegate(() => {
                //割合取得
                var ratio = UIProgressBar.current.value;

                //値更新
                currentNum =
                    1 +
                    (int)Mathf.Round((haveSellNum - 1) * ratio);

                //テキストフィールドの更新
                updateLabel();
            }));

            // OKボタンを押下
            UIEventListener.Get(btOk.gameObject).onClick += (go) => {
                // 個数表示の色を変える
                sellNumColor = new Color32(0, 0, 0, 1);

                // 確認画面を表示する
                onShowConfirm();
            };
        }

        /// <summary>
        /// 売却アイテムを設定する
        /// </summary>
        /// <param name="item">売却アイテム</param>
        /// <param name="num">売却アイテムの個数</param>
        public void setSellItem(object item, int num) {
            // 現在の売却アイテムを更新
            sellItem = item;

            // 所持数を更新
            haveSellNum = num;

            // 武具を売却する場合
            if(item as WeaponParameterInformation != null) {
                sellItemType_ = ITEM_TYPE.WEAPON;

                setSellItem((WeaponParameterInformation)item, num);
            }

            // 結晶を売却する場合
            if(item as CrystalParameterInformation != null) {
                sellItemType_ = ITEM_TYPE.CRYSTAL;

                setSellItem((CrystalParameterInformation)item);
            }

            // 素材を売却する場合
            if(item as ItemMaterialParameterInformation != null) {
                sellItemType_ = ((ItemMaterialParameterInformation)item).itemType;

                setSellItem((ItemMaterialParameterInformation)item, num);
            }

            // カーソル位置をいじくる
            sellNum = 1;
            if(haveSellNum == 1 || item as CrystalParameterInformation != null) {
                // アイテムが1しかないか結晶は即座に確認を表示
                onShowConfirm();
            }else
            {
                // 数選択を表示
                show(true);
            }
        }



        /// <summary>
        /// 武具を売却アイテムとして設定する
        /// </summary>
        /// <param name="weapon">売却アイテム</param>
        /// <param name="num">売却アイテムの個数</param>
        void setSellItem(WeaponParameterInformation weapon, int num) {
            // 販売する金額
            unitSellGold = ShareShop.Instance.GetGoldSellItem(weapon);

            // 売却アイテムの表示
            itemInfo.setWeapon(weapon, weapon.level, num, true);

            // 情報を更新
            sellItemName = weapon.name;
            isRareItem = ((int)weapon.rarity) >= 2;
        }

        /// <summary>
        /// 結晶を売却アイテムとして設定する
        /// </summary>
        /// <param name="crystal">売却アイテム</param>
        void setSellItem(CrystalParameterInformation crystal) {
            // 販売する金額
            unitSellGold = ShareShop.Instance.GetGoldSellItem(crystal);

            //売却アイテムの表示
            itemInfo.setCrystal(crystal, true);

            // 結晶の場合は1つ固定
            haveSellNum = 1;

            // 情報を更新
            GuardianInformation guardianInfo = ShareDefenseDB.ins.GetGuardianInfoByNo(crystal.guardianNo);
            sellItemName = string.Format("{0}の結晶（Lv{1}）", guardianInfo.name, crystal.level);

            // 結晶は確認対象外
            isRareItem = false;
        }

        /// <summary>
        /// 素材を売却アイテムとして選択する
        /// </summary>
        /// <param name="material"></param>
        /// <param name="num"></param>
        void setSellItem(ItemMaterialParameterInformation material, int num) {
            // 販売する金額
            unitSellGold = ShareShop.Instance.GetGoldSellItem(material);

            // 売却アイテムの表示
            itemInfo.setItemMaterial(material, num, true);

            // 情報を更新
            sellItemName = material.name;

            isRareItem = 2 <= ((int)material.rarity);
        }

        /// <summary>
        /// 個数を表示するラベルをアップデートする
        /// </summary>
        void updateLabel() {
            // 個数表示ラベルをアップデート
            numLabel.text = string.Format(
                "{0} / {1}",
                    sellNum,
                    haveSellNum);

            // 値段表示をアップデート
            sellGoldLabel.text = string.Format(
                "{0:#,###0}",
                    unitSellGold * sellNum);

        }


        /// <summary>
        /// -ボタン押下
        /// </summary>
        /// <param name="go"></param>
        void doClickBtDecreaseNum(GameObject go) {
            --sellNum;
        }

        /// <summary>
        /// +ボタン押下
        /// </summary>
        /// <param name="go"></param>
        void doClickBtIncreaseNum(GameObject go) {
            ++sellNum;
        }
    }

    /// <summary>
    /// 確認画面
    /// </summary>
    [System.Serializable]
    partial class ConfirmSell {
        /// <summary>
        /// 確認画面のルート
        /// </summary>
        [SerializeField]
        GameObject root;
        /// <summary>
        /// 表示編集用
        /// </summary>
        [SerializeField]
        UIButton btBack;
        /// <summary>
        /// 確認画面を閉じる
        /// </summary>
        [SerializeField]
        UIButton btOk;
        /// <summary>
        /// 売却実行
        /// </summary>
        [SerializeField]
        UIButton btSell;

        /// <summary>
        /// アイテム詳細画面
        /// </summary>
        GUI_TownB_ItemInfoViewS itemInfo;


        /// <summary>
        /// 非表示にした際のリクエスト
        /// </summary>
        public event System.Action onHide = () => { };



        /// <summary>
        /// 売却実行ボタン
        /// </summary>
        public UIButton btnSell {
            get {
                return btSell;
            }
        }


        /// <summary>
        /// ウィンドウ
        /// </summary>
        public UISprite windowSprite {
            get {
                return windowSprite_;
            }
        }


        /// <summary>
        /// ウィンドウの元の色
        /// </summary>
        public Color windowSpriteColor {
            get {
                return windowSpriteColor_;
            }

            private set {
                windowSpriteColor_ = value;
            }
        }
        Color windowSpriteColor_;

        /// <summary>
        /// ウィンドウの色
        /// </summary>
        public Color windowColor {
            set {
                windowSprite.color = value;
            }
        }



        /// <summary>
        /// 表示
        /// </summary>
        public void show(
            object item,
            int price,
            int n,
            int num,
            string itemName,
            bool isRareItem,
            ITEM_TYPE sellItemType_) {

            root.gameObject.SetActive(true);


            // 表示文字列を更新
            StringBuilder text = new StringBuilder();

            text.AppendFormat(
                "{0:#,###0}ゴールドで\n",
                    price);

            text.AppendFormat(
                "{0} {1}個を売却します。\n",
                    itemName,
                    n);

            string typeTxt = String.Empty;

            switch(sellItemType_) {
                case ITEM_TYPE.WEAPON:
                    var weapon = (item as WeaponParameterInformation);
                    itemInfo.setWeapon(weapon, weapon.level, num, true);
                    typeTxt = "武具";
                    break;
                case ITEM_TYPE.CRYSTAL:
                    var crystal = (item as CrystalParameterInformation);
                    itemInfo.setCrystal(crystal, true);
                    typeTxt = "結晶";
                    break;
                case ITEM_TYPE.WEAPON_MATERIAL:
                    var material = (item as ItemMaterialParameterInformation);
                    itemInfo.setItemMaterial(material, num, true);
                    typeTxt = "武具素材";
                    break;
                case ITEM_TYPE.EVOLUTION_MATERIAL:
                    material = (item as ItemMaterialParameterInformation);
                    itemInfo.setItemMaterial(material, num, true);
                    typeTxt = "進化素材";
                    break;
            }



            if(isRareItem) {
                text.AppendFormat("★３以上のレア{0}ですが\n", typeTxt);
            }

            text.Append("本当によろしいですか？");

            msgLabel.text = text.ToString();

        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void hide() {
            root.gameObject.SetActive(false);

            // ウィンドウの色を元に戻しておく
            windowSprite.color = windowSpriteColor;

            // 非表示時のリクエスト呼び出し
            onHide();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void init() {
            // ウィンドウの色を保存
            windowSpriteColor = windowSprite.color;

            // アイテムパネルの初期化
            evrovel.unity.Utils.DestroyAllChildren(infoPanelRoot);
            itemInfo = NGUITools.AddChild(infoPanelRoot.gameObject, prefabInfoPanel.gameObject).
                        transform.
                        findComponentInChildren<GUI_TownB_ItemInfoViewS>(false);
            itemInfo.name = prefabInfoPanel.name;


            // 本番実行かどうか
            if(!Application.isPlaying) {
                return;
            }


            // キャンセルボタン押下
            UIEventListener.Get(btBack.gameObject).onClick += (go) => {
                hide();

            };

            // Yesボタン押下
            UIEventListener.Get(btOk.gameObject).onClick += (go) => {
                hide();
            };
        }

    }



    /// <summary>
    /// 定数: リスト表示するときのメッセージ
    /// </summary>
    public const string MESSAGE_DEFAULT_LIST = "アイテムを所持していません。";

    /// <summary>
    /// リストビューの実体
    /// </summary>
    [SerializeField]
    UIDragScrollView listScrollView;

    /// <summary>
    /// リストの実体
    /// </summary>
    [SerializeField]
    kgRingScrollView ringScrollView;


    /// <summary>
    /// 現在のリスト表示番号
    /// </summary>
    int listViewNumber = 0;




    /// <summary>
    /// ルートオブジェクト
    /// </summary>
    [SerializeField]
    Transform root;

    [SerializeField]
    PlantPanel plantPanel;
    [SerializeField]
    SelectSellNum sellNumPanel;
    [SerializeField]
    ConfirmSell sellConfirmPanel;


    /// <summary>
    /// 選択中のアイテム
    /// </summary>
    GUI_TownB_ItemSimpleView selectedItemView;

    /// <summary>
    /// 装備対象の部隊データ
    /// </summary>
    TroopsData troopData;

    /// <summary>
    /// 初回のサイズ調整か
    /// </summary>
    bool isFirstResize = true;


    /// <summary>
    /// リストごとの位置
    /// </summary>
    Dictionary<System.Int32, System.Single> listScrollRate = new Dictionary<Int32, float>();

    /// <summary>
    /// コンテンツの元のサイズ
    /// </summary>
    Vector2 impossible = new Vector2();

    /// <summary>
    /// リストの表示タイプ
    /// </summary>
    ListType listType_;

    /// <summary>
    /// 表示数
    /// </summary>
    public ListType type {
        get {
            return listType_;
        }

        set {
            listType_ = value;

            // 表示数に応じてタイトル名を更新する
            switch(listType_) {
                case ListType.view:
                default:
                    title = "アイテム一覧";
                    pageKey = "itemView";
                    break;

                case ListType.selectEquipment:
                    title = "装備する武具選択";
                    pageKey = "equipWeaponSelect";
                    break;

                case ListType.selectRecipe:
                    title = "生産する武具選択";
                    pageKey = "recipeSelect";
                    break;

                case ListType.selectCrystal:
                    title = "結晶研究";
                    pageKey = "researchSelect";
                    break;

                case ListType.selectCashOut:
                    title = "アイテム売却";
                    pageKey = "sellItem";
                    break;
            }
        }
    }


    /// <summary>
    /// 詳細表示データビュー
    /// </summary>
    public IGUI_TownB_ItemListView view {
        get {
            return view_;
        }

        private set {
            view_ = value;
        }
    }
    IGUI_TownB_ItemListView view_;


    /// <summary>
    /// アイテム一覧表示を開く
    /// </summary>
    public void showItemView() {
        // 開いているメニューを指定
        type = ListType.view;

        // 開く
        controller.Open(GUIEnum.MainContents.ItemList);
    }

    /// <summary>
    /// 自分の武具リスト表示状態にする
    /// </summary>
    public void showSelectEquipment(TroopsData troops) {
        troopData = troops;
        type = ListType.selectEquipment;

        // 開く
        controller.Open(GUIEnum.MainContents.ItemList);

        // 武器を所持していないときのメッセージ
        listInfoLabel.text = "武具を所持していません。";
    }

    /// <summary>
    /// データベースからアイテム作製表示状態にする
    /// </summary>
    public void showSelectRecipe() {
        // アイテムデータ保存ケースが超過した状態で生産画面を開こうとした
        if(ShareItemDB.Instance.IsStoreOverItemData()) {
            var message = GUI_TownB_AlertWindowEx.Instance.contents.alertItemDataOver;
            message.ModelType = controller.panel.depth - 1;
            message.showAlert(true, null);
            return;
        }

        // 開いているメニューを指定
        type = ListType.selectRecipe;

        // 開く
        controller.Open(GUIEnum.MainContents.ItemList);
    }

    /// <summary>
    /// 結晶種類一覧画面を出す
    /// </summary>
    public void showSelectCrystal() {
        var properties = GUI_TownB_MainContentController.instance.properties;

        // アイテムデータの保存ケースを超過している場合は
        // 結晶を作れないようにする
        if(ShareItemDB.Instance.IsStoreOverItemData()) {
            // このウィンドウの下にあるアイテム一覧ボタンを無効にする
            properties.invisibleSubMenuEmptyArea();

            var message = GUI_TownB_AlertWindowEx.Instance.contents.alertItemDataOver;
            message.ModelType = controller.panel.depth - 1;
            message.showAlert(
                true,
                properties.setDefaultSubMenuEmptyAreaColor);

            return;
        }

        // ガーディアンDBの保存ケースを超過している場合は
        // 結晶を作れないようにする
        if(ShareDefenseDB.ins.IsStoreOverGuardianData()) {
            // このウィンドウの下にあるアイテム一覧ボタンを無効する
            properties.invisibleSubMenuEmptyArea();

            var message = GUI_TownB_AlertWindowEx.Instance.contents.alertGuardianDataOver;
            message.ModelType = controller.panel.depth - 1;
            message.showAlert(
                true,
                properties.setDefaultSubMenuEmptyAreaColor);

            return;
        }

        // チュートリアル処理を挟む: ： PVPモードまで到達しているか
        PvpTutorialData pvpData = ShareTutorial.NowInstance.GetPvpTutorialData();
        plantPanel.btGuardian.GetComponent<GUI_BasicButtonAnimation>().isDisable = pvpData.isLastTrialAndComplete;

        // 開いているメニューを指定
        type = ListType.selectCrystal;

        // 開く
        controller.Open(GUIEnum.MainContents.ItemList);

        // 結晶を所持していないときのメッセージ
        listInfoLabel.text = "結晶を所持していません。";
    }

    /// <summary>
    /// アイテム売却表示にする
    /// </summary>
    public void showSelectCashOut() {
        // 開いているメニューを指定
        type = ListType.selectCashOut;

        // 開く
        controller.Open(GUIEnum.MainContents.ItemList);
    }


    /// <summary>
    /// メインスクリーンのレイアウト処理
    /// </summary>
    public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel scroll) {
        panel.leftAnchor.target = layout.centor;
        panel.rightAnchor.target = layout.centor;
        panel.topAnchor.target = layout.centor;
    }



    /// <summary>
    /// アイテムを選択する
    /// </summary>
    /// <param name="target">選択アイテム</param>
    public void selectItem(GUI_TownB_ItemSimpleView target) {
        // アイテムを指定
        selectedItemView = target;
        if(selectedItemView == null) {
            return;
        }

        // 決定SE
        ShareAction.Instance.GameAction(ACTION.SELECT);

        // 表示しているリストの種類で動作が異なる
        switch(type) {
            // レシピを選択する場合は生産画面へ
            case ListType.selectRecipe:
                showWeaponProductPage(selectedItemView);
                break;

            // 結晶を選択する場合
            case ListType.selectCrystal:
                //水晶が錬成できない（研究所のレベルが足りない）
                if(selectedItemView.errorCode == Share.SELECT_ERROR.LACK_PLANT_LV) {
                    var message = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                    message.ModelType = controller.panel.depth - 1;
                    message.show(
                        "研究所のレベルが足りません",
                        "現在の研究所のレベルでは\n" +
                        "まだこの結晶を錬成できません。\n" +
                        "研究所のレベルを上げてください。");
                    return;
                }

                // 結晶設置パネルを出す
                showSelectPlantTarget();
                break;

            // 装備する武具を選択する場合
            case ListType.selectEquipment:
                //装備できない
                if(selectedItemView.errorCode == Share.SELECT_ERROR.CANT_EQUIP) {
                    var message = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                    message.ModelType = controller.panel.depth - 1;
                    message.show(
                        "装備できません",
                        "この武具を装備する条件を\n満たしていません。");
                    return;
                }

                controller.getContents<GUI_TownB_EquipmentWeapon>().selectWeapon(selectedItemView.info as WeaponParameterInformation);
                break;

            // 売却アイテムを選択する場合
            case ListType.selectCashOut:
                sellNumPanel.setSellItem(selectedItemView.info, selectedItemView.haveNum);
                break;


            // 選択動作できないリストであれば何もしない
            default:
                break;

        }


    }

    /// <summary>
    /// 起動
    /// </summary>
    void Awake() {
        // パネルの大きさを先にキャッシュしておく
        impossible = new Vector2();
        if(contents != null) {
            impossible.x = panel.width;
            impossible.y = panel.height;
        }

        // 結晶設置パネルの初期化
        plantPanel.init();
        plantPanel.hide();
    }

    /// <summary>
    /// 生成時
    /// </summary>
    void Start() {
        // 個数選択パネルの初期化
        sellNumPanel.init();

        // 売却確認パネルの初期化
        sellConfirmPanel.init();

        ObserveEvt();
    }

    /// <summary>
    /// 表示時
    /// </summary>
    void OnEnable() {
        // サイドメニューを全表示にしておく
        side.StoreInfo.show(true);
        side.TabInfo.show(true);

        // 表示数に応じてサイドメニューの表示項目を変更する
        switch(type) {
            case GUI_TownB_ItemList.ListType.selectRecipe:
                side.PlayerDataInfo.showItems(GUI_TownB_SidePlayerDataInfo.DataType.gold);
                side.setY(side.PlayerDataInfo, 460);
                break;
            case GUI_TownB_ItemList.ListType.selectEquipment:
            case GUI_TownB_ItemList.ListType.selectCashOut:
                side.PlayerDataInfo.showItems(GUI_TownB_SidePlayerDataInfo.DataType.jewelAndGold);
                side.setY(side.PlayerDataInfo, 460);
                break;
        }

        // サイドメニューのタブが押されたイベントを聞いておく
        // トップまで戻るボタンと重複してるしそんなに重い処理じゃないのでやっとく
        side.TabInfo.onSelected += onSelectedTab;
    }

    /// <summary>
    /// 非表示時
    /// </summary>
    void OnDisable() {
        side.TabInfo.onSelected -= onSelectedTab;

        // 表示数に応じてサイドメニューの表示項目を戻す
        side.restoreY(side.PlayerDataInfo);
        side.hide();

        // リスト表示メッセージを元に戻す
        listInfoLabel.text = MESSAGE_DEFAULT_LIST;
    }



    /// <summary>
    /// タブ変更
    /// </summary>
    /// <param name="tab"></param>
    void onSelectedTab(int tab) {
        // リストを変更
        if(view != null) {
            // 前のリストの表示位置を保存
            listScrollRate[listViewNumber] = ringScrollView.rate;

            // リスト表示位置を更新
            listViewNumber = tab;
            ringScrollView.maxValue = view.tagData[listViewNumber].second;

            // 表示位置を更新
            float saveRate = 0.0f;
            listScrollRate.TryGetValue(listViewNumber, out saveRate);
            ringScrollView.updatePosition(saveRate);

            // リストを表示
            view.showList(listViewNumber, ringScrollView);

            // 文字列は空の時だけ表示
            listInfoLabel.gameObject.SetActive(ringScrollView.maxValue == 0);
        }
    }



    /// <summary>
    /// リセット処理
    /// </summary>
    protected override void reset() {
        // リスト番号リセット
        listViewNumber = 0;

        // 記憶データをリセット
        listScrollRate.Clear();


        // スクロールを0にしておく
        ringScrollView.updatePosition(0.0f);
    }

    /// <summary>
    /// 表示直前処理
    /// </summary>
    protected override void showing() {
        // 古いリストを削除する
        if(view != null) {
            view.unload();
            view = null;
        }

        // 色イベント初期化
        foreach(var item in ringScrollView.getWigets()) {
            var simpleView = item.GetComponent<GUI_TownB_ItemSimpleView>();
            if(simpleView == null) {
                continue;
            }

            simpleView.updateColor = true;
            simpleView.setInfoText(null);
        }


        // リストデータを生成
        switch(type) {
            // 完成アイテム一覧
            case ListType.view:
            default:
                // 武器一覧
                view = new GUI_TownB_ItemListView();

                // ２列
                ringScrollView.isTwoColumn = false;
                break;

            // データベース一覧
            case ListType.selectRecipe:
                view = new GUI_TownB_WeaponRecipeView();

                // ３列
                ringScrollView.isTwoColumn = true;
                break;

            // 結晶一覧
            case ListType.selectCrystal:
                view = new GUI_TownB_PlantCrystalView();

                // ３列
                ringScrollView.isTwoColumn = true;
                break;

            // 装備する武具選択
            case ListType.selectEquipment:
                view = new GUI_TownB_SelectEquipmentView(troopData);

                // ３列
                ringScrollView.isTwoColumn = true;
                break;

            // 売却
            case ListType.selectCashOut:
                // アイテム一覧
                view = new GUI_TownB_ItemListView();

                // ３列
                ringScrollView.isTwoColumn = true;
                break;
        }

        // 起動できない
        if(view == null) {
            return;
        }

        // コンテンツのサイズ変更
        StartCoroutine(resize());

        // 棚のサイズをデータによって決める
        ringScrollView.itemSize =
            new Vector2(
                view.collisionSize,
                view.cellHeight);
    }

    /// <summary>
    /// リストをセットアップする
    /// </summary>
    public override void onShow() {
        refresh();
    }


    /// <summary>
    /// 大きさ調整
    /// </summary>
    IEnumerator resize() {
        yield return null;

        if(isFirstResize) {
            // 元のコンテンツの大きさを覚えておく
            impossible = new Vector2((float)panel.width, (float)panel.height);
            isFirstResize = false;
        }


        // 読み込むためのスケールそろえ
        panel.transform.localScale = Vector3.one;

        // サイズを下に伸ばす
        panel.height = (int)(impossible.y + view.cellHeight);

        // サイズ変更
        var rate = (float)controller.layout.screen.height / (float)panel.height;
        panel.transform.localScale = new Vector3(1.0f, rate, 1.0f);
        ringScrollView.itemScale = new Vector3(rate, rate, 1.0f);
        ringScrollView.notifyUpdate();

        yield return null;


        var listPanel = ringScrollView.GetComponent<UIPanel>();

        listPanel.leftAnchor.target = null;
        listPanel.rightAnchor.target = null;
        listPanel.bottomAnchor.target = null;
        listPanel.topAnchor.target = null;
    }

    /// <summary>
    /// リストの内容をリフレッシュ
    /// </summary>
    void refresh() {
        // ロードしておく
        view.loadFromDB();


        // タブにテキストを割り当てる
        side.TabInfo.setTabText(
            view.tagData.Select((item) => item.first).ToArray(),
            view.tagData.Select((item) => item.second.ToString()).ToArray(),
            listViewNumber);


        // 表示数に応じてフッター部分に表示する文字列を変更する
        switch(type) {
            case ListType.selectRecipe:
                listInfoLabel.text = "生産できる武具がありません。";
                break;
        }


        // 所持数を表示
        var data = SharePlayerDB.instance.GetPlayerData();
        side.StoreInfo.set(
            "所持数",
            ShareItemDB.Instance.GetAllStoresFrameNum(),
            data.itemNum);

        // 一番前のリストを表示
        onSelectedTab(listViewNumber);
    }


    /// <summary>
    /// イベントを設定する
    /// </summary>
    void ObserveEvt() {
        // ビューの色を変えるイベント処理
        ringScrollView.updateWidgetsEvt += (wigetCnt, wigets) => {
            if(view != null) {
                view.updateUi(listViewNumber, wigetCnt, wigets.Select((item) => item.GetComponent<GUI_TownB_ItemSimpleView>()).ToArray());
            }
        };

        // ビューが押されたイベントを設定
        ringScrollView.onClickEvt += (index, wiget) => {
            selectedItemView = wiget.GetComponent<GUI_TownB_ItemSimpleView>();
            selectItem(selectedItemView);
        };

        // 結晶錬成リクエスト
        plantPanel.onClickedEvt += (isGuardian) => {
            // 結晶情報を取得
            var item = selectedItemView.info as CrystalParameterInformation;

            // 結晶設置パネルを閉じてからおこること
            controller.mainContentsInfo.fadeoutEvtAtOnce += () => {
                plantPanel.hide();
            };

            // 結晶を設置した場合の流れ
            if(isGuardian) {
                // ガーディアンを生産
                var guardian = controller.getContents<GUI_TownB_ProductGuardian>();
                guardian.show(item);
            }else {
                // 武具素材を生産
                var material = controller.getContents<GUI_TownB_ProductWeaponMaterial>();
                material.show(item);
            }

        };

        // 売却パネルの確認イベント
        sellNumPanel.onShowConfirm += () => {
            sellConfirmPanel.show(
                this.sellNumPanel.sellItem,
                this.sellNumPanel.sellGold,
                this.sellNumPanel.sellNum,
                this.selectedItemView.haveNum,
                this.sellNumPanel.sellItemName,
                this.sellNumPanel.isRareItem,
                this.sellNumPanel.sellItemType);
        };

        // 売却確認パネルの売却ボタン
        UIEventListener.Get(this.sellConfirmPanel.btnSell.gameObject).onClick += (go) => {
            var playerData = SharePlayerDB.instance.GetPlayerData();

            // 売却後の所持金が上限を超える場合は確認を出す
            if(999999999 < sellNumPanel.sellGold + playerData.gold) {
                ShareAction.Instance.GameAction(ACTION.TAP);

                sellConfirmPanel.windowColor = new Color32(0, 0, 0, 1);
                Action restoreColor = () => {
                    sellConfirmPanel.windowColor = sellConfirmPanel.windowSpriteColor;
                };

                var confirm = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBasic;
                confirm.window.onClose += restoreColor;
                confirm.ModelType = controller.panel.depth - 1;
                confirm.showGoldOverConfirmWhenSell(
                    () => {
                        sellProc();
                        restoreColor();
                    },
                    () => {
                        restoreColor();
                    });
            }else {
                sellProc();
            }
        };

        // 売却確認パネルのウィンドウを押して閉じる
        UIEventListener.Get(this.sellConfirmPanel.windowSprite.gameObject).onClick += (go) => {
            // 戻るSE
            ShareAction.Instance.GameAction(ACTION.CLOSE);

            sellConfirmPanel.hide();
        };

        // 確認画面が非表示になったとき
        sellConfirmPanel.onHide += () => {
            // 数選択パネルを元に戻す
            sellNumPanel.sellNumColor = sellNumPanel.defaultSellNumColor;
        };
    }



    /// <summary>
    /// 作製するアイテムを決めるページに値を渡す
    /// </summary>
    /// <param name="data">値</param>
    void showWeaponProductPage(GUI_TownB_ItemSimpleView data) {
        var localData = data;

        var recipe = localData.info as WeaponRecipeParameterInformation;

        // 1アイテム生産画面へ
        var productWeapon = controller.getContents<GUI_TownB_ProductWeapon>();
        productWeapon.show(recipe.weaponNo);

        // 生産画面が消えたらレシピ表示を戻す
        hideEvtOnce += () => {
            localData.setRecipe(recipe, false);
        };
    }


    /// <summary>
    /// 結晶錬成先を選択
    /// </summary>
    void showSelectPlantTarget() {
        plantPanel.show();
    }


    /// <summary>
    /// 売却リクエスト
    /// </summary>
    void sellProc() {
        SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;

        var shop = ShareShop.Instance;
        var item = sellNumPanel.sellItem;
        var num = sellNumPanel.sellNum;

        switch(sellNumPanel.sellItemType) {
            case ITEM_TYPE.WEAPON:
                shop.SellItemAsync(item as WeaponParameterInformation, num, onSold);
                break;
            case ITEM_TYPE.CRYSTAL:
                shop.SellItemAsync(item as CrystalParameterInformation, onSold);
                break;
            case ITEM_TYPE.WEAPON_MATERIAL:
            case ITEM_TYPE.EVOLUTION_MATERIAL:
                shop.SellItemAsync(item as ItemMaterialParameterInformation, num, onSold);
                break;
        }
    }

    /// <summary>
    /// リクエスト終了後
    /// </summary>
    /// <param name="castleCode"></param>
    /// <param name="svCode"></param>
    void onSold(SERVER_CASTLE_CODE castleCode, SERVER_CODE svCode) {
        SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;

        // 再度表示すると表示がバグるので確認画面は非表示にしておく
        sellConfirmPanel.hide();

        // 数選択画面は閉じておく
        sellNumPanel.hide();


        // 売却処理失敗時の表示
        if(castleCode != SERVER_CASTLE_CODE.OK || svCode != SERVER_CODE.OK) {
            ShareAction.Instance.GameAction(ACTION.TAP);

            // エラー表示
            var message = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
            message.showServerCommonError((int)castleCode, svCode);
            return;
        }


        // 売却成功した後の表示順を決める OK音を流す
        ShareAction.Instance.GameAction(Share.ACTION.OK);

        // 表示状態を更新
        refresh();
        ringScrollView.updatePosition(ringScrollView.rate);
    }
}
