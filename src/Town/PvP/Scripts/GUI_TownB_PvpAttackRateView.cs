/*
 * Shows one attack type's share as an icon and a progress bar. The attackType setter picks the
 * icon sprite through the shared sprite-name lookup, and the rate setter copies its value straight
 * to the bar.
 */
using UnityEngine;

public partial class GUI_TownB_PvpAttackRateView : MonoBehaviour {
	#region UnityInspector
	/// <summary> 攻撃タイプのアイコン. </summary>
	[SerializeField]
	Share.ATTACK_ICON_TYPE _attackType;

	/// <summary> 割合. </summary>
	[Range(0f, 1f)][SerializeField]
	float _rate;

	/// <summary> プログレスバー. </summary>
	[SerializeField]
	UIProgressBar _progressBar;

	/// <summary> 攻撃タイプのアイコン画像. </summary>
	[SerializeField]
	UISprite _iconSprite;
	#endregion

	#region public in Methods
	/// <summary> 攻撃タイプのアイコン. </summary>
	public Share.ATTACK_ICON_TYPE attackType {
		get {
			return this._attackType;
		}

		set {
			this._attackType = value;
			this._iconSprite.spriteName = GUI_SpriteName.instance.GetAttackType(this._attackType);
		}
	}

	/// <summary> 割合. </summary>
	public float rate {
		get {
			return this._rate;
		}

		set {
			// The inspector limits the field to 0–1, but this setter does not clamp, so the value
			// reaches the bar exactly as given.
			this._rate = value;
			this._progressBar.value = value;
		}
	}
	#endregion

	#region MonoBehaviour methods.
	void Start() {

	}

	void Update() {

	}
	#endregion
}
