/*
 * Screen for editing troop parties, one party per page. Opening it runs showing, which calls
 * refresh: refresh loads the parties and castle data, then setupPartyInfoPairList builds two
 * reusable edit views. Buttons and swipes change page, and the page setter loads the target party
 * into the hidden view and slides it in with swapEditView. exchangeTroops writes a troop choice
 * into the slot last tapped on the visible view. checkClose checks every party before closing, and
 * checkCloseAsync then saves the parties to the server.
 */
using System;
using evrovel.unity;
using Share;
using UnityEngine;


public partial class GUI_TownB_EditParty : GUI_TownB_Contents
{
    [SerializeField]    UI			ui;
    [SerializeField]    SysParam    sysParam = null;

    [SerializeField]    GUI_TownB_PageIndicator  pageIndicator = null;

    [SerializeField]    GUI_TownB_EditPartyProperties[]	partyProperties = null;

    [SerializeField]    UIButton	bottomButton = null;
    [SerializeField]    UIWidget	hgb = null;		// ページ表示


    /// <summary>
    /// Exactly two views: one shown, one off-screen ready for the next page. currentView and
    /// nextView pick them by index.
    /// </summary>
    GUI_TownB_EditView<GUI_TownB_EditPartyProperties>[] editViews = new GUI_TownB_EditView<GUI_TownB_EditPartyProperties>[2];
    /// <summary>
    /// 1-based page number, 0 meaning "not yet shown"; page 1 is parties[0].
    /// </summary>
    int   mPage = 0;
    int   mCurrentView = 0;
    /// <summary>
    /// Party index requested by show(); -1 means none, so the castle's selected party is used
    /// instead.
    /// </summary>
    public int    requestPartyIdx = -1;


    TroopsPartyInformation[]   parties;

    bool  mSwapping = false;
    CastleData  mCastleData = null;


    public SysParam   sysParameter { get { return sysParam; } }

    public int   page
    {
        get { return mPage; }
        private set
        {
			// Page changes are ignored while a slide animation runs, so the two views never swap
			// mid-animation.
			if( isSwapping ) return;

			// Old page, used for the slide direction; forced to 0 when either old or new page is
			// 0, which skips the animation on first display.
			int  punit = mPage;

			if( mPage==0 || value==0 ) punit = 0;

			int   mcountmax = parties.Length;

			// Clamps to 1..parties.Length, so onNext on the last page gives the same page and
			// returns early below.
			if( value  < 1       ) value = 1;
			if( value  > mcountmax ) value = mcountmax;

			if( mPage == value ) return;
			mPage = value;

			ui.indicatorLabel.text = string.Format( "{0}/{1}", mPage, mcountmax );


			ui.btPrevious.gameObject.SetActive( true );
			ui.btNext.gameObject.SetActive( true );
			if( mPage==1         ) ui.btPrevious.gameObject.SetActive( false );
			if( mPage==mcountmax ) ui.btNext.gameObject.SetActive( false );

			pageIndicator.activePageNumber = mPage;


			// The target party goes into the hidden view before the swap. Example: page 2 to 3
			// gives punit 2 < 3, so the view slides left.
			updateEditView( page-1, nextView );
			if( punit != 0 )
			{
				GUI_TownB_EditView.Direction  mdirection;
				if( punit < page ) mdirection = GUI_TownB_EditView.Direction.left;
				 else mdirection = GUI_TownB_EditView.Direction.right;
				
				swapEditView( mdirection );
			}
        }
    }

    /// <summary>
    /// 0-based index of the shown party.
    /// </summary>
    public int   partyIndex
    {
        get
        {
            return page-1;
        }
    }

    int   currentView
    {
        get { return mCurrentView; }
        // Kept in 0..1 so that ++currentView in swapEditView toggles between the two views.
        set { mCurrentView = value%2; }
    }

    int   nextView
    {
        get { return (currentView+1)%2; }
    }
    
    public bool   isSwapping
    {
        get
        {
            return mSwapping;
        }
        private set
        {
            mSwapping = value;
        }
    }

    public CastleData   castleData
    {
        get
        {
            return mCastleData;
        }
        private set
        {
            mCastleData = value;
        }
    }


	public void  show( int partyIdx, bool modified = false )
	{
        // Stored for setupPartyInfoPairList, which uses it once and resets it to -1.
        requestPartyIdx = partyIdx;

        controller.Open( GUIEnum.MainContents.EditParty );

        // The DB refresh flag follows modified, so it is cleared when the screen opens without
        // changes.
        if (modified == true)
        {
            ShareTroopsDB.inst.indexesRefreshFlg   =  true;
        }
        else
        {
            ShareTroopsDB.inst.indexesRefreshFlg   =  false;
        }
	}


    void Start()
    {
        observeEvt();
    }

