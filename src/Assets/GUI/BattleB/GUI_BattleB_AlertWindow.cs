/*
 * Modal alert window: Show fills the title and message and keeps the confirm callback, which the
 * OK button runs before sending the shared OK action; a later Show replaces the callback.
 */
using System;
using UnityEngine;

public partial class GUI_BattleB_AlertWindow : GUI_BattleB_BaseWindow {
	
	[SerializeField]
	private UILabel _titleLabel;

	[SerializeField]
	private UILabel _contentLabel;
	
	private Action _strategyChangeConfirm = null;
	
	public void Show(string title, string message, Action confirmAction) {
		this.gameObject.SetActive(true);
		_titleLabel.text = title;
		_contentLabel.text = message;
		_strategyChangeConfirm = confirmAction;
	}
	public void Hide() {
		this.gameObject.SetActive(false);
	}
	
	public void OnClickOKButton() {
		if (_strategyChangeConfirm != null) _strategyChangeConfirm();
		ShareAction.Instance.GameAction(Share.ACTION.OK);
	}
}
