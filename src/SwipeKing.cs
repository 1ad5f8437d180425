/*
 * Runs the king unit of a swipe battle. Each frame, Update checks the battle's game state, walks
 * the king toward a target z that depends on the battle mode, and refreshes its HP gauge.
 * AddDamage scales incoming damage by the damage-reduction effects currently active. It ignores
 * damage while a combo attack is on and caps lethal hits in invincible quests. When the king dies,
 * it also starts the battle-end check and the defeat effects. targetPos must be set by
 * InitPosition or StartMovePosition before MoveProc can walk, and every animation change goes
 * through ChangeAnimation, which drives both sprite controllers together.
 */
using UnityEngine;

public class SwipeKing : SwipeCharBase
{
		/// <summary>
		/// Values are used as indexes into animName, so their order must match that array; None
		/// (-1) is only a starting value and would be out of range there.
		/// </summary>
		private enum KingAnimNum
		{
				None = -1,
				Standby,
				Walk,
				Damage,
				Lose,
				Limit,
				Win,
				Dead
		}

		public enum KingState
		{
				None = 0,
				Standby,
				Walk
		}

		private const float KING_NORMAL_WALK_TIME = 0.2f;
		private const float KING_LIMIT_WALK_TIME = 1f;
		/// <summary>
		/// Added to the barrier's z in team battles to get the king's stop position.
		/// </summary>
		public float normalDarkSizeOffset = 20f;
		/// <summary>
		/// Added to player One's boss z in invasion battles to get the king's stop position.
		/// </summary>
		public float limitDarkSizeOffset = 50f;
		/// <summary>
		/// Added to the king's z to get the line past which player One obstacles and traps are
		/// invalidated while it walks.
		/// </summary>
		public float shieldSizeOffset = -5f;
		/// <summary>
		/// Number of steps in the tutorial gauge cycle: full, two thirds, one third.
		/// </summary>
		private const int HP_GAUGE_SECTION = 3;
		public SprAnimControl kingSpriteAnime;
		public GameObject orcEffect;
		private GameObject orcEffectObj;
		private KingState kingState;
		private Vector3 targetPos;
		/// <summary>
		/// Sum of the MulValues of all active DAMAGE_REDUCTION effects; AddDamage multiplies damage
		/// by 1 minus this, clamped to 0..1.
		/// </summary>
		private float kingDamageReduceMulSum;
		private SprAnimControl animSetting;
		/// <summary>
		/// Seconds left in which a standing king keeps its current clip, so a damage clip can
		/// finish before Standby or Limit takes over.
		/// </summary>
		private float invalidAnimTime;
		private KingAnimNum animationNum = KingAnimNum.None;
		/// <summary>
		/// True while the looping low-HP sound SE_111 has been started and not yet stopped.
		/// </summary>
		private bool lowHPCheck;
		private bool isTutorialHpAnim;
		private int tutorialAnimGaugeCnt;
		private float tutorialAnimTime;

		/// <summary>
		/// Clip names in KingAnimNum order; the Dead entry combines two clip names.
		/// </summary>
		private static string[] animName = new string[] {
				"Action01",
				"Action02",
				"Action03",
				"Action04",
				"Action05",
				"Action06",
				"Action07+Action04"
		};

		protected override void ChildAwake ()
		{
				base.ChildAwake ();
				UnitType = Share.UNIT_TYPE.KING;
				animSetting = GetComponent<SprAnimControl> ();
		}

		protected override void StartAfter ()
		{
				CharStart ();
				SetHPGauge ();
				UnitRadiusSqr = (UnitRadius * UnitRadius);
				kingState = KingState.Standby;
				// Set directly without starting a clip, so a later ChangeAnimation(Standby) is
				// skipped until some other clip has played.
				animationNum = KingAnimNum.Standby;
				lowHPCheck = false;
				InitBodyguards ();
		}

		private void Update ()
		{
				// Win snaps a walking king onto its target and falls through to the normal update.
				// WinSeq only walks and refreshes the gauge, then returns before CharUpdate. Lose
				// and TimeOver play Lose only for a living king.
				if (psbSwipeBattle.GetGameStat () == SwipeBattle.GameStat.Win) {
						if (kingState == KingState.Walk) {
								baseTransform.position = targetPos;
						}
						ChangeAnimation (KingAnimNum.Win);
				} else if (psbSwipeBattle.GetGameStat () == SwipeBattle.GameStat.WinSeq) {
						MoveProc ();
						UpdateHPGauge ();
						return;
				} else if (psbSwipeBattle.GetGameStat () == SwipeBattle.GameStat.Lose || psbSwipeBattle.GetGameStat () == SwipeBattle.GameStat.TimeOver) {
						if (GetVitality () > 0f) {
								ChangeAnimation (KingAnimNum.Lose);
						}
				}
				CharUpdate ();
				UpdateTutorialHPGaugeAnim ();
				UpdateHPGauge ();
		}

