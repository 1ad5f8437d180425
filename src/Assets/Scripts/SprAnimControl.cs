/*
 * Drives a billboard sprite character: one or more Animation components play skeletal clips, while
 * a pair of mesh copies shows per-frame UVs and holder transforms taken from
 * kgSpriteInfoIncDirection. Awake caches the camera rotation, clones the mesh, finds the billboard
 * holders and resets every animation. Start flattens the sprite info into SpriteFrameInfo, so
 * Update, which reads it, relies on Start having run. Each Update turns the holders, picks a
 * facing pattern from the model's yaw, counts down per-animation start delays, advances the sprite
 * frame and rewrites UVs only when isUpdatePattern is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ビルボードリソースのアニメーションコントロールクラス
/// </summary>
public class SprAnimControl : MonoBehaviour 
{
	/// <summary>
	/// アニメーション変更通知メソッド
	/// </summary>
	public delegate void funcDelegate(Vector3 position, float delayTime, string motionName);
	/// <summary>
	/// Invoked from StartAnimCore with the holder's world position, the remaining start delay and
	/// the clip name actually played, but only while that animation's object is active in the
	/// hierarchy.
	/// </summary>
	public funcDelegate AnimChangeFunc;

	//////////////////////////////////////////////////////////////////////
	///  変数
	//////////////////////////////////////////////////////////////////////

	static protected string[] MothionTableAttackRandom = 
	{
		"Attack01",
		"Attack02",
		"Attack03",
	};

	static protected string[] MothionTableVanishRandom = 
	{
		"Vanish01",
		"Vanish02",
		"Vanish03",
	};

	[SerializeField]protected SkinnedMeshRenderer mesh;	// 兼SpriteMeshRenderer

	[SerializeField]private kgSpriteInfoIncDirection spriteInfo;
	/// <summary>
	/// Its length sizes holder, holderTop and DelayTime, and more than one entry switches
	/// UpdateBillboard to the per-index Random data.
	/// </summary>
	[SerializeField]protected Animation[] motionDataList;			// 元アニメーションデータ

	[SerializeField]protected string[] motionNameTable;				//アニメーション名テーブル
	/// <summary>
	/// Seconds for one full sprite loop of the matching motion; each frame lasts this value divided
	/// by that direction's frame count.
	/// </summary>
	[SerializeField]protected float[] motionTotalTime;				//トータルモーション時間

	public bool RandomDelay = false;				// bool ランダムディレイ
	public float DelayMax = 0f;						// float ディレイ最大値
	protected float[] DelayTime;					// float ディレイ値

	/// <summary>
	/// Clip name handed to Animation.Play or CrossFade.
	/// </summary>
	protected string nextMotionA;						//再生中変更モーション名
	/// <summary>
	/// Name looked up in motionNameTable to select the sprite motion; it equals nextMotionA unless
	/// StartAnim got an "A+B" string.
	/// </summary>
	protected string nextMotionB;						//予約モーション名

	protected bool isAnimFade = false;					//アニメーション切り替え時フェード使用フラグ
	protected bool isPausedAnim = false;				//アニメーション停止フラグ
	protected bool isUpdatePattern = false;				//パターンアップデートフラグ
	private bool isAnimPause = false;					//アニメーション一時停止フラグ
	protected bool isPaused = false;					//一時停止フラグ

	/// <summary>
	/// UpdateBillboard writes UVs into the clone that is not currently assigned, then assigns it.
	/// </summary>
	protected Mesh[] meshList;							//メッシュデータ
	protected bool isMesh0;								//現在のメッシュが0か

	/// <summary>
	/// One frame array per motion direction, filled in Start in motionNameTable order.
	/// </summary>
	protected SpriteInfo[][] SpriteFrameInfo;			//スプライト情報
	protected int NowMotion = 0;						//現在モーション
	protected int NowPattern = 0;						//現在パターン
	protected int NowFrame = 0;							//現在フレーム
	protected float NowMotionTime = 0.0f;				//アニメーション時間計測用

	protected Transform[] holder;						//基礎ビルボード親
	protected Transform[] holderTop;					//ビルボード親

	protected Transform mTransform;						//モデル基礎トランスフォーム参照用
	public bool bEnableAttackRandom;
	protected bool bEnableVanishRandom;

	protected Camera mainCamera;						//メインカメラトランスフォーム参照用
	protected Transform cameraTransform;				//メインカメラトランスフォーム参照用
	protected Quaternion CameraRotation;				//カメラローテーション参照用
	protected Quaternion CameraInvRotation;				//カメラ逆ローテーション参照用
	protected Quaternion CameraRotationTopInv;			//カメラFlipyローテーション逆参照用
	protected bool isBillboardRot = true;				

	protected bool[] useDirectionMotionFlag;			//軸方向別利用フラグ
	/// <summary>
	/// Offset of each motion's first direction inside SpriteFrameInfo.
	/// </summary>
	protected int[] useDirectionMotionTable;			//軸方向別参照モーションテーブル

	/// <summary>
	/// True when motionDataList has at most one entry.
	/// </summary>
	protected bool isBillboardTypeLod = true;			//ビルボードタイプが軸向きLOD化しているか

	/// <summary>
	/// Index in motionNameTable of the first MothionTableAttackRandom name; stays 0 when no entry
	/// matches or the first animation has no Attack03 clip.
	/// </summary>
	protected int Attack03Index = 0;
	protected int Vanish03Index = 0;

	//////////////////////////////////////////////////////////////////////
	///  public メソッド
	//////////////////////////////////////////////////////////////////////

	/// <summary>
	/// ビルボードの初期化
	/// </summary>
	public void InitBillboard()
	{
		// Forces one UV refresh on the next Update and poses each animation at the first motion;
		// DelayTime must already be allocated, which Awake does before calling this.
		isPausedAnim =  false;
        NowMotion = 0;
        NowPattern = 0;
        NowFrame = 0;
		isUpdatePattern = true;
		isAnimFade = false;

		NowMotionTime = 0.0f;
		for(int i = 0;i < motionDataList.Length;i++)
		{
			DelayTime[i] = 0.0f;
			InitAnim(i);
		}
	}

	//////////////////////////////////////////////////////////////////////
	///  ビルボード制御メソッド
	//////////////////////////////////////////////////////////////////////

	void Awake()
	{
		// Optional lookup; when no SwipeBattle is found, TagEvent does nothing.
		GameObject swipeBattle = GameObject.Find("SwipeBattle");
		if (swipeBattle != null)
		{
			swipeBattle_ = swipeBattle.GetComponent<SwipeBattle>();
		}

		isBillboardRot = true;

		mTransform = this.transform;
		mainCamera = Camera.main;
		cameraTransform = mainCamera.transform;
		CameraRotation = cameraTransform.rotation;
		Vector3 tempRot = cameraTransform.eulerAngles;
		//当たり判定とモデルの位置をあわせるため回転を方向を反転
		tempRot.x += 180.0f;
		tempRot.z += 180.0f;
		CameraRotationTopInv = Quaternion.Euler(tempRot);

		// Built from only the y and w parts of the camera rotation, so multiplying by it strips
		// the camera's yaw from the model rotation when choosing a facing pattern.
		CameraInvRotation = Quaternion.Inverse(new Quaternion(0.0f,CameraRotation.y,0.0f,CameraRotation.w));

		//////////////////////////////////////////////////////////////////////
		///  モデル用
		//////////////////////////////////////////////////////////////////////
		meshList = new Mesh[2];
		// Two clones let UpdateBillboard alternate meshes instead of editing the one that is
		// assigned.
		meshList[0] = Instantiate(mesh.sharedMesh) as Mesh;
		meshList[1] = Instantiate(mesh.sharedMesh) as Mesh;
		mesh.sharedMesh = meshList[0];
		isMesh0 = true;

		//////////////////////////////////////////////////////////////////////
		///  ビルボード用
		//////////////////////////////////////////////////////////////////////

		//ビルボード主親取得と格納
		holder = new Transform[motionDataList.Length];
		holderTop = new Transform[motionDataList.Length];
		DelayTime = new float[holder.Length];
		if(motionDataList.Length > 1) isBillboardTypeLod = false;
		else isBillboardTypeLod = true;

		// InitBillboard uses only DelayTime and the animations, so it can run before the holders
		// are found.
		InitBillboard();					//基礎初期化

		//ビルボード用親オブジェクト取得
		for(int i = 0;i < motionDataList.Length;i++)
		{
			DelayTime[i] = 0.0f;
			Transform tempMotionData = motionDataList[i].transform;

			// A "Hips/HipsBillboard" child serves as both holder and rotated top; otherwise a
			// "Hips/Billboard1/Billboard2" child becomes the holder and its parent the top. When
			// neither exists, both entries stay null.
			Transform model = tempMotionData.FindChild("Hips/HipsBillboard");
			if(model == null)
			{
				model = tempMotionData.FindChild("Hips/Billboard1/Billboard2");
				if(model != null)
				{
					holderTop[i] = model.parent;
				}
			}
			else
			{
				holderTop[i] = model;
			}
			
			if(model != null)
			{
				holder[i] = model;
			}
		}

		if(motionDataList.Length > 0) 
		{
			// Random clip choice is enabled only if the first animation has an Attack03 clip.
			if(motionDataList[0].animation.GetClip("Attack03") != null)
			{
				bEnableAttackRandom = true;
				for (int i = 0; i < motionNameTable.Length; i++)
				{
					if (motionNameTable[i] == MothionTableAttackRandom[0])
					{
						Attack03Index = i;
						break;
					}
				}
			}

			if(motionDataList[0].animation.GetClip("Vanish03") != null)
			{
				bEnableVanishRandom = true;
				for (int i = 0; i < motionNameTable.Length; i++)
				{
					if (motionNameTable[i] == MothionTableVanishRandom[0])
					{
						Vanish03Index = i;
						break;
					}
				}
			}
		}

		// Runs after all base setup, so overrides can use meshList, holder and DelayTime.
		AwakeChild ();
	}

	void Start()
	{
		List<SpriteInfo[]> spriteInfoList = new List<SpriteInfo[]>();
		useDirectionMotionFlag = new bool[motionNameTable.Length];
		useDirectionMotionTable = new int[motionNameTable.Length];
		int MotionIndex = 0;
		for(int i = 0;i < motionNameTable.Length;i++)
		{

			// A motion with no matching motionInfo keeps flag false and offset 0, so it adds no
			// frames and reads SpriteFrameInfo[0]. Example: a one-direction motion first and a
			// six-direction motion second give offsets 0 and 1, and the second motion's facing
			// pattern 3 reads SpriteFrameInfo[4].
			var motionInfo = spriteInfo.motionInfos.FirstOrDefault(a => a.name == motionNameTable[i]);
			if(motionInfo != null)
			{

				useDirectionMotionFlag[i] = (motionInfo.directionInfos.Length > 1 && true ? true : false);
				useDirectionMotionTable[i] = MotionIndex;
				MotionIndex += motionInfo.directionInfos.Length;
				foreach(var directionInfo in motionInfo.directionInfos)
				{
					spriteInfoList.Add(directionInfo.spriteInfos);
				}
			}
		}

		SpriteFrameInfo = spriteInfoList.ToArray();

	}
        
	void Update()
	{
		UpdateBillboardAndPattern();
	}

	//////////////////////////////////////////////////////////////////////
	///  ビルボード＋パターン更新メソッド
	//////////////////////////////////////////////////////////////////////
	protected virtual void UpdateBillboardAndPattern()
	{
		RotBillboard();							// ビルボード回転

		// While paused, only the holder rotation and any pending UV refresh happen; delays, frames
		// and facing stay put.
		if (!isPaused && !isPausedAnim)
		{
			int top = 0;

			if(isBillboardRot && useDirectionMotionFlag[NowMotion])
			{
				Quaternion rotation = this.mTransform.rotation * CameraInvRotation;
				// eulerAngles.y lies in 0 to 360; the six 60-degree sectors map to patterns 0, 1,
				// 2, 5, 4, 3 in that order, so 200 degrees gives 5 and 330 gives 3.
				float rotationAngle = rotation.eulerAngles.y;

				//平行移動のみのビルボードの行列で、モデルの回転などに連動させて使う場合、モデルの回転値はCameraでの回転を除去しないと、回転値に設定してあるパターンパラメータが正常に動かないため回転を除去してlodパターンを設定する
				if (rotationAngle <= 60.0f)
				{
					top = 0;
				}
				else if (rotationAngle <= 120.0f)
				{
					top = 1;
				}
				else if (rotationAngle <= 180.0f)
				{
					top = 2;
				}
				else if (rotationAngle <= 240.0f)
				{
					top = 5;
				}
				else if (rotationAngle <= 300.0f)
				{
					top = 4;
				}
				else
				{
					top = 3;
				}

				//軸方向モーションのパターンが現在値とちがっていたら

				if(NowPattern != top)
				{
					// A facing change forces a UV refresh but keeps the current frame.
					NowPattern = top;
					isUpdatePattern = true;
				}

			}

			//ディレイ開始

			for(int i = 0;i < motionDataList.Length;i++)
			{
				if(DelayTime[i] > 0.0f)
				{
					// The delay only counts down while positive; when it reaches zero, the stored
					// motion names are started for that one animation.
					if((DelayTime[i] -= Time.deltaTime) <= 0.0f)
					{
	                   // 多次元配列版
						StartAnimCore(i,isAnimFade);
					}
				}
			}

			//モーションのパターン決定

			int pattern;
			if(useDirectionMotionFlag[NowMotion])
			{
				pattern = useDirectionMotionTable[NowMotion] + NowPattern;
			}
			else
			{
				pattern = useDirectionMotionTable[NowMotion];
			}

			NowMotionTime += Time.deltaTime;
			// Example: motionTotalTime 1.2 with 6 frames gives 0.2 seconds per frame, and after
			// frame 5 it wraps to 0. Time past the threshold is dropped when the timer resets, so
			// at most one frame is advanced per Update.
			if(NowMotionTime >= motionTotalTime[NowMotion] / SpriteFrameInfo[pattern].Length)
			{
				if(++NowFrame >= SpriteFrameInfo[pattern].Length)
				{
					NowFrame = 0;
				}
				isUpdatePattern = true;
				NowMotionTime = 0.0f;
			}


		}
		
		//ビルボードUV反映

		if (isUpdatePattern)
		{
			// UVs are rewritten only on a frame, facing or motion change.
			UpdateBillboard();

			isUpdatePattern = false;
		}
	}

	
	//////////////////////////////////////////////////////////////////////
	///  派生クラス用
	//////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// 派生クラスの初期化を行舰
	/// </summary>
	protected virtual void AwakeChild()
	{
	}
	
	//////////////////////////////////////////////////////////////////////
	///  prot メソッド
	//////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// ビルボードを更新舰
	/// </summary>
	protected virtual void UpdateBillboard()
	{
		//基礎ビルボードのパラメータ更新

		int lodPattern;
		if(useDirectionMotionFlag[NowMotion])
		{
			lodPattern = useDirectionMotionTable[NowMotion] + NowPattern;
		}
		else
		{
			lodPattern = useDirectionMotionTable[NowMotion];
		}

		SpriteInfo uvParam = SpriteFrameInfo[lodPattern][NowFrame];

		// Every holder gets the same frame; with several animations, holder i reads its own entry
		// of the Random arrays.
		for(int i= 0;i < holder.Length;i++)
		{
			if(isBillboardTypeLod)
			{
				holder[i].localPosition = uvParam.localPosition;
				holder[i].localScale = uvParam.localScale;
			}
			else
			{
				holder[i].localPosition = uvParam.localPositionRandom[i];
				holder[i].localScale = uvParam.localScaleRandom[i];
			}
		}

		//基礎ビルボードUVデータ更新

		isMesh0 = !isMesh0;
		Mesh tempMesh = isMesh0 ? meshList[0] : meshList[1];

		if(isBillboardTypeLod)
		{
			tempMesh.uv = uvParam.uv;
		}
		else
		{
			tempMesh.uv = uvParam.uvRandom;
		}

		mesh.sharedMesh = tempMesh;
	}

	public void StartAnim(string motionName)
	{
		// "A+B" plays clip A while showing sprite motion B, and only the first two parts are used;
		// a plain name sets both.
		if (motionName.IndexOf("+") != -1)
		{
			string[] a = motionName.Split("+"[0]);
			nextMotionA = a[0];
			nextMotionB = a[1];
		}
		else
		{
			nextMotionA = motionName;
			nextMotionB = motionName;
		}
		// With RandomDelay, each animation waits 0.01 to DelayMax seconds and Update starts it;
		// otherwise all animations start now with zero delay.
		if (RandomDelay)
		{
			for (int i = 0; i < motionDataList.Length; i++)
			{
				DelayTime[i] = UnityEngine.Random.Range(0.01f, DelayMax);
			}
		}
		else
		{
			for (int i = 0; i < motionDataList.Length; i++)
			{
				DelayTime[i] = 0.0f;
				StartAnimCore(i, isAnimFade);
			}
		}
	}

	public void StartAnimFade(string motionName)
	{
		// isAnimFade is not cleared afterwards, so later StartAnim calls and delayed starts also
		// cross-fade.
		isAnimFade = true;
		StartAnim(motionName);
	}

	public void StopAnim()
	{
		for(int i = 0;i < motionDataList.Length;i++)
		{
			motionDataList[i].animation.Stop();
			DelayTime[i] = 0.0f;
		}
		// This freezes sprite frames until StartAnimCore or SetPaused(false) clears the flag.
		isPausedAnim = true;
	}

	public void SetEnableAnim(bool bEnable)
	{
		for(int i = 0;i < motionDataList.Length;i++){
			motionDataList[i].animation.enabled = bEnable;
		}
	}
	
	private void SetPauseAnim(bool isAnimPause)
	{
		for(int i=0;i<motionDataList.Length;i++)
		{
			foreach (AnimationState state in motionDataList[i].animation) 
			{
				if(isAnimPause)
				{
					// Resuming sets every state to speed 1.0, not to any earlier speed.
					state.speed = 0.0f;
				}
				else
				{
					state.speed = 1.0f;
				}
			}
		}
	}
	
	public void SetRandomDelay(bool onRandomDelay)	{	RandomDelay = onRandomDelay;	}
	
	protected virtual void StartAnimCore(int index,bool isFade)
	{
		// Only the first table entry equal to nextMotionB is used; with no match nothing plays,
		// but isPausedAnim is still cleared.
		for(int i = 0;i < motionNameTable.Length;i++)
		{
			if(nextMotionB == motionNameTable[i])
			{
				string actualMotion = nextMotionA;
				// The random variant applies only when nextMotionA names that same entry, meaning
				// the input had no "A+B" split.
				if(nextMotionA == motionNameTable[i])
				{
					if (bEnableAttackRandom && i == Attack03Index)
					{
						actualMotion = MothionTableAttackRandom[UnityEngine.Random.Range(0, 3)];
					}
					else if (bEnableVanishRandom && i == Vanish03Index)
					{
						actualMotion = MothionTableVanishRandom[UnityEngine.Random.Range(0, 3)];
					}
				}

				if(isFade)
					motionDataList[index].animation.CrossFade(actualMotion);
				else
					motionDataList[index].animation.Play(actualMotion);

				ChangeBillboardMotion(i);

				if (motionDataList[index].gameObject.activeInHierarchy && AnimChangeFunc != null)
				{
					AnimChangeFunc(holder[index].transform.position, DelayTime[index], actualMotion);
				}

				break;
			}
		}
		isPausedAnim = false;

	}

	protected virtual void ChangeBillboardMotion(int nextMotion)
	{
		// Restarting the same motion keeps the current frame and timer.
		if(NowMotion != nextMotion)
		{
			NowMotion = nextMotion;
			isUpdatePattern = true;

			//アニメーション一時停止解除用
			NowMotionTime = 0.0f;
			NowFrame = 0;
		}
	}
	
	//上下左右の一つ指定（デバグ用）
	public void ChangeBillboardPattern(int lodPattern)
	{
		// With auto direction on and a directional motion, the next Update overwrites this value
		// from the model's yaw.
		NowPattern = lodPattern;
		isUpdatePattern =  true;
	}
	
	
	
	//////////////////////////////////////////////////////////////////////
	///  アニメーションコールバック
	//////////////////////////////////////////////////////////////////////
	
	//アニメーション停止中のタグイベント
	//ビルボード効果音再生中のヒットストップ処　Animation内ManualCallBackで制御
	private SwipeBattle swipeBattle_;
	private void TagEvent(string firstPublish)
	{
		// Called by name, for example from an animation event, and passes this object on to
		// SwipeBattle.
		if (swipeBattle_ != null)
		{
			swipeBattle_.TagEvent(gameObject, firstPublish);
		}
	}
	
	public void SetAutoDirection(bool flag)
	{
		// When false, NowPattern keeps its value and facing changes stop.
		isBillboardRot = flag;
	}
	
	public void SetPaused(bool pause)
	{
		// Unpausing also clears isPausedAnim even if StopAnim had set it.
		if(isPaused != pause)
		{
			isPaused = pause;
			if(!isPaused)
			{
				isPausedAnim = false;
				SetPauseAnim(false);
			}
			else if(isPaused)
			{
				SetPauseAnim(true);
				isPausedAnim = true;
			}
		}
	}
	
	/// <summary>
	/// 呼び出し前にAnimation.sample()をしないとアニメーションの補完がおかしくなる。
	/// </summary>
	/// <param name="i">The index.</param>
	private void InitAnim(int i)
	{
		Animation animation = motionDataList[i].animation;

		// Poses the model at the start of the first motion in motionNameTable, then stops
		// playback.
		animation.Play(motionNameTable[0]);
		animation.Sample();
		animation.Stop();
	}
	
	/// <summary>
	/// 現在動作中のアニメーションをリセットして再生
	/// </summary>
	public void PlayAnimAgain()
	{
		// Has an effect only with RandomDelay: it redraws every delay, so each animation restarts
		// its stored motion after the wait.
		if(RandomDelay)
		{
			for(int i = 0;i < motionDataList.Length;i++)
			{
				DelayTime[i] = UnityEngine.Random.Range(0.01f,DelayMax);
			}
		}
	}
	
	/// <summary>
	/// ビルボードを回転する
	/// </summary>
	public void RotBillboard()
	{
		//ビルボードの回転

		for(int i = 0;i < holderTop.Length;i++)
		{
			// Every top holder gets the rotation captured in Awake, whatever the model's own
			// rotation.
			holderTop[i].rotation = CameraRotationTopInv;
		}
	}
}
