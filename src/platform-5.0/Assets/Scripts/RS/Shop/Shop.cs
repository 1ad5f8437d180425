/*
 * Each request method starts a coroutine on the caller's MonoBehaviour; most coroutines run
 * PreCoroutine, send one WebAPI request, poll isDone once per frame, then run PostCoroutine. The
 * getters wrap whatever WebAPI.ResponseData holds, so they only make sense after the matching
 * request finishes. A jewel purchase takes two requests: chargeBegin's transaction id goes into
 * Save, and chargeEnd later sends the saved purchase info.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RS
{
public class Shop : ManagerBase<Shop> {

	//getter---------------
	public static ProductList getProductListResult(){
		return new ProductList(RS.SelvaTec.WebAPI.ResponseData);
	}
	public static BuyResult getBuyResult(){
		return new BuyResult(RS.SelvaTec.WebAPI.ResponseData);
	}
	public static BuyResult getSellResult(){
		return new BuyResult(RS.SelvaTec.WebAPI.ResponseData);
	}

	//request--------------
	public static void initPurchase(MonoBehaviour mb, string licenseKey){
		mb.StartCoroutine (initPurchaseCoroutine (mb));
	}
	public static void setRatingInfo(MonoBehaviour mb, int birthYear, int birthMonth){
		mb.StartCoroutine (setRatingInfoCoroutine (mb, birthYear, birthMonth));
	}
	public static void buyJewel(MonoBehaviour mb, int productId){
		mb.StartCoroutine (buyJewelCoroutine (mb, productId));
	}
	public static void buyJewelConsume(MonoBehaviour mb, int productId){
		// Sends the purchase info already held by Save through chargeEndCoroutine; no new purchase
		// is begun.
		mb.StartCoroutine (chargeEndCoroutine (mb));
	}
	public static void buyPopulation(MonoBehaviour mb, long productId){
		mb.StartCoroutine (buyCoroutine (mb, () => RS.SelvaTec.WebAPI.buyPopulation (mb, productId)));
	}
	public static void buyVsMedal(MonoBehaviour mb, long productId){
		mb.StartCoroutine (buyCoroutine (mb, () => RS.SelvaTec.WebAPI.buyVsMedal (mb, productId)));
	}
	public static void buyBox(MonoBehaviour mb, long productId){
		mb.StartCoroutine (buyCoroutine (mb, () => RS.SelvaTec.WebAPI.buyBox (mb, productId)));
	}

	// a purchase left unsent by the last run is sent first
	private static IEnumerator initPurchaseCoroutine(MonoBehaviour mb){
		if(Save.chkPurchasesInfo()){
			yield return mb.StartCoroutine (chargeEndCoroutine (mb));
			// The pending purchase's coroutine runs its own PreCoroutine and PostCoroutine, so
			// this path skips the pair below.
			yield break;
		}
		PreCoroutine();
		PostCoroutine();
	}

	private static IEnumerator setRatingInfoCoroutine(MonoBehaviour mb, int birthYear, int birthMonth){
		PreCoroutine();
		RS.SelvaTec.WebAPI.setChargeRatingInfo (mb, birthYear, birthMonth);
		while(!RS.SelvaTec.WebAPI.isDone()){
			yield return null;
		}
		PostCoroutine();
	}

	private static IEnumerator buyJewelCoroutine(MonoBehaviour mb, int productId){
		PreCoroutine();
		RS.SelvaTec.WebAPI.chargeBegin (mb, productId.ToString ());
		while(!RS.SelvaTec.WebAPI.isDone()){
			yield return null;
		}
		PostCoroutine(() => {
			// Saves the response's transaction id so chargeEndCoroutine can later read it back as
			// tranId.
			Save.setPurchasesTransactionId (RS.SelvaTec.WebAPI.getResponseKeyInt ("tranId"));
		});
	}

	// the store's receipt of the purchase goes to the server
	private static IEnumerator chargeEndCoroutine(MonoBehaviour mb){
		PreCoroutine();
		Dictionary<string, object> info = Save.getPurchasesInfo ();
		// Assumes Save holds all four keys, with tranId as a boxed int and the rest as strings;
		// otherwise the lookup or cast throws.
		RS.SelvaTec.WebAPI.chargeEnd (mb, (int)info["tranId"], (string)info["receiptData"], (string)info["purchaseData"], (string)info["dataSignature"]);
		while(!RS.SelvaTec.WebAPI.isDone()){
			yield return null;
		}
		PostCoroutine(() => {
			Save.clrPurchasesInfo ();
		});
	}

	/// <summary>
	/// Shared by population, medal and box purchases; each passes a lambda that sends its own
	/// request.
	/// </summary>
	private static IEnumerator buyCoroutine(MonoBehaviour mb, System.Action request){
		PreCoroutine();
		request ();
		while(!RS.SelvaTec.WebAPI.isDone()){
			yield return null;
		}
		PostCoroutine();
	}
}} // namespace
