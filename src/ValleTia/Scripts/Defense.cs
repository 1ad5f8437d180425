using UnityEngine;
using System.Collections;

namespace RS {
	public class Defense : ManagerBase<Defense> {

		/// <summary>
		/// Static state shared by every caller: InitLvlup seeds level, levelUpWait and levelUpTime,
		/// and the coroutines below overwrite them from server response keys.
		/// </summary>
		private static int level;
		private static long levelUpTime = 0;
		private static bool levelUpWait = false;
		private static WaveList waveList = null;

		public static void InitLvlup(int lvl, bool now, long time) {
			level = lvl;
			levelUpWait = now;
			levelUpTime = time;

		}

		public static void InitWaveList(GenericDefenseParty a) {
			waveList = new WaveList(a);
		}

		public static int getLevel() {
			return level;
		}

		public static long getLevelUpTime() {
			return levelUpTime;
		}

		public static bool isLevelUpWait() {
			return levelUpWait;
		}

		public static bool isLevelUpComplete() {
			long unixtime = Common.GetUnixTimeNow();
			// Compares the current Unix time with levelUpTime, so while levelUpTime is still its
			// initial 0 any current time counts as complete.
			if (unixtime >= levelUpTime) {
				return true;
			}
			return false;
		}

		public static WaveList getWaveList() {
			return waveList;
		}

		public static void startLvlUp(MonoBehaviour mono) {
			mono.StartCoroutine(startLvlUpCoroutine(mono));
		}

		public static void skipLvlUp(MonoBehaviour mono) {
			mono.StartCoroutine(skipLvlUpCoroutine(mono));
		}

		public static void setDefenseParty(MonoBehaviour mono){
			mono.StartCoroutine(setDefensePartyCoroutine(mono));
		}

			
		private static IEnumerator startLvlUpCoroutine(MonoBehaviour mono){
			PreCoroutine();
			SelvaTec.WebAPI.startLvlUpDefense(mono);

			// Each coroutine polls the request once per frame until isDone, then hands its state
			// updates to PostCoroutine as a lambda.
			while(!SelvaTec.WebAPI.isDone()){
				yield return null;
			}

			PostCoroutine(
				() => {
					// The returned completion time becomes the value isLevelUpComplete checks
					// against.
					levelUpTime = SelvaTec.WebAPI.getResponseKeyLong("compTime");
					levelUpWait = true;					
				}
			);

		}
			
		private static IEnumerator skipLvlUpCoroutine(MonoBehaviour mono){
			PreCoroutine();
			SelvaTec.WebAPI.skipLvlUpDefense(mono);

			while(!SelvaTec.WebAPI.isDone()){
				yield return null;
			}

			PostCoroutine(
				() => {
					// Skipping takes the new level from the server and clears the wait flag.
					level = SelvaTec.WebAPI.getResponseKeyInt("lvl");
					levelUpWait = false;					
				}
			);

		}
			
		private static IEnumerator setDefensePartyCoroutine(MonoBehaviour mono){
			PreCoroutine();
			// InitWaveList must have run first, since waveList starts null.
			SelvaTec.WebAPI.setDefenseParty(mono, waveList.getList());

			while(!SelvaTec.WebAPI.isDone()){
				yield return null;
			}

			PostCoroutine(
				() => {
					// Only level is updated; the level-up wait state is left as it was.
					level = SelvaTec.WebAPI.getResponseKeyInt("lvl");
				}
			);

		}

	}
}
