/*
 * Sub menu whose PvP and field dungeon buttons work only after the PvP tutorial is finished. Each
 * enable reads the tutorial state again, toggles those two buttons, and tints every widget under
 * the button layout white or gray.
 */
using UnityEngine;

public partial class GUI_TownB_BattleSubMenu : GUI_TownB_SubMenu
{
	/// <summary> モンスターボタンアニメーション </summary>
	[SerializeField]
	private GUI_BasicButtonAnimation	monsterBtnAni		= null;

	/// <summary>PVPボタンアニメーション</summary>
	[SerializeField]
	private GUI_BasicButtonAnimation	pvpBtnAni			= null;

	/// <summary>フィールドダンジョンボタンアニメーション</summary>
	[SerializeField]
	private GUI_BasicButtonAnimation	fieldDungeonBtnAni	= null;

	/// <summary>ボタンレイアウトのトランスフォーム</summary>
	[SerializeField]
	private GameObject					ButtonLayout	= null;

	private UIWidget[]					mAllWidget		= null;
	
	/// <summary>ボタンレイアウト配下のUIWidgetコンポーネント配列</summary>
	private UIWidget[] allWidget
	{
		get {
			if(this.mAllWidget == null){
				// Collected on first use only, so widgets added to the layout later are not
				// tinted.
				this.mAllWidget = this.ButtonLayout.GetComponentsInChildren<UIWidget>();
			}

			return this.mAllWidget;
		}
	}

	protected override void OnEnable ()
	{
		// The base sub menu setup runs before the tutorial-based state is applied.
		base.OnEnable();

		var isPvpTutorialCompleted = ShareTutorial.NowInstance.GetPvpTutorialData().IsFinished;


		// PVP導線を表示するか否か
		this.pvpBtnAni.enable		= isPvpTutorialCompleted;
		this.fieldDungeonBtnAni.enable		= isPvpTutorialCompleted;
		foreach( UIWidget sprite in this.allWidget ){
			// The tint covers every widget under the layout, not just the two locked buttons.
			sprite.color = isPvpTutorialCompleted ? Color.white : Color.gray;
		}
	}


}
