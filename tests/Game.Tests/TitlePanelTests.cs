/*
 * Checks that the title caution panel fires onSkip once between 4.5 and 5.5 seconds when left
 * alone, and exactly once more when shown again and tapped.
 */
using UnityEngine;
using Xunit;

public class TitlePanelTests
{
	[Fact]
	public void CautionSkipsItselfAfterFiveSecondsOrOnceWhenTapped()
	{
		Device.NewStart();
		GUI_TitleB_Caution caution = EngineLoop.CreateSceneObject<GUI_TitleB_Caution>();
		int skips = 0;
		caution.onSkip += () => skips++;

		caution.show();
		EngineLoop.Run(4.5f);
		Assert.Equal(0, skips);
		EngineLoop.Run(1f);
		Assert.Equal(1, skips);

		caution.show();
		Device.Tap(caution.transform.Find("_btSkip").gameObject);
		EngineLoop.Run(6f);
		Assert.Equal(2, skips);
	}
}
