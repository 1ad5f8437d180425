/*
 * Shows one party in the edit screen: a leader slot and four sub slots, with the party's cost,
 * sortie gauge and leader skill. The parent GUI_TownB_EditParty calls setupSimpleView once to
 * create the unit views, then setPartyInfo whenever a page is loaded. Tapping a slot stores its
 * index in troopsIndex and opens the troop list; the parent's exchangeTroops later reads that
 * index. castleData comes from parent, so parent must be set before any refresh.
 */
using System;
using evrovel.unity;
using Share;
using UnityEngine;


public partial class GUI_TownB_EditPartyProperties : MonoBehaviour
{
    [SerializeField]    SetUp          setup;
    [SerializeField]    Lables         labels;

    [SerializeField]    UIButton       btLeader;
    [SerializeField]    UIButton       btRandom;
    [SerializeField]    UIButton       btSkillInfo;
    [SerializeField]    GUI_TownB_OffenseSkillInfosWindow       skillInfosWindow;
    [SerializeField]    UISprite       hgo;             // メインパーティーの印

    [SerializeField]    Color          defaultColor;    // def


    GUI_TownB_UnitSimpleView  leaderView;
    GUI_TownB_UnitSimpleView[] subViews;
    int  mPartyNo         = 0;

    bool  mLeader  = false;

    TroopsPartyInformation  partyInfo = null;
    TroopsData              leaderTroops = null;
    /// <summary>
    /// Sub troops by slot: slot n (1..4) is stored at index n-1.
    /// </summary>
    TroopsData[]            subTroops = new TroopsData[ 4 ];
    GUI_TownB_EditParty     mParent = null;

    bool  mCostOver = false;
    
    int   mTroopsIndex = 0;


    public GUI_TownB_EditParty  parent
    {
        get { return mParent; }
        set { mParent = value; }
    }

    public int   partyNo
    {
        get { return mPartyNo; }
        // Also writes the title label as "パーティー" plus the number.
        private set
        {
            mPartyNo = value;
            labels.title.text = "パーティー" + mPartyNo;
        }
    }

    public int   partyidx
    {
        get { return partyNo-1; }
    }

    public bool   isCostOver
    {
        get
        {
            return mCostOver;
        }
        private set
        {
            mCostOver = value;
        }
    }

    public bool  hasLeader
    {
        get
        {
            return leaderTroops != null;
        }
    }

    public bool   лидер
    {
        get { return mLeader; }
        // True when this party is the castle's selected party: the marker is shown and the
        // set-leader button is hidden.
        set
        {
            mLeader = value;
            hgo.gameObject.SetActive(mLeader);
            btLeader.gameObject.SetActive(!mLeader);
        }
    }


    /// <summary>
    /// Slot last tapped, with 0 for the leader and 1..4 for subs.
    /// </summary>
    public int   troopsIndex
    {
        get { return mTroopsIndex; }
        private set { mTroopsIndex = value; }
    }

    CastleData castleData
    {
        get
        {
            return parent.castleData;
        }
    }


    void Start()
    {
        observeUiEvent();
    }


    public GUI_TownB_UnitSimpleView  getSub( int index )
    {
        return subViews[index];
    }

    public void setPartyInfo( TroopsPartyInformation info )
    {
        partyInfo      = info;
        this.partyNo = info.PartyNo;
        this.partyNo = info.PartyNo;

        // The data set may hold at most five entries, since slots past 4 fall outside subTroops
        // and subViews.
        TroopsData[]  mTroopsDataSet = info.GetTroopsDataSet();
        for( var tindex = 0; tindex < mTroopsDataSet.Length; ++tindex )
        {
            setTroopData( tindex, mTroopsDataSet[ tindex ] );
        }
        refreshUiParameter();
    }

    /// <summary>
    /// Slot 0 is the leader view; any other slot n fills sub view n-1.
    /// </summary>
    public void setTroopData( int slot, TroopsData troops )
    {
        if( slot == 0 )
        {
            leaderTroops      = troops;

            leaderView.setDataFromTroopsInfo( troops );
            leaderView.ࡶ   = UNIT_SLOT_TYPE.LEADER;
        }
        else
        {
            subTroops[ slot-1 ]  = troops;

            subViews[ slot-1 ].setDataFromTroopsInfo( troops );
            if( troops != null ) subViews[ slot-1 ].ࡶ = UNIT_SLOT_TYPE.SUB;
        }
    }

