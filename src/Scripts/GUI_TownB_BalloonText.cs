/*
 * Text balloon whose label resizes to fit its text, with helpers that stack its widgets in draw
 * order.
 */
using UnityEngine;

public partial class GUI_TownB_BalloonText : GUI_TownB_Balloon
{
	[SerializeField] private UISprite	backSprite = null;
	[SerializeField] private UISprite	underBackSprite = null;
	[SerializeField] private UILabel	textLabel = null;

	public string	text {
		set {
			this.textLabel.text = value;
			this.textLabel.AssumeNaturalSize();
		}
	}

	/// <summary>
	/// The widgets take consecutive depths; from 5 they get 5, 6 and 7, and 8 is returned for the
	/// next widget.
	/// </summary>
	public int SetDepth(int depth)
	{
		backSprite.depth	= depth++;
		underBackSprite.depth	= depth++;
		textLabel.depth		= depth++;
		return depth;
	}
}
