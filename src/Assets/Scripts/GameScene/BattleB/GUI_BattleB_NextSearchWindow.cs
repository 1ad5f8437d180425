/*
 * Confirmation window that keeps the accept and cancel callbacks given to Show. A click runs the
 * matching one, then raises the same OK game action for either button.
 */
using System;

/// <summary>
/// 次の対戦相手を探す確認画面
/// </summary>
public class GUI_BattleB_NextSearchWindow : GUI_BattleB_BaseWindow
{
	private Action _acceptAction = null;
	private Action _cancelAction = null;

	/// <summary>
	/// Callbacks from an earlier Show are replaced here, not combined.
	/// </summary>
	public void Show(Action acceptAction, Action cancelAction) {
		this.gameObject.SetActive(true);
		_acceptAction = acceptAction;
		_cancelAction = cancelAction;
	}

	public void Hide() {
		this.gameObject.SetActive(false);
	}

	public void OnClickAcceptButton() {
		if(_acceptAction != null) {
			_acceptAction();
		}
		ShareAction.Instance.GameAction(Share.ACTION.OK);
	}

	public void OnClickCancelButton() {
		if(_cancelAction != null) {
			_cancelAction();
		}
		ShareAction.Instance.GameAction(Share.ACTION.OK);
	}
}
