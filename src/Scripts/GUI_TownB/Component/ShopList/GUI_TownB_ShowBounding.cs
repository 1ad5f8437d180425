/*
 * Plays a pop-in on every enable: iTween scales the object from 0.9 to full size over 0.2 seconds
 * with an ease-out cubic curve, then onComplete is raised.
 */
using System;
using UnityEngine;

public class GUI_TownB_ShowBounding : MonoBehaviour
{
    public event System.Action onComplete = new System.Action(() => { });

    public void OnEnable()
    {
        var self = base.transform;
        self.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        var args = iTween.Hash(
                       "scale", Vector3.one,
                       "islocal", true,
                       "time", 0.2f,
                       "easetype", iTween.EaseType.easeOutCubic,
                       "oncomplete", "callOnComplete"
                   );
        iTween.ScaleTo(base.gameObject, args);
    }

    /// <summary>
    /// iTween calls this by the name given as oncomplete, so renaming it would stop onComplete from
    /// firing.
    /// </summary>
    private void callOnComplete()
    {
        onComplete();
    }
}
