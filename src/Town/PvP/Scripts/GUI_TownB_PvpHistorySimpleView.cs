/*
 * One row of the PvP battle history. set stores the record, shows the counterattack icon for a
 * back attack and dims the row unless the player was attacking. It then fills the opponent name,
 * signed point change, battle time and a colour-tagged result text.
 */
using UnityEngine;
using evrovel.unity;
using Share;

public partial class GUI_TownB_PvpHistorySimpleView : MonoBehaviour {
	/// <summary> 履歴データ. </summary>
	public Share.PvpHistoryData historyData;

	/// <summary> 強調フラグ. </summary>
	bool _emphasis;

	/// <summary> 反撃アイコン. </summary>
	[SerializeField]
	UISprite _returnicon;
	/// <summary> 相手名. </summary>
	[SerializeField]
	UILabel _playerName;
	/// <summary> 変動ポイント. </summary>
	[SerializeField]
	UILabel _reqPowText;
	/// <summary> 戦闘日時. </summary>
	[SerializeField]
	UILabel _odt;
	/// <summary> 結果. </summary>
	[SerializeField]
	UILabel _resultText;

	#region public in Methods
	public bool emphasis {
		get {
			return this._emphasis;
		}
		set {
			this._emphasis = value;

			// The search includes inactive children, so currently hidden widgets are tinted too;
			// the counterattack icon keeps its own colour.
			UIWidget[] widgets = this.GetComponentsInChildren<UIWidget>(true);
			Color color = this.emphasis ? Color.white : Color.gray;
			foreach (var widget in widgets) {
				if (this._returnicon == widget) {
					continue;
				}
				widget.color = color;
			}
		}
	}

	public void set(Share.PvpHistoryData data) {
		this.historyData = data;
		this._returnicon.gameObject.SetActive(data.isBackAttack);
		this.emphasis = data.attacking;
		this._playerName.text = data.name;
		// Zero and positive values get a plus sign, while negatives already carry a minus; e.g.
		// 1500 gives +1,500, 0 gives +0 and -20 gives -20.
		this._reqPowText.text = ((0 <= data.rankingPoint) ? "+" : string.Empty) + data.rankingPoint.ToString("#,###0");
		var odt = data.time;
		// Month, day, hour and minute are each zero-padded to two digits with a full-width colon,
		// e.g. 03/07 09：05.
		this._odt.text = string.Format("{0:D2}/{1:D2} {2:D2}：{3:D2}", odt.Month, odt.Day, odt.Hour, odt.Minute);
		this._resultText.text = this.resultStr();
	}
	#endregion

	#region Private In Methods
	/// <summary> 結果のテキスト. </summary>
	string resultStr() {
		string result = this.historyData.GetResultString(true);
		string resultColor = evrovel.unity.Utils.UILabelColorText(this.historyData.GetResultColor(true));
		// The trailing [-] closes the NGUI colour tag opened by the prefix.
		return string.Format("{0}{1}[-]", resultColor, result);
	}
	#endregion
}
