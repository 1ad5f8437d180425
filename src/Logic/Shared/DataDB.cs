/*
 * Holds the per-facility progression state for the barracks, plant and defense facilities,
 * together with the level table rows that state is built from. Each facility constructor looks up
 * its level's row in ShareFactoryDB and passes it to setData. setData copies that level's values,
 * then fetches the Level + 1 row for setNextLevelData, where a missing row marks the facility as
 * mastered. StartLevelUp stores a start time and raises the level-up flag. CompleteLevelUp(int)
 * clears the flag and reloads the rows for the new level. The remaining-time properties read
 * ShareTime.Now and the new-game tutorial state.
 */
using System;

namespace Share
{
	/// <summary>
	/// Shared state for one facility: the current level's values, the upgrade requirements taken
	/// from the next level's row, and a level-up in progress. Subclasses do the table lookups; this
	/// class only copies values out of FactoryLevelInformation rows.
	/// </summary>
	[Serializable]
	public abstract class FactoryBaseData
	{
		#region Field
		
		/// <summary>工房レベル</summary>
		[UnityEngine.SerializeField]
		private int _level;
		
		/// <summary>現在の最大待機者</summary>
		[UnityEngine.SerializeField]
		private int _currentToWait;

		/// <summary>次のレベルの最大待機数</summary>
		[UnityEngine.SerializeField]
		private int _nextToWait;
		
		/// <summary>工房のレベルアップ中フラグ</summary>
		[UnityEngine.SerializeField]
		private bool _isLevelUp;
		
		/// <summary>レベルアップに必要な時間</summary>
		[UnityEngine.SerializeField]
		private ShareTime _necessareyLevelUpTime;
		
		/// <summary>工房のレベルアップ開始時間</summary>
		[UnityEngine.SerializeField]
		private ShareTime _levelUpStartTime;
		
		/// <summary>アイテム最大所有数</summary>
		[UnityEngine.SerializeField]
		private int _maxOwnItemCount;
		
		/// <summary>全レベルの取得済みかフラグ</summary>
		private bool _isMaster;

		/// <summary>レベルアップに必要な資金</summary>
		[UnityEngine.SerializeField]
		private int _levelUpCost;
		
		#endregion
		
		/// <summary>コンストラクタ</summary>
		public FactoryBaseData()
		{
			// Only the time holders are created here. The int and bool fields stay at zero and
			// false until a subclass constructor calls setData.
			this._necessareyLevelUpTime = new ShareTime();
			this._levelUpStartTime = new ShareTime();
		}
		
		/// <summary>コンストラクタ</summary>
		[Obsolete("Use default constructor instead.")]
		public FactoryBaseData(int level, int currentToWait, int nextToWait, System.TimeSpan necessareyLevelUpTime)
		{
			// Values are set directly instead of from a table row, so MaxOwnItemCount, LevelUpCost
			// and IsMaster keep their defaults.
			this._level = level;
			this._currentToWait = currentToWait;
			this._nextToWait = nextToWait;
			this._necessareyLevelUpTime = new ShareTime(necessareyLevelUpTime);
			this._levelUpStartTime = new ShareTime();
		}

		/// <summary>工房レベル</summary>
		public int Level { get { return this._level; } }
		
		/// <summary>現在の最大待機</summary>
		public int CurrentToWait { get { return this._currentToWait; } }

		/// <summary>次のレベルの最大待機</summary>
		public int NextToWait { get { return this._nextToWait; } }
		
		/// <summary>工房のレベルアップ中フラグ</summary>
		public bool IsLevelUp { get { return this._isLevelUp; } }

		/// <summary>レベルアップに必要な時間</summary>
		public System.TimeSpan NecessareyLevelUpTime { get { return this._necessareyLevelUpTime.ToTimeSpan(); } }
		
