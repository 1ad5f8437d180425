/*
 * Confirms a troop evolution before it is requested from the server. show checks whether the troop
 * can evolve and opens the screen through the controller; showing then fills the current and
 * evolved status views, one item view per required material, and the gold price. The evolve button
 * either sends the request or alerts why it cannot. On success the reveal animation plays with
 * input blocked, then the controller goes back.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Share;

public partial class GUI_TownB_ConfirmTroopsEvolutionMaterial : GUI_TownB_Contents
{
		[ SerializeField ] Setup							setup;
		[ SerializeField ] GUI_TownB_TroopsSimpleStatus		currentStatus;
		[ SerializeField ] GUI_TownB_TroopsSimpleStatus		evolvedStatus;
		[ SerializeField ] UIButton							evolutionButton;
		[ SerializeField ] UILabel							priceLabel;

		GUI_TownB_ItemInfoViewS[]							itemViews;
		Share.TroopsData									troops;

		TroopsInformation									evolutionInfo;
		Color												defaultPriceColor;
		EVOLUTION_TROOPS_STATE								evolutionState;

		[ System.Serializable ]
		partial class Setup
		{
				public GUI_TownB_UnitSimpleView				_unitPrefab;
				public int									itemViewMergin = 2;
				public Transform							_bgItemViews;
				public UISprite								_itemSimpleViewNoText;
		}

		public void show(Share.TroopsData data)
		{
				// evolutionState is cached here and is what the button handler later checks; for
				// NO_EVOLUTION the error is logged and the screen is not opened.
				troops	= data;
				evolutionState	= ShareCombine.Instance.CheckCanEvolutionTroops(data);
				if (evolutionState == EVOLUTION_TROOPS_STATE.NO_EVOLUTION) {
						Debug.LogError("進化限界なので、確認画面の表示ができません。");
						return;
				}
				controller.Open(GUIEnum.MainContents.ConfirmTroopsEvolutionMaterial);
		}

    void Awake()
    {
				// The label's original colour is kept so refreshUI can restore it after showing it
				// red.
				defaultPriceColor		= priceLabel.color;
				setupSimpleStateViews();
				observeEvt();
    }

		void OnEnable()
		{
				side.PlayerDataInfo.showItems(GUI_TownB_SidePlayerDataInfo.DataType.gold);
		}

		void OnDisable()
		{
				side.hide();
		}

    protected override void showing()
    {
				refreshUI();
    }

		void refreshUI()
		{
				evolutionInfo = ShareTroopsDB.inst.GetEvolutionTroopsInfo(troops.No);
				currentStatus.setTroopsData(troops);
				evolvedStatus.setEvolutionTroopsInfo(evolutionInfo, troops.SkillLevel);

				Share.ItemMaterialParameterInformation[] mats = evolutionInfo.GetEvolutionMaterials();
				setupItemSimpleViews(mats.Length);
				var itemDB = ShareItemDB.Instance;
				// Hold counts are fetched once per distinct material id and keyed by the store's
				// no, which the loop below indexes with mat.id.
				var itemDic = mats
						.Select(m => m.id)
						.Distinct()
						.Select(no => itemDB.GetEvolutionMaterialStoreByNo(no))
						.ToDictionary(s => s.no, s => s.holdCount);
				// A working copy decremented per slot, so a material needed in several slots
				// lights only as many as are held: needing 3 while holding 2 gives counts 2, 1, 0
				// and lights the first two.
				var stackItemDic = new Dictionary<int, int>(itemDic);
				for (int i=0; i<mats.Length; i++) {
						var v					= itemViews[i];
						Share.ItemMaterialParameterInformation mat = mats[i];
						v.setItemMaterial(mat, itemDic[mat.id], true);
						int count				= stackItemDic[mat.id];
						v.isLit					= 0 < count;
						count--;
						stackItemDic[mat.id]	= count;
				}

				int price				= evolutionInfo.DetailInfo.EvolutionGold;
				// The format groups thousands and keeps a zero: 12000 shows as 12,000 and 0 as 0.
				priceLabel.text	= price.ToString("#,###0");
				
				// 金欠の場合は赤くしておく
				var pData				= SharePlayerDB.instance.GetPlayerData();
				priceLabel.color	= (pData.gold < price) ? Color.red : defaultPriceColor;
		}

		void setupSimpleStateViews()
		{
				currentStatus.init(setup._unitPrefab);
				evolvedStatus.init(setup._unitPrefab);
		}

		void setupItemSimpleViews(int num)
		{
				// Existing views are reused when the count matches; otherwise all children are
				// destroyed and rebuilt.
				if (itemViews != null && itemViews.Length == num) {
						return;
				}

				evrovel.unity.Utils.DestroyAllChildren(setup._bgItemViews);
				itemViews = new GUI_TownB_ItemInfoViewS[num];
				for (int i=0; i<num; i++) {
						var bg		= NGUITools.AddChild(setup._bgItemViews.gameObject, setup._itemSimpleViewNoText.gameObject).GetComponent<UISprite>();
						bg.name				= setup._itemSimpleViewNoText.name + (i + 1);
						var view	= bg.GetComponentInChildren<GUI_TownB_ItemInfoViewS>();
						view.setDepth(10);
						var position			= bg.transform.localPosition;
						// Views fill columns of three: each row steps down by height plus margin,
						// and the column is raised by half a step times maxRow to centre it. With
						// more than three, the first three shift left and the rest right by half
						// of width plus margin. For num 5, the left column sits at plus one, zero
						// and minus one step, the right at plus one and zero.
						var row				= i % 3;
						position.y			-= bg.height * row + setup.itemViewMergin * row;
						var maxRow				= (num < 3) ? (num - 1) : 2;
						position.y			+= (bg.height + setup.itemViewMergin) / 2.0f * maxRow;
						if (3 < num) {
								if (i < 3) {
										position.x		-= (bg.width + setup.itemViewMergin) / 2.0f;
								} else {
										position.x		+= (bg.width + setup.itemViewMergin) / 2.0f;
								}
						}
						bg.transform.localPosition	= position;
						itemViews[i]	= view;
				}
		}

		void observeEvt()
		{
				var action	= ShareAction.Instance;
				// The TroopsStatus content is looked up once, during Awake.
				var main		= controller.getContents<GUI_TownB_TroopsStatus>();
				currentStatus.simpleView.onLongPressed	+= (view) => {
						action.GameAction(ACTION.LONG_PRESS);
						main.Show(view.data as Share.TroopsData, true);
				};
				evolvedStatus.simpleView.onLongPressed	+= (view) => {
						// A long press on the evolved view does nothing while isNewStatus is set.
						if (evolvedStatus.isNewStatus) {
								return;
						}
						action.GameAction(ACTION.LONG_PRESS);
						main.Show(view.data as Share.TroopsData, true);
				};
				UIEventListener.Get(evolutionButton.gameObject).onClick += (go) => {
						if (evolutionState == EVOLUTION_TROOPS_STATE.OK) {
								evolution();
						} else {
								ShareAction.Instance.GameAction(ACTION.TAP);

								var alert		= GUI_TownB_AlertWindowEx.Instance.contents;
								// Alerts are placed one depth below the controller's fade.
								int back		= controller.fade.depth - 1;
								var reason		= new StringBuilder();
								switch (evolutionState) {
								case EVOLUTION_TROOPS_STATE.LACK_MATERIAL:
										alert.alertBasic.thisWindow.panelDepth	= back;
										reason.AppendLine("進化合成に必要な");
										reason.AppendLine("素材が不足しているため");
										reason.Append("進化させることができません。");
										alert.alertBasic.show("素材が足りません", reason.ToString(), null);
										break;
								case EVOLUTION_TROOPS_STATE.LACK_LEVEL:
										alert.alertBasic.thisWindow.panelDepth	= back;
										reason.AppendLine("武将を進化させるためには");
										reason.Append("レベルを最大にする必要があります。");
										alert.alertBasic.show("レベルが足りません", reason.ToString(), null);
										break;
								case EVOLUTION_TROOPS_STATE.LACK_GOLD:
										alert.alertBasic.thisWindow.panelDepth	= back;
										alert.alertBasic.showLackGold("進化合成", "進化させることができません。");
										break;
								}
						}
				};
		}

		void evolution()
		{
				// The communicating flag is cleared in the callback whatever the result, before
				// the codes are checked; both codes must be OK to continue.
				GUI_ServerCommunicate.Instance.communicating	= true;
				ShareCombine.Instance.EvolutionAsync(troops, evolutionInfo, (result, barracksCode, serverCode) => {
						GUI_ServerCommunicate.Instance.communicating	= false;
						if (barracksCode != SERVER_BARRACKS_CODE.OK || serverCode != SERVER_CODE.OK) {
								ShareAction.Instance.GameAction(ACTION.TAP);
								var act					= GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
								act.thisWindow.panelDepth					= controller.fade.depth - 1;
								act.showServerCommonError((int)barracksCode, serverCode);
								return;
						}
						showEvolution(result);
				});
		}

		void showEvolution(TroopsData evolved)
		{
				// The evolve button, both navigation buttons and both long-press views stay
				// disabled until the reveal animation's end callback re-enables them and goes
				// back.
				setEnableBtEvent(false);
				ShareAction.Instance.GameAction(ACTION.START, "Troops");
				int no						= evolved.No;
				RARITY rare				= evolved.TroopsParam.Rarity;
				string name				= evolved.Name;
				SingletonMonoBehaviour<GachaOpen>.Instance.Play(no, rare, name, null, () => {
						setEnableBtEvent(true);
						controller.Back(true);
				});
		}

		void setEnableBtEvent(bool enable)
		{
				evolutionButton.collider.enabled		= enable;
        var navi				= controller.navigate;
        navi.leftBt.collider.enabled		= enable;
        navi.rightBt.collider.enabled		= enable;
				currentStatus.simpleView.collider.enabled	= enable;
				evolvedStatus.simpleView.collider.enabled	= enable;
		}

		#region implements

		public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel panel)
		{
				// Only top, left and right are anchored to the middle widget; the bottom anchor is
				// left untouched.
				var widget		= GetComponent<UIWidget>();
				widget.topAnchor.target		= layout.middleTransform;
				widget.leftAnchor.target	= layout.middleTransform;
				widget.rightAnchor.target	= layout.middleTransform;
		}

		#endregion // implements
}
