/*
 * Presents the terms-agreement screen and routes its buttons: agreeing and asking to read the
 * terms are passed out through events, the caution button opens an alert window, and the button at
 * the bottom of the text opens a confirmation dialog. OK in that dialog hides it and opens the URL
 * given to show, while cancel, close and a tap on the empty area only hide it. show must receive
 * the URL before any OK tap, because the handler reads the stored field at click time.
 */
using System;
using UnityEngine;
public partial class GUI_TitleB_ConfirmAgree : GUI_TitleB_ContentBase
{
    #region serialize
    //本文の一番下のボタン
    [SerializeField] UIButton _btConfirm;

    //下段のボタン
    [SerializeField] UIButton _btAgree;
    [SerializeField] UIButton _btCaution; 
    //利用規約を読むボタン
    [SerializeField] UIButton _btAgreement;

    //同意しませんウィンドウ
    [SerializeField] GUI_TitleB_ConfirmAgreeAlert _agreeAlert;

    //確認ウィンドウ
    [SerializeField] Confirm _confirm;
    #endregion serialize

    #region public / property
    #endregion public / property

    #region event
    public event Action onTappedBtAgreement = ()=>{};
    public event Action onTappedBtAgree = ()=>{};
    #endregion event

    #region private
    string _agreementUrl;
    #endregion private

    #region public methods
    void Awake()
    {
        observeEvt();
     }

    public void show(string agreementUrl)
    {
        this._agreementUrl = agreementUrl;
        this.gameObject.SetActive(true);
    }
    #endregion public methods

    #region private methods
    void observeEvt()
    {
        //Confirmウィンドウ
        UIEventListener.Get(this._btConfirm.gameObject).onClick += _go =>
        {
            this._confirm.show();
        };
        UIEventListener.Get(this._confirm._btOk.gameObject).onClick += _go =>
        {
            this._confirm.hide();
            // Application.OpenURL hands the URL to the system, which leaves the app for an
            // external handler such as a browser.
            UnityEngine.Application.OpenURL(this._agreementUrl);
        };
        UIEventListener.Get(this._confirm._btCancel.gameObject).onClick += _go =>
        {
            this._confirm.hide();
        };
        UIEventListener.Get(this._confirm._btClose.gameObject).onClick += _go =>
        {
            this._confirm.hide();
        };
        UIEventListener.Get(this._confirm._emptyArea.gameObject).onClick += _go =>
        {
            this._confirm.hide();
        };

        //下段ボタン
        UIEventListener.Get(this._btAgree.gameObject).onClick += _go =>
        {
            this.onTappedBtAgree();
        };
        UIEventListener.Get(this._btCaution.gameObject).onClick += _go =>
        {
            this._agreeAlert.show();
        };
        UIEventListener.Get(this._btAgreement.gameObject).onClick += _go =>
        {
            this.onTappedBtAgreement();
        };
    }
    #endregion private methods

    [System.Serializable]
    partial class Confirm
    {
        /// <summary>
        /// Toggled as a whole by show and hide to display or hide the dialog; the outer class wires
        /// the buttons and the empty area.
        /// </summary>
        public GameObject _root;
        public UIButton _btOk;
        public UIButton _btCancel;
        public UIButton _btClose;
        public UIWidget _emptyArea;
        public Confirm(){}

        public void show(bool isShow=true)
        {
            this._root.gameObject.SetActive(isShow);
        }
        public void hide()
        {
            this.show(false);
        }
    }
}
