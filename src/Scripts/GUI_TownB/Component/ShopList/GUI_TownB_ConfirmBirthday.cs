/*
 * Shows a chosen birth year and month for confirmation and reports the answer through
 * onClickedBtEvt: false from the back button, true from the register button.
 */
using System;
using UnityEngine;

public partial class GUI_TownB_ConfirmBirthday : MonoBehaviour
{
    [SerializeField] public UIButton _btBack;
    [SerializeField] public UIButton _btRegist;
    [SerializeField] private UILabel _Info;
    /// <summary>
    /// Starts with an empty handler, so raising it needs no null check.
    /// </summary>
    public event System.Action<bool> onClickedBtEvt = (b) => { };

    public void show(int year, int month)
    {
        this._Info.text = string.Format("{0}年　{1}月生まれ", year, month);
        this.gameObject.SetActive(true);
    }

    public void hide()
    {
        this.gameObject.SetActive(false);
    }

    void Awake()
    {
        UIEventListener.Get(this._btBack.gameObject).onClick += (go) =>
        {
            onClickedBtEvt(false);
        };

        UIEventListener.Get(this._btRegist.gameObject).onClick += (go) =>
        {
            onClickedBtEvt(true);
        };
    }
}
