/*
 * Turns "Fire1" input into touch state each frame and sorties the selected general's team where
 * the touch is released. CheckTouching sets the shared touch flags and positions and sorts the
 * gesture into a SwipeResult. Update reads those flags to charge while the finger is held and to
 * call SortieTeam on release. SortieTeam checks the spot and the gauge before spending it. The
 * effect helpers reuse their instantiated objects between touches.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スワイプバトル用クラス
/// スワイプ処理
/// </summary>
public partial class SwipeBattle : MonoBehaviour
{
	/// <summary>
	/// タッチ状態
	/// </summary>
	private bool IsTouching = false;				// タッチ中か
	/// <summary>
	/// Once a touch starts on the GUI it stays blocked until release. Update then neither charges
	/// nor sorties.
	/// </summary>
	private bool StandbyUnitTouching = false;		// GUIをタッチして始まったタッチか(通常タッチ不可)
	private bool bCashTouchParts = false;			// パーツをタッチして始まったタッチか
	private bool bIsPush = false;					// 長押し時間を数えないか
	private Vector3 FirstTouchPos;					// 最初のタッチ位置
	private Vector3 LastTouchPos;					// 現在のタッチ位置
	private float mTouchTimer = 0f;					// タッチしている時間
	private int mPrevSwipeResult = 0;				// 前回のSwipeResult

	/// <summary>
	/// タッチ判定用のカメラとレイヤー
	/// </summary>
	public Camera mCameraObject = null;				// GUIカメラ
	public Camera mBattleCamera = null;				// バトルカメラ
	public float mTouchGUIRange = 100f;				// GUIタッチ判定のレイの長さ
	/// <summary>
	/// Bit masks built from the named layers, used by the raycasts below.
	/// </summary>
	private int TouchGUIMask { get { return 1 << LayerMask.NameToLayer("GUI"); } }
	private int TouchPartsMask { get { return 1 << LayerMask.NameToLayer("PartsTouch"); } }

	/// <summary>
	/// スワイプエフェクト
	/// </summary>
	private GameObject mCurrentSwipeEffect = null;		// 表示中のエフェクト
	private GameObject mNormalSwipeEffect = null;		// 出撃エフェクト
	private GameObject mImpossibleSwipeEffect = null;	// 出撃不可エフェクト
	private List<GameObject[]> mSwipeChargeEffectList = new List<GameObject[]>();	// チャージエフェクト
	private bool mbChargeEffectReleased = false;		// チャージエフェクトを解放したか

	/// <summary>
	/// カメラ操作ができるか(操作禁止中や自動カメラ移動中でない)
	/// </summary>
	private bool IsEnableCameraControl()
	{
		return !isNewCameraControlDisable && !isAutoMoveCamera;
	}

	/// <summary>
	/// 場所をタッチしているかチェックし
	/// ドラッグしているかを返す
	/// </summary>
	/// <returns>SwipeResultで返す</returns>
	private int CheckTouching()
	{
		bool isMove = false;//移動しているかフラグ
		bool touching = IsTouching;//タッチしていたか
		int result = 0;
		if (Input.GetButton("Fire1"))
		{
			// A blocked touch reports nothing. A parts touch clears its trigger and reports
			// IGNORE_HOLD instead.
			if(StandbyUnitTouching || bPartsTouching || (Tutorial != null && Tutorial.mbNoDragNow))
			{
				if(bPartsTouching)
				{
					bPartsTouchTrg = false;
					return (int)SwipeResult.IGNORE_HOLD;
				}
				return (int)SwipeResult.NONE;
			}
			else if (!IsTouching && !bPartsTouching)
			{
				//最初のタッチ位置を保存
				FirstTouchPos = Input.mousePosition;

				//GUIをタッチしていたら通常タッチ不可能にする
				if (CheckTouchGUI(FirstTouchPos))
				{
					// Returns before IsTouching is set, so later frames of this touch hit the
					// blocked branch above.
					StandbyUnitTouching = true;
					return (int)SwipeResult.NONE;
				}
			}
			else
			{
				//タッチ中か
				LastTouchPos = Input.mousePosition;
				//最初のタッチ位置と比較してスワイプ閾値を超えているかチェック
				if ((FirstTouchPos - LastTouchPos).magnitude > DragThresholdPixel)
				{
					//動いてたらフラグ設定
					isMove = true;
				}
			}
			IsTouching = true;
		}
		else
		{
			//離したらフラグを戻す
			IsTouching = false;
			// Releasing the finger clears every touch flag at once.
			StandbyUnitTouching = false;
			bPartsTouching = false;
			bPartsTouchTrg = false;
			bCashTouchParts = false;
		}

		if (IsTouching && !bIsPush)
		{
			// Hold time is counted only while bIsPush is false.
			mTouchTimer += Time.deltaTime;
		}

		// A release after a short touch counts as a GESTURE, unless the previous frame was a
		// camera swipe or camera control is disabled.
		if (mPrevSwipeResult != (int)SwipeResult.CAMERA_SWIPE && touching && !IsTouching && mTouchTimer < LongTouchTime && IsEnableCameraControl())
		{
			//タッチ指離した瞬間なら
			result = (int)SwipeResult.GESTURE;
		}
		if (touching && IsTouching)
		{
			//タッチ指離した瞬間じゃないならドラッグ状態
			if (mTouchTimer < LongTouchTime && IsEnableCameraControl() || bCashTouchParts)
			{
				if (isMove)
				{
					result = (int)SwipeResult.CAMERA_SWIPE;
					mTouchTimer = 0;
				}
			}
			else if (isMove)
			{
				result = (int)SwipeResult.DRAG;
			}
			else
			{
				result = (int)SwipeResult.HOLD;
			}
		}
		if (!IsTouching)
		{
			mTouchTimer = 0;
		}

		mPrevSwipeResult = result;

		return result;
	}

	/// <summary>
	/// 選択中の武将の部隊を、タッチした地面に出撃させる
	/// (地面の外・出撃禁止区間の先・出撃ゲージ不足・出撃制限中は出撃しない)
	/// </summary>
	/// <param name="pos">タッチ位置(スクリーン座標)</param>
	private void SortieTeam(Vector3 pos)
	{
		// The sortie is refused if the ground isn't hit, or the spot is behind the forbidden line
		// or outside the side limits. It is also refused with no troops, a short gauge, a sortie
		// limit in force, or no free team instance. The gauge is rounded up, so 29.2 passes a cost
		// of 30.
		PlayerGeneralData data = PlayerData[GUI_Battle.sortieUnit];
		RaycastHit hitGround;
		Vector3 spawnPos;
		if (!calcSpawnPos(mBattleCamera.ScreenPointToRay(pos), out hitGround, out spawnPos) || spawnPos.z < Forbarrier.transform.position.z
			|| spawnPos.x < SideForbiddenMin || spawnPos.x > SideForbiddenMax || data.mTroopData == null
			|| Mathf.Ceil(sortieGauge) < data.mTroopData.TownSortieGauge || IsSortieLimit() || !CheckFreeTeamInstance(data.generalParameter, PLAYER_TEAM))
		{
			// A refused sortie shows the impossible effect and ends the charge with 0.
			UpdateSwipeEffect(false, spawnPos, true);
			EndCharge(0);
			return;
		}
		SetSortie(sortieGauge - data.mTroopData.TownSortieGauge);
		CreateTeam(PLAYER_TEAM, false, data, spawnPos).GetComponent<SwipeTeam>().TeamActivated();
		EndCharge(1);
		SortieCount++;
		// The first successful sortie switches whichever ready layout is in use to its battle
		// layout.
		if (GUI_Battle.layoutMode == GUI_BattleB_Properties.LAYOUT_MODE.QUEST_READY || GUI_Battle.layoutMode == GUI_BattleB_Properties.LAYOUT_MODE.PvP_READY
			|| GUI_Battle.layoutMode == GUI_BattleB_Properties.LAYOUT_MODE.PREVIEW_READY)
		{
			GUI_Battle.layoutMode = !IsPvP() ? GUI_BattleB_Properties.LAYOUT_MODE.QUEST_BATTLE	// 最初の出撃でバトル開始
				: StayBarrier._IsSetDefenseTest ? GUI_BattleB_Properties.LAYOUT_MODE.PREVIEW_BATTLE : GUI_BattleB_Properties.LAYOUT_MODE.PvP_BATTLE;
		}
		isFirstSwipe = true;
	}

	private bool CheckTouchGUI(Vector3 pos)
	{
		// While the menu is disabled, every touch counts as a GUI touch and is blocked.
		if(!GUI_Battle.mbMenuButtonEnable)
		{
			return true;
		}
		Ray ray = mCameraObject.ScreenPointToRay(pos);
		return Physics.Raycast(ray, mTouchGUIRange, TouchGUIMask);
	}

	private bool CheckTouchParts(Vector3 pos)
	{
		Ray ray = mBattleCamera.ScreenPointToRay(pos);
		return Physics.Raycast(ray, Mathf.Infinity, TouchPartsMask);
	}

	public Vector3 GetTouchParsPos()
	{
		Vector3 pos = Input.mousePosition;
		Ray ray = mBattleCamera.ScreenPointToRay(pos);
		// Returns the hit point 2 units higher, or Vector3.zero when the ray hits no parts.
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, TouchPartsMask))
		{
			pos = hit.point;
			pos.y += 2.0f;
			return pos;
		}
		return Vector3.zero;
	}
	/// <summary>
	/// ボタンのアクティブ切替
	/// </summary>
	/// <param name="active">true:アクティブ、false:非アクティブ</param>
	public void SetButtonActive(bool active)
	{
	}

	/// <summary>
	/// スワイプエフェクト更新
	/// </summary>
	/// <param name="show">表示するか</param>
	/// <param name="pos">表示位置</param>
	/// <param name="impossible">出撃不可エフェクトにするか</param>
	private void UpdateSwipeEffect(bool show, Vector3 pos, bool impossible = false)
	{
		if (show || impossible)
		{
			if (mCurrentSwipeEffect != null)
			{
				//種類が変わったら消す
				if (impossible && mCurrentSwipeEffect.name != "impossible_Effect")
				{
					// The object's name is used to tell the two kinds apart. When the kind
					// changes, the current effect disappears and is replaced.
					mCurrentSwipeEffect.GetComponent<SwipeEffect>().Disappear();
					mCurrentSwipeEffect = null;
				}
				else if (!impossible && mCurrentSwipeEffect.name == "impossible_Effect")
				{
					mCurrentSwipeEffect.GetComponent<SwipeEffect>().Disappear();
					mCurrentSwipeEffect = null;
				}
			}
			if (mCurrentSwipeEffect == null)
			{
				if (!impossible)
				{
					if (mNormalSwipeEffect == null)
					{
						// Each kind is instantiated once and reused on later touches.
						mNormalSwipeEffect = Instantiate(this.SwipeEffect, pos, Quaternion.identity) as GameObject;
					}
					mCurrentSwipeEffect = mNormalSwipeEffect;
				}
				else
				{
					if (mImpossibleSwipeEffect == null)
					{
						mImpossibleSwipeEffect = Instantiate(impossibleSpawnSwipeEffect, pos, Quaternion.identity) as GameObject;
					}
					mCurrentSwipeEffect = mImpossibleSwipeEffect;
					mCurrentSwipeEffect.name = "impossible_Effect";
				}
				mCurrentSwipeEffect.transform.position = pos;
				mCurrentSwipeEffect.GetComponent<SwipeEffect>().Appear();
			}
			if (mCurrentSwipeEffect != null)
			{
				mCurrentSwipeEffect.transform.position = pos;
			}
		}
		else if (mCurrentSwipeEffect != null)
		{
			mCurrentSwipeEffect.GetComponent<SwipeEffect>().Disappear();
			mCurrentSwipeEffect = null;
		}
	}

	/// <summary>
	/// スワイプチャージエフェクト更新
	/// </summary>
	/// <param name="show">表示するか</param>
	/// <param name="pos">表示位置</param>
	private void UpdateSwipeChargeEffect(bool show, Vector3 pos)
	{
		if (show)
		{
			GameObject[] effects = null;
			// The newest set is reused until a release. After that, the next show creates a fresh
			// pair.
			if (mbChargeEffectReleased || mSwipeChargeEffectList.Count == 0)
			{
				effects = new GameObject[2];
				for (int i = 0; i < effects.Length; i++)
				{
					GameObject prefab = this.SwipeEffect;
					switch (i)
					{
					case 0:
						prefab = SwipeCharge01_01Effect;
						break;
					case 1:
						prefab = SwipeCharge01_02Effect;
						break;
					}
					effects[i] = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
				}
				mSwipeChargeEffectList.Add(effects);
				mbChargeEffectReleased = false;
			}
			else
			{
				effects = mSwipeChargeEffectList[mSwipeChargeEffectList.Count - 1];
			}
			foreach (GameObject effect in effects)
			{
				effect.transform.position = pos;
			}
		}
		else
		{
			mbChargeEffectReleased = true;
			foreach (GameObject[] effectSet in mSwipeChargeEffectList)
			{
				foreach (GameObject effect in effectSet)
				{
					//パーティクルを即座に消す
					ParticleSystem ps = effect.GetComponentInChildren<ParticleSystem>();
					// Setting every live particle's lifetime to 0 clears the particles at once,
					// then each object destroys itself and the list is emptied.
					ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
					int count = ps.GetParticles(particles);
					for (int i = 0; i < count; i++)
					{
						particles[i].lifetime = 0.0f;
					}
					ps.SetParticles(particles, count);
					effect.GetComponent<SwipeEffect>().SelfDestroy();
				}
			}
			mSwipeChargeEffectList.Clear();
		}
	}
}
