/*
 * Holds up to five renderers for one animated object, shows one at a time, and counts a looping
 * frame number that AnimationControl reads to place the billboard UVs. ChangeBillboardPattern
 * switches the visible renderer and restarts the count. Update advances the frame every
 * PatternDuration seconds and wraps after PatternCount frames; passing -1 hides every renderer and
 * stops the count.
 */
using UnityEngine;

public class AnimationControlBill : MonoBehaviour {
	
	public	int							PatternCount		= 5;
	public	float						PatternDuration		= 0.12f;
	
	float								patternTime			= 0.00f;
	int									patternNum			= 0;
	/// <summary>
	/// Only slots 0 to 4 exist, so SetBillboardMesh must be given a num in that range.
	/// </summary>
	SkinnedMeshRenderer[]				bakeSKMesh			= new SkinnedMeshRenderer[5];
	int 								currentPattern		= -1;

	float								durationDeltaTime	= 0.0f;
	bool 								noPattern 			= true;

	public void ChangeBillboardPattern(int num)
	{
		if(this.currentPattern != num){
			for(int i = 0;i <  this.bakeSKMesh.Length;++i){
				if(this.bakeSKMesh[i] != null){
					if(i == num){
						this.bakeSKMesh[i].renderer.enabled = true;
					}else{
						this.bakeSKMesh[i].renderer.enabled = false;
					}
				}
			}
			this.currentPattern = num;
			durationDeltaTime = 0;
			this.patternNum = 0;
		
			if(num == -1)
				noPattern = true;
			else
				noPattern = false;
		}
	}

	void Update()
	{
		if( noPattern )
			return;

		durationDeltaTime +=Time.deltaTime;
		if(durationDeltaTime >= this.PatternDuration){
			++this.patternNum;
			if(this.patternNum > this.PatternCount -1){
				this.patternNum = 0;
			}
			// Subtracting the duration keeps the leftover time, and at most one frame is advanced
			// per Update.
			durationDeltaTime -= this.PatternDuration;
		}
	}

	public void SetBillboardMesh(int num,SkinnedMeshRenderer mesh)
	{
		this.bakeSKMesh[num] = mesh;
	}

	public UnityEngine.Mesh GetBillboardMesh()
	{
		if(this.currentPattern == -1)
			return null;
		return bakeSKMesh[this.currentPattern].sharedMesh;
	}
	
	public int GetPatternNum()
	{
		return this.patternNum;
	}

}
