using UnityEngine;

public partial class GUI_TownB_ConfirmTroopsCombine : GUI_TownB_Contents
{
		[ SerializeField ] UIButton							selectMaterialButton;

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
		}

}
