/*
 * Shows the time left for a timed process as a label and fills a progress bar with the fraction
 * already elapsed. Repeated calls to setTimeInfo drive it, each passing a finish time and a total
 * duration.
 */
using System;
using UnityEngine;
using Share;

/// <summary>
/// 進行時間の表示
/// </summary>
public partial class GUI_TownB_ProgressTime : MonoBehaviour
{
    [SerializeField]
    UIProgressBar progressBar;

    [SerializeField]
    UILabel lbTime;

    Share.FactoryBaseData baseData;
    GUI_TownB_ProgressButton.ProgressType pType;

    /// <summary>
    /// Format strings passed to ShareUtils.ToTimeString; placeholders 0 to 3 carry days, hours,
    /// minutes and seconds, as the unit words show.
    /// </summary>
    string[] dayFormat = { "{0} 日 {1} 時間"
                         , "{1} 時間 {2} 分"
                         ,  "{2} 分 {3} 秒"
                         , "{3} 秒"
                         };
    private bool isInit = true;

    void Awake()
    {
        progressBar.value = 0f;
    }


    /// <summary>
    /// ラベル表示とプログレスバーの更新
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    //---------------------------------------------------------------------------------
    public void setTimeInfo(System.DateTime a, System.TimeSpan b )
	{
        // While the new-game tutorial is unfinished, only the first call makes an update and every
        // later call returns at once.
        if (!isInit && !ShareTutorial.NowInstance.GetNewGameTutorialData().IsFinished)
            return;

        System.DateTime nowTime = ShareTime.Now;

        //チュートリアルがまだだったら、日付が来なくとも１秒進むようにする
        if (!ShareTutorial.NowInstance.GetNewGameTutorialData().IsFinished)
            a = nowTime + b;

        System.TimeSpan remainTime = a - nowTime;

        
        // If the finish time has passed, zero is shown instead of a negative span.
        if (remainTime < TimeSpan.Zero)
            remainTime = TimeSpan.Zero;


        lbTime.text = ShareUtils.ToTimeString( remainTime, dayFormat);

        DateTime startTime = a - b;

        // Elapsed time divided by total time. For example, with b = 100 s and a = now + 40 s,
        // start = now − 60 s, so the value is 0.6. In the tutorial branch a = now + b, so the
        // value is 0.
        progressBar.value = (float)((nowTime - startTime).TotalSeconds / b.TotalSeconds);

        isInit = false;
    }
    //--------------------------------------------------------------------------------
    // C'est fini.
    //--------------------------------------------------------------------------------
}
