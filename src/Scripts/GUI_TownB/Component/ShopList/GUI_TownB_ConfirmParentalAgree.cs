/*
 * Shows a parental-agreement prompt and raises onClickedBtEvt with true only from the next button,
 * while back and both numbered buttons raise false. Handlers are combined onto a delegate that
 * starts from a shared no-op, so it is never null when raised, even with no subscribers.
 */
using System;
using UnityEngine;

public partial class GUI_TownB_ConfirmParentalAgree : MonoBehaviour
{
    [SerializeField] private UIButton _btBack;
    [SerializeField] private UIButton _btNext;
    [SerializeField] private UIButton _bt1;
    [SerializeField] private UIButton _bt2;

    private System.Action<bool> _onClickedBtEvt;
    /// <summary>
    /// Created on the first construction and then shared by every instance as the starting, empty
    /// handler.
    /// </summary>
    private static System.Action<bool> instEvt;

    public GUI_TownB_ConfirmParentalAgree()
    {
        if ((instEvt == null))
        {
            instEvt = (a) =>
            {
            };
        }

        _onClickedBtEvt = instEvt;
    }

    // Event
    public event System.Action<bool> onClickedBtEvt
    {
        add
        {
            // Delegate.Combine keeps the shared no-op first, so subscribers run after it in the
            // order they were added.
            _onClickedBtEvt = (System.Action<bool>)Delegate.Combine(_onClickedBtEvt, value);
        }

        remove
        {
            _onClickedBtEvt = (System.Action<bool>)Delegate.Remove(_onClickedBtEvt, value);
        }
    }

    public void show(bool x = true)
    {
        this.gameObject.SetActive(x);
    }

    public void hide()
    {
        show(false);
    }

    void Awake()
    {
        UIEventListener.Get(this._btBack.gameObject).onClick += (go) =>
        {
            _onClickedBtEvt(false);
        };

        UIEventListener.Get(this._bt1.gameObject).onClick += (go) =>
        {
            _onClickedBtEvt(false);
        };

        UIEventListener.Get(this._bt2.gameObject).onClick += (go) =>
        {
            _onClickedBtEvt(false);
        };

        UIEventListener.Get(this._btNext.gameObject).onClick += (go) =>
        {
            _onClickedBtEvt(true);
        };
    }
}
