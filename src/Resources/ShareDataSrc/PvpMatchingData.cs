/*
 * Holds one matched opponent's data for PvP matching and turns it into a VersusDefenseTeamData for
 * the defense battle. The constructor stores the header values and allocates empty arrays: three
 * wall slots, plus skill and product slots sized by the counts it is given. The SetWallData,
 * SetGuardianSkillData and SetPlanProductData overloads fill those arrays, either slot by slot or
 * by replacing a whole array, and must run before GetVersusDefenseTeamData or getPlanInfo read
 * them. WallData, GuardianSkill and PlanProduct are read-only holders for those entries.
 */
using System;
using Ionic.Zlib;
using UnityEngine;
using System.Security.Cryptography;

namespace Share {
	public class PvpMatchingData {

		/// <summary>Player ID.</summary>
		private long					id;

		/// <summary>Player Level.</summary>
		private int						level;
		
		/// <summary>Player Led.</summary>
		private int						led;

		/// <summary>Player name.</summary>
		private string					player_name;

		/// <summary>Last login time.</summary>
		private int						last_in_time;

		/// <summary>Registered time.</summary>
		private System.DateTime			regist_time;

		/// <summary>Castle Level.</summary>
		private int						castle_level;

		/// <summary>Defense Facilities Level.</summary>
		private int						defence_facilities_level;

		/// <summary>Turret Level.</summary>
		private int						turret_level;

		/// <summary>Castle Wall Guardian.</summary>
		private WallData[]				wall_datas;

		/// <summary>Castle mark index.</summary>
		private int						mark_no;

		/// <summary>Castle mark variation.</summary>
		private int						mark_variation_no;

		/// <summary>Castle mark Point.</summary>
		private int						mark_point;

		/// <summary>Castle mark Degree.</summary>
		private double					mark_degree;

		/// <summary>Number of guardian skills.</summary>
		private int						num_guardian_skill;

		/// <summary>Guardian skill.</summary>
		private GuardianSkill[]			guardian_skills;

		/// <summary>Product plan.</summary>
		private PlanProduct[]			plan_products;

		/// <summary>
		/// Only the array sizes are fixed here, and every slot starts as null until a setter fills
		/// it; num_product_plan keeps the product count, which getPlanInfo later uses as its loop
		/// bound.
		/// </summary>
		public PvpMatchingData( long id, int level, int led, string player_name, int last_in_time, System.DateTime regist_time, int castle_level, int defence_facilities_level, int turret_level, int mark_no, int mark_variation_no, int mark_point, double mark_degree, int num_guardian_skill, int num_plan_product ) {
			this.id							= id;
			this.level						= level;
			this.led						= led;
			this.player_name				= player_name;
			this.last_in_time				= last_in_time;
			this.regist_time				= regist_time;
			this.castle_level				= castle_level;
			this.wall_datas					= new WallData[3];
			this.defence_facilities_level	= defence_facilities_level;
			this.turret_level				= turret_level;
			this.mark_no					= mark_no;
			this.mark_variation_no			= mark_variation_no;
			this.mark_point					= mark_point;
			this.mark_degree				= mark_degree;
			this.num_guardian_skill			= num_guardian_skill;
			this.guardian_skills			= new GuardianSkill[ this.num_guardian_skill ];
			this.num_product_plan			= num_plan_product;
			this.plan_products				= new PlanProduct[ num_product_plan ];
		}

		/// <summary>PlayerID.</summary>
		public long Id {
			get {
				return id;
			}
		}

		/// <summary>Player Level.</summary>
		public int Level {
			get {
				return level;
			}
		}
		
		/// <summary>Player Led.</summary>
		public int Led {
			get {
				return led;
			}
		}
		
		/// <summary>Player Name.</summary>
		public string PlayerName {
			get {
				return player_name;
			}
		}
		
		/// <summary>Last login time.</summary>
		public int LastInTime {
			get {
				return last_in_time;
			}
		}
		
		/// <summary>Registered time.</summary>
		public System.DateTime RegistTime {
			get {
				return regist_time;
			}
		}
		
		/// <summary>Castle Level.</summary>
		public int CastleLevel {
			get {
				return castle_level;
			}
		}
		
