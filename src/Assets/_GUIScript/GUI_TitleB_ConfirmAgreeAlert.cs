/*
 * Closes the agreement alert when its frame, close button or background is tapped; only a
 * background tap also reports the CLOSE game action.
 */
using UnityEngine;

public partial class GUI_TitleB_ConfirmAgreeAlert : GUI_TitleB_ContentBase {

	[SerializeField] UISprite _windowFrame;
	[SerializeField] UIButton _btWindowClose;
	[SerializeField] UISprite _windowBg;

	// Use this for initialization
	void Awake () {
		observeEvt ();
	}

	private void observeEvt()
	{
		GameObject[] tapObjs = new GameObject[]{ _windowFrame.gameObject, _btWindowClose.gameObject, _windowBg.gameObject };
	
		
		foreach(GameObject tapObj in tapObjs){
			
			// Copying the loop variable gives each handler its own captured object to compare
			// against _windowBg.
			var iObj = tapObj;
			UIEventListener.Get(iObj).onClick += ( GameObject cmp ) =>{
				if(_windowBg.gameObject == iObj){
					ShareAction.Instance.GameAction(Share.ACTION.CLOSE);
				}
				hide();
			};
			
		}
		
	}

}