		/// <summary>工房のレベルアップ開始時間</summary>
		public System.DateTime LevelUpStartTime {
			get { return this._levelUpStartTime.ToDateTime(); }
			// Writes into the existing ShareTime instance instead of replacing it.
			set { this._levelUpStartTime.setDateTime(value); }
		}
		
		/// <summary>工房のレベルアップ残り時間</summary>
		public System.TimeSpan LevelUpEndTime {
			get {
				System.DateTime startTime = this.LevelUpStartTime;
				System.TimeSpan necessareyTime = this.NecessareyLevelUpTime;
				System.DateTime now = ShareTime.Now;
				// While the new-game tutorial is unfinished, the full level-up duration is
				// returned whatever the stored start time is, so the reported value stays
				// constant.
				if (!ShareTutorial.NowInstance.GetNewGameTutorialData().IsFinished) {
					return necessareyTime;
				}
				System.TimeSpan remaining = startTime - now;
				// The result of startTime - now is clamped at zero. With a start 5 minutes before
				// now, the raw value is -5 minutes and zero is returned.
				if (remaining < System.TimeSpan.Zero) {
					remaining = System.TimeSpan.Zero;
				}
				return remaining;
			}
		}
		
		/// <summary>アイテム最大所有数</summary>
		public int MaxOwnItemCount { get { return this._maxOwnItemCount; } }

		/// <summary>レベルアップに必要な資金</summary>
		public int LevelUpCost { get { return this._levelUpCost; } }
		
		/// <summary>全レベルの取得済みかフラグ</summary>
		public bool IsMaster
		{
			// Unlike the other fields, the backing field has no SerializeField attribute, so
			// Unity's serializer does not store it. Its value comes only from setNextLevelData.
			get { return this._isMaster; }
			protected set { this._isMaster = value; }
		}
		
		/// <summary>各レベルの初期値を設定する</summary>
		public virtual void setData(FactoryLevelInformation levelInfo)
		{
			// Copies only the level and the item cap. The wait counts, cost and duration come from
			// the next level's row through setNextLevelData, which every override of setData calls
			// afterwards.
			this._level = levelInfo.Level;
			this._maxOwnItemCount = levelInfo.MaxOwnItemCount;
		}

		/// <summary>次のレベルの値を設定する</summary>
		protected virtual void setNextLevelData(FactoryLevelInformation nextLevelInfo)
		{
			// A null row means no higher level exists. The facility is flagged as mastered, and
			// the wait counts, cost and duration keep whatever the previous level left in them.
			if (nextLevelInfo == null)
			{
				this.IsMaster = true;
				return;
			}
			this.IsMaster = false;
			// These wait counts come from the next level's row, not the current one.
			this._currentToWait = nextLevelInfo.CurrentToWait;
			this._nextToWait = nextLevelInfo.NextToWait;
			this._levelUpCost = nextLevelInfo.RequireGold;
			this._necessareyLevelUpTime.copy(nextLevelInfo.NecessareyLevelUpTime);
		}

		/// <summary>レベルアップを開始する</summary>
		public void StartLevelUp(System.DateTime startTime)
		{
			// Nothing checks whether a level-up is already running, so a second call simply
			// overwrites the start time.
			this._isLevelUp = true;
			this._levelUpStartTime.setDateTime(startTime);
		}

		/// <summary>レベルアップを開始する</summary>
		public void StartLevelUp(long startTime)
		{
			this._isLevelUp = true;
			// Treats startTime as Unix seconds and stores the UTC DateTime. For example, 3600
			// becomes one hour after the Unix epoch.
			this._levelUpStartTime.setDateTime(DateTimeOffset.FromUnixTimeSeconds(startTime).UtcDateTime);
		}

		/// <summary>レベルアップを完了する</summary>
		public virtual void CompleteLevelUp(int level)
		{
			// The base version only clears the flag. The overrides use level to reload the table
			// rows for that level.
			this._isLevelUp = false;
		}

