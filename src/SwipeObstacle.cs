/*
 * Destructible fence with an HP gauge. When damage brings its vitality to zero or less, or when it
 * is invalidated, Crash moves a pre-made broken-fence copy onto its spot and emits debris. Crash
 * also notifies the barrier in invasion battles, clears units' targeting of it, moves it out of
 * play and shows its drop item.
 */
using UnityEngine;

public class SwipeObstacle : SwipeCharBase
{
		public const string PREFAB_NAME = "GamePrefab/E_Fence01_Obj";
		public GameObject obstacle1Prefab;
		public GameObject obstacle2Prefab;
		private GameObject breakObstaclePrefab;

		protected override void ChildAwake ()
		{
				base.ChildAwake ();
				// The broken copy is made at wake and parked at y 10000 until Crash moves it onto
				// the fence's position and rotation.
				breakObstaclePrefab = Object.Instantiate (obstacle2Prefab) as GameObject;
				breakObstaclePrefab.transform.position = new Vector3 (0f, 10000f, 0f);
				UnitType = Share.UNIT_TYPE.OBSTACLE;
		}

		protected override void StartAfter ()
		{
				CharStart ();
				SetHPGauge ();
		}

		private void Update ()
		{
				CharUpdate ();
				UpdateHPGauge ();
		}

		public override float AddDamage (UnitBase.DamageData damageData)
		{
				// These guards are the same as the king's: no damage after battle end, with an
				// inactive rampart, or when already dead.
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
				float _hitDamage = base.AddDamage (damageData);
				if (_hitDamage <= 0f) {
						DestroyHPGauge ();
						Crash ();
				}
				return _hitDamage;
		}

		private void Crash ()
		{
				ParticleSystem _particle = psbSwipeBattle.ObstacleCrashEffect;
				_particle.Emit (baseTransform.position, Vector3.zero, _particle.startSize, _particle.startLifetime, _particle.startColor);
				breakObstaclePrefab.transform.position = baseTransform.position;
				breakObstaclePrefab.transform.rotation = baseTransform.rotation;
				// インベージョンで出現フラグを初期化
				if (psbSwipeBattle.IsInvasionBattle ()) {
						psbSwipeBattle.Forbarrier.ChangeForbiddenPosition (psbSwipeBattle.Forbarrier.transform.position, this, true);
				}
				// Targeting is cleared before the fence is moved out of play.
				psbSwipeBattle.CheckRemoveAllTarget (this);
				psbSwipeBattle.MoveOutsideUnit (this, 0f);
				psbSwipeBattle.ShowDropItem (ItemData, baseTransform.position, this);
		}

		public override Vector3 GetHPGaugeOffset ()
		{
				return new Vector3 (0f, 3.5f, 0f);
		}

		public override bool IsFixPosition ()
		{
				return true;
		}

		public override void StartObstacleInvalid ()
		{
				psbSwipeBattle.CheckRemoveAllTarget (this);
				DestroyHPGauge ();
				Crash ();
		}
}
