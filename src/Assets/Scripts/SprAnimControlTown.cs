/*
 * Treats each entry of motionDataList as a separate member with its own facing pattern, frame
 * counter and timer, while all members share one motion index. Every Update recomputes patterns
 * per member, advances each member's frame on its own and rewrites the whole UV array, packing
 * four UVs per member into one mesh. Members are hidden at Awake through useBillboardList and
 * shown or hidden later through SetVisibleMember.
 */
using UnityEngine;
using System;

/// <summary>
/// ビルボード・アニメーションコントロール
/// </summary>
public class SprAnimControlTown : SprAnimControl 
{

	/// <summary>
	/// Indexed like motionDataList; false hides that member at Awake.
	/// </summary>
	[SerializeField]private bool[] useBillboardList;		//ビルボードオン/オフフラグ（表示しなくすることがある場合）

	private int[] lodPatternList;

	private int[] NowFrameList;							//現在フレームリスト
	private float[] NowMotionTimeList;							//アニメーション時間計測用
	/// <summary>
	/// Working UV copy taken from the first mesh clone; UpdateBillboard fills it per member and
	/// assigns it to the mesh.
	/// </summary>
	private Vector2[] temp;

	protected override void AwakeChild()
	{
		//ビルボードTown用

		lodPatternList = new int[motionDataList.Length];

		NowFrameList = new int[motionDataList.Length];
		NowMotionTimeList = new float[motionDataList.Length];
		// Gives SetVisibleMember a clip to play if a member is shown before any StartAnim call.
		nextMotionA = "Standby01";

		//使用しないビルボードの非表示

		for(int i = 0;i < useBillboardList.Length;i++)
		{
			// Hidden members are moved to y 100000 and deactivated; SetVisibleMember("n,ON") moves
			// them back to y 0.
			if(!useBillboardList[i] && motionDataList[i])
			{
				motionDataList[i].transform.localPosition = new Vector3(motionDataList[i].transform.localPosition.x,100000.0f,motionDataList[i].transform.localPosition.z);
				motionDataList[i].gameObject.SetActive(false);
			}
		}
		
		temp = meshList[0].uv;
	}

	protected override void UpdateBillboardAndPattern()
	{
		RotBillboard();							// ビルボード回転

		if (!isPaused && !isPausedAnim)
		{
			int top = 0;

			if(isBillboardRot && useDirectionMotionFlag[NowMotion]) 
			{
				for(int s = 0;s < motionDataList.Length;s++){
					// Each member's own local rotation is included, so members turned differently
					// get different patterns from the same sector table.
					Quaternion rotation = this.mTransform.rotation * motionDataList[s].transform.localRotation * CameraInvRotation;
					float rotationAngle = rotation.eulerAngles.y;
					
					//平行移動のみのビルボードの行列で、モデルの回転などに連動させて使う場合、モデルの回転値はCameraでの回転を除去しないと、回転値に設定してあるパターンパラメータが正常に動かないため回転を除去してlodパターンを設定する
					if(rotationAngle <= 60.0f)
					{
						top = 0;
					}
					else if(rotationAngle <= 120.0f)
					{
						top = 1;
					}
					else if(rotationAngle <= 180.0f)
					{
						top = 2;
					}
					else if(rotationAngle <= 240.0f)
					{
						top = 5;
					}
					else if(rotationAngle <= 300.0f)
					{
						top = 4;
					}
					else
					{
						top = 3;
					}

					//軸方向モーションのパターンが現在値とちがっていたら
					
					if(lodPatternList[s] != top)
					{
						lodPatternList[s] = top;
					}
				}
			}
			
			//ディレイ開始
			
			for(int i = 0;i < motionDataList.Length;i++)
			{
				if(DelayTime[i] > 0.0f)
				{
					if((DelayTime[i] -= Time.deltaTime) <= 0.0f){
	                   // 多次元配列版
						StartAnimCore(i,isAnimFade);
					}
				}
			}


			//モーションのパターン決定
			for(int i = 0;i < motionDataList.Length;i++)
			{
				
				// All members share motionTotalTime, but each counts frames in the array for its
				// own facing pattern.
				NowMotionTimeList[i] += Time.deltaTime;
				int pattern;
				if(useDirectionMotionFlag[NowMotion])
				{
					pattern = useDirectionMotionTable[NowMotion] + lodPatternList[i];
				}
				else
				{
					pattern = useDirectionMotionTable[NowMotion];
				}

				
				if(NowMotionTimeList[i] >= motionTotalTime[NowMotion] / SpriteFrameInfo[pattern].Length)
				{
				
					if(++NowFrameList[i] >= SpriteFrameInfo[pattern].Length)
					{
						NowFrameList[i] = 0;
					}
					NowMotionTimeList[i] = 0.0f;
				}
			}
		}
		
		//ビルボードUV反映

		UpdateBillboard();
	}
	
