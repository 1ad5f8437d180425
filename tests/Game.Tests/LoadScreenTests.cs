/*
 * Drives the loading screen's progress, fade-out and rotating texts on the engine loop and reads
 * back what they set.
 */
using UnityEngine;
using Xunit;

public class LoadScreenTests
{
	/// <summary>
	/// Finds a direct child by name; a missing child gives null from Find, and so a
	/// NullReferenceException here.
	/// </summary>
	static T Part<T>(Component owner, string field) => owner.transform.Find(field).GetComponent<T>();

	[Fact]
	public void ProgressCountsUpAndHidingFadesThePartsOut()
	{
		Device.NewStart();
		GUI_LoadB load = EngineLoop.CreateSceneObject<GUI_LoadB>();

		load.showProgress("データをダウンロードしています", new[] { "しばらくお待ちください" }, 8, new[] { "tip" });
		load.updateProgress(2);

		Assert.Equal("2 / 8", Part<UILabel>(load, "m_labelCount").text);
		// Step 2 of 8 fills the bar to 2 / 8 = 0.25.
		Assert.Equal(0.25f, Part<UIProgressBar>(load, "m_progressBar").value);
		Assert.True(load.transform.Find("m_progressParts").gameObject.activeSelf);
		load.hideProgress();
		// The fade gets 0.6 seconds of frames before the parts and the top panel's alpha are
		// checked.
		EngineLoop.Run(0.6f);
		Assert.False(load.transform.Find("m_progressParts").gameObject.activeSelf);
		Assert.Equal(0f, Part<UIPanel>(load, "m_top").alpha);
	}

	[Fact]
	public void ShownAgainTheTextsStillStepOnceAFrameInOrder()
	{
		Device.NewStart();
		GUI_LoadB_ChangeText text = EngineLoop.CreateSceneObject<GUI_LoadB_ChangeText>();
		UILabel message = Part<UILabel>(text, "labelMessage");

		text.show("", new[] { "a", "b", "c" }, false);
		// Two shows with no frame between leave the label on the second text, and one frame steps
		// it to the third.
		text.show("", new[] { "a", "b", "c" }, false);
		Assert.Equal("b", message.text);
		EngineLoop.Frame();
		Assert.Equal("c", message.text);
	}
}