    protected override void showing()
    {
        refresh();
    }

    /// <summary>
    /// Blocks closing while any party has no troop in slot 0 or costs more than SoldierProduction.
    /// The first failing party sets the title and message, and a cost equal to the limit passes.
    /// </summary>
    public override bool checkClose( out string title, out string message )
    {
		title = string.Empty;
		message = string.Empty;

        foreach( var mpartyinfo in parties )
        {
            var  mleader = mpartyinfo.GetTroopsData( 0 );
            if (  mleader == null )
            {
				title = "リーダー武将がいません";
				message = "リーダー武将をパーティーに入れて下さい。";
                return false;
            }

			if  (  castleData.SoldierProduction  <  mpartyinfo.GetCost(-1)  ) 
			{
				 title = "コストオーバーです";
				 message = "パーティーコストが上限コスト以下になるように\n武将を入れ替えてください。";
				 return false;
			}
        }
        return true;
    }

    /// <summary>
    /// Returns true at once; the real result comes later through onComplete. Any code other than OK
    /// from either status shows an error alert one depth below the controller's fade and reports
    /// false.
    /// </summary>
    public override bool  checkCloseAsync( System.Action<bool> onComplete )
    {
        GUI_ServerCommunicate.Instance.communicating = true;
        ShareTroopsDB.inst.ApplyPartyAsync
        (
            ( tbarracks, tcode )=>
            {
                GUI_ServerCommunicate.Instance.communicating = false;

                if( tbarracks != SERVER_BARRACKS_CODE.OK || tcode != SERVER_CODE.OK )
                {
                    GUI_TownB_AlertBasic malert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
                    malert.thisWindow.panelDepth = controller.fade.depth - 1;
                    malert.showServerCommonError( (int)tbarracks, tcode, null );
                    onComplete.Invoke( false );
                }
                else
                {
                    onComplete.Invoke( true );
                }
            }
        );

        return true;
    }


    public void onPrevious()
    {
        page--;
    }

    public void onNext()
    {
        page++;
    }

    /// <summary>
    /// Writes the troop into the slot last tapped on the visible view (troopsIndex, set by that
    /// view's click handlers). A null troop is stored as uid 0. A non-negative return from
    /// SetTroopsUid marks a second slot the party changed, and that slot is re-read and redrawn as
    /// well.
    /// </summary>
    public void exchangeTroops( TroopsData troops )
    {
        GUI_TownB_EditPartyProperties mpairinfo = editViews[currentView].view;

        TroopsPartyInformation   ppartyinfo = ࡅparties( mpairinfo );

        var  mparty = ppartyinfo;
        int  mslot = mpairinfo.troopsIndex;
        int  muid;
        if( troops != null ) muid = troops.Uid;
        else muid = 0;
        int  nextslot = mparty.SetTroopsUid( mslot, muid );
        
        mpairinfo.setTroopData( mpairinfo.troopsIndex, troops );
        if( nextslot >= 0 )
        {
            troops = ppartyinfo.GetTroopsData( nextslot );
            mpairinfo.setTroopData( nextslot, troops );
        }
        mpairinfo.refreshUiParameter();

        ShareTroopsDB.inst.indexesRefreshFlg   =  true;
    }

    /// <summary>
    /// Finds the party by the view's partyidx, which is PartyNo - 1.
    /// </summary>
    TroopsPartyInformation ࡅparties( GUI_TownB_EditPartyProperties properties )
    {
        return parties[ properties.partyidx ];
    }

    public void exchangeTroops( int uid )
    {
        ShareTroopsDB tservice = ShareTroopsDB.inst;

        TroopsData tdata = tservice.GetTroopsDataByUid( uid );

        exchangeTroops( tdata );
    }


    /// <summary>
    /// Anchors the panel's horizontal edges and top to the layout's middle area, and the page
    /// display and bottom button horizontally to the header.
    /// </summary>
    public override void setupLayout( GUI_TownB_ContentsLayout layout, UIPanel panel )
    {
        var tguiwidget = GetComponent<UIWidget>();
        tguiwidget.leftAnchor.target   = layout.middleTransform;
        tguiwidget.rightAnchor.target  = layout.middleTransform;
        tguiwidget.topAnchor.target    = layout.middleTransform;

        tguiwidget = hgb.GetComponent<UIWidget>();
        tguiwidget.leftAnchor.target  = layout.headerTransform;
        tguiwidget.rightAnchor.target = layout.headerTransform;

        tguiwidget = bottomButton.GetComponent<UIWidget>();
        tguiwidget.leftAnchor.target  = layout.headerTransform;
        tguiwidget.rightAnchor.target = layout.headerTransform;
    }