		/// <summary>Defence Facilities Level.</summary>
		public int DefenceFacilitiesLevel {
			get {
				return defence_facilities_level;
			}
		}
		
		/// <summary>Turret Level</summary>
		public int 	TurretLevel
		{
			get { 
				return turret_level;
			}
		}

		/// <summary>Mark index.</summary>
		public int MarkNo {
			get {
				return mark_no;
			}
		}
		
		/// <summary>Mark variation index.</summary>
		public int MarkVariationNo {
			get {
				return mark_variation_no;
			}
		}
		
		/// <summary>Mark Point.</summary>
		public int MarkPoint {
			get {
				return mark_point;
			}
		}
		
		/// <summary>Mark Degree.</summary>
		public double MarkDegree {
			get {
				return mark_degree;
			}
		}

		/// <summary>Guardian skills.</summary>
		public PvpMatchingData.GuardianSkill[] GuardianSkills {
			get {
				return guardian_skills;
			}
		}

		/// <summary>Planned Products.</summary>
		public PvpMatchingData.PlanProduct[] PlanProducts {
			get {
				return plan_products;
			}
		}

		/// <summary>
		/// Scans linearly and returns the first product whose PdtNo equals product_no, or null when
		/// none matches; the scan covers num_product_plan slots as set by the constructor, not the
		/// length of the current array.
		/// </summary>
		public PlanProduct getPlanInfo( int product_no ) {
			for( int i=0; i<num_product_plan; ++i ) {
				if( plan_products[i].PdtNo==product_no ) {
					return plan_products[i];
				}
			}
			return null;
		}
		/// <summary>
		/// Writes one of the three wall slots; an index outside 0 to 2 makes the array access
		/// throw.
		/// </summary>
		public void SetWallData( int index, WallData data ) {
			wall_datas[index] = data;
		}
		/// <summary>
		/// Replaces the wall array itself; the passed array is kept, not copied, and
		/// GetVersusDefenseTeamData reads its first three entries.
		/// </summary>
		public void SetWallData( WallData[] list ) {
			wall_datas = list;
		}
		/// <summary>
		/// The index must fall within the skill count given to the constructor.
		/// </summary>
		public void SetGuardianSkillData( int index, GuardianSkill data ) {
			guardian_skills[index] = data;
		}
		public void SetGuardianSkillData( GuardianSkill[] list ) {
			guardian_skills = list;
		}
		/// <summary>
		/// The index must fall within the product count given to the constructor.
		/// </summary>
		public void SetPlanProductData( int index, PlanProduct data ) {
			plan_products[index] = data;
		}
		public void SetPlanProductData( PlanProduct[] list ) {
			plan_products = list;
		}

