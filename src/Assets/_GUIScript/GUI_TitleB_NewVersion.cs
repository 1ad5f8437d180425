/*
 * Forwards taps on the _btAnd button to subscribers of onTappedBtUpdate, attaching the click
 * listener once in Awake.
 */
using UnityEngine;

public class GUI_TitleB_NewVersion : MonoBehaviour {

	[SerializeField] UIButton _btAnd;

	/// <summary>
	/// Starts as an empty delegate, so it can be invoked with no subscribers and no null check.
	/// </summary>
	System.Action _onTappedBtUpdate = ()=>{};
	public event System.Action onTappedBtUpdate {
		add{ _onTappedBtUpdate += value; }
		remove{ _onTappedBtUpdate -= value; }
	}


	private void Awake ()
	{
		observeEvt();
	}
	
	private void observeEvt()
	{
		GameObject btAndObj = _btAnd.gameObject;
		UIEventListener.Get(btAndObj).onClick += ( GameObject cmp ) =>{		
			_onTappedBtUpdate();
		};
	}
}
