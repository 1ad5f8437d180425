/*
 * Drives one login-bonus icon: its sprite, its frame and its caption. Setting loginType picks the
 * sprite, and setting loginCount writes the count caption. Setting nonGetFlag shows or hides the
 * frame and switches the caption between the obtained text and the count. PlayGetAnim runs an
 * iTween value tween that shrinks and fades in the frame, then marks the caption obtained and
 * calls the supplied callback.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class GUI_TownB_LoginBonusIcon : MonoBehaviour
{
	private GUI_TownB_AlertLoginBonus.LoginBonusType				m_loginType;
	[SerializeField] UISprite	iconSprite;
	[SerializeField] UISprite	nonGetFrame;
	[SerializeField] UILabel	LoginBonusInfo;
	
	public GUI_TownB_AlertLoginBonus.LoginBonusType	loginType
	{
		get { return m_loginType; }
		set
		{
			m_loginType = value;

			// 種類ごとにスプライトを制御
			string spriteName = string.Empty;

			// Types not listed here leave the sprite name empty.
			switch (m_loginType)
			{
			case GUI_TownB_AlertLoginBonus.LoginBonusType.friendPoint:
				spriteName = "LoginReward_01";
				break;
			case GUI_TownB_AlertLoginBonus.LoginBonusType.gold:
				spriteName = "Gold_01";
				break;
			case GUI_TownB_AlertLoginBonus.LoginBonusType.jewel:
				spriteName = "LoginReward_02";
				break;
			case GUI_TownB_AlertLoginBonus.LoginBonusType.friendPointAndGold:
				spriteName = "LoginReward_03";
				break;
			}

			iconSprite.spriteName = spriteName;
		}
	}

	private bool							m_nonGetFlag;
	
	public bool nonGetFlag
	{
		get { return m_nonGetFlag; }
		set
		{
			m_nonGetFlag = value;
			
			// 獲得対象の場合、Frameは表示
			nonGetFrame.gameObject.SetActive (m_nonGetFlag);
			// The caption follows the flag: true shows the obtained text, and false restores the
			// count text.
			getInfo = value;
		}
	}
	
	private bool getInfo
	{
		set
		{
			// Obtained uses yellow text with an orange outline; otherwise both colours are white.
			LoginBonusInfo.color = value ? Color.yellow : Color.white;
			LoginBonusInfo.effectColor = value ? new Color(1f, 0.5f, 0f) : Color.white;

			if (value)
			{
				LoginBonusInfo.text = "獲得済み";
			}
			else
			{
				// Self-assignment reruns the loginCount setter, which rewrites the count caption.
				loginCount = loginCount;
			}
		}
	}
	
	public void PlayGetAnim(Action onCompleteCallback)
	{
		getInfo = false;
		// The frame sits at scale 5 and fully transparent during the 0.3 second delay.
		nonGetFrame.transform.localScale = new Vector3 (5f, 5f, 1f);
		nonGetFrame.alpha = 0f;

		// onupdate and oncomplete name methods on this object as strings, so renaming those
		// methods stops the tween from reaching them.
		Hashtable hash = iTween.Hash(
									"from",		0,
									"to",		1,
									"time",		0.5f,
									"delay",	0.3f,
									"easetype",	iTween.EaseType.easeInCubic,
									"onupdate",	"PlayGetAnimUpdate",
									"oncompleteparams",	onCompleteCallback,
									"oncomplete", "PlayGetAnimComplete");

        iTween.ValueTo(gameObject, hash);
	}

	void PlayGetAnimUpdate(float value)
	{
		// A value of 0 gives scale 4, 0.5 gives 2.5, and 1 gives 1, while alpha rises from 0 to 1.
		float scale = 4f - (3f * value);
		nonGetFrame.transform.localScale = new Vector3 (scale, scale, 1f);
		nonGetFrame.alpha = value;
	}

	void PlayGetAnimComplete(Action callback)
	{
		getInfo = true;
		// The callback is invoked without a null check, so PlayGetAnim needs a non-null action.
		callback ();
	}

	private int m_loginCount;

	public int	loginCount
	{
		get { return m_loginCount; }
		set 
		{
			m_loginCount	= value;
			LoginBonusInfo.text		= value + "回目";
		}
	}
	
}