	/// <summary>
	/// ビルボードを更新
	/// </summary>
	protected override void UpdateBillboard()
	{
		//基礎ビルボードのパラメータ更新

		isMesh0 = !isMesh0;
		Mesh tempMesh = isMesh0 ? meshList[0] : meshList[1];

		int lodPattern;
		SpriteInfo uvParam = null;

		for(int i = 0;i < motionDataList.Length;i++)
		{
			if(useDirectionMotionFlag[NowMotion])
			{
				lodPattern = useDirectionMotionTable[NowMotion] + lodPatternList[i];
			}
			else
			{
				lodPattern = useDirectionMotionTable[NowMotion];
			}
			
			uvParam = SpriteFrameInfo[lodPattern][NowFrameList[i]];
			
			if(isBillboardTypeLod)
			{
				holder[i].localPosition = uvParam.localPosition;
				holder[i].localScale = uvParam.localScale;
				// Member i owns vertices 4*i to 4*i+3, so the UV array needs four entries per
				// member; only those four are copied from the frame data.
				for(int v=0;v<4;v++)
				{
					temp[4*i+v] = uvParam.uv[4*i+v];
				}
			}
			else
			{
				holder[i].localPosition = uvParam.localPositionRandom[i];
				holder[i].localScale = uvParam.localScaleRandom[i];
				
				for(int v=0;v<4;v++)
				{
					temp[4*i+v] = uvParam.uvRandom[4*i+v];
				}
			}
		}

		//基礎ビルボードUVデータ更新

		tempMesh.uv = temp;
		mesh.sharedMesh = tempMesh;
	}

	
	// アニメ開始() Town用
	protected override void StartAnimCore(int index,bool isFade)
	{

		bool enableStart = false;

		for(int i = 0;i < motionNameTable.Length;i++)
		{
			// Clip and sprite motion are looked up separately, from nextMotionA and nextMotionB;
			// the random Attack or Vanish variant applies whenever nextMotionA is at that index.
			if(nextMotionA == motionNameTable[i])
			{
				string actualMotion = nextMotionA;
				if (bEnableAttackRandom && i == Attack03Index)
				{
					actualMotion = MothionTableAttackRandom[UnityEngine.Random.Range(0, 3)];
				}
				else if (bEnableVanishRandom && i == Vanish03Index)
				{
					actualMotion = MothionTableVanishRandom[UnityEngine.Random.Range(0, 3)];
				}
				
				if(isFade)
					motionDataList[index].animation.CrossFade(actualMotion);
				else
					motionDataList[index].animation.Play(actualMotion);

				enableStart = true;
				break;
			}
		}
		
		for(int i = 0;i < motionNameTable.Length;i++)
		{
			if(nextMotionB == motionNameTable[i])
			{
				
				ChangeBillboardMotion(i);

				break;
			}
		}

		// Reports nextMotionB, and only if a clip was found and started.
		if (enableStart && motionDataList[index].gameObject.activeInHierarchy && AnimChangeFunc != null)
		{
			AnimChangeFunc(holder[index].transform.position, DelayTime[index], nextMotionB);
		}

		isPausedAnim = false;

	}

	
	protected override void ChangeBillboardMotion(int nextMotion)
	{
		if(NowMotion != nextMotion)
		{
			base.ChangeBillboardMotion(nextMotion);
			
			// Resetting every member keeps them in step when the motion changes.
			for(int i = 0;i < NowMotionTimeList.Length;i++)
			{
				//アニメーション一時停止解除用
				NowFrameList[i] = 0;
				NowMotionTimeList[i] = 0.0f;
			}
		}
	}

	//Model表示ビルボード制御
	//"0,ON" or "0,OFF"
	//0は番号を望む数値に替えて利用する
	public void SetVisibleMember(string orders)
	{
		// Any second part other than "ON" hides the member. A string without a comma is ignored,
		// and int.Parse throws on a non-numeric index. Showing restarts nextMotionA on that member
		// without a fade.
		if(orders.IndexOf(",") != -1)
		{
			string[] paramArray = orders.Split(","[0]);
			int index = int.Parse(paramArray[0]);
			Transform mTranfrom = motionDataList[index].transform;
			if(paramArray[1] == "ON")
			{
				mTranfrom.localPosition = new Vector3(mTranfrom.localPosition.x,0f,mTranfrom.localPosition.z);
				motionDataList[index].gameObject.SetActive(true);
				StartAnimCore(index,false);
			}
			else
			{
				mTranfrom.localPosition = new Vector3(mTranfrom.localPosition.x,100000,mTranfrom.localPosition.z);
				motionDataList[index].gameObject.SetActive(false);
			}
		}
	}
}
