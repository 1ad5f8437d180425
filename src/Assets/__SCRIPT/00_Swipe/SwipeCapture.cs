/*
 * Trap that fires the first time an enemy team enters it. It stuns every living, movable enemy
 * within explosionRange for effectTime seconds and shows a stun effect for the same time. Until it
 * fires, invalidating obstacles destroys it; after it fires, that call leaves it alone.
 */
using UnityEngine;

/// <summary>
/// 足枷. 踏んだ敵部隊の周囲の敵をしばらく動けなくする罠.
/// </summary>
public class SwipeCapture : SwipeCharBase
{
		public const string PREFAB_NAME = "GamePrefab/Trap/SwipeCapture_Obj";
		public const string STUN_EFFECT = "Effects/Misc/E_TrapStun01";
		public float effectTime = 3f;		// 拘束時間
		public float explosionRange = 10f;	// 効果範囲
		private bool triggerCheck;

		protected override void ChildAwake ()
		{
				base.ChildAwake ();
				triggerCheck = false;
				UnitType = Share.UNIT_TYPE.CAPTURE;
		}

		protected override void StartAfter ()
		{
				CharStart ();
		}

		private void Update ()
		{
				CharUpdate ();
		}

		private void StartCapture ()
		{
				// CheckRangeAttackArea is given the squared range, so 10 becomes 100.
				float testRadius = explosionRange * explosionRange;
				var searchArea = psbSwipeBattle.GetUnitList (delegate(UnitBase obj) {
						// Fixed-position units, such as this trap and ambush tiles, are never
						// stunned.
						return obj.IsAliveEnemy (PlayerNumber) && !obj.IsFixPosition (); });

				foreach (var unit in searchArea) {
						if (unit.CheckRangeAttackArea (baseTransform.position, testRadius, unit)) {
								unit.StartStun (effectTime);
						}
				}
				GameObject effectObj = Object.Instantiate (RexAssetBundle.Load (STUN_EFFECT)) as GameObject;
				effectObj.transform.position = baseTransform.position;
				// The effect is handed to DestroyEffectObject with the same time as the stun, so
				// both last effectTime.
				psbSwipeBattle.DestroyEffectObject (effectObj, effectTime);
		}

		public override bool IsFixPosition ()
		{
				return true;
		}

		public override void StartObstacleInvalid ()
		{
				// A trap that has already fired is not destroyed here.
				if (!triggerCheck) {
						psbSwipeBattle.DestroyUnit (this);
				}
		}

		public override void HitTeamTriggerEnter (SwipeTeam hitTeam)
		{
				if (!triggerCheck && PlayerNumber != hitTeam.PlayerNumber) {
						StartCapture ();
						// Set after the capture, so a trap fires only once even if more teams
						// enter.
						triggerCheck = true;
				}
		}
}
