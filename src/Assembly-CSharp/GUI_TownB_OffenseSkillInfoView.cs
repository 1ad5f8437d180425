/*
 * Fills one row of the skill list from a troop: sprites for its icon, rarity, attack type and
 * element, plus its offense skill name and description. Enableobject switches between the row's
 * two state sprites.
 */
using evrovel.unity;
using Share;
using UnityEngine;


public partial class GUI_TownB_OffenseSkillInfoView : MonoBehaviour
{
    bool    mEnable;

    [SerializeField]    UISprite  hhf;    // 無効時の表示
    [SerializeField]    UISprite  ࡿ;    // 有効時の表示
    [SerializeField]    UISprite  hhg;    // 武将アイコン
    [SerializeField]    UISprite  hhh;    // レアリティ
    [SerializeField]    UISprite  hhi;    // 攻撃タイプ
    [SerializeField]    UISprite  hhj;    // 属性
    [SerializeField]    UILabel   ࡳ;    // スキル名
    [SerializeField]    UILabel   hhk;    // スキル説明


    public bool   Enableobject
    {
        get
        {
            return mEnable;
        }
        set
        {
            mEnable = value;
            // Exactly one of the two state sprites is active at a time.
            hhf.gameObject.SetActive( !mEnable );
            ࡿ.gameObject.SetActive(  mEnable );
        }
    }


    public void  setTroopsData( TroopsData troops )
    {
        // With no troop, every sprite name becomes "none" and both texts are cleared.
        if( troops != null )
        {
            var  mres = GUI_SpriteName.instance;

            hhg.spriteName    = mres.GetTroopsSlotImage( troops.No );
            hhh.spriteName        = mres.GetUnitRarityNumber( troops.TroopsParam.Rarity );
            hhi.spriteName     = mres.GetAttackType(  troops.TroopsParam.AttackIcon );
            hhj.spriteName    = mres.GetElementType( troops.TroopsParam.Element );

            var   mskill = troops.TroopsInfo.OffenseSkill;
            ࡳ.text            = mskill.name;
            hhk.text             = mskill.info;
        }
        else
        {
            hhg.spriteName    = "none";
            hhh.spriteName        = "none";
            hhi.spriteName     = "none";
            hhj.spriteName    = "none";

            ࡳ.text               =  string.Empty;
            hhk.text    =  string.Empty;

        }
    }
}
