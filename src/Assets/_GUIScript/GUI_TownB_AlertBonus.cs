/*
 * Town alert that announces a received bonus: gold, jewels, a production success-rate boost or a
 * shorter crystal time. Each show method stores an optional close callback, fills the icon row and
 * the message, moves the message vertically and then opens the alert at a fixed 720×450 size. The
 * message uses NGUI color tags, with "[-]" popping back to the previous color. closing hides the
 * icon row and runs the stored callback once. A background tap hides the alert.
 */
using UnityEngine;
using System.Text;

public partial class GUI_TownB_AlertBonus : GUI_TownB_AlertContentBase {

	public const int WIDTH = 720;
	public const int HEIGHT = 450;
	

	
	[SerializeField] GameObject _bonusTBTrans;
	[SerializeField] UIButton _btBG;
	[SerializeField] UISprite _tbBonus;
	[SerializeField] UILabel _tbNum;
	[SerializeField] UILabel _btTBMsg;
	

	// Use this for initialization
	void Awake () {
		observeEvt ();
	}
	

	
	
	private void observeEvt ()
	{
		GameObject tapBGObj = _btBG.gameObject;
		UIEventListener.Get(tapBGObj).onClick += ( GameObject cmp ) =>{
			hide();
		};
	}
	
	protected override void show ()
	{
		base.show (WIDTH, HEIGHT);	
		// The title is set after the base show has sized and opened the alert.
		titleText = "ボーナス獲得";
	}


	string _normalColor = evrovel.unity.Utils.UILabelColorText( new Color32(80,64,31,255) );
	string _iconColor = "[0066ff]";//青っぽい [0033ff] [0066ff]

	/// <summary>
	/// Set by each show method, run and cleared in closing(), so a callback fires at most once per
	/// showing.
	/// </summary>
	System.Action _onClosed;

	override public void closing(){
		// The icon row is switched off here; only showGold and showJewel turn it back on.
		base.closing ();
		_bonusTBTrans.gameObject.SetActive (false);
		
		
		// Null when the caller passed no callback, which is the default for every show method.
		if (_onClosed != null) {
			_onClosed ();
		}
		_onClosed = null;
	}



	public void showGold(int gold, System.Action onClosed = null)
	{
		_onClosed = onClosed;

		_bonusTBTrans.gameObject.SetActive (true);
		_tbBonus.spriteName = GUI_SpriteName.instance.GetGoldIcon ();
		_tbBonus.MakePixelPerfect ();
		// The "#,###0" format groups thousands and keeps one digit, so 12345 gives "×12,345" and 0
		// gives "×0".
		_tbNum.text = string.Format ("×{0:#,###0}", gold);
		
		
		// _normalColor wraps the whole line, and _iconColor highlights only the amount, which its
		// own "[-]" closes.
		_btTBMsg.text = string.Format ("{0}{1}{2:#,###0}[-]ゴールドを獲得しました。[-]", _normalColor, _iconColor, gold);

		// The message sits lower (-30) when the icon row is shown and higher (35) for the
		// text-only bonuses below.
		setMsgY (-30f);
		
		show();

	}



	public void showJewel(int stones, System.Action onClosed = null)
	{
		
		_onClosed = onClosed;
		
		_bonusTBTrans.gameObject.SetActive (true);
		_tbBonus.spriteName = GUI_SpriteName.instance.GetJewelIcon();
		_tbBonus.MakePixelPerfect ();
		_tbNum.text = string.Format ("×{0:#,###0}", stones);
		
		
		_btTBMsg.text = string.Format ("{0}聖霊石{1}{2:#,###0}[-]個を獲得しました。[-]", _normalColor, _iconColor, stones);


		setMsgY (-30f);
		
		show();
		
	}


	public void showProductionGradeRateUp(float rate, System.Action onClosed = null)
	{
		
		_onClosed = onClosed;

		
		// Rate and time bonuses have no icon or count, so the row stays hidden.
		_bonusTBTrans.gameObject.SetActive (false);
		
		StringBuilder msg = new StringBuilder();
		msg.AppendFormat( "{0}今から1時間だけ武具を生産したときの\n", _normalColor );
		// The float is written with default formatting, so a rate of 1.5 shows as "1.5倍".
		msg.AppendFormat( "大成功、超成功の確率が{0}{1}[-]倍になります。[-]", _iconColor, rate );
		_btTBMsg.text = msg.ToString ();

		
		setMsgY (35f);
		
		show();
		
	}


	public void showCutPlantTime(int cutRate, System.Action onClosed = null)
	{
		
		_onClosed = onClosed;

		
		_bonusTBTrans.gameObject.SetActive (false);
		
		StringBuilder msg = new StringBuilder();
		msg.AppendFormat( "{0}今から1時間以内に錬成を開始した結晶の\n", _normalColor );
		// cutRate is shown as a percentage, so 30 reads "30％".
		msg.AppendFormat( "錬成時間が{0}{1}[-]％短くなります。[-]", _iconColor, cutRate );
		_btTBMsg.text = msg.ToString ();

		
		setMsgY (35f);
		
		show();
		
	}


	/// <summary>
	/// Changes only the label's local y, keeping its x and z.
	/// </summary>
	public void setMsgY(float y)
	{
		Vector3 msgPos = _btTBMsg.transform.localPosition;
		_btTBMsg.transform.localPosition = new Vector3 (msgPos.x, y, msgPos.z);
	}
}
