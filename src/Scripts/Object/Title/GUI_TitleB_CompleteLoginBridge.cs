/*
 * Forwards taps on its next button to subscribers of onTappedBtNext, wiring the handler once in
 * Awake; the event starts with an empty delegate, so it can be raised without a null check.
 */
using System;
using UnityEngine;
public class GUI_TitleB_CompleteLoginBridge : GUI_TitleB_ContentBase
{
	#region serialize / private
    [SerializeField] UIButton _btNext;
	#endregion private

	#region public / property
	#endregion public / property

	#region event
    public event Action onTappedBtNext = () => { };
	#endregion event

    #region public methods
    void Awake()
    {
        UIEventListener.Get(this._btNext.gameObject).onClick += _go =>
        {
            this.onTappedBtNext();
        };
    }
    #endregion public methods

    #region private methods
    #endregion private methods
}
