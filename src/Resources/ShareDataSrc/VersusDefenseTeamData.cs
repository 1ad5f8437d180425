/*
 * Describes one online VS defense team as three wall slots, each holding either a guardian or a
 * five-troop set, together with the owning player's header values. SetMyData fills the slots from
 * a defense setup, while the SetMatchedPlayerProperties overloads copy header values; the overload
 * that takes another team raises missing levels and powers to minimum values first. BossLevel
 * resolves master data through the stored turret level. VersusDefenseTeamWallData is the per-wall
 * holder, and its isGuardian check decides which half of a wall is read.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Share
{
	/// <summary>
	/// オンラインVS・防衛チームを表すデータ.
	/// VS死闘は攻撃・防衛側どちらも相手は防衛チーム
	/// </summary>
	[Serializable]
	public class VersusDefenseTeamData
	{
		
		/// <summary>
		/// プレイヤーレベル.
		/// </summary>
		[SerializeField]
		private int playerLevel;
		
		/// <summary>
		/// プレイヤーID.
		/// </summary>
		[SerializeField]
		private long id;
		
		/// <summary>
		/// プレイヤー名.
		/// </summary>
		[SerializeField]
		private string name;
		
		/// <summary>
		/// 城レベル.
		/// </summary>
		[SerializeField]
		private int castleLevel;
		
		/// <summary>
		/// 工場レベル.
		/// </summary>
		[SerializeField]
		private int factoryLevel;
		
		/// <summary>
		/// 迎撃砲合成レベル.
		/// </summary>
		[SerializeField]
		private int turretLevel;
		
		/// <summary>
		/// ベース戦闘力.
		/// </summary>
		[SerializeField]
		private int baseFightingPower;
		
		/// <summary>
		/// 合成戦闘力.
		/// </summary>
		[SerializeField]
		private int totalFightingPower;
		
		/// <summary>
		/// マッチング成功有無.
		/// </summary>
		[SerializeField]
		private bool is_succeed;

		/// <summary>
		/// 城設定中.
		/// </summary>
		/// <remarks>
		/// プレビュー他プレイヤーを参照する場合かつ特定条件下はtrueになるので要注意
		/// プレビュー他プレイヤーを参照するケースは主にPvPのマッチング
		/// </remarks>
		[SerializeField]
		private bool isWall;
		
		/// <summary>
		/// 防衛壁
		/// </summary>
		[SerializeField]
		private VersusDefenseTeamWallData[] wallData;


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public VersusDefenseTeamData( ) {
			//壁は３つ固定
			this.wallData = new VersusDefenseTeamWallData[3];
		}

		/// <summary>
		/// Chains to the parameterless constructor so the three wall slots exist; castle level,
		/// factory level and both powers stay 0.
		/// </summary>
		public VersusDefenseTeamData( long id, string name, int playerLevel, int turretLevel ) : this() {
			this.id = id;
			this.name = name;
			this.playerLevel = playerLevel;
			this.turretLevel = turretLevel;
		}
		
		/// <summary>
		/// プレイヤーレベル.
		/// </summary>
		public int PlayerLevel {
			get{ return this.playerLevel; }
		}
		
		/// <summary>
		/// プレイヤーID.
		/// </summary>
		public long ID {
			get{ return this.id; }
		}
		
		/// <summary>
		/// プレイヤー名.
		/// </summary>
		public string PlayerName {
			get{ return this.name; }
		}
		
		/// <summary>
		/// 城レベル.
		/// </summary>
		public int CastleLevel {
			get{ return this.castleLevel; }
		}
		
		/// <summary>
		/// 工場レベル.
		/// </summary>
		public int FactoryLevel {
			get{ return this.factoryLevel; }
		}
		
		/// <summary>
		/// 迎撃砲強化レベル.
		/// </summary>
		public int TurretLevel {
			get{ return this.turretLevel; }
			set{ this.turretLevel = value; }
		}
		
		/// <summary>
		/// ベース戦闘力.
		/// </summary>
		public int BaseFightingPower {
			get{ return this.baseFightingPower; }
		}
		
		/// <summary>
		/// 合成戦闘力.
		/// </summary>
		public int TotalFightingPower {
			get{ return this.totalFightingPower; }
		}
		
		/// <summary>
		/// VsPvPマッチングオプション結果.
		/// </summary>
		public bool IsSucceed {
			get{ return this.is_succeed; }
		}
		
		/// <summary>
		/// 城設定中.
		/// </summary>
		public bool IsWall {
			get{ return this.isWall; }
			set{ this.isWall = value; }
		}
		
		/// <summary>
		/// 防衛壁.
		/// </summary>
		public VersusDefenseTeamWallData[] WallData {
			get{ return this.wallData; }
		}
		
		/// <summary>
		/// 防衛ボスレベル.
		/// </summary>
		public int BossLevel {
			get{
				
				// A turret level below 1 skips the first lookup, and a level with no master entry
				// falls back to the level 1 entry; for example, TurretLevel 0, or TurretLevel 7
				// with no entry, both yield the Level of the level 1 entry.
				ShareFactoryDB shareFactoryDB = ShareFactoryDB.Instance;
				
				//防衛中のレベルを参照.
				int tLevel = TurretLevel;
				
				//マスターデータから取得.
				DefenseLevelInformation defInfo= (tLevel>=1) ? shareFactoryDB.GetDefenseLevelInfoByLevel(tLevel) : null;
				
				if( defInfo == null ) {
					//１レベル目のマスターデータを参照.
					tLevel = 1;
					defInfo= shareFactoryDB.GetDefenseLevelInfoByLevel(tLevel);
				}

				// 0 is returned only when the level 1 entry is also missing.
				return (defInfo!=null)?(defInfo.Level):0;				
			}
		}
		
		/// <summary>
		/// 防衛ウォールカードを取得.
		/// </summary>
		/// <returns>防衛壁データ</returns>
		public VersusDefenseTeamWallData GetWallData(int index) {
			// Valid indexes are 0 to 2; a slot not yet filled by SetWallData or SetMyData returns
			// null.
			return wallData[index];
		}

		/// <summary>
		/// 防衛ウォールカードの設定.
		/// </summary>
		/// <param name="idx">
		/// A <see cref="System.Int32"/>
		/// </param>
		/// <param name="wallData">
		/// A <see cref="VersusDefenseTeamWallData"/>
		/// </param>
		public void SetWallData(int idx, VersusDefenseTeamWallData wallData) {
			this.wallData[idx] = wallData;
		}

		/// <summary>
		/// 防衛ガーディアンを取得.
		/// </summary>
		/// <returns>防衛ガーディアン</returns>
		public GuardianData GetGuardianData(int index) {
			VersusDefenseTeamWallData data = GetWallData(index);
			// An unset slot gives null instead of throwing.
			return (data ==null)?null:data.Guardian;
		}

		/// <summary>
		/// 防衛トループセットを取得.
		/// </summary>
		/// <returns>防衛トループセット（５体分）</returns>
		public TroopsData GetTroopsData(int wallIndex, int troopsIndex) {
			VersusDefenseTeamWallData data = GetWallData(wallIndex);
			// Troops are read only when the slot is set and isGuardian is false; troopsIndex is
			// then used directly on TroopsSet.
			return (data!=null && !data.isGuardian) ? (data.TroopsSet[troopsIndex]) :null ;
		}

		
		/// <summary>
		/// 防衛壁データから自分のチームデータを設定.
		/// </summary>
		/// <param name="defInfo">DefInfo引数指定時はこちらを優先して自身の防衛壁データとして設定.</param>
		public void SetMyData( DefenseInformation defInfo = null ){

			ShareDefenseDB shareDefenseDB = ShareDefenseDB.ins;

			// Without an argument the local player's own defense data is used, and the castle and
			// turret levels are taken from ShareFactoryDB only while they are still 0, so values
			// set earlier are kept; a passed defInfo leaves the levels as they are.
			if( defInfo == null ){

				defInfo = shareDefenseDB.GetDefenseInfo();

				if( this.castleLevel==0){
					this.castleLevel = ShareFactoryDB.Instance.GetCastleData().Rank;
				}
				
				if( this.turretLevel==0 ){
					this.turretLevel = ShareFactoryDB.Instance.GetDefenseData().Level;
				}

			}

			// Runs on both paths: a level that is still 0 is raised to 1.
			if( this.castleLevel == 0 ){
				this.castleLevel = 1;
			}
			
			if( this.turretLevel == 0 ){
				this.turretLevel = 1;
			}

			//防衛する壁は3固定.
			for( int i=0; i<3; i++ ){
				
				// Each wall gets a new holder, so earlier slot contents are replaced, not merged.
				VersusDefenseTeamWallData wallData   = new VersusDefenseTeamWallData();
				
				CastleWallInformation     castleWall = defInfo.GetCastelWallInfo( i );

				//守護者設置フラグの判定.
				if( castleWall.isGuardian ){
					// A guardian wall leaves TroopsSet null and a troop wall leaves Guardian null,
					// so this method sets only one half of each wall.
					wallData.Guardian   = castleWall.getGuardianData();
					wallData.TroopsSet  = null;
				}else{
					wallData.Guardian   = null;
					// Takes troops 0 to 4 from the wall; ToArray runs the query at once, and
					// castleWall is declared inside the loop, so each wall reads its own troops.
					wallData.TroopsSet  = Enumerable.Range( 0, 5 ).Select( ( int ii ) => {
						return castleWall.GetTroops(ii);
					} ).ToArray();
				}

				//壁を設定.
				this.SetWallData( i, wallData );
			
			}

		}
		
		/// <summary>
		/// マッチングしたプレイヤーとのベースプロパティを設定.
		/// </summary>
		public void SetMatchedPlayerProperties
		(
			long plyrId,     string plyrName,   int plyrLevel, 
			int factoryLevel, int castleLevel,  int turretLevel,
			int basePower,   int powerPower,    bool isWall = false
		){
			
			// Overwrites every header field and leaves the wall slots untouched; IsWall is set
			// through its property.
			this.id = plyrId;
			this.name = plyrName;
			this.playerLevel = plyrLevel;
			this.castleLevel = castleLevel;
			this.factoryLevel = factoryLevel;
			this.turretLevel  = turretLevel;
			this.baseFightingPower = basePower;
			this.totalFightingPower = powerPower;
			this.IsWall = isWall;

		}

		/// <summary>
		/// マッチングしたプレイヤーとのベースプロパティを設定.
		/// </summary>
		/// <param name="wall">設定済みウォールInformation.</param>
		public void SetMatchedPlayerProperties( VersusDefenseTeamData wall ){
			
			// A null argument leaves this object unchanged.
			if( wall == null ){
				return;
			}
			
			int castle_level  = wall.CastleLevel;
			int turret_level  = wall.TurretLevel;
			int base_power    = wall.BaseFightingPower;
			int total_power   = wall.TotalFightingPower;
			bool is_wall      = wall.IsWall;
			
			// Levels below 1 become 1, a base power of 0 or less becomes 1, and a total power of 0
			// or less becomes the corrected base plus 1; base 0 with total 0 becomes 1 and 2, and
			// base 300 with total -5 gives a total of 301.
			if( castle_level < 1 ) {
				castle_level = 1;
			}
			
			if( turret_level < 1 ) {
				turret_level = 1;
			}
			
			if( base_power <= 0 ) {
				base_power = 1;
			}
			
			if( total_power <= 0 ) {
				total_power = base_power + 1;
			}
			
			// ID, name, player level and factory level pass through uncorrected; the source team's
			// walls are not copied.
			this.SetMatchedPlayerProperties( wall.ID, wall.PlayerName, wall.PlayerLevel, wall.FactoryLevel, 
			                       				castle_level, turret_level, base_power, total_power, is_wall );
		}
		
	}
	
	/// <summary>
	/// オンラインVS・防衛チームを表すデータ.
	/// VS死闘は攻撃・防衛側どちらも相手は防衛チーム
	/// </summary>
	[Serializable]
	public class VersusDefenseTeamWallData
	{
		/// <summary>
		/// ガーディアン.
		/// </summary>
		public GuardianData Guardian;
		/// <summary>
		/// 部隊.
		/// </summary>
		public TroopsData[]		 TroopsSet;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public VersusDefenseTeamWallData() { }
		
		/// <summary>
		/// 配置物がガーディアンかどうか.
		/// </summary>
		public bool isGuardian{
			get{ 
				// A GuardianData whose GuardianNo is 0 counts as no guardian, so GetTroopsData
				// then reads TroopsSet for that wall.
				return Guardian!=null && Guardian.GuardianNo!=0;
			}	
		}
	}
}