		/// <summary>レベルアップを完了する</summary>
		[Obsolete("Use CompleteLevelUp(int) instead.")]
		public virtual void CompleteLevelUp(FactoryBaseData nextData)
		{
			// Copies the level, the wait counts and the duration from another data object. The
			// item cap, the cost and IsMaster stay unchanged.
			this._isLevelUp = false;
			this._level = nextData.Level;
			this._currentToWait = nextData.CurrentToWait;
			this._nextToWait = nextData.NextToWait;
			this._necessareyLevelUpTime.copy(nextData._necessareyLevelUpTime);
		}
	}

	/// <summary>
	/// Barracks facility. It adds no fields, only the lookups into the barracks level table and the
	/// weapon recipes for the next level.
	/// </summary>
	[Serializable]
	public class BarracksData : FactoryBaseData
	{
		/// <summary>コンストラクタ</summary>
		public BarracksData(int level)
		{
			// Looks up this level's row; setData then fetches the Level + 1 row, so construction
			// needs both lookups.
			BarracksLevelInformation levelInfo = ShareFactoryDB.Instance.GetBarracksLevelInfoByLevel(level);
			this.setData(levelInfo);
		}

		/// <summary>コンストラクタ</summary>
		[Obsolete("Use BarracksData(int) instead.")]
		public BarracksData(int level, int currentToWait, int nextToWait, System.TimeSpan necessareyLevelUpTime)
			: base(level, currentToWait, nextToWait, necessareyLevelUpTime)
		{
		}

		/// <summary>次のレベルで作れる武器レシピ</summary>
		public WeaponRecipeParameterInformation[] NextLevelWeaponRecipeInfos
		{
			// Recomputed from the current Level on every read, so it follows level-ups without
			// caching.
			get { return ShareItemDB.Instance.GetWeaponRecipeInfosByBarracksLevel(this.Level + 1); }
		}

		public override void setData(FactoryLevelInformation levelInfo)
		{
			base.setData(levelInfo);
			// A null here, meaning no higher level, makes setNextLevelData mark the barracks as
			// mastered.
			BarracksLevelInformation nextLevelInfo = ShareFactoryDB.Instance.GetBarracksLevelInfoByLevel(this.Level + 1);
			this.setNextLevelData(nextLevelInfo);
		}

		public override void CompleteLevelUp(int level)
		{
			// The flag is cleared first. Then the new level's row replaces the current values and
			// the following row supplies the upgrade values.
			base.CompleteLevelUp(level);
			BarracksLevelInformation levelInfo = ShareFactoryDB.Instance.GetBarracksLevelInfoByLevel(level);
			this.setData(levelInfo);
			BarracksLevelInformation nextLevelInfo = ShareFactoryDB.Instance.GetBarracksLevelInfoByLevel(this.Level + 1);
			this.setNextLevelData(nextLevelInfo);
		}
	}

	/// <summary>
	/// Plant facility. It adds production capacity per level and a single production job: item,
	/// count, duration, start time, and producing and completed flags.
	/// </summary>
	[Serializable]
	public class PlantData : FactoryBaseData
	{
		/// <summary>最大生産数</summary>
		[UnityEngine.SerializeField]
		private int _maxProductionCount;

		/// <summary>次のレベルの最大生産数</summary>
		[UnityEngine.SerializeField]
		private int _nextMaxProductionCount;

		/// <summary>生産中フラグ</summary>
		[UnityEngine.SerializeField]
		private bool _isProducing;

		/// <summary>生産完了フラグ</summary>
		[UnityEngine.SerializeField]
		private bool _isProductionCompleted;

		/// <summary>生産中のアイテム番号</summary>
		[UnityEngine.SerializeField]
		private int _productionItemNo;

		/// <summary>生産数</summary>
		[UnityEngine.SerializeField]
		private int _productionCount;

		/// <summary>生産に必要な時間</summary>
		[UnityEngine.SerializeField]
		private ShareTime _productionTime;

