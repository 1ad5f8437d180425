/*
 * Title-screen panel with a tap-anywhere area and a data-repair flow. Awake wires four click
 * handlers. A tap on the panel's own GameObject reports TAP and raises onTappedTitle. The repair
 * button opens a nested confirm window, whose cancel button closes it again and whose repair
 * button raises onTappedBtDataRepair. The confirm window's open or closed state is kept separate
 * from the panel's state, and show resets it.
 */
using UnityEngine;

public partial class GUI_TitleB_Title : GUI_TitleB_ContentBase {


	[SerializeField] UIButton _btDataRepair;
	[SerializeField] DataRepairConfirmWindow _dataRepairConfirmWindow;

	System.Action _onTappedTitle = ()=>{};
	public event System.Action onTappedTitle{
		add{ _onTappedTitle += value; }
		remove{ _onTappedTitle -= value; }
	}

	System.Action _onTappedBtDataRepair = ()=>{};
	public event System.Action onTappedBtDataRepair{
		add{ _onTappedBtDataRepair += value; }
		remove{ _onTappedBtDataRepair -= value; }
	}


	[System.Serializable]
	partial class DataRepairConfirmWindow{
		
		public UIButton _btCancel;
		public UIButton _btRepair;
		public GameObject _window;
		
		public void show(bool isShow = true)
		{
			_window.gameObject.SetActive( isShow );
		}
		
		public void hide()
		{
			show(false);
		}
	}


	
	// Use this for initialization
	void Awake () {
		observEvt ();
	}

	/// <summary>
	/// Every show or hide of the panel also closes the confirm window, so it never reappears left
	/// open from an earlier visit.
	/// </summary>
	public override void show(bool isShow = true)
	{
		base.show (isShow);
		_dataRepairConfirmWindow.hide ();
	}

	public void hideDataRepairButton()
	{
		// Disables the button component as well as deactivating its object, so it stays inert even
		// if something reactivates the object.
		_btDataRepair.enabled = false;
		_btDataRepair.gameObject.SetActive( false );
	}

	public void hideDataRepairConfirmWindow()
	{
		_dataRepairConfirmWindow.hide ();
	}

	private void observEvt()
	{
		GameObject containerObj = gameObject;
		// The listener sits on the panel's own GameObject, so this is the whole-screen tap
		// handler, separate from the button handlers below.
		UIEventListener.Get(containerObj).onClick += ( GameObject cmp ) =>{
			
			ShareAction.Instance.GameAction(Share.ACTION.TAP);
			_onTappedTitle();
		};

		GameObject repairDataObj = _btDataRepair.gameObject;
		UIEventListener.Get(repairDataObj).onClick += ( GameObject cmp ) =>{

			_dataRepairConfirmWindow.show();

		};




		GameObject cancelObj = _dataRepairConfirmWindow._btCancel.gameObject;
		UIEventListener.Get(cancelObj).onClick += ( GameObject cmp ) =>{
			
			_dataRepairConfirmWindow.hide();
			
		};

		GameObject repairObj = _dataRepairConfirmWindow._btRepair.gameObject;
		UIEventListener.Get(repairObj).onClick += ( GameObject cmp ) =>{
			
			// Raising the event leaves the confirm window open; callers can close it with
			// hideDataRepairConfirmWindow.
			_onTappedBtDataRepair();
			
		};
		
		
	}
}
