/*
 * Shows one weapon recipe and produces the weapon from it. show marks a new recipe as seen, stores
 * the recipe number and opens the screen through the controller. Storing the number also loads the
 * recipe info that every refresh reads. When the screen is shown, refreshUI draws the resulting
 * weapon, one slot per listed material, and the gold cost. The produce button first runs a local
 * check. Only an OK result sends the async production request, then refreshes the UI and plays the
 * creation animation with the recorded materials. When the animation finishes, produceCompleteEvt
 * is raised, and if storage is over its limit the screen closes and an alert is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Share;
using UnityEngine;

public partial class GUI_TownB_ProductWeapon : GUI_TownB_Contents
{
    [Serializable]
    public partial class Prefab
    {
        public GUI_TownB_ItemSimpleView itemSimpleView;

        public UISprite itemSimpleViewNoText;
    }

    [Serializable]
    public class ParentTransform
    {
        public Transform receip;

        public Transform materials;
    }

    public Prefab prefab;

    public ParentTransform parent;

    [SerializeField]
    private UIButton produceButton;

    [SerializeField]
    private UILabel referenceCostText;

    private GUI_TownB_ItemSimpleView weaponSimpleView;

    private GUI_TownB_ItemInfoViewS[] itemsSimpleView;

    private List<ItemMaterialParameterInformation> listItemmat;

    [SerializeField]
    private int verticalSpace = 2;

    public int _productWeaponNo;

    private WeaponRecipeParameterInformation _weaponReceipInfo;

    private Color appColor;

    /// <summary>
    /// The empty default lets the event be raised with no null check.
    /// </summary>
    public event Action produceCompleteEvt = delegate { };

    public int productWeaponNo
    {
        get
        {
            return _productWeaponNo;
        }
        // Reloads the recipe info, so the number must be set through this property before
        // refreshUI runs.
        private set
        {
            _productWeaponNo = value;
            _weaponReceipInfo = ShareItemDB.Instance.GetWeaponRecipeInfoByNo(_productWeaponNo);
        }
    }

    public void show(int _no)
    {
        if (ShareFlagDB.instance.IsNewRecipe(_no))
        {
            ShareFlagDB.instance.SetShowDetailRecipe(_no);
        }

        productWeaponNo = _no;

        controller.Open(GUIEnum.MainContents.ProductWeapon);
    }

    private void Awake()
    {
        // Keeps the label's starting colour so refreshGoldText can switch back to it after showing
        // red.
        appColor = referenceCostText.color;

        setupSimpleViews();
    }

    private void Start()
    {
        observeEvt();
    }

    private void OnEnable()
    {
        // Shows gold in the side panel at y 0 while this screen is enabled. OnDisable restores the
        // panel's position and hides it.
        side.PlayerDataInfo.showItems(GUI_TownB_SidePlayerDataInfo.DataType.gold);
        side.setY(side.PlayerDataInfo, 0.0f);
    }

    private void OnDisable()
    {
        side.restoreY(side.PlayerDataInfo);
        side.hide();
    }

    protected override void showing()
    {
        refreshUI();
    }

    private void refreshUI()
    {
        // 武器
        var weaponPair = ShareItemDB.Instance.GetWeaponStorePairByNo(_weaponReceipInfo.crystalNoInRecipe, SUCCESS_GRADE.NORMAL);
        // The displayed weapon is looked up by the recipe's crystalNoInRecipe at NORMAL grade.
        weaponSimpleView.setWeapon(weaponPair.first, weaponPair.second.successGrade, weaponPair.second.holdCount, false);

        refreshRequireMaterialsUI();
        refreshGoldText();
    }

    private void refreshRequireMaterialsUI()
    {
        var itemDB = ShareItemDB.Instance;
        int[] mats = _weaponReceipInfo.usedMaterialNos;

        // Material numbers with no info are dropped, so this array can be shorter than mats.
        ItemMaterialParameterInformation[] peraMatAry = mats
            .Select(mat => itemDB.GetWeaponMaterialInfoByNo(mat))
            .Where(data => data != null)
            .ToArray();

        // 素材
        setupItemSimpleViews(peraMatAry.Length);

        // 素材数カウント計算
        var matusageCountAry = new Dictionary<int, int>();
        listItemmat = new List<ItemMaterialParameterInformation>();


        for (int i = 0; i < peraMatAry.Length; i++)
        {
            var itemMat = peraMatAry[i];
            var item = itemsSimpleView[i];

            // 現在の所持数
            var stockPair = itemDB.GetWeaponMaterialStorePairByNo(itemMat.id);

            // A material with no store entry counts as 0 held.
            int stockCount = stockPair == null ? 0 : stockPair.second.holdCount;

            item.setItemMaterial(itemMat, stockCount, false);

            // 同じIDの素材は必要所持数をインクリメント
            int needPossessionCount;
            // The required count builds up per material id. For recipe [5, 5, 7] with one of
            // material 5 held, the first slot needs 1 and is lit, and the second needs 2 and is
            // not.
            if (!matusageCountAry.TryGetValue(mats[i], out needPossessionCount))
            {
                needPossessionCount = matusageCountAry[mats[i]] = 1;
            }
            else
            {
                needPossessionCount++;
                matusageCountAry[mats[i]] = needPossessionCount;
            }


            item.isLit = stockCount >= needPossessionCount;

            // Records the materials in recipe order for the creation animation.
            listItemmat.Add(itemMat);
        }
    }

    private void refreshGoldText()
    {
        //適した色を探します
        var playerData = SharePlayerDB.instance.GetPlayerData();
        var gold = playerData == null ? 0 : playerData.gold;
        // Red when gold is below the cost, for example 900 gold against a cost of 1000.
        var color = gold >= _weaponReceipInfo.getPoint ? appColor : Color.red;

        var costText = referenceCostText;
        // The format groups thousands, so 12345 shows as 12,345 and 0 shows as 0.
        costText.text = _weaponReceipInfo.getPoint.ToString("#,###0");
        costText.color = color;
    }

    private void observeEvt()
    {
        var alert = GUI_TownB_AlertWindowEx.Instance.contents;
        // Alerts are drawn one depth below this screen's panel. The depth is read once, when the
        // handler is attached in Start.
        int window = controller.panel.depth - 1;
        UIEventListener.Get(produceButton.gameObject).onClick += (_) =>
        {
            int checkDetail;
            Share.SERVER_BARRACKS_CODE result = ShareProduction.Instance.CheckWeaponProduction(productWeaponNo, out checkDetail);

            // Result codes other than these three get no reaction.
            switch (result)
            {
                // 素材不足
                case SERVER_BARRACKS_CODE.GEN_WEAPON_LACK_MATERIAL:
                    ShareAction.Instance.GameAction(ACTION.TAP);
                    alert.alertBasic.thisWindow.panelDepth = window;
                    alert.alertBasic.show("素材が足りません", "この武具の生産に必要な\n素材が不足しているため\n生産することができません。", (Action)null);
                    break;
                //　ゴールド不足
                case SERVER_BARRACKS_CODE.GEN_WEAPON_LACK_GOLD:
                    ShareAction.Instance.GameAction(ACTION.TAP);
                    alert.alertBasic.thisWindow.panelDepth = window;
                    alert.alertBasic.showLackGold("この武具の生産", "生産することができません。");
                    break;
                case SERVER_BARRACKS_CODE.OK:
                    produce();
                    break;
            }
        };
    }

    private void produce()
    {
        // Marks the client as communicating for the duration of the request. The callback clears
        // the flag before anything else.
        GUI_ServerCommunicate.Instance.communicating = true;
        ShareProduction.Instance.ProduceWeaponAsync(productWeaponNo, (weapon, grade, localResult, serverResult) =>
        {
            GUI_ServerCommunicate.Instance.communicating = false;

            // サーバーエラー
            if (localResult != 0 || serverResult != 0)
            {
                ShareAction.Instance.GameAction(ACTION.TAP);
                var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                alert.showServerCommonError((int)localResult, serverResult);
                return;
            }

            // Refreshes before the animation so the shown stock and gold already reflect what was
            // used.
            refreshUI();

            showProduce(weapon, grade);
        });
    }

    private void showProduce(Share.WeaponParameterInformation weapon, Share.SUCCESS_GRADE grade)
    {
        ShareAction.Instance.GameAction(ACTION.START, "Weapon");
        controller.createAnimation.PlayWeaponCreate(listItemmat.ToArray(), weapon, grade,
            () =>
            {
                produceCompleteEvt();
                // Runs after the animation ends. If stored items are over the limit, the screen
                // closes and the item-over alert appears.
                if (ShareItemDB.Instance.IsStoreOverItemData())
                {
                    controller.Close(false);
                    var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertItemDataOver;
                    alert.showAlert(true);
                }
            });
    }

    public override void setupLayout(GUI_TownB_ContentsLayout contentsLayout, UIPanel panel)
    {
        // Anchors the top, left and right of the first child UIWidget to the layout's middle
        // transform.
        var contents = evrovel.unity.ComponentExtensions.findComponentInChildren<UIWidget>(transform, false);

        contents.topAnchor.target = contentsLayout.middleTransform;
        contents.leftAnchor.target = contentsLayout.middleTransform;
        contents.rightAnchor.target = contentsLayout.middleTransform;
    }

    private void setupSimpleViews()
    {
        weaponSimpleView = NGUITools.AddChild(parent.receip.gameObject, prefab.itemSimpleView.gameObject)
            .GetComponent<GUI_TownB_ItemSimpleView>();
    }

    public void setupItemSimpleViews(int matCount)
    {
        // Existing slots are kept when the count is unchanged. Otherwise every child under the
        // materials parent is destroyed and a new set is built.
        if (itemsSimpleView != null && itemsSimpleView.Length == matCount)
        {
            return;
        }

        evrovel.unity.Utils.DestroyAllChildren(parent.materials);
        itemsSimpleView = new GUI_TownB_ItemInfoViewS[matCount];

        for (int i = 0; i < matCount; i++)
        {
            var sprite = NGUITools.AddChild(parent.materials.gameObject, prefab.itemSimpleViewNoText.gameObject)
                .GetComponent<UISprite>();

            sprite.name = prefab.itemSimpleViewNoText.name + (i + 1).ToString();
            var cs = sprite.GetComponentInChildren<GUI_TownB_ItemInfoViewS>();
            cs.setDepth(10);
            var spPos = sprite.transform.localPosition;
            // Slots stack in rows of up to three, each row one height plus verticalSpace lower
            // than the last. Then the column is shifted up by half its span to centre it. With
            // height 100, space 2 and two materials, slot 0 ends at +51 and slot 1 at -51.
            var rowIndex = i % 3;
            spPos.y -= sprite.height * rowIndex + verticalSpace * rowIndex;

            int elementNum = matCount < 3 ? matCount - 1 : 2;
            spPos.y += (sprite.height + verticalSpace) / 2f * elementNum;

            // More than three materials split into two columns. The first three slots shift left
            // and the rest shift right, each by half of width plus verticalSpace.
            if (3 < matCount)
            {
                if (i < 3)
                {
                    spPos.x -= (sprite.width + verticalSpace) / 2f;
                }
                else
                {
                    spPos.x += (sprite.width + verticalSpace) / 2f;
                }
            }

            sprite.transform.localPosition = spPos;

            itemsSimpleView[i] = cs;
        }
    }
}