    /// <summary>
    /// Called from Start, so the handlers are added only once. A left swipe moves forward and a
    /// right swipe moves back, but only while GUI_TownB_Properties allows button use.
    /// </summary>
    void  observeEvt()
    {
        var maction = ShareAction.Instance;
        var mGesture = GetComponent< kgGesture >();
        if (mGesture != null)
        {
            mGesture.swipeEvt += (mDirection =>
            {
                if (GUI_TownB_Properties.Instance.isButtonUse == false) { return; }

                if (mDirection == kgGesture.Direction.left)
                {
                    maction.GameAction( ACTION.TAP );
                    onNext();
                }
                else if (mDirection== kgGesture.Direction.right)
                {
                    maction.GameAction(ACTION.TAP);
                    onPrevious();
                }
            });

        }

        UIEventListener.Get( ui.btNext.gameObject )    .onClick		+= ( go )=> { onNext();     };
        UIEventListener.Get( ui.btPrevious.gameObject ).onClick		+= ( go )=> { onPrevious(); };
    }

    void refresh()
    {
        // Must run first, because the setup below reads parties and castleData.
        loadPartyData();
        setupPartyInfoPairList();
    }

    void loadPartyData()
    {
        var  mfactory = ShareFactoryDB.Instance;
        var  mservice  = ShareTroopsDB.inst;

        castleData = mfactory.GetCastleData();
        parties = mservice.GetParties();
    }

    void updateEditView(int partyIdx, int viewIdx)
    {
        GUI_TownB_EditPartyProperties property = editViews[viewIdx].view;

        property.setPartyInfo(parties[partyIdx]);
        property.лидер = castleData.SelectedTroopsPartyIndex == partyIdx;
    }

    void setupPartyInfoPairList()
    {
        // The two views are created only on the first refresh; partyProperties needs at least two
        // entries.
        if (editViews[0] == null)
        {
            for (int tidx = 0; tidx != 2; ++tidx)
            {
                var tpairview = partyProperties[ tidx ];
                tpairview.setupSimpleView();
                tpairview.parent = this;
                editViews[ tidx ] = new GUI_TownB_EditView<GUI_TownB_EditPartyProperties>( tpairview );
            }
        }

        var   nowpartyIdx = 0;
        if( 0 <= requestPartyIdx )
        {
            nowpartyIdx = requestPartyIdx;
            requestPartyIdx = -1;
        }
        else
        {
            nowpartyIdx = castleData.SelectedTroopsPartyIndex;
        }
        
        updateEditView( nowpartyIdx, currentView );
        editViews[nextView].hide();

        var pcountmax = parties.Length;
        pageIndicator.setup( pcountmax, 1 );
        alignCenterPageToggles();

        // Resetting to 0 makes the setter refresh the label, buttons and indicator even if the
        // page number is unchanged. Because the old page is 0, no slide plays.
        mPage = 0;
        page = nowpartyIdx + 1;
    }

    /// <summary>
    /// Moves the indicator grid left so its cells are centred. Example: cellWidth 40 and maxPage 5
    /// give a width of 200, so the left edge is -100 + 20 = -80.
    /// </summary>
    void alignCenterPageToggles()
    {
        var   mgrid = pageIndicator.getGrid;
        var   mguiwidget = mgrid.GetComponent<UIWidget>();
        var   mwidth = mgrid.cellWidth * pageIndicator.maxPage;
        var   mleft = (int)(-mwidth / 2);

        mleft += (int)(mgrid.cellWidth/2);
        mguiwidget.leftAnchor.absolute = mleft;
    }

    /// <summary>
    /// Disables buttons, swipes and content opening until the incoming view finishes fading in.
    /// currentView switches at once, so exchangeTroops already targets the incoming view.
    /// </summary>
    void swapEditView(GUI_TownB_EditView.Direction direction)
    {
        isSwapping = true;
        GUI_TownB_Properties.Instance.isButtonUse = false;
        controller.isOpenEnabled             = false;

        var  mcurrentView = editViews[ currentView ];
        mcurrentView.fadeout( direction, null );

        var mnextView = editViews[ nextView ];
        mnextView.fadein( direction, ()=>
            {
                controller.isOpenEnabled     = true;
                GUI_TownB_Properties.Instance.isButtonUse = true;
                isSwapping         = false;
            }
        );
        ++currentView;
    }


    [Serializable]
    partial class UI
    {
        public GameObject   partyView;

        public UIButton     btPrevious;
        public UIButton     btNext;
        public UILabel      indicatorLabel;
    }

    /// <summary>
    /// Inspector-set display settings; costOverColor colours the cost label of a party over its
    /// limit.
    /// </summary>
    [Serializable]
    public class SysParam
    {
        [SerializeField]
        Color mCostOverColor = Color.red;

        public Color   costOverColor   { get { return mCostOverColor; }  }
    }
}
