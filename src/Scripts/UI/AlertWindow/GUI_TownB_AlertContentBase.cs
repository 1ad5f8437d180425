/*
 * Base for alert contents. A subclass fills its labels and then calls one of the show overloads,
 * which hand this content, and optionally a rect, to the serialized window. titleText, the depths
 * and the bar and button-size flags all forward to that same window.
 */
using UnityEngine;

public abstract class GUI_TownB_AlertContentBase  : MonoBehaviour{
    #region serialize variables
    [SerializeField] private GUI_TownB_AlertWindowEx alertWindow;
    [SerializeField] protected UILabel infoMsg;
    [SerializeField] protected UILabel cancelButtonLabel;
    [SerializeField] protected UILabel charaWValue_hasCoin;
    [SerializeField] protected UILabel capacityMsg;
    [SerializeField] protected UILabel requireJewelNum;
    #endregion

	#region private variables
    private string titleTextValue;
	#endregion

	#region public methods

    public GUI_TownB_AlertWindowEx thisWindow {
        get {
            return alertWindow;
        }
    }
    public string titleText {
        get {
            return titleTextValue;
        }
        // The setter is protected so that only contents change the title, and each change is
        // pushed to the window at once.
        protected set {
            this.titleTextValue = value;
            this.alertWindow.setTitle(titleTextValue);
        }
    }
    public int depth {
        get { return alertWindow.panelDepth; }
        set { alertWindow.panelDepth = value; }
    }
    public int titleDepth {
        get { return alertWindow.titleDepth; }
        set { alertWindow.titleDepth = value; }
    }
	public bool useExtendBar {
		get { return alertWindow.useExtendBar; }
		set { alertWindow.useExtendBar = value; }
	}
    public bool useOkBtnSize {
	    get { return alertWindow.useOkBtnSize; }
	    set { alertWindow.useOkBtnSize = value; }
    }

	protected virtual void show(){
        alertWindow.show(this);
	}
	protected virtual void show(Rect size){
		alertWindow.show (this , size);
	}
	/// <summary>
	/// Starts from the window's current background rect and changes only its width and height, for
	/// example 720 by 480 for a jewel-short purchase.
	/// </summary>
	protected virtual void show(int width , int height){
        Rect rect = this.thisWindow.backgroundRect;
		rect.width = width;
		rect.height = height;
        alertWindow.show(this, rect);
	}
	virtual public void hide(){
        this.thisWindow.hide();
	}

	/// <summary>
	/// Empty by default. A subclass can override it to restore state, as the friend dialog does
	/// with its button sprite.
	/// </summary>
	public virtual void closing(){

	}

	#endregion


}
