/*
 * Shows the facility level-up window, titled according to the facility type.
 */
using UnityEngine;


/// <summary>
/// 施設レベルアップ.
/// </summary>
public class GUI_TownB_FactoryLevelUpWindow : GUI_TownB_BaseWindow 
{
	#region MonoBehaviour Member.
	[SerializeField]
	UILabel labelTitle;
		
	#endregion

	#region Public Static Member.
	#endregion

	#region Public Method.

	public void Show( Share.FACTORY_TYPE factoryType ) {

		string name = string.Empty;
		// Types other than barracks, plant and defense keep the empty name, so the title label is
		// blank.
		switch ( factoryType ) {
			case Share.FACTORY_TYPE.BARRACKS:
				name = "兵舎レベルアップ";
				break;

			case Share.FACTORY_TYPE.PLANT:
				name = "解体場レベルアップ";
				break;

			case Share.FACTORY_TYPE.DEFENSE:
				name = "防衛施設レベルアップ";
				break;
		}

		labelTitle.text		= name;
		gameObject.SetActive( true );

	}

	public void OnClickLevelUpButton() {
	}

	#endregion

	#region Private Member.
	#endregion
}
