/*
 * Shows a reveal screen between fades. Play fades out, fills in the rarity, the name and the
 * illustration, fades back in and starts WaitClose. After _showTime seconds, WaitClose fades out,
 * hides and clears the screen, fades in and then calls the callback kept in _onComplete. A second
 * Play before that point replaces the stored callback.
 */
using UnityEngine;
using System;
using System.Collections;
using Share;

/// <summary>
/// 武将の登場演出（レア以上のガチャ結果、進化結果）
/// </summary>
public class GachaOpen : SingletonMonoBehaviour<GachaOpen>
{
	[SerializeField] private GameObject			_root;
	[SerializeField] private GUI_TownB_Fade		_fade;
	[SerializeField] private UITexture			_illust;
	[SerializeField] private UISprite			_raritySprite;
	[SerializeField] private UILabel			_nameLabel;
	[SerializeField] private float				_showTime = 3.0f;

	private Action _onComplete;

	/// <summary>
	/// 登場演出を再生する
	/// </summary>
	/// <param name="illustId">武将の画像ID</param>
	/// <param name="rarity">レアリティ</param>
	/// <param name="name">武将名</param>
	/// <param name="onStart">演出の表示開始時</param>
	/// <param name="onComplete">演出の終了時</param>
	public void Play(int illustId, RARITY rarity, string name, Action onStart, Action onComplete)
	{
		_onComplete = onComplete;
		_fade.fadeout(0.2f, () => {
			if (onStart != null) {
				onStart();
			}
			_root.SetActive(true);
			_raritySprite.spriteName = GUI_SpriteName.instance.GetUnitRarityNumber(rarity);
			_nameLabel.text = name;
			// The image loads in a coroutine, and the fade-in does not wait for it.
			StartCoroutine(GUI_AssetBundle.instance.GetTroopsImg(illustId, (texture, alpha) => {
				_illust.mainTexture = texture;
			}, (error) => {
				Debug.Log("GachaOpen illust err : " + error);
			}));
			_fade.fadeIn(0.2f);
			StartCoroutine(WaitClose());
		});
	}

	private IEnumerator WaitClose()
	{
		yield return new WaitForSeconds(_showTime);
		_fade.fadeout(0.2f, () => {
			_root.SetActive(false);
			// Cleared so the next reveal does not start with this image while its own image loads.
			_illust.mainTexture = null;
			_fade.fadeIn(0.2f);
			// Cleared before the call, so a callback that starts another Play keeps its own new
			// completion.
			Action act = _onComplete;
			_onComplete = null;
			if (act != null) {
				act();
			}
		});
	}
}
