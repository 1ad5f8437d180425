using UnityEngine;

public partial class GUI_TownB_ConfirmTroopsCombine : GUI_TownB_Contents
{
		[ SerializeField ] UIButton							selectMaterialButton;
		[ SerializeField ] UIButton							combineButton;

		Share.TroopsData									troops;

		public event System.Action							combineCompleteEvt;

		// 強化する武将を決めて確認画面を開く
		public void show(Share.TroopsData data)
		{
				troops	= data;
				controller.Open(GUIEnum.MainContents.ConfirmTroopsCombine);
		}

		void Awake()
		{
				UIEventListener.Get(selectMaterialButton.gameObject).onClick += (go) => {
						controller.getContents<GUI_TownB_TroopsList>().showSelectCombine(troops, null);
				};
				// 選んだ素材で強化し、合成の演出を見せる (失敗はサーバー通信がダイアログで伝える)
				UIEventListener.Get(combineButton.gameObject).onClick += (go) => {
						GUI_ServerCommunicate.Instance.communicating = true;
						SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Troops_PowerUp(troops, ShareCombine.Instance.combinedTroopsLst,
								(materials, grade, skillLevelUp, levelUp, limitLevelUp, barracksCode, serverCode) => {
										GUI_ServerCommunicate.Instance.communicating = false;
										if (barracksCode != Share.SERVER_BARRACKS_CODE.OK) {
												return;
										}
										ShareCombine.Instance.combinedTroopsLst.Clear();
										controller.createAnimation.PlayTroopsCombine(materials, troops, grade, limitLevelUp, levelUp, skillLevelUp, () => {
												if (combineCompleteEvt != null) {
														combineCompleteEvt();
												}
										});
								}));
				};
		}

}
