/*
 * Builds a static batch of items to sell, all of one kind, and sends it to the web API in a
 * coroutine. The first Add call fixes the batch's sell type. Each item is a dictionary made by
 * makeSellItem. Callers clear the list, add items, call sell, then read getGoldResult once the
 * coroutine ends. The list and type stay shared until ClearSellList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RS
{
public class Sell : ManagerBase<Sell> {

	/// <summary>
	/// -1 means nothing has been added yet; the first Add call sets it, and ClearSellList resets
	/// it.
	/// </summary>
	private static int m_sellType = -1;
	private static List<object> m_sellList = new List<object>();

	private static Dictionary<string,object> makeSellItem(int type, long sellNo, int lvl){
		/*
			sellList [propertie]
			sellNo [Long]
			crystalLvl [Int](0or1or2or3 : required when type=3)
			sellCnt [Int] ( required when type=2,4,5)
		*/

		Dictionary<string,object> ret = new Dictionary<string,object>(){
			{"sellNo",sellNo},
			{"crystalLvl",null},
			{"sellCnt",null},
		};

		// Type 3 stores lvl in crystalLvl, while types 2, 4 and 5 store it in sellCnt; types 0 and
		// 1 leave both null and ignore lvl. For example, makeSellItem(4, 7, 3) gives sellNo 7,
		// crystalLvl null and sellCnt 3.
		if (type == 3) {
			ret["crystalLvl"] = (long)lvl;
		} else if (type >= 2) {
			ret["sellCnt"] = (long)lvl;
		}

		return ret;
	}

	//setter--------------
	public static void ClearSellList(){
		m_sellList.Clear ();
		m_sellType = -1;
	}
	public static void AddSellListTroops(long sellNo){
		if(m_sellType == -1){
			m_sellType = 0;
		}else if(m_sellType != 0){
			// A kind that differs from the batch type is only logged: the item is still added and
			// m_sellType keeps its first value.
			Debug.Log ("sell type error");
		}
		m_sellList.Add( makeSellItem(0, sellNo, 0 ) );
	}
	public static void AddSellListGuardian(long sellNo){
		if(m_sellType == -1){
			m_sellType = 1;
		}else if(m_sellType != 1){
			Debug.Log ("sell type error");
		}
		m_sellList.Add( makeSellItem(1, sellNo, 0 ) );
	}
	public static void AddSellListWeapon(long sellNo, int wa_level){
		if(m_sellType == -1){
			m_sellType = 2;
		}else if(m_sellType != 2){
			Debug.Log ("sell type error");
		}
		m_sellList.Add( makeSellItem(2, sellNo, wa_level));
	}
	public static void AddSellListCrystal(long sellNo, int cs_level){
		if(m_sellType == -1){
			m_sellType = 3;
		}else if(m_sellType != 3){
			Debug.Log ("sell type error");
		}
		m_sellList.Add( makeSellItem(3, sellNo, cs_level ));
	}
	public static void AddSellListWeaponMaterial(long sellNo, int cnt){
		if(m_sellType == -1){
			m_sellType = 4;
		}else if(m_sellType != 4){
			Debug.Log ("sell type error");
		}
		m_sellList.Add( makeSellItem(4, sellNo, cnt));
	}
	public static void AddSellListEvolutionMaterial(long sellNo, int cnt){
		if(m_sellType == -1){
			m_sellType = 5;
		}else if(m_sellType != 5){
			Debug.Log ("sell type error");
		}
		m_sellList.Add( makeSellItem(5, sellNo, cnt));
	}

	//getter---------------
	public static int getGoldResult(){
		// Reads the most recent web API response, so it only reflects this sale after
		// sellCoroutine has finished.
		return RS.SelvaTec.WebAPI.getResponseKeyInt ("gold");
	}

	public static void sell(MonoBehaviour mb){
		mb.StartCoroutine (sellCoroutine (mb));
	}

	private static IEnumerator sellCoroutine(MonoBehaviour mb){
		ManagerBase<Sell>.PreCoroutine();

		RS.SelvaTec.WebAPI.sell(mb, m_sellType, m_sellList);
		// Polls once per frame until the web API reports done, so PostCoroutine runs only after
		// the response arrives.
		while(!ManagerBase<RS.SelvaTec.WebAPI>.isDone()){
			yield return null;
		}

		ManagerBase<Sell>.PostCoroutine();
	}


	public static string ToString(){
		string ret = string.Empty;
		ret += "sellType:" + m_sellType + "\n";
		ret += "sellListCnt:" + m_sellList.Count + "\n";

		for(int i = 0; i < m_sellList.Count; i++){
			ret += "[\n";
			ret += "  sellNo:" + JSONSupport.getLong((Dictionary<string,object>)m_sellList[i],"sellNo") + "\n";
			// Prints the same field that makeSellItem filled for this batch type.
			if(m_sellType == 3){
				ret += "  crystalLvl:" + JSONSupport.getInt((Dictionary<string,object>)m_sellList[i],"crystalLvl") + "\n";
			}else if(m_sellType == 2 || m_sellType == 4 || m_sellType == 5){
				ret += "  sellCnt:" + JSONSupport.getInt((Dictionary<string,object>)m_sellList[i],"sellCnt") + "\n";
			}
			ret += "]\n";
		}

		return ret;
	}
}} // namespace
