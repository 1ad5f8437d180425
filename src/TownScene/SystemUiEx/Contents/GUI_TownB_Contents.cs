/*
 * Base class for screens run by a content controller. Subclasses override showing, reset,
 * weakDispose and the close checks. preShow runs before display, disposal is driven through
 * isDisposable, and isShown records whether showing has run since the last dispose. Handlers added
 * to hideEvtOnce run once, on the next onHide.
 */
using UnityEngine;

public class GUI_TownB_Contents : MonoBehaviour
{
    [ SerializeField ] private GUI_TownB_MainContentController		contentController;
    [ SerializeField ] private string								contentTitle = "コンテンツタイトル";
    [ SerializeField ] private string								contentSubTitle = "";

    private bool													disposable = false;
    private bool													isShown = false;
    private System.Action											hideEvt = null;

		//--------------------------------------------
		// プロパティ.
		//--------------------------------------------
    public GUI_TownB_MainContentController							controller	{ get { return contentController; } }
    public GUI_TownB_MainContentSide								side	{ get { return controller.side; } }
    public UIWidget													panel	{ get { return GetComponent<UIWidget>(); } }

    public string													title
		{
        get { return contentTitle; }
        set { contentTitle = value; }
    }

    public string													currentType
		{
        get { return GetType().Name; }
    }

    public string													subTitle
		{
        get { return contentSubTitle; }
        set { contentSubTitle = value; }
    }

    public bool														isDisposable
		{
        get { return disposable; }
        // Acts only when the value changes. Turning it true after showing has run calls
        // weakDispose at once and clears isShown; turning it true before that leaves cleanup to
        // preShow's reset.
        set {
            if (disposable != value) {
                disposable = value;
                if (disposable && isShown) {
                    // 破棄可能になった.
                    weakDispose();
                    isShown				= false;
                }
            }
        }
    }

    protected bool													isAlreadyCalledShowing
		{
        get { return isShown; }
    }

		//--------------------------------------------
		// イベント.
		//--------------------------------------------
		public event System.Action hideEvtOnce
		{
				add { hideEvt += value; }
				remove { hideEvt -= value; }
		}

		//--------------------------------------------
		// メソッド.
		//--------------------------------------------
    public virtual void prepare(bool flag){}

    public void show(bool active = true)
		{
        // show runs onHide for both true and false, so pending hideEvtOnce handlers fire on any
        // call.
        enabled			= active;
        gameObject.SetActive(active);
        onHide();
    }

    public void hide()
		{
        show(false);
    }

    public virtual bool checkClose(out string title, out string message)
		{
				// By default closing is always allowed, with no title or message.
				title			= string.Empty;
				message			= string.Empty;
				return true;
    }

    public virtual bool checkCloseAsync(System.Action<bool> callback)
		{
				// The default does no async check, returns false and never calls callback.
				return false;
    }

    public void preShow()
		{
        // Setting isDisposable to false here cannot trigger weakDispose, so reset is the only
        // cleanup before showing runs.
        if (isDisposable)
				{
            reset();
            isDisposable			= false;
        }
        showing();
        isShown				= true;
    }

    protected virtual void showing()
		{
    }

    protected virtual void reset()
		{
    }
	
    public void onHide()
		{
        if ((null != hideEvt)) {
            hideEvt();
            hideEvt			= null; // 一回で配信終わり
        }
    }

    public virtual void onShow()
		{
    }

    protected virtual void weakDispose()
		{
    }

    public virtual void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel panel)
		{
    }
}