		/// <summary>生産開始時間</summary>
		[UnityEngine.SerializeField]
		private ShareTime _productionStartTime;

		/// <summary>
		/// Set only by StartProduction, from its isSpecial argument.
		/// </summary>
		[UnityEngine.SerializeField]
		private bool _isSpecialProduction;

		/// <summary>コンストラクタ</summary>
		public PlantData(int level)
		{
			// The production time holders start empty; StartProduction later replaces them with
			// new instances.
			this._productionTime = new ShareTime();
			this._productionStartTime = new ShareTime();
			PlantLevelInformation levelInfo = ShareFactoryDB.Instance.GetPlantLevelInfoByLevel(level);
			this.setData(levelInfo);
		}

		public int MaxProductionCount { get { return this._maxProductionCount; } }

		public int NextMaxProductionCount { get { return this._nextMaxProductionCount; } }

		public bool IsProducing { get { return this._isProducing; } }

		public bool IsProductionCompleted
		{
			get { return this._isProductionCompleted; }
			// CompleteProduction raises this flag and StartProduction leaves it alone, so only a
			// caller using this setter lowers it.
			set { this._isProductionCompleted = value; }
		}

		public int ProductionItemNo { get { return this._productionItemNo; } }

		public int ProductionCount { get { return this._productionCount; } }

		public System.TimeSpan ProductionTime { get { return this._productionTime.ToTimeSpan(); } }

		public System.DateTime ProductionStartTime {
			get { return this._productionStartTime.ToDateTime(); }
			set { this._productionStartTime.setDateTime(value); }
		}

		/// <summary>生産の残り時間</summary>
		public System.TimeSpan ProductionRemainingTime {
			get {
				System.DateTime startTime = this.ProductionStartTime;
				System.TimeSpan productionTime = this.ProductionTime;
				System.DateTime now = ShareTime.Now;
				// As with level-ups, the full production time is returned while the new-game
				// tutorial is unfinished.
				if (!ShareTutorial.NowInstance.GetNewGameTutorialData().IsFinished) {
					return productionTime;
				}
				System.TimeSpan remaining = startTime - now;
				// Clamped so a start time earlier than now yields zero instead of a negative span.
				if (remaining < System.TimeSpan.Zero) {
					remaining = System.TimeSpan.Zero;
				}
				return remaining;
			}
		}

		public bool IsSpecialProduction { get { return this._isSpecialProduction; } }

		public override void setData(FactoryLevelInformation levelInfo)
		{
			// The `as` guard also rejects null, so a level missing from the plant table throws
			// ArgumentException here instead of failing inside the base method.
			PlantLevelInformation plantLevelInfo = levelInfo as PlantLevelInformation;
			if (plantLevelInfo == null)
			{
				throw new ArgumentException("Type must be PlantLevelInformation", "levelInfo");
			}
			base.setData(levelInfo);
			this._maxProductionCount = plantLevelInfo.MaxProductionCount;
			PlantLevelInformation nextLevelInfo = ShareFactoryDB.Instance.GetPlantLevelInfoByLevel(this.Level + 1);
			this.setNextLevelData(nextLevelInfo);
		}

		protected override void setNextLevelData(FactoryLevelInformation nextLevelInfo)
		{
			base.setNextLevelData(nextLevelInfo);
			if (nextLevelInfo != null)
			{
				// Updated only when a next row exists; at the top level it keeps its last value.
				this._nextMaxProductionCount = (nextLevelInfo as PlantLevelInformation).MaxProductionCount;
			}
		}

		public override void CompleteLevelUp(int level)
		{
			base.CompleteLevelUp(level);
			PlantLevelInformation levelInfo = ShareFactoryDB.Instance.GetPlantLevelInfoByLevel(level);
			// setData reloads both the new level's row and the next level's row.
			this.setData(levelInfo);
		}