		public override void MoveProc ()
		{
				if (kingState == KingState.Walk) {
						base.MoveProc ();
						// StartMovePosition only walks toward a smaller z, so reaching or passing
						// the target ends the walk. Example: target z 40 and king at 39.8 after a
						// step, so it snaps to 40 and stops.
						if (targetPos.z >= baseTransform.position.z) {
								baseTransform.position = targetPos;
								SetMoveSpeed (0f);
								kingState = KingState.Standby;
								if (psbSwipeBattle.IsSortieLimit ()) {
										ChangeAnimation (KingAnimNum.Limit);
								} else {
										ChangeAnimation (KingAnimNum.Standby);
								}
						} else {
								ChangeAnimation (KingAnimNum.Walk);
						}
						//バトルが開始できる位置になったらテラスに突っ込んだ障害物を除去する(キングが来たら味方テラスは追加できないため)
						float pos = baseTransform.position.z + shieldSizeOffset;

						var searchArea = psbSwipeBattle.GetUnitList (delegate(UnitBase obj) {
								return obj.PlayerNumber == (int)Player.One && (obj.IsObstacle () || obj.IsTrap ()); });

						foreach (var unit in searchArea) {
								// Example: king at z 50 with offset -5 gives a line at 45, so each
								// listed unit at z 45 or more gets StartObstacleInvalid. This runs
								// on every walking frame, including the arrival frame.
								if (unit.baseTransform.position.z >= pos) {
										unit.StartObstacleInvalid ();
								}
						}
				} else {
						// ふっとび時に待機モーションが呼ばれるため、modelのtransformを修正
						baseTransform.Translate (Vector3.zero);

						// Counts down the hold set by AddDamage; only after it runs out does the
						// idle clip return.
						if (invalidAnimTime > 0f) {
								invalidAnimTime -= Time.deltaTime;
						} else if (psbSwipeBattle.IsSortieLimit ()) {
								ChangeAnimation (KingAnimNum.Limit);
						} else {
								ChangeAnimation (KingAnimNum.Standby);
						}
				}
		}

		public override void AttackProc ()
		{
		}

		public override float AddDamage (UnitBase.DamageData damageData)
		{
				// Once the battle has ended, no damage is applied and the current vitality is
				// returned.
				if (psbSwipeBattle.IsBattleEnded ()) {
						return GetVitality ();
				}
				//装備効果
				if (!IsActiveRampartNo (psbSwipeBattle.ActiveRampartNo)) {
						return 0f;
				}
				//死亡
				if (IsDead ()) {
						return 0f;
				}
				// Example: reduction sum 0.3 gives mul 0.7, so 100 damage becomes 70; a sum of 1.2
				// clamps to 0 and blocks all damage.
				float mul = Mathf.Clamp (1f - kingDamageReduceMulSum, 0f, 1f);
				damageData.addDamage *= mul;
				if (psbSwipeBattle.SwipeInput != null && psbSwipeBattle.SwipeInput.myAttackInput && psbSwipeBattle.SwipeInput.myAttackInput.isCombo) {
						damageData.addDamage = 0f;
				}
				// Trims a lethal hit to leave 1 HP. Example: vitality 30 and damage 50 become
				// damage 29.
				if (psbSwipeBattle.QuestMgr != null && psbSwipeBattle.QuestMgr.IsKingInvincible () && damageData.addDamage >= GetVitality ()) {
						damageData.addDamage = GetVitality () - 1f;
				}
				float _res = base.AddDamage (damageData);
				// A result of zero or less is treated as death.
				if (_res <= 0f) {
						DestroyHPGauge ();
						psbSwipeBattle.BattleEndCheck ();
						SingletonMonoBehaviour<SoundPlayer>.Instance.StopBGM ();
						ChangeAnimation (KingAnimNum.Dead);
						orcEffectObj = Object.Instantiate (orcEffect, transform.position, transform.rotation) as GameObject;
						SetBodyguardEffect (true);
				} else {
						// Going to Standby first makes the Damage clip restart even if Damage was
						// already the current clip, since ChangeAnimation skips repeats.
						ChangeAnimation (KingAnimNum.Standby);
						animSetting.InitBillboard ();
						kingSpriteAnime.InitBillboard ();
						ChangeAnimation (KingAnimNum.Damage);
						invalidAnimTime = 1.4f;
						if (!lowHPCheck) {
								float hpRate = GetVitality () / GetMaxVitality ();
								// The low-HP loop starts once when HP reaches 20%. Example: max
								// 500 and vitality 100 gives exactly 0.2, so it plays.
								if (hpRate <= 0.2f) {
										SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE ("SE_111", true, true);
										lowHPCheck = true;
								}
						}
				}
				return _res;
		}

