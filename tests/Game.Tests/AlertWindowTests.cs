/*
 * Shows an alert placed under a depth-5 panel at depth 50, then checks that accepting it runs the
 * callback, hides the alert and sets the panel back to 5.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AlertWindowTests
{
	[Fact]
	public void AcceptRunsTheCallbackClosesTheAlertAndGivesThePanelItsDepthBack()
	{
		Device.NewStart();
		UIPanel panel = EngineLoop.CreateSceneObject<UIPanel>();
		panel.depth = 5;
		GUI_TownB_AlertWindow alert = EngineLoop.CreateSceneObject<GUI_TownB_AlertWindow>();
		// Parented in place, then hidden and settled by one frame, so ShowDepth opens it from an
		// inactive state.
		alert.transform.SetParent(panel.transform, false);
		alert.gameObject.SetActive(false);
		EngineLoop.Frame();
		bool accepted = false;

		alert.ShowDepth("確認", "よろしいですか？", 50, new List<EventDelegate> { new EventDelegate(() => accepted = true) });
		EngineLoop.Frame();

		Assert.True(alert.gameObject.activeSelf);
		Assert.Equal("確認", alert.transform.Find("yLabelTitle").GetComponent<UILabel>().text);
		Assert.Equal(50, panel.depth);

		alert.OnClickAccept();

		Assert.True(accepted);
		Assert.False(alert.gameObject.activeSelf);
		Assert.Equal(5, panel.depth);
	}
}
