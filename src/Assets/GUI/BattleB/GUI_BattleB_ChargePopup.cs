/*
 * Floating charge popup that rises 30 units from emitPosition and fades in, then after 1.2 s rises
 * to 60, fades out and deactivates.
 */
using System.Collections;
using UnityEngine;

public class GUI_BattleB_ChargePopup : MonoBehaviour {
	
#region VARIABLES

	public Transform trans;
	public UISprite sprite;
	private bool isRemove = false;
	
	public Vector3 emitPosition;

#endregion

#region PUBLIC METHOD

	public void Play() {
		StartCoroutine(StartPop());
	}

	private IEnumerator StartPop()
	{
		yield return null;

		isRemove = false;
		trans.localPosition = emitPosition;
		
		iTween.MoveTo(gameObject, iTween.Hash("y",emitPosition.y + 30f,
											  "time", 0.2f, 
					 						  "islocal", true,
					 						  "easetype", iTween.EaseType.easeOutCubic));
		TweenAlpha.Begin(gameObject, 0.2f, 1f);
		
		yield return new WaitForSeconds(1.2f);
		
		Remove();
	}

	public void Remove() {
		// The flag makes the exit run once per popup even if Remove is called early and then again
		// by the timer.
		if(isRemove == false) {
			isRemove = true;
			StartCoroutine(RemoveAnim());
		}
	}
	
	private IEnumerator RemoveAnim() {
		iTween.MoveTo(gameObject, iTween.Hash("y",emitPosition.y + 60f,
											  "time", 0.2f, 
					 						  "islocal", true,
					 						  "easetype", iTween.EaseType.easeInCubic));
		TweenAlpha.Begin(gameObject, 0.2f, 0f);
		
		yield return new WaitForSeconds(0.2f);
		
		// Deactivation waits for the 0.2 s exit tween to finish.
		gameObject.SetActive(false);
	}
	
#endregion
}
