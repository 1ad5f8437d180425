/*
 * Shows a damage number that rises, holds, fades out and then deactivates its own GameObject.
 * Setting damage restarts this sequence.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ダメージ数値のポップ
/// </summary>
public class GUI_BattleB_DamagePop : MonoBehaviour
{
	/// <summary>
	/// 追従する3D空間上の位置
	/// </summary>
	public Vector3 from;

	/// <summary>
	/// 画面上の位置を追従させるTransform
	/// </summary>
	public Transform followTrans;

	public UILabel label;

	public int damage {
		set {
			label.text = value.ToString();
			// Stops any pop already running, so a new hit during an earlier pop restarts from the
			// origin instead of running two coroutines at once.
			StopAllCoroutines();
			StartCoroutine(Pop());
		}
	}

	private IEnumerator Pop()
	{
		label.transform.localPosition = Vector3.zero;
		label.alpha = 1f;
		iTween.MoveTo(label.gameObject, iTween.Hash("y", 30f,
											  "time", 0.3f,
											  "islocal", true,
											  "easetype", iTween.EaseType.easeOutCubic));

		// The rise lasts 0.3 s, so the number holds still until 0.6 s and is gone by 0.8 s.
		yield return new WaitForSeconds(0.6f);

		TweenAlpha.Begin(label.gameObject, 0.2f, 0f);

		yield return new WaitForSeconds(0.2f);

		gameObject.SetActive(false);
	}
}
