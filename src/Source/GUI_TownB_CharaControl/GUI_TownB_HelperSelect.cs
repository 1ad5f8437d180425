/*
 * Shows a scrollable list of helper troops to pick from, sorted by a key chosen in a sort menu.
 * Awake builds ten fixed rows and the sort menu once. Each OnEnable opens the panel and calls
 * Sort, which reorders selectHelperTroopsDatas and fills the rows. OnSelectHelper takes a row
 * position, reads the same sorted array, stores the choice in the shared properties and opens the
 * sortie confirmation, while the cancel handler returns to the previous panel and menu.
 * selectHelperTroopsDatas must be set before the object is enabled, because Sort reads it right
 * away.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;
using Share;

public class GUI_TownB_HelperSelect : MonoBehaviour {

	#region variable

	[SerializeField]	private	GUI_TownB_Properties	gUI_TownB_Properties;

	[SerializeField]	private	UnityEngine.Transform	windowTransform;
	[SerializeField]	private	GameObject					selectPanel;
	[SerializeField]	private	GameObject					previousMenu;

	[SerializeField]	private	GameObject			helperInfoParent;
	[SerializeField]	private	GameObject			helperInfoPrefab;
	[SerializeField]	private	GUI_TownB_SortieConfirm		sortieConfirm;
	[SerializeField]	private	GameObject			previousPanel;
	[SerializeField]	private	UIScrollView				scrollView;
	[SerializeField]	private	GameObject					sortInfoPrefab;

	[SerializeField]	private	 UIButton 				menuButton;

	private	GUI_TownB_HelperInfo[]	helperInfos;
	private	GUI_TownB_SortInfo		sortInfo;
	private	int			sortIndex = 0;

	private	SORT_HELPER_TYPE[]		sortTypes;

	/// <summary>
	/// Only this many rows exist; Sort gives no row to data past the tenth entry.
	/// </summary>
	private	int				helperInfoCount = 10;

	/// <summary>
	/// Replaced in sorted order by every Sort, so positions passed to OnSelectHelper follow the
	/// order on screen.
	/// </summary>
	private	HelperTroopsData[]		helperTroopsDatas;

	public	HelperTroopsData[]		selectHelperTroopsDatas {
		get { return helperTroopsDatas; }
		set {
			helperTroopsDatas = value;
		}
	}

	#endregion

	#region function MonoBehavior

	void Awake() {
		sortTypes = ShareUtils.GetEnumValues<SORT_HELPER_TYPE>();
		helperInfos = new GUI_TownB_HelperInfo[helperInfoCount];
		for ( int i = 0; i < helperInfoCount; ++i ) {
			GameObject temp = NGUITools.AddChild( helperInfoParent, helperInfoPrefab );
			helperInfos[i] = temp.GetComponent<GUI_TownB_HelperInfo>();
			helperInfos[i].	select	= this;
			// Rows are stacked 200 units apart going down, e.g. row 3 at y = -600.
			helperInfos[i].transform.localPosition = Vector3.down * 200 * i;
			helperInfos[i].	CharacterView.	ࡨ	= GUIEnum.UnitSimpleViewType.helper;
		}

		GameObject sortGameObject = NGUITools.AddChild( base.gameObject, sortInfoPrefab );
		sortGameObject.SetActive( true );
		sortInfo = sortGameObject.GetComponent<GUI_TownB_SortInfo>();
		sortInfo.transform.localPosition = new Vector3( -351.0f, 275.0f, 0.0f );

		sortInfo.gridTransform.transform.localPosition = new Vector3( 0.0f, -55.0f, 0.0f );
		sortInfo.onSelected += OnSelectedSort;

		// Sort labels follow the order of sortTypes, so the menu's selected index is also an index
		// into sortTypes.
		string[] temps = sortTypes.Select( (a)=>{ return SortName(a); } ).ToArray();
		sortInfo.setSortText( temps, 0 );

		var guiController = GUI_TownB_MainContentController.instance;
		// While this list is active, the scroll view is switched off on the main content
		// controller's enable event and back on with its disable event.
		guiController.onEnableEvt += () => {
			if (!base.gameObject.activeSelf) {
				return;
			}
			scrollView.enabled = false;
		};

		guiController.onDisableEvt += () => {
			if (!base.gameObject.activeSelf) {
				return;
			}
			scrollView.enabled = true;
		};
	}

	void OnEnable () {
		// windowTransform starts at 0.9 scale and this object is tweened to scale 1 over 0.2 s on
		// each opening.
		windowTransform.localScale = Vector3.one * 0.9f;
		iTween.ScaleTo( base.gameObject, iTween.Hash( "scale",Vector3.one, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutCubic ) );
		selectPanel.SetActive( true );
		previousPanel.SetActive( false );
		previousMenu.SetActive( false );
		scrollView.enabled = true;
		menuButton.gameObject.SetActive( false );
		// Re-sorts on every opening with the last chosen key, so data passed in since then is
		// ordered and shown.
		Sort();
	}

	#endregion

	#region private function

	public	void	OnSelectHelper ( int idx ) {
		// idx is a position in the sorted array, matching the index each row got from Sort.
		gUI_TownB_Properties.selectedHelperTroopsData = selectHelperTroopsDatas[idx];
		base.gameObject.SetActive( false );
		sortieConfirm.gameObject.SetActive( true );
	}

	public void OnClickCancelButton () {
		// Brings back the previous panel, menu and menu button that OnEnable hid.
		base.gameObject.SetActive( false );
		selectPanel.SetActive( false );
		previousPanel.SetActive( true );
		previousMenu.SetActive( true );
		menuButton.gameObject.SetActive( true );
	}

	//---------------------ソート関係---------------------
	void OnSelectedSort( int idx ) {
		sortIndex = idx;
		Sort();
	}

	void Sort () {
		// Moves the chosen type to the front and keeps the others in their order as later keys:
		// with types A B C D E and index 2 the keys are C A B D E.
		List<SORT_HELPER_TYPE> temps = sortTypes.ToList();
		SORT_HELPER_TYPE selects = temps[sortIndex];
		temps.RemoveAt( sortIndex );
		temps.Insert( 0, selects );

		var orderInfos = temps.Select( (a)=>{ return OrderInfo( a ); } ).ToArray();
		selectHelperTroopsDatas = ShareUtils.OrdersBy( selectHelperTroopsDatas, orderInfos ).ToArray();

		for ( int i = 0; i < helperInfos.Length; ++i ) {
			GUI_TownB_HelperInfo temp = helperInfos[i];
			// Rows past the data count are hidden; with 4 helpers, rows 4 to 9 are off.
			if ( i < selectHelperTroopsDatas.Length ) {
				HelperTroopsData data = selectHelperTroopsDatas[i];
				temp.gameObject.SetActive(true);
				temp.index = i;
				temp.SetHelperData( data );
				temp.unitKind = data.HelperTrpData.TroopsParam.UnitType;
				temp.LevelLabel = data.AssistLv;

				// The row shows attack only when sorting by attack, and rarity otherwise.
				if ( sortTypes[sortIndex] == SORT_HELPER_TYPE.ATTACK ) {
					temp.CharacterView.showParameter( data.HelperTrpData.AttackWithWeapon );
				}
				else {
					temp.CharacterView.showRarity();
				}
			}
			else {
				temp.gameObject.SetActive(false);
			}
		}

		scrollView.UpdatePosition();
	}

	string SortName ( SORT_HELPER_TYPE type ) {
		switch (type) {
			case SORT_HELPER_TYPE.RARE:		return "レア度";
			case SORT_HELPER_TYPE.ELEMENT:	return "属性";
			case SORT_HELPER_TYPE.ATTACK:	return "攻撃力";
			case SORT_HELPER_TYPE.UNIT:		return "兵種";
			case SORT_HELPER_TYPE.LEVEL:	return "レベル";
		}
		// Types without a case get an empty label.
		return string.Empty;
	}

	private	ShareUtils.OrderInfo<HelperTroopsData>	OrderInfo ( SORT_HELPER_TYPE sortType ) {
		Func<HelperTroopsData, System.Object> keySelector = null;
		// The ascending flag stays true except for ELEMENT and UNIT; an unlisted type leaves the
		// key selector null.
		bool	ascending = true;
		switch ( sortType ) {
			case SORT_HELPER_TYPE.RARE:
				keySelector = ( (a) => { return a.HelperTrpData.TroopsParam.Rarity; } );
			break;

			case SORT_HELPER_TYPE.ELEMENT:
				keySelector = ( (a) => { return a.HelperTrpData.TroopsParam.Element; } );
				ascending = false;
			break;

			case SORT_HELPER_TYPE.ATTACK:
				keySelector = ( (a) => { return a.HelperTrpData.AttackWithWeapon; } );
				break;

			case SORT_HELPER_TYPE.UNIT:
				keySelector = ( (a) => { return OrderVal.ToInt( a.HelperTrpData.TroopsParam.UnitType ); } );
				ascending = false;
				break;

			case SORT_HELPER_TYPE.LEVEL:
				keySelector = ( (a) => { return a.AssistLv; } );
				break;
		}
		return new ShareUtils.OrderInfo<HelperTroopsData>( keySelector, ascending );
	}

	#endregion
}
