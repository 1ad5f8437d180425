/*
 * Stationary poison swamp split into five lanes along x. An enemy team that enters is poisoned
 * through SetPoison and recorded in the lane whose offset is nearest its x; on exit its poison is
 * cleared and it is removed from the lists. Each frame, every lane holding at least one team
 * counts down its own timer, and when the timer runs out it emits a poison particle and sound at
 * that lane's offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipePoisonMarshy : SwipeCharBase
{
		public const string PREFAB_NAME = "GamePrefab/E_Numa02_Obj";
		private const int EFFECT_MAX = 5;
		public GameObject skillGraphicPrefab;
		public float POISON_DAMAGE = 10f;
		public float POISON_INTERVAL = 1f;
		/// <summary>
		/// Lane offsets relative to the swamp's position, 7 units apart.
		/// </summary>
		private Vector3[] effectPosition = new Vector3[EFFECT_MAX] {
				new Vector3 (-14f, 0f, 0f), 
				new Vector3 (-7f, 0f, 0f), 
				new Vector3 (0f, 0f, 0f), 
				new Vector3 (7f, 0f, 0f), 
				new Vector3 (14f, 0f, 0f)
		};

		/// <summary>
		/// Teams in each lane; ChildAwake creates the lists.
		/// </summary>
		private List<UnitBase>[] poisonList = new List<UnitBase>[EFFECT_MAX];
		private float[] effectCntArray = new float[EFFECT_MAX];

		protected override void ChildAwake ()
		{
				base.ChildAwake ();
				for (int i = 0; i < poisonList.Length; ++i) {
						poisonList [i] = new List<UnitBase> ();
				}
				UnitType = Share.UNIT_TYPE.POISON_MARSHY;
		}

		protected override void StartAfter ()
		{
				CharStart ();
		}

		private void Update ()
		{
				CharUpdate ();
				for (int i = 0; i < EFFECT_MAX; ++i) {
						if (poisonList [i].Count == 0) {
								continue;
						}
						effectCntArray [i] -= Time.deltaTime;
						if (effectCntArray [i] <= 0f) {
								ParticleSystem ef_dust = psbSwipeBattle.PoisonEffect;
								ef_dust.Emit (baseTransform.position + effectPosition [i], Vector3.zero, ef_dust.startSize, ef_dust.startLifetime, ef_dust.startColor);
								// Timers start at 0, so a lane emits on the first frame it holds a
								// team, and then again after each particle lifetime.
								effectCntArray [i] = ef_dust.startLifetime;
								SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE ("SE_158", false, true);
						}
				}
		}

		public override void CheckRemoveTarget (UnitBase baseTarget)
		{
				UnitBase target = baseTarget;
				// Only the first lane holding the target loses it.
				foreach (var value in poisonList) {
						if (value.Exists (obj => obj.Equals (target))) {
								value.Remove (target);
								break;
						}
				}
		}

		public override bool IsFixPosition ()
		{
				return true;
		}

		int GetEffectIndex (SwipeTeam hitTeam)
		{
				int index = 0;
				float checkPos = 100000f;
				float hitTeamPos = hitTeam.baseTransform.position.x;
				for (int i = 0; i < effectPosition.Length; ++i) {
						// Compares the team's world x with the raw offsets. Example: x 5 gives
						// distances 19, 12, 5, 2, 9, so index 3. On a tie the lower index wins
						// because the test is strict.
						float cross = Mathf.Abs (effectPosition [i].x - hitTeamPos);
						if (checkPos > cross) {
								index = i;
								checkPos = cross;
						}
				}
				return index;
		}

		public override void StartObstacleInvalid ()
		{
				psbSwipeBattle.MoveOutsideUnit (this, 0.001f);
		}

		public override void HitTeamTriggerEnter (SwipeTeam hitTeam)
		{
				if (PlayerNumber != hitTeam.PlayerNumber) {
						hitTeam.SetPoison (POISON_DAMAGE, POISON_INTERVAL);
						int no = GetEffectIndex (hitTeam);
						poisonList [no].Add (hitTeam);
				}
		}

		public override void HitTeamTriggerExit (SwipeTeam hitTeam)
		{
				SwipeTeam target = hitTeam;
				if (PlayerNumber != hitTeam.PlayerNumber) {
						// Zero damage and zero interval end the team's poison.
						target.SetPoison (0f, 0f);
						foreach (var value in poisonList) {
								if (value.Exists (obj => obj.Equals (target))) {
										value.Remove (target);
										break;
								}
						}
				}
		}
}
