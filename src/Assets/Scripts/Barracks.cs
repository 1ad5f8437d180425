/*
 * Keeps the barracks level, level-up timer and offense party list in static fields, and sends
 * barracks requests through SelvaTec.WebAPI. Each public action starts a coroutine on the
 * MonoBehaviour passed in. That coroutine calls PreCoroutine, issues one request, polls
 * WebAPI.isDone once per frame, and then calls PostCoroutine. Only the two level-up coroutines
 * write state back, inside the callback they hand to PostCoroutine. The get...Result methods wrap
 * ResponseData as it stands when they are called, so they belong after the matching request has
 * finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RS {
	public class Barracks : ManagerBase<Barracks>{
		private static int level;
		private static long levelUpTime;
		private static bool isLevelUp = false;
		private static PartyList partyList;
		public Barracks() {}
		/// <summary>
		/// Seeds the level-up state. Until this or a level-up request runs, level and levelUpTime
		/// read as 0 and isLevelUp reads as false.
		/// </summary>
		public static void InitLvlup(int lvl, bool lvlup, long lvlupTime){
			level = lvl;
			isLevelUp = lvlup;
			levelUpTime = lvlupTime;
		}
		public static void InitPartyList(GenericOffenseParty InitPartyList){
			// Each call replaces the cached list with a new PartyList, and setOffenseParty sends
			// whatever this field holds.
			partyList = new PartyList(InitPartyList);
		}
		public static PartyList getPartyList(){
			return partyList;
		}
		public static int getLevel(){
			return level;
		}
		public static long getLevelUpTime(){
			return levelUpTime;
		}
		public static bool isLevelUpWait(){
			return isLevelUp;
		}
		/// <summary>
		/// Compares the current Unix time with levelUpTime and does not check isLevelUp. With
		/// levelUpTime 1000, a time of 999 gives false and 1000 gives true. After skipLvlUp sets
		/// levelUpTime to 0, any non-negative time gives true.
		/// </summary>
		public static bool isLevelUpComplete() {
			long time = Common.GetUnixTimeNow();
			if(time >= levelUpTime) return true;
			return false;
		}

		/// <summary>
		/// Wraps the shared ResponseData at call time, so the result reflects whichever request
		/// last filled it; the two methods below work the same way.
		/// </summary>
		public static SynthResult getSynthTroopsResult() {
			return new SynthResult(RS.SelvaTec.WebAPI.ResponseData);
		}

		public static EvoResult getEvoTroopsResult() {
			return new EvoResult(RS.SelvaTec.WebAPI.ResponseData);
		}

		public static GenWeaponResult getGenWeaponResult() {
			return new GenWeaponResult(RS.SelvaTec.WebAPI.ResponseData);
		}

		/// <summary>
		/// The coroutine runs on the given component, so it stops if that object is destroyed or
		/// deactivated before the request finishes, and PostCoroutine is then never reached.
		/// </summary>
		public static void startLvlUp(MonoBehaviour MonoBehaviour) {
			MonoBehaviour.StartCoroutine(startLvlUpCoroutine(MonoBehaviour));
		}

		public static void skipLvlUp(MonoBehaviour MonoBehaviour) {
			MonoBehaviour.StartCoroutine(skipLvlUpCoroutine(MonoBehaviour));
		}

		public static void setOffenseParty(MonoBehaviour MonoBehaviour){
			MonoBehaviour.StartCoroutine(setOffensePartyCoroutine(MonoBehaviour));
		}

		public static void synthTroops(MonoBehaviour MonoBehaviour, long uTroopsIdx, List<long> uTroopsIdxList) {
			MonoBehaviour.StartCoroutine(synthTroopsCoroutine(MonoBehaviour, uTroopsIdx, uTroopsIdxList));
		}

		public static void evoTroops(MonoBehaviour MonoBehaviour, long uTroopsIdx) {
			MonoBehaviour.StartCoroutine(evoTroopsCoroutine(MonoBehaviour, uTroopsIdx));
		}

		public static void genWeapon(MonoBehaviour MonoBehaviour, int weaponNo) {
			MonoBehaviour.StartCoroutine(genWeaponCoroutine(MonoBehaviour, weaponNo));
		}

		public static void setWeapon(MonoBehaviour MonoBehaviour, long uTroopsIdx, int uWeaponIdx) {
			MonoBehaviour.StartCoroutine(setWeaponCoroutine(MonoBehaviour, uTroopsIdx, uWeaponIdx));
		}

		public static void unsetWeapon(MonoBehaviour MonoBehaviour, long uTroopsIdx) {
			MonoBehaviour.StartCoroutine(unsetWeaponCoroutine(MonoBehaviour, uTroopsIdx));
		}

		private static IEnumerator startLvlUpCoroutine(MonoBehaviour MonoBehaviour) {
			PreCoroutine();
			SelvaTec.WebAPI.startLvlUpBarracks(MonoBehaviour);
			while(SelvaTec.WebAPI.isDone() == false) yield return null;
			PostCoroutine(()=>{
				// compTime from the response becomes the time that isLevelUpComplete checks. level
				// is not written here; only skipLvlUp and InitLvlup change it.
				long lvlupTime = SelvaTec.WebAPI.getResponseKeyLong("compTime");
				levelUpTime = lvlupTime;
				isLevelUp = true;
			});
		}

		private static IEnumerator skipLvlUpCoroutine(MonoBehaviour MonoBehaviour) {
			PreCoroutine();
			SelvaTec.WebAPI.skipLvlUpBarracks(MonoBehaviour);
			while(SelvaTec.WebAPI.isDone() == false) yield return null;
			PostCoroutine(()=>{
				// Ends the wait at once: the timer goes to 0, isLevelUp is cleared, and the new
				// level comes from the response key lvl.
				levelUpTime = 0;
				level = SelvaTec.WebAPI.getResponseKeyInt("lvl");
				isLevelUp = false;
			});
		}

		private static IEnumerator setOffensePartyCoroutine(MonoBehaviour MonoBehaviour) {
			PreCoroutine();
			// partyList must already be set by InitPartyList; otherwise this line throws a
			// NullReferenceException.
			SelvaTec.WebAPI.setOffenseParty(MonoBehaviour, partyList.getList(), partyList.mainPartyNo);

			while(SelvaTec.WebAPI.isDone() == false) yield return null;
			// No callback is passed, so no static state changes here. The synth, evo and weapon
			// coroutines below work the same way and leave the response for the get...Result
			// methods.
			PostCoroutine();
		}

		private static IEnumerator synthTroopsCoroutine(MonoBehaviour MonoBehaviour, long uTroopsIdx, List<long> uTroopsIdxList) {
			PreCoroutine();
			SelvaTec.WebAPI.synthTroops(MonoBehaviour, uTroopsIdx, uTroopsIdxList);

			while(SelvaTec.WebAPI.isDone() == false) yield return null;
			PostCoroutine();
		}

		private static IEnumerator evoTroopsCoroutine(MonoBehaviour MonoBehaviour, long uTroopsIdx) {
			PreCoroutine();
			SelvaTec.WebAPI.evoTroops(MonoBehaviour, uTroopsIdx);

			while(SelvaTec.WebAPI.isDone() == false) yield return null;
			PostCoroutine();
		}

		private static IEnumerator genWeaponCoroutine(MonoBehaviour MonoBehaviour, int weaponNo) {
			PreCoroutine();
			SelvaTec.WebAPI.genWeapon(MonoBehaviour, weaponNo);

			while(SelvaTec.WebAPI.isDone() == false) yield return null;
			PostCoroutine();
		}

		private static IEnumerator setWeaponCoroutine(MonoBehaviour MonoBehaviour, long uTroopsIdx, int uWeaponIdx) {
			PreCoroutine();
			SelvaTec.WebAPI.setWeapon(MonoBehaviour, uTroopsIdx, uWeaponIdx);

			while(SelvaTec.WebAPI.isDone() == false) yield return null;
			PostCoroutine();
		}

		private static IEnumerator unsetWeaponCoroutine(MonoBehaviour MonoBehaviour, long uTroopsIdx) {
			PreCoroutine();
			SelvaTec.WebAPI.unsetWeapon(MonoBehaviour, uTroopsIdx);

			while(SelvaTec.WebAPI.isDone() == false) yield return null;
			PostCoroutine();
		}
	}
}