    public void refreshUiParameter()
    {
        ShareTroopsDB   mTroopsService = ShareTroopsDB.inst;

        // Cost above SoldierProduction counts as over. Example: cost 120 with production 100 sets
        // isCostOver and the cost-over colour, while a cost of exactly 100 keeps the default
        // colour.
        int cost  = partyInfo.GetCost(-1);
        
        labels.cost.text          = (cost).ToString();

        labels.maxCost.text          = (castleData.SoldierProduction).ToString();



        if  (   cost >  castleData.SoldierProduction  )
        {
            isCostOver = true;
            labels.cost.color  = parent.sysParameter.costOverColor;
        }
        else
        {
            isCostOver = false;
            labels.cost.color  = defaultColor;
        }


        if( leaderTroops != null )
        {
            TroopsInformation pinfo = mTroopsService.GetTroopsInfoByNo( leaderTroops.TroopsParam.No );

            Int32 totalTemp;
            Boolean isAden;
            
            // The total goes into the gauge label. A true flag colours it blue.
            partyInfo.GetSortieGaugeWithSkill( out totalTemp, out isAden );
            
            labels.gauge.text = totalTemp.ToString();

            if( isAden == true )
            {
                labels.gauge.color = Color.blue;
            }
            else
            {
                labels.gauge.color = defaultColor;
            }

            // The skill comes from the leader's troop info looked up by number. With no special
            // attack, placeholders are shown.
            SpecialAttackParameterInfomation pskill = pinfo.SpecialAttack;
            if( pskill != null )
            {
                labels.skillName.text		= pskill.name;
                labels.skillLevel.text		= leaderTroops.SkillLevel.ToString();
                labels.skillCombo.text		= leaderTroops.SpecialAttackRecastComboCount.ToString();
                labels.skillDescription.text	= pskill.info;
            }
            else
            {
                labels.skillName.text		= "なし";
                labels.skillLevel.text		= "--";
                labels.skillCombo.text		= "--";
                labels.skillDescription.text	= string.Empty;
            }
        }
        else
        {
            // Without a leader, only the skill labels are reset; the gauge label keeps its
            // previous text and colour.
            labels.skillName.text		= "なし";
            labels.skillLevel.text		= "--";
            labels.skillCombo.text		= "--";
            labels.skillDescription.text	= string.Empty;
        }
    }


    /// <summary>
    /// Needs leaderView and subViews already created by setupSimpleView.
    /// </summary>
    void observeUiEvent()
    {
        UIEventListener.Get( btLeader.gameObject ).onClick		+= leaderSetEvent;
        UIEventListener.Get( btRandom.gameObject ).onClick    += rundamEditEvent;

        var maction = ShareAction.Instance;


        leaderView.onClick        += ( view )=>
        { 
            maction.GameAction( ACTION.TAP );
            troopsIndex = 0;      // リーダーが０。
            mParent.controller.getContents< GUI_TownB_TroopsList >().showSelectParty( partyInfo, 0 );
        };

        leaderView.onLongPressed  +=( view )=>
        {
            if( leaderTroops == null ) return;

            maction.GameAction( ACTION.LONG_PRESS );
            mParent.controller.getContents< GUI_TownB_TroopsStatus >().Show( leaderTroops ,true);
        };


        for (int tidx = 0; tidx != subViews.Length; ++tidx)
        {
            GUI_TownB_UnitSimpleView  mview = subViews[ tidx ];
            // Copies the loop index so that each handler keeps its own slot instead of sharing the
            // loop variable.
            var mindex = tidx;
            mview.onClick        += ( view )=>
            { 
                maction.GameAction( ACTION.TAP );
                troopsIndex = mindex+1; // リーダー以外は、１〜
                mParent.controller.getContents< GUI_TownB_TroopsList >().showSelectParty( partyInfo, troopsIndex );
            };

            mview.onLongPressed  +=( view )=>
            {
				if( subTroops[ mindex ]  == null ) return;

				maction.GameAction( ACTION.LONG_PRESS );
				mParent.controller.getContents< GUI_TownB_TroopsStatus >().Show( subTroops[ mindex ] , true );
            };
        }

        // Ignored while this view's GameObject is inactive. Otherwise it lists every troop in the
        // party.
        UIEventListener.Get( btSkillInfo.gameObject ).onClick		+= ( go ) =>
		{
			if( !gameObject.activeSelf ) return;

			skillInfosWindow.show( partyInfo.GetTroopsDataSet() );
		};
    }

