/*
 * Stationary swamp that slows enemy teams: when an opposing team enters, its SpeedRate becomes
 * DARK_SPEED_RATE and its max speed, speed and velocity are recalculated in that order. On exit
 * the rate is set back to 1 and the same recalculation runs. Invalidation moves the swamp out of
 * play with MoveOutsideUnit instead of destroying it.
 */
using UnityEngine;

public class SwipeMarshy : SwipeCharBase
{
		public const string PREFAB_NAME = "GamePrefab/E_Numa01_Obj";
		public float DARK_SPEED_RATE = 0.5f;
		public GameObject skillGraphicPrefab;

		protected override void ChildAwake ()
		{
				base.ChildAwake ();
				UnitType = Share.UNIT_TYPE.MARSHY;
		}

		protected override void StartAfter ()
		{
				CharStart ();
		}

		private void Update ()
		{
				CharUpdate ();
		}

		public override bool IsFixPosition ()
		{
				return true;
		}

		public override void StartObstacleInvalid ()
		{
				psbSwipeBattle.MoveOutsideUnit (this, 0.001f);
		}

		public override void HitTeamTriggerEnter (SwipeTeam hitTeam)
		{
				if (PlayerNumber != hitTeam.PlayerNumber) {
						hitTeam.SpeedRate = DARK_SPEED_RATE;
						hitTeam.CalcMaxMoveSpeed ();
						hitTeam.CalcMoveSpeed ();
						hitTeam.CalcMoveVelocity ();
				}
		}

		public override void HitTeamTriggerExit (SwipeTeam hitTeam)
		{
				if (PlayerNumber != hitTeam.PlayerNumber) {
						hitTeam.SpeedRate = 1f;
						hitTeam.CalcMaxMoveSpeed ();
						hitTeam.CalcMoveSpeed ();
						hitTeam.CalcMoveVelocity ();
				}
		}
}