		public override void RepairVitality (float value)
		{
				base.RepairVitality (value);

				//回復時ダメージSE停止
				if (lowHPCheck) {
						float hpRate = GetVitality () / GetMaxVitality ();
						if (hpRate > 0.2f) {
								SingletonMonoBehaviour<SoundPlayer>.Instance.StopSE ("SE_111", true);
								lowHPCheck = false;
						}
				}
		}

		private void SetBodyguardEffect (bool flg)
		{
				// The child paths are built as Pos01 to Pos08, so exactly eight bodyguard effects
				// are toggled.
				for (int i = 1; i <= 8; i++) {
						kingSpriteAnime.transform.FindChild ("BoneSet/Pos0" + i.ToString () + "/Hips/E_Lose_Pig01").gameObject.SetActive (flg);
				}
		}

		public override void SetHPGauge ()
		{
				// The gauge is created only once; later calls do nothing.
				if (HPGauge == null) {
						HPGauge = psbSwipeBattle.GUI_Battle.AddHPGaugeKing (GetVitality () / GetMaxVitality (), baseTransform.position, psbSwipeBattle.GetHPGaugeColor (PlayerNumber, ElementType));
				}
		}

		public override Vector3 GetHPGaugeOffset ()
		{
				return new Vector3 (0f, 5f, 0f);
		}

		/// <summary>
		/// HPGauge must already exist, which StartAfter ensures through SetHPGauge.
		/// </summary>
		public void StartTutorialHPGaugeAnim ()
		{
				isTutorialHpAnim = true;
				tutorialAnimGaugeCnt = 0;
				tutorialAnimTime = 0f;
				HPGauge.SetActive (true);
		}

		private void UpdateTutorialHPGaugeAnim ()
		{
				if (isTutorialHpAnim) {
						// Time only builds up during TutorialExplain, but leftover time can still
						// trigger a step.
						if (psbSwipeBattle.GetGameStat () == SwipeBattle.GameStat.TutorialExplain) {
								tutorialAnimTime += Time.deltaTime;
						}
						// Each full second advances one step, writing vitality directly: count 1
						// gives 2/3 of max, 2 gives 1/3, and 3 wraps to 0 and gives full.
						// Subtracting 1 keeps the extra fraction of a second.
						if (tutorialAnimTime >= 1f) {
								tutorialAnimGaugeCnt++;
								if (tutorialAnimGaugeCnt == HP_GAUGE_SECTION) {
										tutorialAnimGaugeCnt = 0;
								}
								switch (tutorialAnimGaugeCnt) {
								case 0:
										vitality = GetMaxVitality ();
										break;
								case 1:
										vitality = GetMaxVitality () * 0.6666f;
										break;
								case 2:
										vitality = GetMaxVitality () * 0.3333f;
										break;
								}
								tutorialAnimTime -= 1f;
						}
				}
		}

		public void EndTutorialHPGaugeAnim ()
		{
				vitality = GetMaxVitality ();
				isTutorialHpAnim = false;
		}

		void OnDestroy ()
		{
				DestroyHPGauge ();
		}

		/// <summary>
		/// Puts the king on its stop position right away and records it as the target, so no walk
		/// starts.
		/// </summary>
		public void InitPosition ()
		{
				baseTransform.position = GetTargetPosition ();
				targetPos = baseTransform.position;
		}

		public void StartMovePosition ()
		{
				Vector3 pos = GetTargetPosition ();
				// A walk starts only if the target lies at a smaller z; otherwise the state and
				// targetPos stay as they were.
				if (baseTransform.position.z > pos.z) {
						targetPos = pos;
						kingState = KingState.Walk;
				}
		}

