/*
 * Shows a character as one of up to five skinned mesh renderers chosen by its state, and keeps a
 * frame counter from 0 to 4 that advances every 0.12 seconds. The base class calls SetAnim when a
 * state plays, which enables the matching renderer and disables the rest. UpdateAnim is called
 * from the base Update and advances the counter unless the last state was None.
 */
using UnityEngine;


public class SwipeCharAnimBill : SwipeCharAnim
{
    float time;
    int pattern;
    bool nonAnimation;	//アニメーションが必要でないなら

    SkinnedMeshRenderer[] skinnedMeshBill = new SkinnedMeshRenderer[5];
    int currentPatternNo = -1;

    /// <summary>
    /// One entry per state in enum order, read at (int)stat + 1 because None is -1: Walk (1) reads
    /// index 2 and gets pattern 2, and Vanish (14) reads index 15 and gets pattern 4.
    /// </summary>
    int[] convertPatternNo =
    {
        0,  //None
        0,  //Standby
        2,  //Walk
        1,  //Hit
        0,  //Down
        0,  //Wakeup
        0,  //Stun
        1,  //Attack
        1,  //Attack02
        1,  //Attack03
        1,  //Attack04
        3,  //Attack05
        0,  //Attack06
        0,  //Attack07
        0,  //Attack08
        4,  //Vanish
        0,  //Pause
        0,  //UnPause
        0,  //Liedown
        0   //Strip
    };

	// Use this for initialization
	void Start ()
    {
    
    }

    /// <summary>
    /// アニメーション状態変更通知
    /// </summary>
    public override void SetAnim(CharStat stat, bool endQueue = false)
    {
        int stat_int = (int)stat;
        // None stops the counter and leaves the current renderer enabled.
        if(stat_int == (int)CharStat.None) 
        {
            nonAnimation = true;
            return;
        }

        if (nonAnimation) 
        {
            nonAnimation = false;
        }
        
        ChangeBillboardPattern(stat_int, endQueue);
    }

    /// <summary>
    /// ビルボードパターン変更
    /// </summary>
    void ChangeBillboardPattern(int stat_int, bool endQueue = false)
    {
        stat_int = convertPatternNo[stat_int + 1];
        // endQueue forces the enable pass even when the pattern is unchanged; slots with no
        // renderer are skipped.
        if (currentPatternNo != stat_int || endQueue == true)
        {
            for (int i = 0; i < skinnedMeshBill.Length; i++)
            {
                if (skinnedMeshBill[i] != null)
                {
                    if (i == stat_int)
                    {
                        skinnedMeshBill[i].enabled = true;
                    }
                    else
                    {
                        skinnedMeshBill[i].enabled = false;
                    }
                }
            }
            currentPatternNo = stat_int;
        }
    }

    /// <summary>
    /// アニメーション更新
    /// </summary>
    public override void UpdateAnim()
    {
        if(nonAnimation) {
            return;
        }

        time += Time.deltaTime;
        if (time >= 0.12f)
        {
            pattern += 1;
            if (pattern > 4)
            {
                pattern = 0;
            }
            // Subtracting keeps the leftover time; with 0.05-second frames, the third frame
            // reaches 0.15, the pattern advances by one, and 0.03 carries over.
            time -= 0.12f;
        }
    }

    //------------------

    public void SetBillboardMesh(int index, SkinnedMeshRenderer sm)
    {
        // index must be 0 to 4.
        skinnedMeshBill[index] = sm;
    }

    public Mesh GetBillboardMesh()
    {
        // This needs at least one SetAnim with a state other than None first, and a renderer set
        // at that slot.
        return skinnedMeshBill[currentPatternNo].sharedMesh;
    }

    public int GetPatternNum()
    {
        return pattern;
    }

}
