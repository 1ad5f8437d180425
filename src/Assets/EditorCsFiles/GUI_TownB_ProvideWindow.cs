/*
 * Shows a gacha's contents page in an HTML view. show stores the gacha's link name, sets the title
 * and raises the frame and dark background. The page loads only after the frame's ShowBounding
 * completes. Back or background clicks close it.
 */
using UnityEngine;

public partial class GUI_TownB_ProvideWindow : MonoBehaviour
{
	[SerializeField]
	private UIButton _back;

	[SerializeField]
	private kgHtmlView _view;

	[SerializeField]
	private UILabel _title;

	[SerializeField]
	private UISprite _jawaku;

	[SerializeField]
	private UISprite _bg_black;

	string _htmlkey;

	void Awake()
	{
		observeEvt();
	}

	public void show(Share.GachaData data)
	{
		_htmlkey = data.LinkName;

		switch (data.GachaType) {

		// Only rare and event have titles. Any other type keeps the previous title.
		case Share.GACHA_TYPE.RARE:
			_title.text = "レアガチャの内容";
			break;
		case Share.GACHA_TYPE.EVENT:
			_title.text = "イベントガチャの内容";
			break;
		}
		_jawaku.gameObject.SetActive(true);
		_bg_black.gameObject.SetActive(true);
	}

	void hide()
	{
		_view.hide();
		_jawaku.gameObject.SetActive(false);
		_bg_black.gameObject.SetActive(false);
	}

	void observeEvt()
	{
		var jawaku = _jawaku.GetComponent<GUI_TownB_ShowBounding>();
		// The HTML loads after the frame's animation finishes, using the key stored by the most
		// recent show.
		jawaku.onComplete += (()=>{
			_view.show(_htmlkey);
		});
		// Back and background share one handler, subscribed once in Awake.
		foreach( var obj in new GameObject[]{ _back.gameObject, _bg_black.gameObject } ) {
			UIEventListener.Get(obj).onClick += delegate(GameObject go) {
				ShareAction.Instance.GameAction( Share.ACTION.CLOSE, null);
				hide();
			};
		}
	}
}
