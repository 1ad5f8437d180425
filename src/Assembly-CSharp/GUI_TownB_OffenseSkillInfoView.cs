using evrovel.unity;
using Share;
using UnityEngine;


public partial class GUI_TownB_OffenseSkillInfoView : MonoBehaviour
{
    bool    mEnable;


    public bool   Enableobject
    {
        get
        {
            return mEnable;
        }
        set
        {
            mEnable = value;
            hhf.gameObject.SetActive( !mEnable );
            ࡿ.gameObject.SetActive(  mEnable );
        }
    }


    public void  setTroopsData( TroopsData troops )
    {
        if( troops != null )
        {
            var  mres = GUI_SpriteName.instance;

            hhg.ࡰ    = mres.GetTroopsSlotImage( troops.No );
            hhh.ࡰ        = mres.GetUnitRarityNumber( troops.TroopsParam.Rarity );
            hhi.ࡰ     = mres.GetAttackType(  troops.TroopsParam.AttackIcon );
            hhj.ࡰ    = mres.GetElementType( troops.TroopsParam.Element );

            var   mskill = troops.TroopsInfo.OffenseSkill;
            ࡳ.khq            = mskill.ࡩ;
            hhk.khq             = mskill.ࠤ;
        }
        else
        {
            hhg.ࡰ    = "none";
            hhh.ࡰ        = "none";
            hhi.ࡰ     = "none";
            hhj.ࡰ    = "none";

            ࡳ.khq               =  string.Empty;
            hhk.khq    =  string.Empty;
        }
    }
}
