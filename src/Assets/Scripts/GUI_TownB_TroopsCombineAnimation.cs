/*
 * Plays the troop combine animation as a chain of fades, iTween tweens and coroutines. Play raises
 * the frame rate, fades out and loads the resulting troop's textures; StartTroopsCombine then
 * circles one slot icon per source troop inward and turns each into an expanding circle.
 * PlayComplete1 sends the circles along curves to the center under a white fade, then plays the
 * optional limit-over seals, the grade text and finally the result panel. Play stores the grade,
 * limit level, level-up data and the PlayEnd callback in fields that every later stage reads, so
 * Play must be the entry point.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Share;

public partial class GUI_TownB_TroopsCombineAnimation : MonoBehaviour
{
	[SerializeField] private UIRoot _uiRoot;
	[SerializeField] private UIPanel uiTroopsCombine;
	[SerializeField] private GUI_TownB_TroopsCombineResult uiTroopsCombineResult;

	[SerializeField] private Transform tranTroopsCombine;
	[SerializeField] private Transform[] tranTroopsCombineTextNormal;
	[SerializeField] private Transform[] tranTroopsCombineTextGreat;
	[SerializeField] private Transform[] tranTroopsCombineTextSuper;
	[SerializeField] private Transform[] tranTroopsCombineNewTroops;
	[SerializeField] private ParticleSystem[] arrTroopsCombineNewTroopsEffect;
	[SerializeField] private Transform tranTroopsLimitOver;
	[SerializeField] private ParticleSystem effTroopsLimitFlush;

	[SerializeField] private GUI_TownB_Fade guiTroopsCombineFade;

	[SerializeField] private UITexture texTroops;
	[SerializeField] private UITexture texFade;
	[SerializeField] private UITexture texBackground;
	[SerializeField] private UITexture texTrails;
	[SerializeField] private UISprite[] arrUISpriteTroopsCombineNewTroops;
	[SerializeField] private UISprite[] arrTroopsCombineSlot;
	[SerializeField] private UISprite effCircle1;
	[SerializeField] private UISprite effTroopsCombineSlot1;
	[SerializeField] private UILabel guiTroopsLimitOverNumber;

	private SUCCESS_GRADE successGrade;
	private int limitLevel;
	private Transform[] tranTroopsCombineIcon;
	private Transform[] tranTroopsCombineCircle;
	private TroopsData troopsData;
	private GUI_TownB_TroopsCombineResult.TroopsLevelUpData[] troopsLevelup;
	private int troopsLevelupCount;
	private Action PlayEnd;
	private int originalTargetFrameRate;

	/// <summary>
	/// Frame names that PlayTroopsIconEffectCoroutine steps through at 0.03 s each, so the seven
	/// frames take about 0.21 s.
	/// </summary>
	private string[] animTroopsGaugeIcon = new string[] {
		"UnitSlotEffect_01",
		"UnitSlotEffect_02",
		"UnitSlotEffect_03",
		"UnitSlotEffect_04",
		"UnitSlotEffect_05",
		"UnitSlotEffect_06",
		"UnitSlotEffect_07",
	};

	/// <summary>
	/// PlayUpdate0 shrinks the orbit radius from _distanceMax to _distanceMin; both values are in
	/// reference pixels and are multiplied by _resolutionRate.
	/// </summary>
	private float _distanceMax = 400f;
	private float _distanceMin = 200f;
	private float _scaleMax = 2f;
	private float _scaleMin = 1f;

	/// <summary>
	/// Multiplies every hard-coded pixel distance here (400, 200, 360) so the layout follows the
	/// UIRoot's current pixel scaling.
	/// </summary>
	private float _resolutionRate
	{
		get
		{
			return _uiRoot.pixelSizeAdjustment;
		}
	}

	/// <summary>
	/// Puts every part of the effect back into its hidden or stopped state so a second Play does
	/// not show leftovers from the previous run.
	/// </summary>
	private void InitTroopsCombine()
	{
		tranTroopsCombine.gameObject.SetActive(true);
		foreach (var tran in tranTroopsCombineTextNormal) { tran.gameObject.SetActive(false); }
		foreach (var tran in tranTroopsCombineTextGreat) { tran.gameObject.SetActive(false); }
		foreach (var tran in tranTroopsCombineTextSuper) { tran.gameObject.SetActive(false); }
		foreach (var tran in tranTroopsCombineNewTroops) { tran.gameObject.SetActive(false); }
		foreach (var r in arrUISpriteTroopsCombineNewTroops) { r.enabled = true; }
		foreach (var p in arrTroopsCombineNewTroopsEffect) { p.Stop(); p.gameObject.SetActive(false); }
		texTrails.gameObject.SetActive(false);
		foreach (var r in arrTroopsCombineSlot) { r.gameObject.SetActive(false); }
		effCircle1.gameObject.SetActive(false);
		tranTroopsLimitOver.gameObject.SetActive(false);
		effTroopsLimitFlush.gameObject.SetActive(false);
		guiTroopsLimitOverNumber.gameObject.SetActive(false);
	}

	public void Play(TroopsData[] beforeTroopsData, TroopsData afterTroopsData, SUCCESS_GRADE _successGrade, int _limitLevel, GUI_TownB_TroopsCombineResult.TroopsLevelUpData[] _troopsLevelup, int _troopsLevelupCount, Action endAction, Action globalEndAction)
	{
		// Saved here and restored by PlayEnd, on both the success and the load-failure path.
		originalTargetFrameRate = Application.targetFrameRate;
		Application.targetFrameRate = 60;

		// Start
		InitTroopsCombine();
		this.troopsData = afterTroopsData;
		this.troopsLevelup = _troopsLevelup;
		this.troopsLevelupCount = _troopsLevelupCount;
		successGrade = _successGrade;
		limitLevel = _limitLevel;

		// The texture load starts only after this 0.2 s fade-out. On success the animation
		// proceeds; on failure the effect is hidden, the screen fades back in and PlayEnd runs, so
		// the caller still gets globalEndAction.
		guiTroopsCombineFade.fadeout(0.2f, delegate()
		{
			if (endAction != null)
			{
				endAction();
			}

			// 合成からスタートする動画を再生
			StartCoroutine(GUI_AssetBundle.instance.GetTroopsImg(afterTroopsData.No, delegate(Texture2D mainTex, Texture2D alphaTex)
			{
				StartTroopsCombine(beforeTroopsData, mainTex, alphaTex);
			}, delegate(string message)
			{
				Debug.Log(message);
				tranTroopsCombine.gameObject.SetActive(false);
				guiTroopsCombineFade.fadeIn(0.2f, null);
				if (PlayEnd != null)
				{
					PlayEnd();
				}
			}));
		});

		// 演出が終わった後の包括処理
		PlayEnd = delegate()
		{
			// Every exit of the effect passes through this delegate, so the frame rate override
			// never outlives it.
			Application.targetFrameRate = originalTargetFrameRate;
			globalEndAction();
		};
	}

	void StartTroopsCombine(TroopsData[] beforeTroopsData, Texture2D mainTex, Texture2D alphaTex)
	{
		// texTroops draws the new troop from its colour and alpha textures. texFade receives only
		// the alpha texture, and its color is ramped from 0 to 0.25 in PlayUpdate1 and then to 1
		// in the curve coroutine.
		Material material = texTroops.material;
		material.SetTexture("_MainTex", mainTex);
		material.SetTexture("_AlphaTex", alphaTex);
		texTroops.panel.Refresh();

		material = texFade.material;
		material.SetTexture("_MainTex", alphaTex);
		texFade.panel.Refresh();


		guiTroopsCombineFade.fadeIn(0.2f, null);
		texBackground.color = new Color(0.3f, 0.3f, 0.3f, 1f);
		texTrails.gameObject.SetActive(true);

		// There is one icon and one circle per source troop, so arrTroopsCombineSlot and
		// arrTroopsCombineNewTroopsEffect need at least beforeTroopsData.Length elements.
		tranTroopsCombineIcon = new Transform[beforeTroopsData.Length];
		tranTroopsCombineCircle = new Transform[beforeTroopsData.Length];
		for (int i = 0; i < beforeTroopsData.Length; i++)
		{
			var slot = arrTroopsCombineSlot[i];
			slot.gameObject.SetActive(true);
			slot.spriteName = GUI_SpriteName.instance.GetTroopsSlotImage(beforeTroopsData[i].No);
			tranTroopsCombineIcon[i] = slot.transform;
			tranTroopsCombineCircle[i] = arrTroopsCombineNewTroopsEffect[i].transform;
		}

		// iTween calls the callbacks by method name on this gameObject, so renaming PlayUpdate0,
		// PlayStart1, PlayUpdate1 or PlayComplete1 breaks the chain. The second tween's 1 s delay
		// makes it start just as the first one ends.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0f, "to", 1f,
			"time", 1f,
			"onupdate", "PlayUpdate0",
			"easetype", iTween.EaseType.easeOutCubic
		));
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0f, "to", 1f,
			"time", 0.4f,
			"onupdate", "PlayUpdate1",
			"easetype", iTween.EaseType.easeOutCubic,
			"delay", 1f,
			"onstart", "PlayStart1",
			"oncomplete", "PlayComplete1"
		));

		ShareAction.Instance.GameAction(ACTION.START, "Troops");
	}

	void PlayUpdate0(float value)
	{
		// Example with three icons: at value 0 every icon sits straight below the center (-90°) at
		// radius 400, scale 3. At value 1, icon 0 ends at -90-360-120 = -570°, which is 150°, at
		// radius 200 and scale 1. Along the way the icons fan out to 360/length spacing while
		// turning once clockwise.
		int length = tranTroopsCombineIcon.Length;
		for (int i = 0; i < length; i++)
		{
			var icon = tranTroopsCombineIcon[i];
			// 円を狭める
			float distance = (_distanceMax + (_distanceMin - _distanceMax) * value) * _resolutionRate;
			// 円周上へアイコンを配置し回転する
			float angle = -360f * value + (-90f - 360f / length * (i + 1) * value);
			// 角度をラジアンに変換
			float rad = (angle) * Mathf.PI / 180.0f;
			// X軸と中心の距離に距離を乗じた値がX座標
			float px = distance * Mathf.Cos(rad);
			// Y軸と中心の距離に距離を乗じた値がY座標
			float py = distance * Mathf.Sin(rad);

			// スケールを小さくする
			float scale = _scaleMin + _scaleMax - (_scaleMax * value);
			icon.localScale = new Vector3(scale, scale, 1f);

			// 座標を適応
			icon.localPosition = new Vector3(px, py, 0f);
		}
	}

	void PlayStart1()
	{
		// Each circle starts at its icon's final position with zero scale, so PlayUpdate1 can grow
		// it exactly where the icon shrinks away.
		int count = tranTroopsCombineCircle.Length;
		for (int i = 0; i < count; i++)
		{
			tranTroopsCombineCircle[i].localPosition = tranTroopsCombineIcon[i].localPosition;
			tranTroopsCombineCircle[i].localScale = new Vector3(0f, 0f, 1f);
			tranTroopsCombineCircle[i].gameObject.SetActive(true);
		}
		effCircle1.transform.localScale = Vector3.one;
		// The ring grows from 1x to 4x over 0.5 s while its alpha rises to 1 over 0.2 s.
		iTween.ScaleTo(effCircle1.gameObject, iTween.Hash(
			"x", 4.0, "y", 4.0,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutQuint
		));
		TweenAlpha.Begin(effCircle1.gameObject, 0.2f, 1f);
		effCircle1.gameObject.SetActive(true);
	}

	void PlayUpdate1(float value)
	{
		// 円を広げる
		int count = tranTroopsCombineIcon.Length;
		for (int i = 0; i < count; i++)
		{
			// The icons shrink from scale 1, where PlayUpdate0 left them, to 0, and the circles
			// grow from 0 to 1 in step.
			float rate = 1f - value;
			tranTroopsCombineIcon[i].localScale = new Vector3(rate, rate, 1f);
			tranTroopsCombineCircle[i].localScale = new Vector3(value, value, 1f);
		}

		float color = 0.25f * value;
		texFade.color = new Color(color, color, color, 1f);
	}

	void PlayComplete1()
	{
		StartCoroutine(PlayComplete1Coroutine());
	}

	IEnumerator PlayComplete1Coroutine()
	{
		// 余剰兵
		int count = tranTroopsCombineCircle.Length;
		// Each curve runs from the circle's current spot to the center, with both middle points on
		// the same spot at radius 360. For two circles, circle 0 uses angle -90-180-80 = -350°,
		// which is 10°.
		Bezier[] beziers = new Bezier[count];
		for (int i = 0; i < count; i++)
		{
			var circle = tranTroopsCombineCircle[i];

			// 余剰兵の初期位置を計算
			float distance = 360f * _resolutionRate;
			// 余剰兵の初期角度を計算
			float angle = -90f - 360f / count * (i + 1) - 80f;
			float rad = (angle) * Mathf.PI / 180.0f;
			// 余剰兵の初期Xを計算
			float ex1 = distance * Mathf.Cos(rad);
			// 余剰兵の初期Yを計算
			float ey1 = distance * Mathf.Sin(rad);

			// 現在位置
			var p0 = new Vector2(circle.localPosition.x, circle.localPosition.y);
			// 垂直に垂らした高さの位置
			var p1 = new Vector2(ex1, ey1);
			// 滑り落ちた後の位置
			var p2 = new Vector2(ex1, ey1);
			// 終点の位置
			var p3 = new Vector2(0, 0);
			// ベジエを作成
			beziers[i] = new Bezier(p0, p1, p2, p3);
		}

		// The 1 s duration is shared by the curve loop and the white fade-out below, so both
		// finish together.
		float period = 0;
		float time = 1f;

		// 終わった時のエフェクト
		guiTroopsCombineFade.fadeout(time, Color.white, delegate()
		{
			foreach (var effect in arrTroopsCombineNewTroopsEffect)
			{
				effect.Stop();
				effect.GetComponent<UISprite>().enabled = false;
			}
			texBackground.color = Color.white;
			effCircle1.gameObject.SetActive(false);
			tranTroopsLimitOver.gameObject.SetActive(limitLevel > 0);
			texFade.color = Color.clear;
			guiTroopsCombineFade.fadeIn(time, delegate()
			{
				// 「強化した」動画が終わった時に「合成できなく成った」動画を再生
				if (limitLevel > 0)
				{
					AnimLimitOver(AnimSuccess);
				}
				else
				{
					AnimSuccess();
				}
			});
		});

		while (period < time)
		{
			for (int i = 0; i < count; i++)
			{
				var circle = tranTroopsCombineCircle[i];
				// rate runs from 0 to 1, and the scale 1 - 2*rate reaches zero at rate 0.5,
				// halfway along the curve.
				float rate = period / time;
				Vector3 point = beziers[i].GetPointAtTime(rate);
				circle.localPosition = point;
				circle.localScale = Vector3.one - Vector3.one * rate * 2f;
			}

			period += Time.deltaTime;

			// This uses period rather than rate, which gives the same result only because time is
			// 1. The grey level continues from the 0.25 that PlayUpdate1 ended on and reaches 1.
			float color = 0.25f + 0.75f * period;
			texFade.color = new Color(color, color, color, 1f);

			// Yielding 0 resumes the loop on the next frame, so Time.deltaTime advances period
			// once per frame.
			yield return 0;
		}
	}

	void CompleteCreate()
	{
		// There is a 0.5 s pause after the grade text before the result panel opens.
		StartCoroutine(Wait(PlayTroopsCombineResult, 0.5f));
	}

	// 合成出来なくなっていく演出を再生します
	void AnimLimitOver(Action endAction)
	{
		StartCoroutine(AnimLimitOverCoroutine(endAction));
	}

	IEnumerator AnimLimitOverCoroutine(Action endAction)
	{
		// The sound and game action is scheduled in its own coroutine so it fires 0.35 s in,
		// without holding up the seal drops.
		StartCoroutine(Wait(delegate() { ShareAction.Instance.GameAction(ACTION.OTHER, "TroopsLimitExceed"); }, 0.35f));

		Transform[] seals = tranTroopsCombineNewTroops;
		int index = 0;
		float scale = 0f;
		float interval = 0.5f;
		// All seals start at zero scale so the ones not yet dropped stay invisible even after
		// their objects are activated.
		foreach (var seal in seals)
		{
			seal.localScale = new Vector3(scale, scale, 1f);
		}

		while (index < seals.Length)
		{
			var seal = seals[index];
			var sealObj = seal.gameObject;

			seal.localScale = Vector3.one * 10;
			sealObj.SetActive(true);

			++index;
			// looping is false only for the last seal. Passing !looping as the completion
			// parameter makes only that seal's landing trigger the white flash, and no wait
			// follows it.
			bool looping = !(index == seals.Length);

			iTween.ScaleTo(sealObj, iTween.Hash(
				"scale", Vector3.one,
				"time", 0.5f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInCubic,
				"oncomplete", "ShakeCamLimitOver",
				"oncompleteparams", !looping,
				"oncompletetarget", this.gameObject
			));

			if (looping)
			{
				yield return new WaitForSeconds(interval);
			}
		}

		// 上限アップまで
		guiTroopsLimitOverNumber.gameObject.SetActive(true);
		// The label appears while the last seal is still landing. After 1.5 s the seals are hidden
		// and endAction continues the chain.
		guiTroopsLimitOverNumber.text = "レベル上限が" + limitLevel.ToString() + "アップ！";

		yield return new WaitForSeconds(1.5f);

		foreach (var seal in seals)
		{
			seal.gameObject.SetActive(false);
		}

		endAction();
	}

	void ShakeCamLimitOver(bool withFlush)
	{
		// Every seal landing shakes the whole panel by up to 40 units for 0.2 s.
		iTween.ShakePosition(uiTroopsCombine.gameObject, iTween.Hash(
				"amount", new Vector3(40, 40, 0),
				"time", 0.2f,
				"islocal", true
		));

		if (withFlush)
		{
			effTroopsLimitFlush.gameObject.SetActive(true);
			// Near-instant 0.01 s fade to white, then a 1 s fade back, gives a flash.
			guiTroopsCombineFade.fadeout(0.01f, Color.white, delegate()
			{
				guiTroopsCombineFade.fadeIn(1f, null);
			});
		}
	}

	// 部隊更新成功の動画再生を開始
	void AnimSuccess()
	{
		StartCoroutine(AnimSuccessCoroutine());
	}

	IEnumerator AnimSuccessCoroutine()
	{
		// 描画テクスチャを文字エフェクトへ
		var tranText = GetTextTranforms();
		int index = 0;
		float scale = 0f;
		// The starting scale sets how far each letter springs to reach 1: NORMAL from 0.7, GREAT
		// from 0.4, SUPER from 0. Higher grades therefore pop in more strongly.
		switch (successGrade)
		{
			case SUCCESS_GRADE.NORMAL: scale = 0.7f; ShareAction.Instance.GameAction(ACTION.SUCCESS, "Normal"); break;
			case SUCCESS_GRADE.GREAT: scale = 0.4f; ShareAction.Instance.GameAction(ACTION.SUCCESS, "Great"); break;
			case SUCCESS_GRADE.SUPER: scale = 0f; ShareAction.Instance.GameAction(ACTION.SUCCESS, "Super"); break;
		}
		foreach (var tran in tranText)
		{
			tran.localScale = new Vector3(scale, scale, 1f);
		}
		// Letters start 0.05 s apart. After the last one, a 0.5 s wait lets the elastic tweens
		// settle before CompleteCreate.
		while (true)
		{
			if (index >= tranText.Length)
			{
				yield return new WaitForSeconds(0.5f);
				break;
			}
			var t = tranText[index].gameObject;
			t.SetActive(true);
			iTween.ScaleTo(t, iTween.Hash(
				"x", 1f, "y", 1f,
				"time", 0.5f,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutElastic
			));
			++index;
			yield return new WaitForSeconds(0.05f);
		}

		// 結果表示
		CompleteCreate();
	}

	void PlayTroopsCombineResult()
	{
		// The combine view is swapped for the result panel while the screen is faded out. The
		// panel's Play starts only after the fade-in, and its close callback fades out, hides the
		// panel, fades back in and ends with PlayEnd.
		guiTroopsCombineFade.fadeout(0.2f, delegate()
		{
			tranTroopsCombine.gameObject.SetActive(false);

			uiTroopsCombineResult.gameObject.SetActive(true);
			guiTroopsCombineFade.fadeIn(0.2f, delegate()
			{
				uiTroopsCombineResult.Play();
			});
			uiTroopsCombineResult.Init(troopsData, troopsLevelup, troopsLevelupCount, successGrade, delegate()
			{
				guiTroopsCombineFade.fadeout(0.2f, delegate()
				{
					uiTroopsCombineResult.gameObject.SetActive(false);

					guiTroopsCombineFade.fadeIn(0.2f, null);
					PlayEnd();
				});
			});
		});
	}

	Transform[] GetTextTranforms()
	{
		// Only the three known grades map to text arrays; any other value yields null.
		switch (successGrade)
		{
			case SUCCESS_GRADE.NORMAL:
				return tranTroopsCombineTextNormal;
			case SUCCESS_GRADE.GREAT:
				return tranTroopsCombineTextGreat;
			case SUCCESS_GRADE.SUPER:
				return tranTroopsCombineTextSuper;
			default:
				return null;
		}
	}

	/// <summary>
	/// Runs the action once, after the given number of seconds.
	/// </summary>
	IEnumerator Wait(Action action, float period)
	{
		yield return new WaitForSeconds(period);
		action();
	}

	void PlayTroopsIconEffect()
	{
		StartCoroutine(PlayTroopsIconEffectCoroutine());
	}

	/// <summary>
	/// Shows the slot effect sprite, swaps its frame every 0.03 s through animTroopsGaugeIcon, then
	/// hides it after the last frame.
	/// </summary>
	IEnumerator PlayTroopsIconEffectCoroutine()
	{
		effTroopsCombineSlot1.gameObject.SetActive(true);
		int index = 0;
		while (true)
		{
			if (index >= animTroopsGaugeIcon.Length)
			{
				effTroopsCombineSlot1.gameObject.SetActive(false);
				break;
			}
			effTroopsCombineSlot1.spriteName = animTroopsGaugeIcon[index++];
			yield return new WaitForSeconds(0.03f);
		}
	}
}
