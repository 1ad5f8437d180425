/*
 * Shows an agreement page in an embedded HTML view stretched over its parent panel, and reports
 * close-button taps through onTappedBtClose. show stores the URL and activates the object. The
 * view is opened with that URL only when the attached bounding component signals completion, and
 * it is hidden again whenever the object is disabled.
 */
using System;
using UnityEngine;

public class GUI_TitleB_Agreement : GUI_TitleB_ContentBase
{
	#region serialize / private
    [SerializeField] kgHtmlView _kgHtmlView;
	[SerializeField] UIButton _btClose;
	#endregion private

	#region public / property
	#endregion public / property

	#region event
	public event Action onTappedBtClose = ()=>{};
	#endregion event

    #region private
    private string _url;
    #endregion //private

    #region public methods
    void Awake()
    {
        setLayout();
        observeEvt();
    }

    void OnDisable()
    {
        _kgHtmlView.hide();
    }

    public void show(string url)
    {
        _url = url;
        this.gameObject.SetActive(true);
    }
    #endregion public methods

    #region private methods
    void observeEvt()
    {
        GUI_TownB_ShowBounding tweenBounding;

        tweenBounding = GetComponent<GUI_TownB_ShowBounding>();

        tweenBounding.onComplete += ()=>
        {
            this._kgHtmlView.show(_url);
        };
        UIEventListener.Get(this._btClose.gameObject).onClick += _go =>
        {
            this.onTappedBtClose();
        };
    }

    void setLayout()
    {
        UIPanel panel;
        UIWidget viewRect;
        Transform root;

        // Requires the parent to carry a UIPanel; all four anchors target it, so the widget
        // follows the panel's bounds.
        panel = transform.parent.GetComponent<UIPanel>();
        root = panel.transform;
        viewRect = GetComponent<UIWidget>();

        viewRect.leftAnchor.target = root;
        viewRect.rightAnchor.target = root;
        viewRect.bottomAnchor.target = root;
        viewRect.topAnchor.target = root;
    }
    #endregion private methods
}
