/*
 * Drives a set of Animation components and a sprite-sheet billboard that turns toward the camera.
 * Start copies the skinned renderers' meshes and adds an AnimationControlBill to every animated
 * object that has a Hips/HipsBillboard child, giving each bill all the renderers. StartAnim and
 * StartAnimFade choose a clip and a renderer name, start each object at once or after a random
 * delay that Update counts down, and tell the object's bill which renderer to show. Every frame
 * UpdateBillboard turns the billboard bones toward the camera and rewrites four UVs of the first
 * renderer's mesh, using the viewing angle and the bill's current frame number.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationControl : MonoBehaviour {

	/// <summary>
	/// When null, UpdateBillboard returns at once, so bones and UVs are left as they are.
	/// </summary>
	public 	Transform						MainCameraTransform;
   
	public	bool							RandomDelay			= false;
	/// <summary>
	/// Upper bound in seconds of the random start delay; the lower bound is fixed at 0.01.
	/// </summary>
	public	float							DelayMax;

	public	Animation[]						ControlBones;
	public	SkinnedMeshRenderer[]			SKMeshRenderer;

	/// <summary>
	/// Remaining start delay for each ControlBones entry; a positive value means that entry is
	/// still waiting, and Update starts it when the value reaches zero.
	/// </summary>
	float[]									DelayTime;

	string									animationName;
	/// <summary>
	/// Substring that is searched for in renderer names to choose the renderer the bill shows.
	/// </summary>
	string									meshName;

	/// <summary>
	/// StartAnimFade sets this to true, and after that only Start clears it, so later StartAnim
	/// calls also cross-fade.
	/// </summary>
	bool									FadeFlag			= false;
	

	UnityEngine.Mesh						HipsSKMeshSide;
	/// <summary>
	/// Two copies of the first renderer's mesh; UpdateBillboard switches between them each frame
	/// and writes UVs into the copy it assigns.
	/// </summary>
	UnityEngine.Mesh						HipsSKMeshFront;

	/// <summary>
	/// Flips on every UpdateBillboard call to choose the front copy or the side copy.
	/// </summary>
	bool									anmFlag				= false;

	private List<Transform>					targetBoneList;
	private List<AnimationControlBill>		bakeControlBillList;


	/// <summary>
	/// Corner UVs of one 0.25-wide cell for the four billboard vertices, used when the angle is 180
	/// or less; UVPosFront holds the same corners with x mirrored, 0 and 0.25 swapped.
	/// </summary>
	float[,]								UVPosSide = new float[,]{
		{0.00f,0.25f},
		{0.25f,0.00f},
		{0.25f,0.25f},
		{0.00f,0.00f},
	};
	float[,]								UVPosFront = new float[,]{
		{0.25f,0.25f},
		{0.00f,0.00f},
		{0.00f,0.25f},
		{0.25f,0.00f},
	};
	
	//バトルスクリプト参照
	SwipeBattle battle = null;

	//========================================
	//アニメーションコントロールスタート時処理(MonoBehaviour.Start()をオーバーライド)
	//========================================
	void Start () {
		
		//バトルスクリプトの参照を取ってくる
		GameObject obj = GameObject.Find("SwipeBattle");
		// When no object named SwipeBattle exists, battle stays null and TagEvent does nothing.
		if( obj )
			battle = obj.GetComponent<SwipeBattle>();
		
		DelayTime = new float[ControlBones.Length];
		for(int i=0; i < ControlBones.Length; i++ ){
			DelayTime[i]= 0f;
		}

		FadeFlag = false;

		targetBoneList = new List<Transform>();
		bakeControlBillList = new List<AnimationControlBill>();
	
		for (int i = 0; i < ControlBones.Length; ++i) {
			Transform t = ControlBones[i].transform;

			// Only objects with this child get a bill, so targetBoneList and bakeControlBillList
			// line up with each other but not with ControlBones indices.
			Transform bone = t.FindChild("Hips/HipsBillboard");
			if(bone != null)
			{
				targetBoneList.Add(bone);
				AnimationControlBill bakeCtrl;
				bakeCtrl = t.gameObject.AddComponent<AnimationControlBill>();
				bakeControlBillList.Add(bakeCtrl);
				bakeCtrl.PatternCount = 5;
				bakeCtrl.PatternDuration = 0.12f;

			}
		}
		// Mesh copies are made only in the pass for the first bill: renderer 0's copy becomes
		// HipsSKMeshSide, and a second copy becomes HipsSKMeshFront. Every bill registers every
		// renderer under that renderer's index.
		for (int i = 0; i < bakeControlBillList.Count; ++i) {
			for(int c= 0; c< SKMeshRenderer.Length;++c){
				if(i == 0){
					UnityEngine.Mesh sideMesh = UnityEngine.Object.Instantiate(SKMeshRenderer[c].sharedMesh) as UnityEngine.Mesh;
					if(c == 0){
						HipsSKMeshSide = sideMesh;
						HipsSKMeshFront = UnityEngine.Object.Instantiate(SKMeshRenderer[c].sharedMesh) as UnityEngine.Mesh;
					}
					SKMeshRenderer[c].sharedMesh = sideMesh;
				}
				bakeControlBillList[i].SetBillboardMesh(c,SKMeshRenderer[c]);
			}
		}
	}

	//========================================
	//アニメーションコントロール更新処理(MonoBehaviour.Update()をオーバーライド)
	//========================================
	void Update () {
		// Only entries with time left are counted down, so each entry starts once as it crosses
		// zero and then stays idle.
		for( int i=0; i < DelayTime.Length; i++ ){
			if( DelayTime[i] > 0 ){
				DelayTime[i] -= Time.deltaTime;
				if( DelayTime[i] <= 0f ){
					StartAnimCore(i,FadeFlag);
				}
			}
		}

		//ビルボードの更新
		UpdateBillboard();
	}
	
	//========================================
	//アニメ再生（手動）
	//========================================
	void StartAnim(string anm){
		// For example, Walk+Blade plays clip Walk and shows the first renderer whose name contains
		// Blade; a name without + is used for both.
		if(anm.IndexOf("+") != -1){
			string[] names = anm.Split(("+").ToCharArray());
			animationName = names[0];
			meshName = names[1];
		}else{
			animationName = anm;
			meshName = anm;
		}

		// With random delay, each object waits between 0.01 and DelayMax seconds, so their
		// animations start out of step; without it, all of them start within this call.
		if(RandomDelay){
			for(int i=0; i< ControlBones.Length; ++i){
				DelayTime[i] = UnityEngine.Random.Range(0.01f,DelayMax);
			}
		}else{
			for(int i=0; i< ControlBones.Length; ++i){
				DelayTime[i] = 0f;
				StartAnimCore(i, FadeFlag);
			}
		}
	}
	
	//========================================
	//アニメ再生(フェード処理適用)（手動）
	//========================================
	void StartAnimFade(string anm){
		FadeFlag = true;
		StartAnim(anm);
	}
	
	//========================================
	//アニメ停止（手動）
	//========================================
	void StopAnim(){
		for(int i=0; i< ControlBones.Length; ++i){
			ControlBones[i].animation.Stop();
			DelayTime[i] = 0f;
		}
	}
	
	//========================================
	//アニメ　ランダムディレイ指定（手動）
	//========================================
	void SetRandomDelay(bool flag)
	{
		RandomDelay = flag;
	}

	//========================================
	//アニメ再生
	//========================================
	void StartAnimCore(int index, bool fadeFlag){
		//モーション切り替え
		if(fadeFlag){
			ControlBones[index].animation.CrossFade(animationName);
		}else{
			ControlBones[index].animation.Play(animationName);
		}
		//テクスチャ表示
		for( int i=0; i <SKMeshRenderer.Length; ++i){
			// The first renderer whose name contains meshName wins; if no name matches, the bill
			// keeps its current renderer.
			if(SKMeshRenderer[i].name.IndexOf( meshName ) != -1 ){
				AnimationControlBill bill = ControlBones[index].GetComponent<AnimationControlBill>();
				if(bill != null){
					bill.ChangeBillboardPattern(i);
				}
				break;
			}
		}
	}

	//========================================
	//アニメーションコントロールビルボードの更新
	//========================================
	void UpdateBillboard()
	{
		// Returns before the loop below, which reads bakeControlBillList[0].
		if (0 == targetBoneList.Count || MainCameraTransform == null) 
		{
			return ;
		}

		// kaku is the object's yaw minus the yaw of the direction to the camera, wrapped into 0 to
		// 360; for example, yaw 30 and camera yaw 90 give -60, which wraps to 300.
		Quaternion QX = Quaternion.LookRotation(MainCameraTransform.position - transform.position);
		float Qangle = QX.eulerAngles.y;
		float kaku = transform.rotation.eulerAngles.y;
		kaku -= Qangle;
		while (kaku < 0)
		{
			kaku += 360;
		}
		for (int boneIndex = 0; boneIndex < targetBoneList.Count; ++boneIndex) 
		{
			targetBoneList[boneIndex].rotation = QX;
		}
		
		anmFlag = !anmFlag;
		//キャラクターの数だけループ（現在は無効）
		for(int i=0; i < 1 ; i++){
			AnimationControlBill bc = this.bakeControlBillList[i];
			UnityEngine.Mesh tmpHipsSKMesh;
			if(anmFlag){
				tmpHipsSKMesh = HipsSKMeshFront;
			}else{
				tmpHipsSKMesh = HipsSKMeshSide;
			}
			
			// Both copies are null when SKMeshRenderer was empty at Start, and then nothing is
			// written.
			if(tmpHipsSKMesh == null) continue;
			this.SKMeshRenderer[0].sharedMesh = tmpHipsSKMesh;
			
			int pattern = bc.GetPatternNum();
			
			Vector2[] uv = tmpHipsSKMesh.uv;
			int j = i * 4;
			int offsetNum = 0;
			
			bool isSide = false;
			
			// Angles up to 180 use base cells 11, 6 and 1 with UVPosSide; the half above 180
			// reuses 1, 6 and 11 with UVPosFront, so each pair of views shares a cell, drawn
			// mirrored.
			if(kaku <= 60){
				offsetNum = 11;//正面
				isSide = true;
			}else if(kaku <= 120){
				offsetNum = 6;//右
				isSide = true;
			}else if(kaku <= 180){
				offsetNum = 1;//背面
				isSide = true;
			}else if(kaku <= 240){
				offsetNum = 1;//背面　
			}else if(kaku <= 300){
				offsetNum = 6;//左
			}else{
				offsetNum = 11;//正面
			}
			//パターンそのものの原点へとずらす
			offsetNum = offsetNum + pattern - 1;
			//{0,0}を座標単位に変換
			int tmpOffsetX = offsetNum %4;
			// The sheet has 4 cells per row, counted from the top. For example, base 11 with
			// pattern 0 gives cell 10, column 10%4=2, row 3-10/4=1, so the offsets are 0.5 and
			// 0.25.
			int tmpOffsetY = 3 - offsetNum /4;
			
			for(int k=0 ; k < 4 ; k++, j++){
				float x;
				float y;
				
				if(isSide){
					x = UVPosSide[k,0];
					y = UVPosSide[k,1];
				}else{
					x = UVPosFront[k,0];
					y = UVPosFront[k,1];
				}
				
				// Each vertex gets the cell offset plus its table corner, written to vertices i*4
				// through i*4+3 of that mesh.
				uv[j].x = x + tmpOffsetX * 0.25f;
				uv[j].y = y + tmpOffsetY * 0.25f;
			}
			tmpHipsSKMesh.uv = uv;
		}
	}
	
	/// <summary>
	/// Passes this GameObject and the event name to SwipeBattle when one was found in Start.
	/// </summary>
	private void TagEvent(string eventName)
	{
		if( battle )
			battle.TagEvent(this.gameObject,eventName);
	}
}
