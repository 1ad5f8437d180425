/*
 * Lets the player confirm strengthening one troop. show stores the troop and opens the screen, and
 * the material button passes that troop to the troop list's combine selection. The combine button
 * sends the troop and ShareCombine's material list to the server. A failure code opens an alert.
 * Success clears the shared list, plays the combine animation and raises combineCompleteEvt when
 * the animation ends.
 */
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
				// Both button handlers read this field, so show must run before either button is
				// used.
				troops	= data;
				controller.Open(GUIEnum.MainContents.ConfirmTroopsCombine);
		}

		void Awake()
		{
				UIEventListener.Get(selectMaterialButton.gameObject).onClick += (go) => {
						controller.getContents<GUI_TownB_TroopsList>().showSelectCombine(troops, null);
				};
				// 選んだ素材で強化し、合成の演出を見せる (ゴールド・素材の不足は画面が、ほかの失敗は通信エラーで伝える)
				UIEventListener.Get(combineButton.gameObject).onClick += (go) => {
						GUI_ServerCommunicate.Instance.communicating = true;
						SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Troops_PowerUp(troops, ShareCombine.Instance.combinedTroopsLst,
								(materials, grade, skillLevelUp, levelUp, limitLevelUp, barracksCode, serverCode) => {
										GUI_ServerCommunicate.Instance.communicating = false;
										if (barracksCode != Share.SERVER_BARRACKS_CODE.OK) {
												var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
												alert.thisWindow.panelDepth = controller.fade.depth - 1;
												if (barracksCode == Share.SERVER_BARRACKS_CODE.POWERUP_LACK_GOLD) {
														alert.showLackGold("強化合成", "強化することができません。");
												} else if (barracksCode == Share.SERVER_BARRACKS_CODE.POWERUP_NOT_TARGET) {
														alert.show("素材が足りません", "強化合成に必要な\n素材が不足しているため\n強化することができません。", null);
												} else {
														alert.showServerCommonError((int)barracksCode, serverCode);
												}
												return;
										}
										// Cleared only on success, so after a failure the chosen
										// materials stay selected.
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
