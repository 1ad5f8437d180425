/*
 * Title-screen panel that turns taps on its new-game and continue buttons into the
 * onTappedBtNewGame and onTappedBtContinue events. Awake attaches one click listener per button.
 * Each listener only invokes its private delegate, so what a tap does is decided entirely by the
 * subscribers.
 */
using UnityEngine;

public class GUI_TitleB_SelectPlay : GUI_TitleB_ContentBase {

	[SerializeField] UIButton _btNewGame;
	/// <summary>
	/// The empty default delegate lets the click handlers invoke it even when nobody has
	/// subscribed.
	/// </summary>
	System.Action _onTappedBtNewGame = ()=>{};
	public event System.Action onTappedBtNewGame{
		add{ _onTappedBtNewGame += value; }
		remove{ _onTappedBtNewGame -= value; }
	}


	[SerializeField] UIButton _btContinue;
	System.Action _onTappedBtContinue = ()=>{};
	public event System.Action onTappedBtContinue{
		add{ _onTappedBtContinue += value; }
		remove{ _onTappedBtContinue -= value; }
	}


	// Use this for initialization
	void Awake () {
		observeEvt ();
	}
	
	private void observeEvt()
	{
		GameObject newGameObj = _btNewGame.gameObject;
		UIEventListener.Get(newGameObj).onClick += ( GameObject cmp ) =>{
			_onTappedBtNewGame();
		};

		GameObject continueGameObj = _btContinue.gameObject;
		UIEventListener.Get(continueGameObj).onClick += ( GameObject cmp ) =>{
			_onTappedBtContinue();
		};
		
		
		
	}
}
