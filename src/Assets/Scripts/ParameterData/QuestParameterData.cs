/*
 * Loads the quest parameter asset and turns its rows into runtime quest and stage records. It also
 * serves drop tables, per-stage message timing and bonus text from the same asset. Every static
 * accessor calls LoadAsset again, so this class keeps no cached copy. LoadQuestInfos has to run
 * before LoadStageInfos, because a stage is kept only when its QuestNo matches a quest returned
 * there. Quest and stage rows share abstract bases, and each subtype's virtual Convert picks its
 * own QUEST_TYPE and, for stages, its open condition. Rows whose No is 0 are skipped by both
 * conversions.
 */
using Ionic.Zlib;
using RS;
using Share;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestParameterData : ScriptableObject
{

	public static string AssetPath = "GameData/QuestParameterDataAsset";
	public const int CachedVersion = 1;

	public QuestParameterData.NormalQuestParam[] NormalQuestParams;
	public QuestParameterData.TechnicalQuestParam[] TechnicalQuestParams;
	public QuestParameterData.SpecialQuestParam[] SpecialQuestParams;
	public QuestParameterData.NormalStageParam[] NormalStageParams;
	public QuestParameterData.TechnicalStageParam[] TechnicalStageParams;
	public QuestParameterData.SpecialStageParam[] SpecialStageParams;
	public QuestParameterData.DropParam[] DropParams;
	public QuestParameterData.MessegeTimingParam[] MessegeTimingParams;
	public QuestParameterData.QuestBonusTextParam[] QuestBonusTextParams;


	public static QuestParameterData LoadAsset()
	{
		// The `as` cast yields null when the loaded object is not a QuestParameterData, so callers
		// test the result before reading any array.
		return RexAssetBundle.Load(AssetPath, "GameData") as QuestParameterData;
	}


	public static QuestInformation[] LoadQuestInfos()
	{
		List<QuestInformation> list = new List<QuestInformation>();
		QuestParameterData questParameterData = QuestParameterData.LoadAsset();
		// Unity's bool conversion on an Object is false for a null or destroyed asset, and in that
		// case the result is an empty array. Output order is normal quests, then technical, then
		// special, each in asset order.
		if (questParameterData)
		{
			list.AddRange((from q in questParameterData.NormalQuestParams
					where q.No != 0
					select q.Convert()).ToArray<QuestInformation>());
			list.AddRange((from q in questParameterData.TechnicalQuestParams
					where q.No != 0
					select q.Convert()).ToArray<QuestInformation>());
			list.AddRange((from q in questParameterData.SpecialQuestParams
					where q.No != 0
					select q.Convert()).ToArray<QuestInformation>());
		}
		return list.ToArray();
	}


	public static StageInformation[] LoadStageInfos(QuestInformation[] questInfos)
	{
		List<StageInformation> list = new List<StageInformation>();
		QuestParameterData questParameterData = QuestParameterData.LoadAsset();
		if (questParameterData)
		{
			IEnumerable<QuestParameterData.StageParam> stageParams = questParameterData.NormalStageParams.Cast<QuestParameterData.StageParam>()
				.Concat(questParameterData.TechnicalStageParams.Cast<QuestParameterData.StageParam>())
				.Concat(questParameterData.SpecialStageParams.Cast<QuestParameterData.StageParam>());
			// A stage is kept only if its No is nonzero and some quest in questInfos has a
			// NoOnList equal to its QuestNo. Each stage scans questInfos linearly. A null
			// questInfos makes Any throw once a nonzero stage is reached. Convert(CachedVersion)
			// dispatches to the stage subtype, which supplies the quest type.
			list.AddRange((from s in stageParams
					where s.No != 0 && questInfos.Any(q => q.NoOnList == s.QuestNo)
					select s.Convert(CachedVersion)).ToArray<StageInformation>());
		}
		return list.ToArray();
	}


	public static QuestParameterData.DropParam[] GetDropParams()
	{
		QuestParameterData questParameterData = QuestParameterData.LoadAsset();
		QuestParameterData.DropParam[] result;
		if (questParameterData != null)
		{
			// Returns the asset's own array, so changes to its elements reach the loaded asset.
			// When the asset did not load, a new empty array is returned instead.
			result = questParameterData.DropParams;
		}
		else
		{
			result = new QuestParameterData.DropParam[0];
		}
		return result;
	}


	public static QuestParameterData.DropParam[] GetDropParamsByTabaleNo(int tableNo, int waveNo, SwipeSpawnPoint.SPAWN_UNIT_TYPE dropUnitType)
	{
		// All three keys must match. With no match, or no asset, the result is an empty array.
		return (from x in QuestParameterData.GetDropParams()
				where x.TableNo == tableNo && x.WaveNo == waveNo && x.DropUnitType == dropUnitType
				select x).ToArray<QuestParameterData.DropParam>();
	}


	public static QuestParameterData.MessegeTimingParam[] GetMessegeTimingParams()
	{
		QuestParameterData questParameterData = QuestParameterData.LoadAsset();
		QuestParameterData.MessegeTimingParam[] result;
		if (questParameterData != null)
		{
			result = questParameterData.MessegeTimingParams;
		}
		else
		{
			result = new QuestParameterData.MessegeTimingParam[0];
		}
		return result;
	}


	public static QuestParameterData.MessegeTimingParam GetMessegeTimingParamByStageNo(int stageNo)
	{
		// Returns the first row for the stage in asset order, or null when no row matches or the
		// asset is missing. Callers must check for null before using IsExist.
		return (from x in QuestParameterData.GetMessegeTimingParams()
				where x.StageNo == stageNo
				select x).FirstOrDefault<QuestParameterData.MessegeTimingParam>();
	}


	public static QuestParameterData.QuestBonusTextParam[] GetQuestBonusTextParams()
	{
		QuestParameterData questParameterData = QuestParameterData.LoadAsset();
		QuestParameterData.QuestBonusTextParam[] result;
		if (questParameterData != null)
		{
			result = questParameterData.QuestBonusTextParams;
		}
		else
		{
			result = new QuestParameterData.QuestBonusTextParam[0];
		}
		return result;
	}


	public static string GetQuestBonusText(QUEST_BONUS_TYPE type)
	{
		QUEST_BONUS_TYPE t = type;
		// Looks up by the enum's integer value, so a row with No 2 serves the bonus type whose
		// value is 2. A missing row gives an empty string rather than null.
		QuestParameterData.QuestBonusTextParam questBonusTextParam = (from x in QuestParameterData.GetQuestBonusTextParams()
				where x.No == (int)t
				select x).FirstOrDefault<QuestParameterData.QuestBonusTextParam>();
		string result;
		if (questBonusTextParam != null)
		{
			result = questBonusTextParam.Text;
		}
		else
		{
			result = string.Empty;
		}
		return result;
	}


	[Serializable]
	public abstract class QuestParam
	{
		public string QuestName;

		public int No;

		public int StageIcon;

		public int[] StageNos;

		public CLEAR_BONUS_TYPE ClearBonusType;

		public int ClearBonusValue;

		public int MessageNo;

		/// <summary>
		/// Defaults to -1, which iconPos treats as unset.
		/// </summary>
		public int IconPosition = -1;


		public abstract QuestInformation Convert();


		public WORLD_TYPE worldType
		{
			get
			{
				// A StageIcon that is a defined WORLD_TYPE value passes through. Any other number
				// is replaced by 5 before the cast, so an undefined StageIcon gives (WORLD_TYPE)5.
				return (WORLD_TYPE)(Enum.IsDefined(typeof(WORLD_TYPE), this.StageIcon) ? this.StageIcon : 5);
			}
		}


		public int iconPos
		{
			get
			{
				int result;
				// A negative IconPosition falls back to a zero-based position taken from No. For
				// example, No 3 with IconPosition -1 gives 2, while IconPosition 0 gives 0.
				if (this.IconPosition >= 0)
				{
					result = this.IconPosition;
				}
				else
				{
					result = this.No - 1;
				}
				return result;
			}
		}

	}




	[Serializable]
	public class NormalQuestParam : QuestParameterData.QuestParam
	{

		public const int MaxLimit = 5;

		public int NextQuestNo;


		public override QuestInformation Convert()
		{
			// Only normal quests pass a NextQuestNo; the technical and special versions pass 0 in
			// that slot.
			return new QuestInformation(this.QuestName, QUEST_TYPE.NORMAL, this.No, this.NextQuestNo, this.StageNos, this.ClearBonusType, this.ClearBonusValue, this.worldType, this.iconPos);
		}

	}




	[Serializable]
	public class TechnicalQuestParam : QuestParameterData.QuestParam
	{

		public const int MaxLimit = 10;


		public override QuestInformation Convert()
		{
			return new QuestInformation(this.QuestName, QUEST_TYPE.TECHNICAL, this.No, 0, this.StageNos, this.ClearBonusType, this.ClearBonusValue, this.worldType, this.iconPos);
		}

	}




	[Serializable]
	public class SpecialQuestParam : QuestParameterData.QuestParam
	{

		public const int MaxLimit = 5;

		public QuestParameterData.SpecialQuestParam.ConditionSettingsProperties ConditionSettings;


		public override QuestInformation Convert()
		{
			// Of the condition settings, only DayOfWeekNum reaches the QuestInformation. TimeNum
			// and the two date strings are not read here.
			return new QuestInformation(this.QuestName, QUEST_TYPE.SPECIAL, this.No, 0, this.StageNos, this.ClearBonusType, this.ClearBonusValue, this.worldType, this.iconPos)
			{
				conditionDayOfWeek = this.ConditionSettings.DayOfWeekNum
			};
		}


		[Serializable]
		public class ConditionSettingsProperties
		{

			public int DayOfWeekNum;

			public int TimeNum;

			public string SrartDate;

			public string EndDate;

		}

	}




	[Serializable]
	public abstract class StageParam
	{

		public string StageName;

		public int No;

		public int QuestNo;

		public int FirstOrLast;

		public bool UseBossIcon;

		public ELEMENT_TYPE ElementType;

		public int NextStegeNo;

		public int NormalQuestNo;

		public int ClearStageNo;

		public int ClearTime;

		public string ClearPopulationNum;

		public int StageDataNo;

		public int BattleCount;

        public string PopulationNum;

		public int LimitTime;

		public string LimitPopulationNum;

		public int TargetTime;

		public int GetFame;

		public int GetExp;

		public int GetGold;

		public int DropTableNo;

		public int NumberOfSortiesBonus;

		public int CleraTimeBonus;


		/// <summary>
		/// Each stage subtype implements this by calling the two-argument Convert with its own
		/// QUEST_TYPE and then setting an open condition.
		/// </summary>
		public abstract StageInformation Convert(int cachedVersion);


		public long clearPopulationNum
		{
			get
			{
				// The population fields are stored as strings and parsed on every read, with -1
				// passed as the fallback value.
				return ShareUtils.SafeToLong(this.ClearPopulationNum, -1L);
			}
		}


		public long populationNum
		{
			get
			{
				return ShareUtils.SafeToLong(this.PopulationNum, -1L);
			}
		}


		public long limitPopulationNum
		{
			get
			{
				return ShareUtils.SafeToLong(this.LimitPopulationNum, -1L);
			}
		}


		public StageClearReward reward
		{
			get
			{
				// A new StageClearReward is built on each access from the six reward fields.
				return new StageClearReward(this.GetFame, this.GetExp, this.GetGold, this.DropTableNo, this.NumberOfSortiesBonus, this.CleraTimeBonus);
			}
		}


		public StageInformation Convert(int cachedVersion, QUEST_TYPE questType)
		{
			int no = this.No;
			QUEST_TYPE type = questType;
			int version = cachedVersion;
			// The attack target cool time is always 0 for stages built from this asset.
			int attackTargetCoolTime = 0;
			bool useBossIcon = this.UseBossIcon;
			ELEMENT_TYPE elementType;
			// NONE is replaced by ALL, so a stage with no element set is reported as ALL.
			if (this.ElementType != ELEMENT_TYPE.NONE)
			{
				elementType = this.ElementType;
			}
			else
			{
				elementType = ELEMENT_TYPE.ALL;
			}
			// The clear-condition fields (NormalQuestNo, ClearStageNo, ClearTime and
			// ClearPopulationNum) are not passed here; only the technical subtype reads them.
			return new StageInformation(no, type, this.QuestNo, attackTargetCoolTime, useBossIcon, elementType, this.StageName, this.NextStegeNo, this.StageDataNo, this.BattleCount, this.populationNum, this.LimitTime, this.limitPopulationNum, this.TargetTime, this.reward);
		}

	}




	[Serializable]
	public class NormalStageParam : QuestParameterData.StageParam
	{

		public override StageInformation Convert(int cachedVersion)
		{
			StageInformation result = base.Convert(cachedVersion, QUEST_TYPE.NORMAL);
			// Normal stages get an explicit null open condition, and special stages do the same.
			result.SetOpenCondition(null);
			return result;
		}

	}




	[Serializable]
	public class TechnicalStageParam : QuestParameterData.StageParam
	{

		public override StageInformation Convert(int cachedVersion)
		{
			StageInformation stageInformation = base.Convert(cachedVersion, QUEST_TYPE.TECHNICAL);
			StageInformation stageInformation2 = stageInformation;
			int normalQuestNo = this.NormalQuestNo;
			int clearStageNo = this.ClearStageNo;
			int clearTime;
			// A ClearTime of 0 or below becomes -1, so 0 gives -1 and 90 stays 90. The population
			// requirement comes through clearPopulationNum, with -1 as its parse fallback.
			if (this.ClearTime > 0)
			{
				clearTime = this.ClearTime;
			}
			else
			{
				clearTime = -1;
			}
			stageInformation2.SetOpenCondition(new OpenCondition(normalQuestNo, clearStageNo, clearTime, this.clearPopulationNum));
			return stageInformation;
		}

	}




	[Serializable]
	public class SpecialStageParam : QuestParameterData.StageParam
	{

		public override StageInformation Convert(int cachedVersion)
		{
			StageInformation result = base.Convert(cachedVersion, QUEST_TYPE.SPECIAL);
			result.SetOpenCondition(null);
			return result;
		}

	}




	[Serializable]
	public class DropParam
	{

		public int TableNo;

		public int WaveNo;

		public SwipeSpawnPoint.SPAWN_UNIT_TYPE DropUnitType;

		public QuestParameterData.DropRateParam[] RateParams;

	}




	[Serializable]
	public class DropRateParam
	{

		public int Rate;

		public DropItemData.DROP_TYPE DropType;

		public int DropValue1;

		public int DropValue2;

	}




	[Serializable]
	public class MessegeTimingParam
	{

		public int StageNo;

		public int StageSelect;

		public int StageClear;

		public int StageClearAfterScenarioNo;


		public bool IsExist
		{
			get
			{
				// True when any of the three numbers is nonzero, so an all-zero row counts as
				// absent.
				return this.StageSelect != 0 || this.StageClear != 0 || this.StageClearAfterScenarioNo != 0;
			}
		}


		public int GetStegeTextNo(bool clearFlg)
		{
			int result;
			// When clearFlg is false this returns the stage-select text number; when it is true it
			// returns the stage-clear one.
			if (!clearFlg)
			{
				result = this.StageSelect;
			}
			else
			{
				result = this.StageClear;
			}
			return result;
		}


		public int GetScenarioNo()
		{
			return this.StageClearAfterScenarioNo;
		}

	}




	[Serializable]
	public class QuestBonusTextParam
	{

		public string Text;

		public int No;

	}

}
