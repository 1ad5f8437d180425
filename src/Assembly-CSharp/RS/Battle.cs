/*
 * Wraps the game's battle and PvP server calls as Unity coroutines and turns each finished
 * response into a typed result. Callers start a request through a public method that takes a
 * MonoBehaviour and runs the matching private coroutine on it. Each coroutine calls PreCoroutine,
 * issues one WebAPI request, polls WebAPI.isDone() once per frame, then calls PostCoroutine. The
 * result getters are separate and read the static WebAPI.ResponseData, which all requests share.
 * So a getter must be called after its own request has finished and before another request
 * replaces that data.
 */
using System.Collections;
using RS.SelvaTec;
using UnityEngine;

namespace RS
{
	public class Battle : ManagerBase<Battle>
	{
		/// <summary>
		/// Builds the result from whatever WebAPI.ResponseData holds at the moment of the call.
		/// Calling it after the wrong request wraps that request's response instead, because
		/// nothing here ties the data to a particular call.
		/// </summary>
		public static HelperList getHelperListResult()
		{
			return new HelperList(WebAPI.ResponseData);
		}

		public static QuestList getQuestListResult()
		{
			return new QuestList(WebAPI.ResponseData);
		}

		public static DropItemList getStartBattleResult()
		{
			return new DropItemList(WebAPI.ResponseData);
		}

		public static BattleResult getEndBattleResult()
		{
			return new BattleResult(WebAPI.ResponseData);
		}

		public static continueBattleResult getContinueBattleResult()
		{
			return new continueBattleResult(WebAPI.ResponseData);
		}

		/// <summary>
		/// Returns as soon as the coroutine is started, not when the response arrives. Unity runs a
		/// coroutine up to its first yield inside StartCoroutine, so the request has already been
		/// sent by the time this returns. If mb is destroyed or its GameObject is deactivated,
		/// Unity stops the coroutine and PostCoroutine never runs.
		/// </summary>
		public static void getHelperList(MonoBehaviour mb)
		{
			mb.StartCoroutine(getHelperListCoroutine(mb));
		}

		public static void getQuestList(MonoBehaviour mb)
		{
			mb.StartCoroutine(getQuestListCoroutine(mb));
		}

		/// <summary>
		/// Passes all eleven values unchanged to WebAPI.startBattle, in the same order. The only
		/// validation is whatever WebAPI itself applies. Read the outcome with getStartBattleResult
		/// once the coroutine has ended.
		/// </summary>
		public static void startBattle(MonoBehaviour mb, int party_cost, int stage_id, int quest_id, int dungeon_id, int user_guardian_id, long user_item_id, int friend_user_id, int F_user_id, int F_user_guardian_id, int F_user_guardian_alive, int reset)
		{
			mb.StartCoroutine(startBattleCoroutine(mb, party_cost, stage_id, quest_id, dungeon_id, user_guardian_id, user_item_id, friend_user_id, F_user_id, F_user_guardian_id, F_user_guardian_alive, reset));
		}

		public static void endBattle(MonoBehaviour mb, EndBattleParam param)
		{
			mb.StartCoroutine(endBattleCoroutine(mb, param));
		}

		public static void continueBattle(MonoBehaviour mb, int item_plus_cnt)
		{
			mb.StartCoroutine(continueBattleCoroutine(mb, item_plus_cnt));
		}

		/// <summary>
		/// Every private coroutine in this class has the same shape: hook, request, poll, hook.
		/// Only the WebAPI call and its arguments differ between them.
		/// </summary>
		private static IEnumerator getHelperListCoroutine(MonoBehaviour behaviour)
		{
			// Both base-class hooks get null arguments here and in every other coroutine, so their
			// behaviour is the same whichever request is being made.
			PreCoroutine(null);
			WebAPI.getHelperList(behaviour);
			// WebAPI.isDone() takes no request handle, so it reports on a single shared state. Two
			// coroutines started together cannot tell whose request finished, which makes it
			// necessary to run one request at a time. As a trace, a reply that lands during the
			// third frame gives two yields, and the check on the third frame passes.
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			// Runs only after isDone() has reported true, so ResponseData is ready for a getter
			// from this point on.
			PostCoroutine(null, null);
		}