		/// <summary>生産を開始する</summary>
		public void StartProduction(int itemNo, int count, bool isSpecial, System.TimeSpan productionTime, System.DateTime startTime)
		{
			// Replaces any job already recorded and leaves IsProductionCompleted as it was.
			this._productionItemNo = itemNo;
			this._productionCount = count;
			this._isSpecialProduction = isSpecial;
			this._productionTime = new ShareTime(productionTime);
			this._productionStartTime = new ShareTime(startTime);
			this._isProducing = true;
		}

		/// <summary>生産を完了する</summary>
		public void CompleteProduction()
		{
			// Moves the job from producing to completed. The item number, count and times stay
			// readable afterwards.
			this._isProducing = false;
			this._isProductionCompleted = true;
		}
	}

	/// <summary>
	/// Defense facility. It adds the defense power of the current level and of the next level.
	/// </summary>
	[Serializable]
	public class DefenseData : FactoryBaseData
	{
		/// <summary>防御力</summary>
		[UnityEngine.SerializeField]
		private int _defensePower;

		/// <summary>次のレベルの防御力</summary>
		[UnityEngine.SerializeField]
		private int _nextDefensePower;

		/// <summary>コンストラクタ</summary>
		public DefenseData(int level)
		{
			DefenseLevelInformation levelInfo = ShareFactoryDB.Instance.GetDefenseLevelInfoByLevel(level);
			this.setData(levelInfo);
		}

		/// <summary>コンストラクタ</summary>
		[Obsolete("Use DefenseData(int) instead.")]
		public DefenseData(int level, int defensePower, int currentToWait, int nextToWait, System.TimeSpan necessareyLevelUpTime, int nextDefensePower)
			: base(level, currentToWait, nextToWait, necessareyLevelUpTime)
		{
			// Both powers come from the arguments instead of the defense table.
			this._defensePower = defensePower;
			this._nextDefensePower = nextDefensePower;
		}

		public int DefensePower { get { return this._defensePower; } }

		public int NextDefensePower { get { return this._nextDefensePower; } }

		public override void setData(FactoryLevelInformation levelInfo)
		{
			// A null row from the lookup fails this guard too, so a missing level throws
			// ArgumentException.
			DefenseLevelInformation defenseLevelInfo = levelInfo as DefenseLevelInformation;
			if (defenseLevelInfo == null)
			{
				throw new ArgumentException("Type must be DefenseLevelInformation.", "levelInfo");
			}
			base.setData(levelInfo);
			this._defensePower = defenseLevelInfo.DefensePower;
			DefenseLevelInformation nextLevelInfo = ShareFactoryDB.Instance.GetDefenseLevelInfoByLevel(this.Level + 1);
			this.setNextLevelData(nextLevelInfo);
		}

		protected override void setNextLevelData(FactoryLevelInformation nextLevelInfo)
		{
			base.setNextLevelData(nextLevelInfo);
			if (nextLevelInfo != null)
			{
				// Kept at its last value when there is no higher level.
				this._nextDefensePower = (nextLevelInfo as DefenseLevelInformation).DefensePower;
			}
		}

		public override void CompleteLevelUp(int level)
		{
			base.CompleteLevelUp(level);
			// The new level's row replaces the current power, and the following row supplies the
			// next power.
			DefenseLevelInformation levelInfo = ShareFactoryDB.Instance.GetDefenseLevelInfoByLevel(level);
			this.setData(levelInfo);
			DefenseLevelInformation nextLevelInfo = ShareFactoryDB.Instance.GetDefenseLevelInfoByLevel(this.Level + 1);
			this.setNextLevelData(nextLevelInfo);
		}

		[Obsolete("Use CompleteLevelUp(int) instead.")]
		public override void CompleteLevelUp(FactoryBaseData nextData)
		{
			base.CompleteLevelUp(nextData);
			// The explicit cast throws InvalidCastException unless nextData is a DefenseData. Only
			// the current power is taken from it.
			DefenseData defenseData = (DefenseData)nextData;
			this._defensePower = defenseData.DefensePower;
		}
	}

