/*
 * Shows a dropped item's icon at a screen position, raises it over 0.3 s, holds it, fades it over
 * 0.2 s, then runs the callback and deactivates itself.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 敵が落としたアイテムのポップ
/// </summary>
public class GUI_BattleB_DropItem : MonoBehaviour
{
	[SerializeField]
	private UISprite _itemSprite;

	/// <summary>
	/// アイテムを画面上の位置から跳ねさせ、終わったらcallbackを呼ぶ
	/// </summary>
	public void Play(Share.DROP_ITEM itemType, Vector3 screenPos, Action callback)
	{
		_itemSprite.spriteName = GUI_SpriteName.instance.GetDropItemIcon(itemType);
		transform.localPosition = screenPos;
		StartCoroutine(DropAnim(screenPos, callback));
	}

	private IEnumerator DropAnim(Vector3 screenPos, Action callback)
	{
		// A previous run ends at alpha 0, so a reused object must be made opaque again, instantly,
		// before it moves.
		TweenAlpha.Begin(gameObject, 0f, 1f);
		// The target y is an absolute local value, so a screenPos.y of 100 moves the icon to 140.
		iTween.MoveTo(gameObject, iTween.Hash("y", screenPos.y + 40f,
											  "time", 0.3f,
											  "islocal", true,
											  "easetype", iTween.EaseType.easeOutCubic));

		yield return new WaitForSeconds(0.8f);

		TweenAlpha.Begin(gameObject, 0.2f, 0f);

		yield return new WaitForSeconds(0.2f);

		// The callback runs while the object is still active; deactivation comes after it.
		if(callback != null) {
			callback();
		}
		gameObject.SetActive(false);
	}
}
