using UnityEngine;
using Xunit;

public class OptionTests
{
	[Fact]
	public void BgmSliderStepSetsTheMasterVolumeAndAStartLaterReadsItBack()
	{
		Device.NewStart();
		SoundPlayer sound = EngineLoop.CreateSceneObject<SoundPlayer>();
		kgSlider bgm = EngineLoop.CreateSceneObject<kgSlider>();
		bgm.onChanged += OptionData.SetBGMVol;
		EngineLoop.Frame();

		Device.Tap(bgm.transform.Find("bakUp").gameObject);

		Assert.Equal(0.1f, bgm.value, 3);
		Assert.Equal(0.1f, sound.BGMMasterVolume, 3);
		Device.Restart();
		Assert.Equal(0.1f, OptionData.GetBGMVol(), 3);
	}

	[Fact]
	public void StoredVolumeOutOfRangeFallsBackToTheDefault()
	{
		Device.NewStart();
		EngineLoop.CreateSceneObject<SoundPlayer>();
		PlayerPrefs.SetFloat("SEVol", 3f);

		Assert.Equal(0.5f, OptionData.GetSEVol());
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
