/*
 * Embeds a web view in the screen area covered by an NGUI widget. show turns the widget into a
 * screen rectangle and opens an HTMLView child there. hide and OnDisable close it, and hide also
 * hides the URL label. In the Windows editor no web view is made, and the URL is written into a
 * child UILabel instead.
 */
using UnityEngine;
using evrovel.unity;


public partial class kgHtmlView : MonoBehaviour
{
	private HTMLView _html;

	[SerializeField]
	private UIWidget browserRect;

	void OnDisable()
	{
		close();
	}

    public void show( string url ) {
		open(url, getScreenRect(browserRect));
    }

    public void hide() {
        close();

        // URL表示を消しておく.
        UILabel label = browserRect.transform.findComponentInChildren<UILabel>();
        if( label != null ) {
            label.gameObject.SetActive( false );
        }
    }

	void open(string url, Rect rect)
	{
		open(url, (int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height);
	}

	void open(string url, int x, int y, int w, int h)
	{

		// エディタではHTMLViewを使わず、URLを表示する.
		if( Application.platform == RuntimePlatform.WindowsEditor ) {

			// URLを表示領域に出す.
			UILabel label =
				browserRect.transform.findComponentInChildren<UILabel>();

			// 見つかんなければ終了する.
			if( label == null )
				return;

			// 有効にする
			label.gameObject.SetActive( true );

			// URLを加工して表示する.
			label.text = string.Format("URL : {0}" , url );
			return;
		}

		// Negative sizes arise when getScreenRect finds the widget's far corner left of or below
		// its position.
		if (w < 0 || h < 0)
		{
			Debug.LogError("w or h is negative value.");
			return;
		}
	    

		// The current view is closed before a fresh "_Html" object is created under the widget.
		close();

        GameObject htmlobj = new GameObject("_Html");
		Transform trans = htmlobj.transform;
		trans.parent = browserRect.transform;
		trans.localPosition = Vector3.zero;
		trans.localScale = Vector3.one;

		_html = htmlobj.GetComponent<HTMLView>();
		if (_html == null)
		{
			_html = htmlobj.AddComponent<HTMLView>();
		}

		_html.Open(url, x, y, w, h, delegate(string message) {
			Debug.Log(message);
		});
	}

	void close()
	{
		if (_html == null) return;
		_html.Close();
    }

	Rect getScreenRect(UIWidget targetWidget)
	{
		Transform targetTrans    = targetWidget.transform;
		Camera    camera     = UICamera.lastCamera;
		Vector3       targetWorldPos = targetTrans.position;
		Vector3       targetScrPos   = camera.WorldToScreenPoint(targetWorldPos);
		int       x              = (int)targetScrPos.x;
		// Screen points have their origin at the bottom-left, so y is flipped to count from the
		// top edge.
		int       y              = Screen.height - (int)targetScrPos.y;

		Vector3 boxBottom    = new Vector3(targetWidget.width, targetWidget.height, 0);
		Vector3 boxWorldPos  = targetTrans.TransformPoint(boxBottom);
		Vector3 boxScrPos    = camera.WorldToScreenPoint(boxWorldPos);
		int w = (int)boxScrPos.x - x;
		// This reduces to cornerScreenY minus positionScreenY. With the position at screen y 500
		// and the corner at 800, h is 300. A corner below the position gives a negative height.
		int h = y - ( Screen.height - (int)boxScrPos.y);

		return new Rect(x, y, w, h);
	}
}
