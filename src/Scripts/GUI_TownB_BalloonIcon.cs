/*
 * Balloon variant that shows one of four icon sprites and an optional remaining-time label.
 * Setting iconType hides the current icon before it shows the new one. SetTimeSpan shows the
 * label, and disabling the balloon hides it again.
 */
using UnityEngine;

public partial class GUI_TownB_BalloonIcon : GUI_TownB_Balloon
{
	[SerializeField] private UISprite	uvBalloonSprite = null;
	[SerializeField] private UISprite	uvExclamationIcon = null;
	[SerializeField] private UISprite	uvCrackerIcon = null;
	[SerializeField] private UISprite	uvJewelIcon = null;
	[SerializeField] private UISprite	uvTreasureBoxIcon = null;
	[SerializeField] private UILabel	uvTimeLabel = null;

	/// <summary>表示中のアイコン</summary>
	private UISprite	iconSprite = null;

	/// <summary>表示するアイコンの種類</summary>
	public Share.BALLOON_ICON_TYPE iconType
	{
		set {
			if (iconSprite != null) {
				iconSprite.gameObject.SetActive(false);
			}

			// A value with no case keeps the previous sprite, which the check below turns back on.
			switch (value) {
			case Share.BALLOON_ICON_TYPE.EXCLAMATION:
				iconSprite = uvExclamationIcon;
				break;

			case Share.BALLOON_ICON_TYPE.CRACKER:
				iconSprite = uvCrackerIcon;
				break;

			case Share.BALLOON_ICON_TYPE.JEWEL:
				iconSprite = uvJewelIcon;
				break;

			case Share.BALLOON_ICON_TYPE.TREASURE_BOX:
				iconSprite = uvTreasureBoxIcon;
				break;
			}

			if (iconSprite != null) {
				iconSprite.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Hiding the label here means a re-shown balloon shows no old time until SetTimeSpan is
	/// called.
	/// </summary>
	protected override void OnDisable()
	{
		uvTimeLabel.gameObject.SetActive(false);
	}

	public int SetDepth(int depth)
	{
		// Icons share one depth above the balloon; e.g. from 10 the balloon gets 10, the icons 11,
		// and 12 is returned for the next widget.
		uvBalloonSprite.depth = depth++;
		uvExclamationIcon.depth = depth;
		uvCrackerIcon.depth = depth;
		uvJewelIcon.depth = depth;
		uvTreasureBoxIcon.depth = depth;
		return depth+1;
	}

	/// <summary>残り時間を表示する。</summary>
	/// <param name="span">残り時間</param>
	public void SetTimeSpan(System.TimeSpan span)
	{
		uvTimeLabel.gameObject.SetActive(true);
		// Hours fold into minutes and the minutes are not padded; e.g. 1h05m07s shows あと 65:07.
		uvTimeLabel.text = string.Format("あと {0}:{1:d2}", span.Hours * 60 + span.Minutes, span.Seconds);
	}
}
