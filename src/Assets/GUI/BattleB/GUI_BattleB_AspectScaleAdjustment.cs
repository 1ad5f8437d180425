/*
 * Fits the battle HUD to the screen's aspect ratio once at start: scales the background, places
 * the button column against the right edge and sizes the gimmick and special gauges to the width
 * left over. In play mode the component removes itself after that single pass.
 */
using UnityEngine;

/// <summary>
/// GUI_BattleB_AspectScaleAdjustment.
/// BattleScene 用アスペクト比調整コンポーネント
/// </summary>
public partial class GUI_BattleB_AspectScaleAdjustment : MonoBehaviour {
#region SERIALIZE
	
	[SerializeField]
	private UIRoot			_uiRoot;

	[SerializeField]
	private UIProgressBar 	_gimmickProgressBar;

	[SerializeField]
	private UIProgressBar	_specialProgressBar;

	[SerializeField]
	private Transform		_backGround;
	
	[SerializeField]
	private Transform		_turnInformationGo;

	[SerializeField]
	private Transform		_buttonRootGo;

	[SerializeField]
	private UIWidget		_pGauge;

	[SerializeField]
	private UIWidget		_pnlPopEfFreespace;

	[SerializeField]
	private UIWidget		_pnlObjS_kNormalBar;

#endregion


#region VARIABLES

	private float _aspectOffset = 1.6f;

#endregion

#region MONOBEHAVIOUR METHODS
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start() {
		AdjustmentScale();

		if(Application.isPlaying)
        {
			Destroy( this);
        }
	}
	
#endregion


#region PRIVATE METHODS
	
	/// <summary>
	/// Adjustments the scale.
	/// </summary>
	private void AdjustmentScale() {
		float adAdjust = _uiRoot.pixelSizeAdjustment;

		float r = (float)Screen.width / (float)Screen.height;
		// Background scale is 1.6 divided by the aspect ratio, never below 1: 1920x1080 (1.78)
		// gives 1, while 1024x768 (1.33) gives 1.2 and also widens buttonOffset to 324.
		float r2 = _aspectOffset / r;
		float num = Mathf.Max(r2, 1);
		_backGround.localScale = new Vector3(num, num, 1);
		
		float buttonOffset = 270f * num;
		Vector3 _buttonPos = _buttonRootGo.localPosition;
		_buttonPos.x = Screen.width * adAdjust - buttonOffset - 55f * adAdjust;
		_buttonRootGo.localPosition = _buttonPos;
		
		// gimmick
		_gimmickProgressBar.backgroundWidget.width = (int)(Screen.width * adAdjust - 200f - buttonOffset);
		// With width 1920, pixel adjustment 1 and scale 1 the gimmick background becomes 1920 -
		// 200 - 270 = 1450, its foreground 1439 and the gauge 1510.
		_gimmickProgressBar.foregroundWidget.width = _gimmickProgressBar.backgroundWidget.width - 11;
		_pGauge.width = _gimmickProgressBar.backgroundWidget.width + 60;
		_pnlPopEfFreespace.width = _gimmickProgressBar.foregroundWidget.width;
		
		// special
		_specialProgressBar.backgroundWidget.width = (int)(Screen.width * adAdjust - 50f - buttonOffset);
		_specialProgressBar.foregroundWidget.width = _specialProgressBar.backgroundWidget.width - 180;
		_pnlObjS_kNormalBar.width = _specialProgressBar.foregroundWidget.width;
		
		// alignment
		_buttonPos = _turnInformationGo.localPosition;
		// Places the turn information half the foreground width to the right of the foreground's
		// position, adding the bar's and foreground's local x offsets.
		_buttonPos.x = _gimmickProgressBar.transform.localPosition.x + _gimmickProgressBar.foregroundWidget.transform.localPosition.x + (_gimmickProgressBar.foregroundWidget.width * 0.5f);
		_turnInformationGo.localPosition = _buttonPos;
	}
	
#endregion
}