		/// <summary>
		/// Builds a fresh three-wall team: the header values go through SetMatchedPlayerProperties
		/// with the wall flag false, then each wall is converted by its Type, 2 for a five-troop
		/// set and 1 for a guardian; any other Type leaves both Guardian and TroopsSet null on that
		/// wall.
		/// </summary>
		public VersusDefenseTeamData GetVersusDefenseTeamData() {
			VersusDefenseTeamData data = new VersusDefenseTeamData();
			data.SetMatchedPlayerProperties( Id, PlayerName, Led, Level, LastInTime, CastleLevel, DefenceFacilitiesLevel, TurretLevel, false );
			for( int i=0; i<3; ++i ) {
				VersusDefenseTeamWallData wall = new VersusDefenseTeamWallData();
				if( wall_datas[i].Type==2 ) {
					wall.Guardian = null;
					wall.TroopsSet = new TroopsData[5];
					// Type 2 needs every WallData array to hold at least five entries; each troop
					// takes its kind, level, HP rate and ATK rate from the same position in the
					// parallel arrays.
					for( int j=0; j<5; ++j ) {
						wall.TroopsSet[j] = new TroopsData( wall_datas[i].TroopsKinds[j] );
						wall.TroopsSet[j].Level = wall_datas[i].TroopsLevels[j];
						wall.TroopsSet[j].fixedHpRate = wall_datas[i].HPPers[j];
						wall.TroopsSet[j].fixedAtkRate = wall_datas[i].ATKSets[j];
						// -1 in Equips means no weapon; any other number is looked up in
						// ShareItemDB and equipped on that troop.
						if( wall_datas[i].Equips[j]!=-1 ) {
							wall.TroopsSet[j].EquipWeapon( ShareItemDB.Instance.GetWeaponParamInfoByNo( wall_datas[i].Equips[j] ) );
						}
					}
				}
				else if( wall_datas[i].Type==1 ) {
					GuardianInformation guardianInfo = ShareDefenseDB.ins.GetGuardianInfoByNo( MarkNo );
					// Skill numbers are collected in order, and GuardianParameterInformation keeps
					// at most four, padding with 0; two skills 12 and 7 become 12, 7, 0, 0.
					int[] skillNos = new int[GuardianSkills.Length];
					for( int j=0; j<GuardianSkills.Length; ++j ) {
						skillNos[j] = GuardianSkills[j].SkillNo;
					}
					GuardianAdjustmentInformation adjInfo = GameDataHolder.Instance.BossData.GetGuardianAdjustmentInfoFromSkills( skillNos );
					// Each base stat from the guardian master entry is offset by a mark value:
					// MarkPoint is added to HP, MarkVariationNo to ATK, and MarkDegree to the RUN
					// value that is passed in as DEF; the returned flag is false.
					GuardianParameterInformation paramInfo = new GuardianParameterInformation( guardianInfo.element, guardianInfo.baseHP+MarkPoint, guardianInfo.baseATK+MarkVariationNo, guardianInfo.baseRUN+(float)MarkDegree, guardianInfo.personarity, false, skillNos, adjInfo, guardianInfo.guardianType );
					// Led is stored as the guardian's unique number and MarkNo as its guardian
					// number.
					wall.Guardian = new GuardianData( Led, MarkNo, paramInfo );
				}
				data.SetWallData( i, wall );
			}
			return data;
		}

		/// <summary>
		/// Product count from the constructor; it bounds the loop in getPlanInfo.
		/// </summary>
		private int num_product_plan;

		/// <summary>
		/// One wall's raw setup: Type selects troops or a guardian in GetVersusDefenseTeamData, and
		/// the five parallel arrays are kept by reference, not copied.
		/// </summary>
		public class WallData {
			private int			type;
			private int[]		troops_kinds;
			private int[]		hp_parcents;
			private int[]		atk_sets;
			private int[]		equips;
			private int[]		troops_levels;

			public WallData( int type, int[] troops_kinds, int[] hp_parcents, int[] atk_sets, int[] equips, int[] troops_levels ) {
				this.type			= type;
				this.troops_kinds	= troops_kinds;
				this.hp_parcents	= hp_parcents;
				this.atk_sets		= atk_sets;
				this.equips			= equips;
				this.troops_levels	= troops_levels;
			}

			public int Type {
				get { return type; }
			}

			public int[] TroopsKinds {
				get { return troops_kinds; }
			}

			public int[] HPPers {
				get { return hp_parcents; }
			}

			public int[] ATKSets {
				get { return atk_sets; }
			}

			public int[] Equips {
				get { return equips; }
			}

			public int[] TroopsLevels {
				get { return troops_levels; }
			}
		}

		public class GuardianSkill {
			private int		skill_no;

			public GuardianSkill( int skill_no ) {
				this.skill_no	= skill_no;
			}

			public int SkillNo {
				get { return skill_no; }
			}
		}

		public class PlanProduct {
			private int		pdt_no;
			private int		num;
			private string	pdt_kind;
			private int		elapsed;

			public PlanProduct( int pdt_no, int num, string pdt_kind, int elapsed ) {
				this.pdt_no		= pdt_no;
				this.num		= num;
				this.pdt_kind	= pdt_kind;
				this.elapsed	= elapsed;
			}

			public int PdtNo {
				get { return pdt_no; }
			}

			public int Num {
				get { return num; }
			}

			public string PdtKind {
				get { return pdt_kind; }
			}

			public int Elapsed {
				get { return elapsed; }
			}
		}
	}
}
