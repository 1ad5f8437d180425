/*
 * Drives the option panel and its stored settings: one tap on the BGM slider's up button moves the
 * slider and the sound player's master volume, the push-off button shows its notice, and both
 * settings persist across a restart, while a stored volume out of range falls back to the default.
 */
using UnityEngine;
using Xunit;

public class OptionTests
{
	[Fact]
	public void OptionPanelsBgmStepSetsTheMasterVolumeAndPushButtonsToggleTheSettingForTheNextStart()
	{
		Device.NewStart();
		// Created before the panel, so the volume tap has a player whose master volume it can set.
		SoundPlayer sound = EngineLoop.CreateSceneObject<SoundPlayer>();
		GameObject panel = EngineLoop.CreateSceneRoot("Option");
		foreach (string button in new[] { "m_pushNotifyOnBt", "m_pushNotifyOffBt" })   // each button shows an "Active" mark when chosen
		{
			GameObject bt = new GameObject(button);
			bt.transform.SetParent(panel.transform);
			new GameObject("Active", typeof(UISprite)).transform.SetParent(bt.transform);
		}
		GUI_TownB_Option option = (GUI_TownB_Option)EngineLoop.AddSceneComponent(panel, typeof(GUI_TownB_Option));
		option.gameObject.SetActive(true);   // opened: the town it refers to hides every content at first
		EngineLoop.Frame();
		Transform bgm = option.transform.Find("m_bgmVol");

		Device.Tap(bgm.Find("bakUp").gameObject);
		Device.Tap(option.transform.Find("m_pushNotifyOffBt").gameObject);

		// Compared to three decimal places, since a float volume step need not land exactly on
		// 0.6.
		Assert.Equal(0.6f, bgm.GetComponent<kgSlider>().value, 3);
		Assert.Equal(0.6f, sound.BGMMasterVolume, 3);
		Assert.True(option.transform.Find("m_iosNotifyOffMessage").gameObject.activeSelf);
		Device.Restart();
		Assert.Equal(0.6f, OptionData.GetBGMVol(), 3);
		Assert.False(OptionData.GetPushNotification());
	}

	[Fact]
	public void StoredVolumeOutOfRangeFallsBackToTheDefault()
	{
		Device.NewStart();
		EngineLoop.CreateSceneObject<SoundPlayer>();
		PlayerPrefs.SetFloat("SEVol", 3f);

		Assert.Equal(0.5f, OptionData.GetSEVol());
		// The fallback is written back, so the stored 3 no longer remains.
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("SEVol"));
	}

	[Fact]
	public void PushSettingIsOnUntilTurnedOff()
	{
		Device.NewStart();
		Assert.True(OptionData.GetPushNotification());
		OptionData.SetPushNotification(false);
		Device.Restart();
		Assert.False(OptionData.GetPushNotification());
	}
}