	/// <summary>
	/// One row of a facility level table. Its values are fixed at construction or by serialization
	/// and exposed read-only.
	/// </summary>
	[Serializable]
	public class FactoryLevelInformation
	{
		/// <summary>レベル</summary>
		[UnityEngine.SerializeField]
		private int _level;

		/// <summary>最大待機数</summary>
		[UnityEngine.SerializeField]
		private int _currentToWait;

		/// <summary>次の最大待機数</summary>
		[UnityEngine.SerializeField]
		private int _nextToWait;

		/// <summary>レベルアップに必要な時間</summary>
		[UnityEngine.SerializeField]
		private ShareTime _necessareyLevelUpTime;

		/// <summary>アイテム最大所有数</summary>
		[UnityEngine.SerializeField]
		private int _maxOwnItemCount;

		/// <summary>コンストラクタ</summary>
		public FactoryLevelInformation(int level, int currentToWait, int nextToWait, System.TimeSpan necessareyLevelUpTime, int maxOwnItemCount)
		{
			this._level = level;
			this._currentToWait = currentToWait;
			this._nextToWait = nextToWait;
			this._necessareyLevelUpTime = new ShareTime(necessareyLevelUpTime);
			this._maxOwnItemCount = maxOwnItemCount;
		}

		public int Level { get { return this._level; } }

		public int CurrentToWait { get { return this._currentToWait; } }

		public int NextToWait { get { return this._nextToWait; } }

		/// <summary>
		/// Returns the stored ShareTime instance itself rather than a TimeSpan.
		/// </summary>
		public ShareTime NecessareyLevelUpTime { get { return this._necessareyLevelUpTime; } }

		public int MaxOwnItemCount { get { return this._maxOwnItemCount; } }

		/// <summary>レベルアップに必要な資金</summary>
		[UnityEngine.SerializeField]
		private int _requireGold;

		public int RequireGold { get { return this._requireGold; } }
	}

	[Serializable]
	public class BarracksLevelInformation : FactoryLevelInformation
	{
		public BarracksLevelInformation(int level, int currentToWait, int nextToWait, System.TimeSpan necessareyLevelUpTime, int maxOwnItemCount)
			: base(level, currentToWait, nextToWait, necessareyLevelUpTime, maxOwnItemCount)
		{
		}
	}

	/// <summary>
	/// Defense table row, which adds the defense power for its level.
	/// </summary>
	[Serializable]
	public class DefenseLevelInformation : FactoryLevelInformation
	{
		/// <summary>防御力</summary>
		[UnityEngine.SerializeField]
		private int _defensePower;

		public DefenseLevelInformation(int level, int currentToWait, int nextToWait, System.TimeSpan necessareyLevelUpTime, int maxOwnItemCount, int defensePower)
			: base(level, currentToWait, nextToWait, necessareyLevelUpTime, maxOwnItemCount)
		{
			this._defensePower = defensePower;
		}

		public int DefensePower { get { return this._defensePower; } }
	}

	/// <summary>
	/// Plant table row, which adds the maximum production count for its level.
	/// </summary>
	[Serializable]
	public class PlantLevelInformation : FactoryLevelInformation
	{
		/// <summary>最大生産数</summary>
		[UnityEngine.SerializeField]
		private int _maxProductionCount;

		public PlantLevelInformation(int level, int currentToWait, int nextToWait, System.TimeSpan necessareyLevelUpTime, int maxOwnItemCount, int maxProductionCount)
			: base(level, currentToWait, nextToWait, necessareyLevelUpTime, maxOwnItemCount)
		{
			this._maxProductionCount = maxProductionCount;
		}

		public int MaxProductionCount { get { return this._maxProductionCount; } }
	}
}
