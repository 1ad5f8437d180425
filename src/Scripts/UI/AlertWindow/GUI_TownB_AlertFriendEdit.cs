/*
 * Confirms friend actions. Each Show variant stores the OK callback, sets the title, button labels
 * and message, passes the friend data to the simple friend view, and opens the window at the
 * serialized rect length. The cancel and accept methods are not wired up in this class; their
 * public OnClick names suit handlers assigned in the editor. The delete variants paint the right
 * button deep red, and closing restores the sprite name cached in Awake.
 */
using UnityEngine;
using System;

public partial class GUI_TownB_AlertFriendEdit : GUI_TownB_AlertContentBase {
	#region serialize variables
	[SerializeField] UIButton mButton;
	[SerializeField] UIButton rButton;
	[SerializeField] UILabel mButtonLabel;
	[SerializeField] UILabel rButtonLabel;
	[SerializeField] GUI_TownB_FriendInfoSimple troopsFriendSimpleView;
	[SerializeField] Rect length;
	#endregion

	#region private variables
	private Action onClickOkAct;
	private string backupMButtonBackground;//背景をもとに戻すときに使う
	#endregion

	#region private methods
	void Awake () {
		// Caches the yellow medium sprite name and removes the button component from the embedded
		// character view once.
		backupMButtonBackground = GUI_SpriteName.instance.GetButtonIcon (GUIEnum.ButtonSize.M, GUIEnum.ButtonColor.yellow);
		troopsFriendSimpleView.CharacterView.removeButtionComponent ();
	}

	#endregion

	#region public methods
	/// <summary>
	/// The approval and request variants do not touch the right button sprite.
	/// </summary>
	public void ShowFriendApproval(Share.FriendData friendData , Action onClickOkAct ){
		this.onClickOkAct = onClickOkAct;
		this.titleText = "承認の確認";
		mButtonLabel.text = "やめる";
		rButtonLabel.text = "承認する";
		infoMsg.text = "このユーザーからのフレンド申請を承認して\nフレンド登録します。\nよろしいですか？";
		SetTroopsData (friendData);
		this.show (length);
	}
	public void ShowFriendApprovalDelete(Share.FriendData friendData , Action onClickOkAct ){
		this.onClickOkAct = onClickOkAct;
		this.titleText = "削除の確認";
		mButtonLabel.text = "やめる";
		rButtonLabel.text = "削除する";
		rButton.GetComponent<UISprite> ().spriteName = GUI_SpriteName.instance.GetButtonIcon (GUIEnum.ButtonSize.M, GUIEnum.ButtonColor.deepRed);
		infoMsg.text = "このユーザーからのフレンド申請を削除します。\n削除したフレンド申請は元に戻せませんが\n本当によろしいですか？";
		SetTroopsData (friendData);
		this.show (length);
	}
	public void ShowFriendDelete(Share.FriendData friendData , Action onClickOkAct ){
		this.onClickOkAct = onClickOkAct;
		this.titleText = "削除の確認";
		mButtonLabel.text = "やめる";
		rButtonLabel.text = "削除する";
		rButton.GetComponent<UISprite> ().spriteName = GUI_SpriteName.instance.GetButtonIcon (GUIEnum.ButtonSize.M, GUIEnum.ButtonColor.deepRed);
		infoMsg.text = "このフレンドを削除します。\n削除したフレンドは元に戻せませんが\n本当によろしいですか？";
		SetTroopsData (friendData);
		this.show (length);
	}
	public void ShowFriendRequest(Share.FriendData friendData , Action onAppliedSendFriendApplyAct ){
		this.onClickOkAct = onAppliedSendFriendApplyAct;
		this.titleText = "フレンド申請の確認";
		mButtonLabel.text = "やめる";
		rButtonLabel.text = "申請する";
		infoMsg.text = "このユーザーにフレンド申請します。\nよろしいですか？";
		SetTroopsData (friendData);
		this.show (length);
	}
	
	private void SetTroopsData(Share.FriendData data)
	{
		this.troopsFriendSimpleView.SetFriendData(data);
	}

	public void OnClickCancelButton(){
		this.hide ();
	}
	/// <summary>
	/// Hides first, then runs the stored callback.
	/// </summary>
	public void OnClickAcceptButton(){
		hide ();
		onClickOkAct.Invoke ();
	}

	/// <summary>
	/// Puts the yellow sprite back on the right button after a deep-red delete showing.
	/// </summary>
	public override void closing (){
		base.closing ();
		rButton.GetComponent<UISprite> ().spriteName = backupMButtonBackground;
	}
	#endregion


}
