/*
 * Land mine trap. The first enemy team to touch it arms it. After EXPLOSION_WAIT seconds of
 * running battle time it damages every alive enemy within EXPLOSION_SIZE, shows effects, plays a
 * sound and tells the quest manager. TriggerCheck latches on arming, so the mine arms only once,
 * and from then on StartObstacleInvalid no longer removes it.
 */
using UnityEngine;

public class SwipeMine : SwipeCharBase
{
		public const string PREFAB_NAME = "GamePrefab/Trap/SwipeMine_Obj";
		public const string BOMB_EFFECT = "Effects/Misc/E_TrapBomb01";
		public float EXPLOSION_DAMAGE = 50f;
		public float EXPLOSION_SIZE = 10f;
		public float EXPLOSION_WAIT = 1f;
		/// <summary>
		/// Countdown to the blast; a positive value means the mine is armed.
		/// </summary>
		private float explosionWaitCnt;
		private GameObject effectObj;
		private bool triggerCheck;

		public bool TriggerCheck {
				get { return triggerCheck; }
				private set { triggerCheck = value; }
		}

		protected override void ChildAwake ()
		{
				base.ChildAwake ();
				TriggerCheck = false;
				UnitType = Share.UNIT_TYPE.MINE;
		}

		protected override void StartAfter ()
		{
				CharStart ();
		}

		private void Update ()
		{
				CharUpdate ();
				UpdateExplosion ();
		}

		private void StartExplosion ()
		{
				explosionWaitCnt = EXPLOSION_WAIT;
		}

		private void UpdateExplosion ()
		{
				// フィーバーで拡大中は爆発しないように
				if (! psbSwipeBattle.IsTimeProgress ()) {
						return;
				}
				if (explosionWaitCnt > 0) {
						// The warning effect is spawned once, on the first counting frame, and
						// destroyed at the blast.
						if (effectObj == null) {
								effectObj = Object.Instantiate (RexAssetBundle.Load (BOMB_EFFECT)) as GameObject;
								effectObj.transform.position = baseTransform.position;
						}
						explosionWaitCnt -= Time.deltaTime;
						if (explosionWaitCnt <= 0) {
								float size = EXPLOSION_SIZE;
								// Hit checks take a squared radius: EXPLOSION_SIZE 10 passes 100.
								float testRadius = size * size;

								var searchArea = psbSwipeBattle.GetUnitList (delegate(UnitBase obj) {
										return obj.IsAliveEnemy (PlayerNumber); });

								foreach (var unit in searchArea) {
										bool hit = false;
										// Units with box colliders use a box test; all others use
										// the range-attack area test.
										if (unit.IsBoxCollider ()) {
												hit = unit.BoxHitCheck (baseTransform.position, testRadius);
										} else {
												hit = unit.CheckRangeAttackArea (baseTransform.position, testRadius, unit);
										}
										if (hit) {
												unit.AddDamage (new UnitBase.DamageData (EXPLOSION_DAMAGE, 0f, Vector3.zero, this, GetAttackElement (null),
														false, true, unit.IsShowDamagePop (), false));
										}
								}
								ParticleSystem ef_dust = psbSwipeBattle.Explosion01Effect;
								ef_dust.Emit (baseTransform.position, Vector3.zero, ef_dust.startSize, ef_dust.startLifetime, ef_dust.startColor);
								Destroy (effectObj);
								// Setting this to zero keeps the blast from running again, while
								// TriggerCheck stays true.
								explosionWaitCnt = 0f;
								SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE ("SE_156", false, true);

								// クエストで地雷に当てる
								if (psbSwipeBattle.QuestMgr != null) {
										psbSwipeBattle.QuestMgr.StartCheck_ExplosionMine ();
								}
						}
				}
		}

		public override bool IsFixPosition ()
		{
				return true;
		}

		public override void StartObstacleInvalid ()
		{
				if (!TriggerCheck) {
						psbSwipeBattle.DestroyUnit (this);
				}
		}

		public override void HitTeamTriggerEnter (SwipeTeam hitTeam)
		{
				if (!TriggerCheck && PlayerNumber != hitTeam.PlayerNumber) {
						StartExplosion ();
						TriggerCheck = true;
				}
		}
}