		Vector3 GetTargetPosition ()
		{
				// Only z is changed, chosen by mode: in WinSeq it is the camera's base z plus 18.
				// In modes not listed here the current z is kept, so StartMovePosition will not
				// walk.
				Vector3 pos = baseTransform.position;
				if (psbSwipeBattle.GetGameStat () == SwipeBattle.GameStat.WinSeq) {
						pos.z = psbSwipeBattle.CameraScript.GetBasePos ().z + 18f;
				} else if (psbSwipeBattle.IsTeamBattle ()) {
						pos.z = psbSwipeBattle.Forbarrier.transform.position.z + normalDarkSizeOffset;
				} else if (psbSwipeBattle.IsInvasionBattle ()) {
						var boss = psbSwipeBattle.GetBoss ((int)Player.One, false);
						pos.z = boss.baseTransform.position.z + limitDarkSizeOffset;
				}
				return pos;
		}

		public void AmbushMoveStop ()
		{
				// Freezing targetPos at the current spot makes a later Win snap or continue reset
				// hold the king here.
				targetPos = baseTransform.position;
				SetMoveSpeed (0f);
				kingState = KingState.Standby;
				if (psbSwipeBattle.IsSortieLimit ()) {
						ChangeAnimation (KingAnimNum.Limit);
				} else {
						ChangeAnimation (KingAnimNum.Standby);
				}
		}

		public override void StartSpecialAttackEffect (GameData.SpecialAttackEffectParameter parameter)
		{
				GameData.SPECIAL_ATTACK_TYPE _type = parameter.Type;
				// Only DAMAGE_REDUCTION affects the king; start adds its MulValue and
				// EndSpecialAttackEffect subtracts it, so calls must come in pairs to keep the sum
				// right.
				if (_type != GameData.SPECIAL_ATTACK_TYPE.DAMAGE_REDUCTION) {
				} else {
						kingDamageReduceMulSum += parameter.MulValue;
				}
		}

		public override void EndSpecialAttackEffect (GameData.SpecialAttackEffectParameter parameter)
		{
				GameData.SPECIAL_ATTACK_TYPE _type = parameter.Type;
				if (_type != GameData.SPECIAL_ATTACK_TYPE.DAMAGE_REDUCTION) {
				} else {
						kingDamageReduceMulSum -= parameter.MulValue;
				}
		}

		public override void ResetForContinue ()
		{
				base.ResetForContinue ();
				// Returns the king to its last target, stands it still, removes the death effect
				// and bodyguard effects, and resets both billboards before showing Standby.
				baseTransform.position = targetPos;
				SetMoveSpeed (0f);
				kingState = KingState.Standby;
				lowHPCheck = false;
				if (orcEffectObj != null) {
						Destroy (orcEffectObj);
						orcEffectObj = null;
				}
				SetBodyguardEffect (false);
				animSetting.InitBillboard ();
				kingSpriteAnime.InitBillboard ();
				ChangeAnimation (KingAnimNum.Standby);
		}

		private void ChangeAnimation (KingAnimNum animNum)
		{
				if (animationNum == animNum) {
						return;
				}
				animationNum = animNum;
				animSetting.StartAnim (animName [(int)animNum]);
				kingSpriteAnime.StartAnim (animName [(int)animNum]);
		}

		private void InitBodyguards ()
		{
				// The number of troop data entries decides which BoneSet children show: below 10
				// hides indexes 2, 3, 6 and 7, below 30 hides 3 and 7, and 30 or more shows all.
				// Hidden children are also lifted to y 100000.
				int boardedNum = GameDataHolder.Instance.PlayerData.BarracksProperties.TroopsDataSet.Length;
				Transform tf_boneset = kingSpriteAnime.transform.FindChild ("BoneSet");
				for (int i = 0; i < tf_boneset.childCount; i++) {
						Transform tf_child = tf_boneset.GetChild (i);
						bool showObj = true;
						if (boardedNum < 10) {
								switch (i) {
								case 2:
								case 3:
								case 6:
								case 7:
										showObj = false;
										break;
								}
						} else if (boardedNum < 30) {
								switch (i) {
								case 3:
								case 7:
										showObj = false;
										break;
								}
						}
						if (showObj) {
								tf_child.localPosition = new Vector3 (tf_child.localPosition.x, 0f, tf_child.localPosition.z);
								tf_child.gameObject.SetActive (true);
						} else {
								tf_child.localPosition = new Vector3 (tf_child.localPosition.x, 100000f, tf_child.localPosition.z);
								tf_child.gameObject.SetActive (false);
						}
				}
		}

		public void StartLoseAnim ()
		{
				if (GetVitality () > 0f) {
						ChangeAnimation (KingAnimNum.Lose);
				}
		}
}
