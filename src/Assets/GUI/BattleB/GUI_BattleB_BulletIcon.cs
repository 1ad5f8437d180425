/*
 * Shows a count of bullet icons by toggling entries of a ten-slot icon list.
 */
using UnityEngine;

public partial class GUI_BattleB_BulletIcon : MonoBehaviour {
#region SERIALIZE

	[SerializeField]
	private UIGrid	_uiGrid;
	
	[SerializeField]
	private GameObject	_bulletCangeBox;

	[SerializeField]
	private UISprite[]	_bulletIconList;
	
#endregion


#region VARIABLES

	private int		_num		= 10;
	
	public Vector3	positionOffcet;

	#endregion

#region PROPETIES
	public int bulletNum {
		set {
			// Always touches the first ten entries: value 3 shows icons 0 to 2, and values above
			// ten show all while _num keeps the given value.
			for (int i = 0; i < 10; ++i) {
				_bulletIconList[i].gameObject.SetActive(i < value);
			}
			_num = value;
		}
		get {
			return _num;
		}
	}

#endregion


#region PRIVATE METHOD

	private void Alignment() {
		// Centers the row on zero: cell width 40 and ten bullets give x = -200 + 20 = -180.
		float baseWidth = _uiGrid.cellWidth * _num;
		Vector3 temp = _bulletCangeBox.transform.localPosition;
		temp.x = (-baseWidth / 2) + (_uiGrid.cellWidth / 2);
		_bulletCangeBox.transform.localPosition = temp;
	}
	
#endregion

	public void Remove() {
		gameObject.SetActive( false);
	}

}
