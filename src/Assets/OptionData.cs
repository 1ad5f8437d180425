/*
 * Stores the BGM volume, the SE volume and a push-notification flag in PlayerPrefs, under the keys
 * in KEY_STR indexed by OPTION_KEY. Each setter writes and saves at once, and the volume setters
 * also pass the value to SoundPlayer. The getters repair their own keys: a missing key, or a
 * volume outside 0 to 1, is replaced by the default, written back and returned.
 */
using UnityEngine;
//===============================================================================
//	サウンド周りを扱う処理クラス
//===============================================================================
public static class OptionData
{
	#region Member variable
	/// <summary>
	/// The order must match OPTION_KEY: BGM_VOL is 0, SE_VOL is 1 and PUSH_NOTIFICATION is 2.
	/// </summary>
	private static string[] KEY_STR = new string[]
	{
		"BGMVol",
		"SEVol",
        "PushNotification",
	};

	//デフォルトサウンド設定
	private const float DEFAULT_VOL_BGM = 0.5f;
	private const float DEFAULT_VOL_SE  = 0.5f;
	private const float LIMIT_LOW 		= 0.0f;
	private const float LIMIT_URG 		= 1.0f;
    private const bool DEFAULT_ON_PUSH = true;
	#endregion

	public static void Init()
	{
		
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
	
	public static void Clean()
	{
		// Removes every PlayerPrefs key of the app, not only these three; the next getter calls
		// then write the defaults back.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}

	///BGM用音量
	public static void SetBGMVol(float vol)
	{
		PlayerPrefs.SetFloat(KEY_STR[(int)OPTION_KEY.BGM_VOL], vol);
		PlayerPrefs.Save();
		SoundPlayer.Instance.SetBGMMasterVolume(vol);
	}

	public static float GetBGMVol()
	{
		float bgm_vol = DEFAULT_VOL_BGM;

		// Even a first read changes the SoundPlayer BGM volume, because the default goes through
		// SetBGMVol.
		if(!PlayerPrefs.HasKey(KEY_STR[(int)OPTION_KEY.BGM_VOL]))
		{
			SetBGMVol(bgm_vol);
		}else{
			bgm_vol = PlayerPrefs.GetFloat(KEY_STR[(int)OPTION_KEY.BGM_VOL]);

			// Example: a stored 1.5 fails this check, so 0.5 is saved, sent to SoundPlayer and
			// returned.
			if(bgm_vol > LIMIT_URG || bgm_vol < LIMIT_LOW)
			{
				bgm_vol = DEFAULT_VOL_BGM;
				SetBGMVol(bgm_vol);
			}
		}
		return bgm_vol;
	}

	public static void SetBGMVolDefault()
	{
		SetBGMVol(DEFAULT_VOL_BGM);
		SoundPlayer.Instance.SetBGMMasterVolume(DEFAULT_VOL_BGM);
	}

	///SE用音量
	public static void SetSEVol(float vol)
	{
		PlayerPrefs.SetFloat(KEY_STR[(int)OPTION_KEY.SE_VOL], vol);
		PlayerPrefs.Save();
		SoundPlayer.Instance.SetSEMasterVolume(vol);
	}
	
	public static float GetSEVol()
	{
		float se_vol = DEFAULT_VOL_SE;
		
		if(!PlayerPrefs.HasKey(KEY_STR[(int)OPTION_KEY.SE_VOL]))
		{
			SetSEVol(se_vol);
		}else{
			se_vol = PlayerPrefs.GetFloat(KEY_STR[(int)OPTION_KEY.SE_VOL]);
			
			if(se_vol > LIMIT_URG || se_vol < LIMIT_LOW)
			{
				se_vol = DEFAULT_VOL_SE;
				SetSEVol(se_vol);
			}
		}
		return se_vol;
	}

	public static void SetSEVolDefault()
	{
		SetSEVol(DEFAULT_VOL_SE);
		SoundPlayer.Instance.SetSEMasterVolume(DEFAULT_VOL_SE);
	}

    ///プッシュ通知ON/OFFの保存
    public static void SetPushNotification(bool flg)
    {
        PlayerPrefs.SetInt(KEY_STR[(int)OPTION_KEY.PUSH_NOTIFICATION], (flg ? 1 : 0));
        PlayerPrefs.Save();
    }

    public static bool GetPushNotification()
    {
        int flg = 1;
        
        if(!PlayerPrefs.HasKey(KEY_STR[(int)OPTION_KEY.PUSH_NOTIFICATION]))
        {
            SetPushNotification(true);
        }else{
            flg = PlayerPrefs.GetInt(KEY_STR[(int)OPTION_KEY.PUSH_NOTIFICATION]);
        }
        // Any stored nonzero value reads as on, and a missing key is saved as on and reported as
        // on.
        return ((flg == 0) ? false : true);
    }

    public static void SetPushNotificationDefault()
    {
        SetPushNotification(DEFAULT_ON_PUSH);
    }

}

//===============================================================================
//	オプションの保存キー (KEY_STR の添字)
//===============================================================================
public enum OPTION_KEY
{
	/// <summary>
	/// These values are indices into OptionData's KEY_STR array.
	/// </summary>
	BGM_VOL = 0,
	SE_VOL = 1,
	PUSH_NOTIFICATION = 2,
}
