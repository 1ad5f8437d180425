/*
 * Starts a bonus NPC web request on the caller's MonoBehaviour, polling WebAPI.isDone once per
 * frame between the base class's PreCoroutine and PostCoroutine.
 */
using UnityEngine;
using System.Collections;

namespace RS
{
public class BonusNpc : ManagerBase<BonusNpc> {

	public static void getBounusNpc(MonoBehaviour mb, int bonusNpcType){
		mb.StartCoroutine (getBonusNpcCoroutine (mb, bonusNpcType));
	}

	private static IEnumerator getBonusNpcCoroutine(MonoBehaviour mb, int bonusNpcType){
		PreCoroutine();
		RS.SelvaTec.WebAPI.getBonusNpc (mb, bonusNpcType);
		while(!RS.SelvaTec.WebAPI.isDone()){
			yield return null;
		}
		PostCoroutine();
	}
}} // namespace
