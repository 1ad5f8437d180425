/*
 * Login-confirmation panel that turns taps on its login and back buttons into the onTappedBtLogin
 * and onTappedBtBack events. Both private delegates start empty, so the click handlers attached in
 * Awake can invoke them without null checks. The panel adds no other behavior.
 */
using UnityEngine;

public class GUI_TitleB_ConfirmLoginBridge : GUI_TitleB_ContentBase {

	[SerializeField] UIButton _btLogin;
	[SerializeField] UIButton _btBack;


	System.Action _onTappedLogin = ()=>{};
	public event System.Action onTappedBtLogin {
		add{ _onTappedLogin += value; }
		remove{ _onTappedLogin -= value; }
	}


	System.Action _onTappedBack = ()=>{};
	public event System.Action onTappedBtBack {
		add{ _onTappedBack += value; }
		remove{ _onTappedBack -= value; }
	}


	
	// Use this for initialization
	void Awake () {
		observeEvt ();
	}
	
	private void observeEvt()
	{
		GameObject loginObj = _btLogin.gameObject;
		UIEventListener.Get(loginObj).onClick += ( GameObject cmp ) =>{
			_onTappedLogin();


		};


		GameObject backObj = _btBack.gameObject;
		UIEventListener.Get(backObj).onClick += ( GameObject cmp ) =>{
			_onTappedBack();
		};
		
	}
	
	

}
