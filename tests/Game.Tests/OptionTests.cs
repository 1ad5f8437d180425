using UnityEngine;
using Xunit;

public class OptionTests
{
	[Fact]
	public void BgmSliderStepSetsTheMasterVolumeAndAStartLaterReadsItBack()
	{
		Player.NewStart();
		SoundPlayer sound = EngineLoop.CreateSceneObject<SoundPlayer>();
		kgSlider bgm = EngineLoop.CreateSceneObject<kgSlider>();
		bgm.onChanged += OptionData.SetBGMVol;
		EngineLoop.Frame();

		Player.Tap(bgm.transform.Find("bakUp").gameObject);

		Assert.Equal(0.1f, bgm.value, 3);
		Assert.Equal(0.1f, sound.BGMMasterVolume, 3);
		Player.Restart();
		Assert.Equal(0.1f, OptionData.GetBGMVol(), 3);
	}

	[Fact]
	public void StoredVolumeOutOfRangeFallsBackToTheDefault()
	{
		Player.NewStart();
		EngineLoop.CreateSceneObject<SoundPlayer>();
		PlayerPrefs.SetFloat("SEVol", 3f);

		Assert.Equal(0.5f, OptionData.GetSEVol());
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("SEVol"));
	}

	[Fact]
	public void PushSettingIsOnUntilTurnedOff()
	{
		Player.NewStart();
		Assert.True(OptionData.GetPushNotification());
		OptionData.SetPushNotification(false);
		Player.Restart();
		Assert.False(OptionData.GetPushNotification());
	}
}