		private static IEnumerator getQuestListCoroutine(MonoBehaviour behaviour)
		{
			PreCoroutine(null);
			WebAPI.getQuestList(behaviour);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator startBattleCoroutine(MonoBehaviour behaviour, int party_cost, int stage_id, int quest_id, int dungeon_id, int user_guardian_id, long user_item_id, int friend_user_id, int F_user_id, int F_user_guardian_id, int F_user_guardian_alive, int reset)
		{
			PreCoroutine(null);
			WebAPI.startBattle(behaviour, party_cost, stage_id, quest_id, dungeon_id, user_guardian_id, user_item_id, friend_user_id, F_user_id, F_user_guardian_id, F_user_guardian_alive, reset);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator endBattleCoroutine(MonoBehaviour behaviour, EndBattleParam param)
		{
			PreCoroutine(null);
			// The parameter object is flattened with getDictionary() when the request is sent.
			// Because that happens inside StartCoroutine, param must be non-null, and changes made
			// to it after endBattle returns are not sent.
			WebAPI.endBattle(behaviour, param.getDictionary());
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator continueBattleCoroutine(MonoBehaviour behaviour, int item_plus_cnt)
		{
			PreCoroutine(null);
			WebAPI.continueBattle(behaviour, item_plus_cnt);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		public static MachtPvPPlayer getMatchPvpPlayerResult()
		{
			return new MachtPvPPlayer(WebAPI.ResponseData);
		}

		public static PvPBattleResult getPvPBattleResult()
		{
			return new PvPBattleResult(WebAPI.ResponseData);
		}

		/// <summary>
		/// Unlike the other getters, this one wraps nothing. It returns the single integer stored
		/// under the "jewel" key of the current response.
		/// </summary>
		public static int getNtcStrategyResult()
		{
			return WebAPI.getResponseKeyInt("jewel");
		}

		public static PvPHistory getPvpHistResult()
		{
			return new PvPHistory(WebAPI.ResponseData);
		}

		public static PvPRanking getPvpRankingResult()
		{
			return new PvPRanking(WebAPI.ResponseData);
		}

		public static PvPRankingDetail getPvpRankingDetailResult()
		{
			return new PvPRankingDetail(WebAPI.ResponseData);
		}

		public static makeInitGuardianResult getMakeInitGuardianResult()
		{
			return new makeInitGuardianResult(WebAPI.ResponseData);
		}

		/// <summary>
		/// The PvP methods below follow the same start-then-poll pattern as the battle methods.
		/// Each one has its matching getter above, except matchPvpPlayerNext, getPvpReplayData,
		/// setPvpStatus and setPvpTutorialDone, which have no typed getter in this class.
		/// </summary>
		public static void matchPvpPlayer(MonoBehaviour behaviour)
		{
			behaviour.StartCoroutine(matchPvpPlayerCoroutine(behaviour));
		}

		public static void matchPvpPlayerNext(MonoBehaviour behaviour, long item_id)
		{
			behaviour.StartCoroutine(matchPvpPlayerNextCoroutine(behaviour, item_id));
		}

		public static void endPvpBattle(MonoBehaviour behaviour, EndPvPBattleParam param)
		{
			behaviour.StartCoroutine(endPvpBattleCoroutine(behaviour, param));
		}

		public static void ntcStrategy(MonoBehaviour behaviour, long user_id, int gage, int user_guardian_id)
		{
			behaviour.StartCoroutine(ntcStrategyCoroutine(behaviour, user_id, gage, user_guardian_id));
		}

		public static void getPvpHist(MonoBehaviour behaviour)
		{
			behaviour.StartCoroutine(getPvpHistCoroutine(behaviour));
		}

		public static void getPvpReplayData(MonoBehaviour behaviour, long history_id)
		{
			behaviour.StartCoroutine(getPvpReplayDataCoroutine(behaviour, history_id));
		}

		public static void getPvpRanking(MonoBehaviour behaviour)
		{
			behaviour.StartCoroutine(getPvpRankingCoroutine(behaviour));
		}

		/// <summary>
		/// The eight integers are forwarded unchanged and in order to WebAPI.getPvpRankingDetail.
		/// Paging and flag values are not checked here, so ranges are whatever the server accepts.
		/// </summary>
		public static void getPvpRankingDetail(MonoBehaviour behaviour, int ranking_type, int page_index, int rookie_flag, int intake_left, int page_max, int cl_flg, int is_intake, int is_rankout)
		{
			behaviour.StartCoroutine(getPvpRankingDetailCoroutine(behaviour, ranking_type, page_index, rookie_flag, intake_left, page_max, cl_flg, is_intake, is_rankout));
		}

		public static void setPvpStatus(MonoBehaviour behaviour, int pvp_target_flag)
		{
			behaviour.StartCoroutine(setPvpStatusCoroutine(behaviour, pvp_target_flag));
		}

		public static void makeInitGuardian(MonoBehaviour behaviour)
		{
			behaviour.StartCoroutine(makeInitGuardianCoroutine(behaviour));
		}

		public static void setPvpTutorialDone(MonoBehaviour behaviour, PvPTutorialDoneParam param)
		{
			behaviour.StartCoroutine(setPvpTutorialDoneCoroutine(behaviour, param));
		}

		private static IEnumerator matchPvpPlayerCoroutine(MonoBehaviour behaviour)
		{
			PreCoroutine(null);
			WebAPI.matchPvpPlayer(behaviour);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator matchPvpPlayerNextCoroutine(MonoBehaviour behaviour, long item_id)
		{
			PreCoroutine(null);
			WebAPI.matchPvpPlayerNext(behaviour, item_id);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator endPvpBattleCoroutine(MonoBehaviour behaviour, EndPvPBattleParam param)
		{
			PreCoroutine(null);
			// As with endBattle, the parameter object becomes a dictionary when the request is
			// sent. A null param fails at this call, before WebAPI is reached.
			WebAPI.endPvpBattle(behaviour, param.getDictionary());
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator ntcStrategyCoroutine(MonoBehaviour behaviour, long user_id, int gage, int user_guardian_id)
		{
			PreCoroutine(null);
			WebAPI.ntcStrategy(behaviour, user_id, gage, user_guardian_id);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator getPvpHistCoroutine(MonoBehaviour behaviour)
		{
			PreCoroutine(null);
			WebAPI.getPvpHist(behaviour);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator getPvpReplayDataCoroutine(MonoBehaviour behaviour, long history_id)
		{
			PreCoroutine(null);
			WebAPI.getPvpReplayData(behaviour, history_id);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator getPvpRankingCoroutine(MonoBehaviour behaviour)
		{
			PreCoroutine(null);
			WebAPI.getPvpRanking(behaviour);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator getPvpRankingDetailCoroutine(MonoBehaviour behaviour, int ranking_type, int page_index, int rookie_flag, int intake_left, int page_max, int cl_flg, int is_intake, int is_rankout)
		{
			PreCoroutine(null);
			WebAPI.getPvpRankingDetail(behaviour, ranking_type, page_index, rookie_flag, intake_left, page_max, cl_flg, is_intake, is_rankout);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator setPvpStatusCoroutine(MonoBehaviour behaviour, int pvp_target_flag)
		{
			PreCoroutine(null);
			WebAPI.setPvpStatus(behaviour, pvp_target_flag);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator makeInitGuardianCoroutine(MonoBehaviour behaviour)
		{
			PreCoroutine(null);
			WebAPI.makeInitGuardian(behaviour);
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}

		private static IEnumerator setPvpTutorialDoneCoroutine(MonoBehaviour behaviour, PvPTutorialDoneParam param)
		{
			PreCoroutine(null);
			// This is the last of the PvP coroutines. The tutorial flag is posted as a dictionary
			// and then awaited with the same shared isDone() poll.
			WebAPI.setPvpTutorialDone(behaviour, param.getDictionary());
			while (!WebAPI.isDone())
			{
				yield return null;
			}
			PostCoroutine(null, null);
		}
	}
}
