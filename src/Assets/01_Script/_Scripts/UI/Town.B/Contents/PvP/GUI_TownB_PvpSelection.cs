/*
 * Pop-up for choosing a PvP ranking type, keeping three child parts in step: the type list, the
 * ranking detail and the filter. set stores the ranking information, loads its ranking types and
 * switches to the default type index. changeType saves the ranking's scroll value into the
 * outgoing type, selects the new index, and reloads the ranking and filter from the newly selected
 * type, so each type keeps its own scroll position. Tapping the background plays a close action
 * and hides the window.
 */
using UnityEngine;
using Share;
using evrovel.unity;

public class GUI_TownB_PvpSelection : MonoBehaviour {
	#region UnityInspector
	[SerializeField]
	BoxCollider _fade;

	[SerializeField]
	/// <summary> 表示タイプ. </summary>
	GUI_TownB_PvpSelectionType _type;

	[SerializeField]
	/// <summary> ランキングの詳細. </summary>
	GUI_TownB_PvpSelectionRanking _ranking;

	[SerializeField]
	/// <summary> フィルター. </summary>
	GUI_TownB_PvpSelectionFilter _filter;
	#endregion

	/// <summary> セレクションウィンドウに建っているパネル. </summary>
	UIPanel __panel;
	/// <summary> セレクションウィンドウに建っているパネル. </summary>
	public UIPanel _panel {
		get {
			// The panel is looked up once and then cached; if none was found, the null check
			// retries the lookup on the next access.
			if (this.__panel == null) {
				this.__panel = this.GetComponent<UIPanel>();
			}
			return this.__panel;
		}
	}

	/// <summary> ランキング情報. </summary>
	Share.PvpRankingInformation _info;

	/// <summary> 表示タイプ. </summary>
	public GUI_TownB_PvpSelectionType _selectionType {
		get {
			return this._type;
		}
	}

	/// <summary> ランキングの詳細. </summary>
	public GUI_TownB_PvpSelectionRanking _rankingDetail {
		get {
			return this._ranking;
		}
	}

	/// <summary> フィルター. </summary>
	public GUI_TownB_PvpSelectionFilter _filterDetail {
		get {
			return this._filter;
		}
	}

	#region public in Methods
	/// <summary> 表示. </summary>
	public void show(bool isShow=true) {
		if (isShow) {
			this.gameObject.SetActive(true);
		}
		else {
			this.hide();
		}
	}

	/// <summary> 削除. </summary>
	public void hide() {
		// childCount is read once into i before the loop, and only direct children are
		// deactivated.
		for (int i = this.transform.childCount, n = 0; n < i; n++) {
			Transform trans = this.transform.GetChild(n);
			GameObject comp = trans.gameObject;
			// The background is skipped so it stays active for the next show, which reactivates
			// only this object.
			if (comp == this._fade.gameObject) {
				continue;
			}
			comp.SetActive(false);
		}
		this.gameObject.SetActive(false);
	}

	/// <summary> データのセット.
	/// </summary>
	public void set(Share.PvpRankingInformation info) {
		this._info = info;
		this._type.set(this._info.rankingType);

		// The starting type index comes from the ranking information itself.
		var rankingTypeIndex = this._info.GetDefaultRankingTypeIndex();
		this.changeType(rankingTypeIndex);
	}

	/// <summary> ランキングタイプの切り替え.
	/// </summary>
	public void changeType(int index) {
		// Order matters here: selectType is still the old type at this point, so the ranking's
		// current scroll value is saved into it before the index switches.
		this._type.selectType.scrollValue 	= this._ranking.scrollValue;
		this._selectionType.selectIndex 				= index;
		// After the switch, selectType is the new type, so the ranking receives that type's
		// filters and its saved scroll value.
		this._ranking.set(this._type.selectType.filters, this._type.selectType.scrollValue);
		this._filter.set(this._type.selectType);

		this.changeRanking();
		this.changeFilter();
	}

	/// <summary> ランキングの変更. </summary>
	public void changeRanking() {
		// The ranking highlights the filter index that the selected type remembers.
		this._ranking.selectIndex = this._selectionType.selectType.selectedFilterIndex;
	}

	/// <summary> フィルターの変更. </summary>
	public void changeFilter() {
		this._filter.updateFilterName();
	}
	#endregion

	#region MonoBehaviour methods
	void Awake() {
		this.observeEvt();
	}
	#endregion

	#region Private In Methods
	void observeEvt() {
		//背景をタップして消えるようにする.
		UIEventListener.Get(this._fade.gameObject).onClick += (gameObject) => {
			ShareAction.Instance.GameAction(Share.ACTION.CLOSE);
			this.hide();
		};
	}
	#endregion
}
