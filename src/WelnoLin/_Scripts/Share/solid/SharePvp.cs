/*
 * Fronts PvP requests for banners, battle histories, rankings and the PvP on/off status through
 * one lazily created shared instance. Each request method starts a RexOnlineProc coroutine when
 * RexOnlineProc.IsEnabled() is true. Otherwise it answers at once from the ShareDummyData assigned
 * through shareDummyData. Either way the result arrives through the callback rather than a return
 * value, so callers must not assume the callback has run when the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using evrovel.unity.linq;
using Share;

public class SharePvp
{
	private ShareDummyData _shareDummyData;

	/// <summary>
	/// Shared instance, built on first read of Instance and cleared by RemoveInstance.
	/// </summary>
	private static SharePvp instance;

	public static SharePvp Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SharePvp();
			}

			return instance;
		}
	}

	/// <summary>
	/// After this call the next Instance read builds a new object whose dummy data is null until
	/// assigned again, so offline requests fall back to empty or NOT_FOUND answers.
	/// </summary>
	public static void RemoveInstance()
	{
		instance = null;
	}

	public ShareDummyData shareDummyData
	{
		set
		{
			_shareDummyData = value;
		}
		get
		{
			return _shareDummyData;
		}
	}

	private SharePvp()
	{
		Awake();
	}

	private void Awake()
	{

	}

	/// <summary>
	/// Must be driven as a coroutine, because it yields on each download. The callback receives an
	/// array of bannerCount entries, where an entry whose download failed stays null.
	/// </summary>
	public System.Collections.IEnumerator GetBannerAsync(Action<Share.BannerData[]> action)
	{
		int bannerCount = 1;
		Share.BannerData[] result = new Share.BannerData[bannerCount];
		for (int bannerIndex = 0, max = bannerCount; bannerIndex < max; ++bannerIndex)
		{
			// With bannerIndex 0 the file name is "vs_0001.unity3d": the D4 format pads the
			// one-based index to four digits.
			string url = string.Format("{0}vs_{1:D4}.unity3d", SharePathManager.instance.GetPvpBannerPath(), bannerIndex + 1);
			Debug.Log("pvp banner : " + url);
			var www = new WWW(url);
			yield return www;

			// A failed download skips only this slot. The loop and the final callback still run.
			if (!string.IsNullOrEmpty(www.error))
			{
				continue;
			}

			result[bannerIndex] = new Share.BannerData(www.assetBundle, RexOnlineProc.infoURL);
		}
		action(result);
	}
	public void GetHistoriesAsync(Action<Share.PvpHistoryData[], Share.PvpHistoryData[], Share.SERVER_CODE> action)
	{
		if (RexOnlineProc.IsEnabled())
		{
			// The coroutine is hosted on the RexOnlineProc instance, so it only runs while that
			// object is active.
			RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.PvP_GetHistories(action));
		}
		else
		{
			// Without dummy data both lists are empty arrays rather than null, and the code is
			// still OK.
			Share.PvpHistoryData[] dataAcquired = _shareDummyData != null ? _shareDummyData.pvpData.historiesAcquired : new Share.PvpHistoryData[0];
			Share.PvpHistoryData[] dataDefensed = _shareDummyData != null ? _shareDummyData.pvpData.historiesDefensed : new Share.PvpHistoryData[0];
			action(dataAcquired, dataDefensed, Share.SERVER_CODE.OK);
		}
	}
	/// <summary>
	/// The two overloads are chosen by enum type and both delegate to ResultTextData, which
	/// PvpHistoryData.GetResultString relies on.
	/// </summary>
	public string ToString(Share.PVP_DEFENSE_RESULT result)
	{
		return ResultTextData.GetPvpResultHistoryText(result);
	}
	public string ToString(Share.PVP_ATTACK_RESULT result)
	{
		return ResultTextData.GetPvpResultHistoryText(result);
	}

	/// <summary>
	/// ランキング情報取得
	/// </summary>
	public void GetPvpRankingInfoAsync(Share.Action<Share.PvpRankingInformation, Share.PvpRankingData[], int,
		Share.SERVER_PVP_CODE, Share.SERVER_CODE> action)
	{
		if (RexOnlineProc.IsEnabled())
		{
			RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.PvP_GetPvpRankingInfo(action));
		}
		else if (_shareDummyData != null)
		{
			Share.SERVER_PVP_CODE pvpCode = Share.SERVER_PVP_CODE.OK;
			// An empty dummy ranking is reported as PVP_NOT_USER while the server code stays OK.
			if (_shareDummyData.pvpRankingData.Length == 0)
			{
				pvpCode = Share.SERVER_PVP_CODE.PVP_NOT_USER;
			}

			// 100個の情報に絞る
			Share.PvpRankingData[] filterRankingData;
			int selfRankingIndex = 0;
			// Finds the player's own row as the first entry with viewFlag set; -1 means it is
			// absent.
			int selfRankingPvpIndex = kgLinq.kgIndexOf(_shareDummyData.pvpRankingData, (v) => v.viewFlag);
			if (selfRankingPvpIndex == -1)
			{
				// 自分のデータが見つからない
				filterRankingData = new Share.PvpRankingData[0];
			}
			else
			{
				// Takes a 100-row window placed so the player's row sits near position 69. For
				// example, own index 100 skips 31 rows, keeps rows 31 to 130 and yields
				// selfRankingIndex 69. Own index 20 gives a negative skip, which Skip treats as
				// zero, so rows 0 to 99 are kept and selfRankingIndex stays 20.
				filterRankingData = _shareDummyData.pvpRankingData.Skip(selfRankingPvpIndex + 1 - 70).Take(100).ToArray();
				selfRankingIndex = selfRankingPvpIndex - Mathf.Max(0, selfRankingPvpIndex + 1 - 70);
			}
			action(_shareDummyData.pvpRankingInformation, filterRankingData, selfRankingIndex, pvpCode, Share.SERVER_CODE.OK);
		}
		else
		{
			// Neither online nor dummy data: null data, index -1 and NOT_FOUND.
			action(null, null, -1, Share.SERVER_PVP_CODE.OK, Share.SERVER_CODE.NOT_FOUND);
		}
	}

	/// <summary>
	/// ランキング情報取得(フィルター/スクロール時)
	/// </summary>
	public void GetPvpRankingDataAsync(Share.PvpGetRankingPostData postData, Share.Action<Share.PvpRankingData[], int, int,
		Share.SERVER_PVP_CODE, Share.SERVER_CODE> action)
	{
		if (RexOnlineProc.IsEnabled())
		{
			RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.PvP_GetPvpRankingData(postData, action));
		}
		else if (_shareDummyData != null)
		{
			// Start row used when a non-SELF request's StartIdx is at or past the end of the dummy
			// list.
			int filterPageIndex = 30;
			if (postData.fetchType == Share.PVP_FETCH_TYPE.SELF)
			{
				int searchIndex = evrovel.unity.linq.kgLinq.kgIndexOf(_shareDummyData.pvpRankingData, (v) => v.viewFlag);
				if (searchIndex == -1)
				{
					action(new Share.PvpRankingData[0], 0, 0, Share.SERVER_PVP_CODE.OK, Share.SERVER_CODE.OK);
					return;
				}
				// For SELF fetches the window starts 70 rows above the player. For example, own
				// index 100 starts at 30, and own index 40 gives -30, which is clamped below.
				filterPageIndex = searchIndex - 70;
			}
			else
			{
				if (postData.StartIdx < _shareDummyData.pvpRankingData.Length)
				{
					filterPageIndex = postData.StartIdx;
				}
			}
			// Keeps the start row non-negative, so the reported filterPageIndex is always 0 or
			// more.
			if (filterPageIndex < 0)
			{
				filterPageIndex = 0;
			}
			int filterCount = 100;
			Share.PvpRankingData[] filterRankingData = _shareDummyData.pvpRankingData.Skip(filterPageIndex).Take(filterCount).ToArray();
			// When ShareUtils.GetRandomBool(1, 1) returns true, the page is replaced by an empty
			// array even though the dummy list has rows.
			if (ShareUtils.GetRandomBool(1, 1))
			{
				filterRankingData = new Share.PvpRankingData[0];
			}
			int selfRankingPvpIndex = 0;
			if (postData.fetchType == Share.PVP_FETCH_TYPE.SELF)
			{
				// The index is relative to the returned page and is -1 when the player's row is
				// not on it. It stays 0 for non-SELF fetches.
				selfRankingPvpIndex = evrovel.unity.linq.kgLinq.kgIndexOf(filterRankingData, (v) => v.viewFlag);
			}
			action(filterRankingData, filterPageIndex, selfRankingPvpIndex, Share.SERVER_PVP_CODE.OK, Share.SERVER_CODE.OK);
		}
		else
		{
			// Mirrors the ranking-info fallback: null rows, -1 for both indices and NOT_FOUND.
			action(null, -1, -1, Share.SERVER_PVP_CODE.OK, Share.SERVER_CODE.NOT_FOUND);
		}
	}

	/// <summary>
	/// PVPON/OFF
	/// </summary>
	public void SetPvpStatusAsync(Share.PVP_TYPE type, Action<Share.SERVER_CODE> action)
	{
		if (RexOnlineProc.IsEnabled())
		{
			RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.PvP_SetPvpStatus(type, action));
		}
		else
		{
			// Offline, the status change is not stored anywhere; the callback just reports OK.
			action(Share.SERVER_CODE.OK);
		}
	}
}
