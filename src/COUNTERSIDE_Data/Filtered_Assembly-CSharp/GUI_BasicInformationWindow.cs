/*
 * A pop-up information window. Show fills the title and message and activates the object.
 * Activation fires OnEnable, which shrinks the window layer to 0.9 and tweens it back to full
 * scale over 0.2 seconds. Both the close box and the OK button deactivate the object again.
 */
using UnityEngine;

public partial class GUI_BasicInformationWindow : MonoBehaviour
{
	[SerializeField]
	private Transform windowLayer;

	[SerializeField]
	private UILabel yTitleLabel;

	[SerializeField]
	private UILabel yMessageLabel;

	[SerializeField]
	private UIWidget ySizePanel;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
		// The scale is reset on every enable, so each new Show replays the pop-in from 0.9, even
		// if an earlier tween stopped partway.
		this.windowLayer.localScale = Vector3.one * 0.9f;
		iTween.ScaleTo(this.windowLayer.gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.one,
			"islocal",
			true,
			"time",
			0.2f,
			"easetype",
			iTween.EaseType.easeOutCubic
		}));
	}

	public void Show(string title, string message)
	{
		this.yTitleLabel.text = title;
		this.yMessageLabel.text = message;
		base.gameObject.SetActive(true);
	}

	public Vector2 WindowSize
	{
		get
		{
			// Widget sizes are integers. The setter truncates, so 120.7 becomes 120.
			return new Vector2((float)this.ySizePanel.width, (float)this.ySizePanel.height);
		}
		set
		{
			this.ySizePanel.width = (int)value.x;
			this.ySizePanel.height = (int)value.y;
		}
	}

	public void OnClickCloseBox()
	{
		this.CloseWindow();
	}

	public void OnClickOkButton()
	{
		this.CloseWindow();
	}

	private void CloseWindow()
	{
		base.gameObject.SetActive(false);
	}
}
