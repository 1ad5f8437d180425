/*
 * Static helpers on a partial singleton MonoBehaviour: they cap times at the shared clock, check
 * friend codes and the PvP ranking window, check that the troop image files named in the expansion
 * lists exist at their listed lengths, and take snapshots of collections before an update.
 * PreUpdateNewAll sets a flag and fills six snapshots. PostUpdateNewAll passes those snapshots to
 * PostUpdateNewFlags only while that flag is set, then clears it, so the two calls must be made in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Share;
using UnityEngine;

public partial class RexOnlineProc : SingletonMonoBehaviour<RexOnlineProc>
{
	private static List<int> friendCodeList = new List<int>();

	private static bool pvpRankingActive;

	private static DateTime pvpRankingEndTime;

	private static bool isPreUpdatedNewAll;

	private static List<ItemStoreData> weaponMaterialStoreDataList;

	private static List<ItemStoreData> evolutionMaterialStoreDataList;

	/// <summary>
	/// Returns the earlier of the two times, so a client clock ahead of ShareTime.Now is capped at
	/// now.
	/// </summary>
	public static DateTime GetLastTime(DateTime clientTime)
	{
		if (ShareTime.Now.CompareTo(clientTime) < 0)
		{
			return ShareTime.Now;
		}
		return clientTime;
	}

	public static bool IsFriend(int userKey)
	{
		int findKey = userKey;
		// Linear scan of friendCodeList; the anonymous delegate captures the local findKey.
		return friendCodeList.Exists(delegate(int value)
		{
			return value == findKey;
		});
	}

	/// <summary>
	/// Null for numbers of zero or below, or when ShareTroopsDB has no information for the number.
	/// </summary>
	private static TroopsData SafeGetTroopsData(int troopsNo)
	{
		if (troopsNo <= 0)
		{
			return null;
		}
		TroopsInformation troopsInfoByNo = ShareTroopsDB.inst.GetTroopsInfoByNo(troopsNo);
		if (troopsInfoByNo != null)
		{
			return new TroopsData(troopsNo);
		}
		return null;
	}

	public static bool IsPvpRankingOpen()
	{
		// Equal to now still counts as open.
		if (pvpRankingActive && pvpRankingEndTime >= ShareTime.Now)
		{
			return true;
		}
		return false;
	}

	public static void SendTutorialCheckPoint(int _tutorialID)
	{
		if (IsEnabled())
		{
			Instance.StartCoroutine(Title_SendTutorialCheckPoint(_tutorialID, null));
		}
	}

	public static bool CheckExpandFiles()
	{
		// && short-circuits, so list "b" is not read when "a" fails.
		if (CheckExpandFile("a") && CheckExpandFile("b"))
		{
			return true;
		}
		return false;
	}

	private static bool CheckExpandFile(string suffix)
	{
		string text = (SharePathManager.instance.GetTroopsImgPath() + "img_" + suffix + ".lst").Replace("file://", string.Empty);
		if (File.Exists(text))
		{
			XmlDocument xmlDocument = new XmlDocument();
			// With a null resolver, external resources referenced by the list file are not loaded.
			xmlDocument.XmlResolver = null;
			string xml = string.Empty;
			xml = File.ReadAllText(text);
			xmlDocument.LoadXml(xml);
			XmlNode documentElement = xmlDocument.DocumentElement;
			XmlNodeList childNodes = documentElement.ChildNodes;
			// Each child needs FileName and FileLengh nodes; a missing node throws, and a
			// non-integer length makes int.Parse throw. One missing or wrong-sized file fails the
			// whole list, while a list with no entries passes.
			foreach (XmlNode item in childNodes)
			{
				string text2 = (SharePathManager.instance.GetTroopsImgPath() + item.SelectSingleNode("FileName").InnerText).Replace("file://", string.Empty);
				int num = int.Parse(item.SelectSingleNode("FileLengh").InnerText);
				if (!File.Exists(text2))
				{
					return false;
				}
				FileInfo fileInfo = new FileInfo(text2);
				if (fileInfo.Length != num)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	public static int Download_CheckFile()
	{
		int version = RS.Resource.GetVersion();
		int resVer = RS.Save.getResVer();
		int num = 0;
		// Returns 1 when the version is -1, differs from the saved version, or the expansion check
		// fails; otherwise 0.
		if (version == -1 || version != resVer)
		{
			num = 1;
		}
		if (!CheckExpandFiles())
		{
			num = 1;
		}
		return num;
	}

	public static void PreUpdateNewAll()
	{
		isPreUpdatedNewAll = true;
		PreUpdateNewFlags(0);
		PreUpdateNewFlags(1);
		PreUpdateNewFlags(2);
		PreUpdateNewFlags(3);
		PreUpdateNewFlags(4);
		PreUpdateNewFlags(5);
	}

	public static void PostUpdateNewAll()
	{
		if (isPreUpdatedNewAll)
		{
			PostUpdateNewFlags(0);
			PostUpdateNewFlags(1);
			PostUpdateNewFlags(2);
			PostUpdateNewFlags(3);
			PostUpdateNewFlags(4);
			PostUpdateNewFlags(5);
		}
		// Cleared even when Pre never ran, so a repeated Post without a new Pre skips all six
		// flags.
		isPreUpdatedNewAll = false;
	}

	private static void PreUpdateNewFlags(int flagNum)
	{
		switch (flagNum)
		{
		case 0:
		{
			// Each troop Uid is turned into a unique index with the TROOPS type.
			troopsUIdxList = new List<long>();
			TroopsData[] dataSet2 = ShareTroopsDB.inst.GetDataSet();
			for (int j = 0; j < dataSet2.Length; j++)
			{
				troopsUIdxList.Add(GetuIdx(dataSet2[j].Uid, uIdxType.TROOPS));
			}
			break;
		}
		case 1:
		{
			guardianUIdxList = new List<long>();
			GuardianData[] guardianDataSet = ShareDefenseDB.ins.GetGuardianDataSet();
			for (int i = 0; i < guardianDataSet.Length; i++)
			{
				guardianUIdxList.Add(GetuIdx(guardianDataSet[i].UniqNo, uIdxType.GUARDIAN));
			}
			break;
		}
		case 2:
			itemUIdxList = new List<long>(deviItemList.Keys);
			break;
		case 3:
			// Cases 3 to 5 each build a new list, replacing the previous snapshot.
			weaponStoreDataList = new List<ItemStoreData>();
			weaponStoreDataList.AddRange(ShareItemDB.Instance.GetWeaponStoreList());
			break;
		case 4:
			weaponMaterialStoreDataList = new List<ItemStoreData>();
			weaponMaterialStoreDataList.AddRange(ShareItemDB.Instance.GetWeaponMaterialStoreList());
			break;
		case 5:
			evolutionMaterialStoreDataList = new List<ItemStoreData>();
			evolutionMaterialStoreDataList.AddRange(ShareItemDB.Instance.GetEvolutionMaterialStoreList());
			break;
		}
	}
}
