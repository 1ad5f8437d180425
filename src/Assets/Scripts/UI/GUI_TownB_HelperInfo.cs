/*
 * One entry in a helper selection list. A long press opens the troop status for the helper's
 * troops, and the select button reports this entry's index back.
 */
using UnityEngine;

public partial class GUI_TownB_HelperInfo : GUI_TownB_FriendInfoViewBase
{
	#region public properties

	public int index;
	public GUI_TownB_HelperSelect select;
	public Share.UNIT_TYPE unitKind;

	[SerializeField] UILabel _rank;
	[SerializeField] UILabel _rank_txt;
	[SerializeField] UISprite _helper_flg;

	#endregion

	void Awake()
	{
		// The long-press handler is added in Awake, and each call to Awake adds one more handler
		// to the base's CharacterView.
		CharacterView.onLongPressed += (GUI_TownB_SimpleView s) =>
		{
			
			ShareAction.Instance.GameAction(Share.ACTION.LONG_PRESS, null);
			GUI_TownB_MainContentController.instance.getContents<GUI_TownB_TroopsStatus>().Show(HelperData.HelperTrpData, false);
			
		};

	}


	#region property binding

	/// <summary>
	/// A positive value shows the number with red text. Zero or a negative value shows no number
	/// and white text with the collected wording.
	/// </summary>
	public int points {
		set {
			var isRed = value > 0;
			_rank.text = value > 0 ? value.ToString() : string.Empty;
			_rank_txt.text = isRed ? "\nポイント" : "ポイント\n獲得済み";
			_rank_txt.color = isRed ? Color.red : Color.white;
		}
	}

	public bool visibleHelperFlg {
		set {
			_helper_flg.gameObject.SetActive(value);
		}
	}
	
	#endregion

	#region event handler

	public void OnClickSelectButton()
	{
		select.OnSelectHelper(index);
	}
	#endregion

}