    public void setupSimpleView()
    {
        if( leaderView == null )
        {
            GUI_TownB_UnitSimpleView leader = instantiateSimpleView( setup.leaderSprite.transform );
            leader.ࡶ    = UNIT_SLOT_TYPE.LEADER;   // スロットのタイプ
            leader.ࡨ = GUIEnum.UnitSimpleViewType.party;
            leader.addDepth( 15 );

            leaderView = leader;
        }

        // Spaces the four sub views evenly across the sub sprite with 3 units between them.
        // Example: sprite width 400 and prefab width 80 give spare space 400 - 83*4 = 68 and an
        // offset of 34, so x is 74 for slot 0 and 157 for slot 1.
        var  msubsprite = setup.subSprite;
        subViews = new GUI_TownB_UnitSimpleView[ 4 ];
        var   maxRight = 3;
        var   mspace = msubsprite.width - (setup.unitSimpleViewPrefab.size().x + maxRight) * 4;
        var   moffset = mspace / 2;
        for (int tidx = 0; tidx != 4; ++tidx)
        {
            if (subViews[ tidx ] == null)
            {
                GUI_TownB_UnitSimpleView sub = instantiateSimpleView( setup.subSprite.transform );
                sub.ࡨ = GUIEnum.UnitSimpleViewType.party;
                sub.ࡶ    = UNIT_SLOT_TYPE.SUB;   // スロットのタイプ
                sub.addDepth( 15 );

                sub.name    += " " + tidx;

                Transform msubtrans = sub.transform;
                var      pos   = msubtrans.localPosition;
                var     size = sub.size();
                pos.x        = size.x / 2 + moffset + (size.x + maxRight) * tidx;
                sub.transform.localPosition = pos;

                subViews[tidx] = sub;
            }
        }
    }

    private GUI_TownB_UnitSimpleView instantiateSimpleView( Transform parentTrans )
    {
        // Adds a prefab copy under the given transform, names it after the prefab, and adds a
        // button component so it can receive clicks.
        var msimpView = NGUITools.AddChild( parentTrans.gameObject,            setup.unitSimpleViewPrefab.gameObject );
                            msimpView.name = setup.unitSimpleViewPrefab.name;

        var temp = msimpView.GetComponent< GUI_TownB_UnitSimpleView >();
        temp.addButtonComponent();

        return temp;
    }

    /// <summary>
    /// Makes this party the castle's selected party and marks the DB for refresh.
    /// </summary>
    void leaderSetEvent( GameObject go )
    {
        castleData.SelectedTroopsPartyIndex		       =  partyidx;
        лидер            =  true;

        ShareTroopsDB.inst.indexesRefreshFlg   =  true;
    }
    
    /// <summary>
    /// Lets the DB fill this party at random, then reloads and redraws it from the DB.
    /// </summary>
    void rundamEditEvent( GameObject go )
    {
        if( !gameObject.activeSelf ) return;

        ShareTroopsDB.inst.RandomEditPartyInfo(partyidx);

        var info = ShareTroopsDB.inst.GetPartyByIndex(partyidx);

        setPartyInfo( info );

        ShareTroopsDB.inst.indexesRefreshFlg   =  true;
    }


    [Serializable]
    partial class Lables
    {
        public UILabel      title;
        public UILabel      cost;
        public UILabel      maxCost;
        public UILabel      gauge;
        public UILabel      skillName;
        public UILabel      skillLevel;
        public UILabel      skillCombo;
        public UILabel      skillDescription;
    }


    [Serializable]
    partial class SetUp
    {
        public GUI_TownB_UnitSimpleView     unitSimpleViewPrefab;
        public UISprite                     leaderSprite;
        public UISprite                     subSprite;
    }
}
