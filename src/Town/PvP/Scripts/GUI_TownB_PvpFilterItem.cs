/*
 * One checkable row in the PvP filter list. The checkState setter stores the flag and shows or
 * hides the check sprite to match, and set applies both the flag and the label text.
 */
using UnityEngine;

public partial class GUI_TownB_PvpFilterItem : MonoBehaviour {
    [SerializeField]
    UISprite _check;
    [SerializeField]
    UILabel _label;

    /// 選択状態フラグ
    private bool _checkState = false;

	#region public in Methods
	public bool checkState {
		get {
			return this._checkState;
		}

		set {
            this._checkState = value;
            // The sprite follows the flag on every assignment, including when the value has not
            // changed.
            this._check.gameObject.SetActive(this._checkState);
		}
	}

	public void set(bool check, string text) {
		this.checkState = check;
		this._label.text = text;
	}
	#endregion

	#region MonoBehaviour methods
	void Start() {

	}

	void Update() {

	}
	#endregion
}
