/*
 * Shows a guardian obtained from research in a single-button dialog. It fills the guardian view
 * from the data and keeps the callback to run on OK.
 */
using UnityEngine;
using System;

public partial class GUI_TownB_AlertGetGuardian :GUI_TownB_AlertContentBase {

	#region serialize variables
	[SerializeField] private UIButtonScale okButton;
	[SerializeField] private GUI_TownB_GuardianSimpleView troopInfo;
	#endregion
	
	#region private variables
	private Action onClickOkAct;

	private static Action noneCallBackInstance;
	#endregion
	
	#region private methods
	/// <summary>
	/// The constructor shares one empty action across all instances, so the callback starts out
	/// non-null.
	/// </summary>
	public GUI_TownB_AlertGetGuardian(){
		if (noneCallBackInstance == null) {
			noneCallBackInstance = () => {};
		}
		onClickOkAct = noneCallBackInstance;
	}
	/// <summary>
	/// The OK handler is attached in Start rather than Awake.
	/// </summary>
	void Start(){
		observeEvt ();
	}

	#endregion

	#region public methods
	public void show(Share.GuardianData data  , Action onClickOkAct ){
		
		this.titleText = "研究結果";
		infoMsg.text = "を獲得しました。";
		troopInfo.setDataFromGuardianData (data);
		this.onClickOkAct = onClickOkAct;
		this.show ();
	}
	
	private void observeEvt(){
		// Plays the close action, runs the callback if there is one, clears it, then hides.
		UIEventListener.Get (okButton.gameObject).onClick += delegate(GameObject theButtonSprite) {
			ShareAction.Instance.GameAction(Share.ACTION.CLOSE);
			{
				onClickOkAct?.Invoke ();
				this.onClickOkAct = null;
				this.hide ();
			}
		};
	}
	#endregion

}
