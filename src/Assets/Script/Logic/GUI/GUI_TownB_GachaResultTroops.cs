/*
 * One card slot in the gacha result display. Init fills the troop, attack-type, element,
 * rarity-number and rarity-orb sprites from a TurnGachaData, hides the collabo marker, and shows
 * the list-side sheet with the back sheet hidden. Open swaps those two sheets and can play the pop
 * particle. Init must run before Open, because Open only toggles visibility.
 */
using Share;
using UnityEngine;

public partial class GUI_TownB_GachaResultTroops : MonoBehaviour
{
    [SerializeField]
    private Transform mBackTreopSheet;
    [SerializeField]
    private Transform mListTreopSheet;
    [SerializeField]
    private ParticleSystem mPopParticle;
    [SerializeField]
    private UISprite mTreopSheetPicture;
    [SerializeField]
    private UISprite mAttackTypePicture;
    [SerializeField]
    private UISprite mElementTypePicture;
    [SerializeField]
    private UISprite mRarityNumberPicture;
    [SerializeField]
    private Transform mGachaCollabo;
    [SerializeField]
    private UISprite mListRarityOrb;
    private TurnGachaData data;
    private RARITY mRarity;

    public void Init(TurnGachaData new_data)
    {
        // The particle's shared material is copied before its render queue is changed, so only
        // this slot's renderer gets the new queue value.
        Material mat = new Material(this.mPopParticle.renderer.sharedMaterial);
        mat.renderQueue = 0xfa0;
        this.mPopParticle.renderer.material = mat;
        this.data = new_data;
        this.mTreopSheetPicture.spriteName = GUI_SpriteName.instance.GetTroopsSlotImage(this.data.TroopsNo);
        this.mAttackTypePicture.spriteName = GUI_SpriteName.instance.GetAttackType(this.data.TroopsLevel1Data.TroopsParam.AttackIcon);
        this.mElementTypePicture.spriteName = GUI_SpriteName.instance.GetElementType(this.data.TroopsLevel1Data.TroopsParam.Element);
        this.mRarityNumberPicture.spriteName = GUI_SpriteName.instance.GetUnitRarityNumber(this.data.Rarity);
        this.mGachaCollabo.gameObject.SetActive(false);
        this.mBackTreopSheet.gameObject.SetActive(false);
        this.mListTreopSheet.gameObject.SetActive(true);
        this.mListRarityOrb.spriteName = GUI_SpriteName.instance.GetRarityOrbIcon(this.data.Rarity);
    }

    /// <summary>
    /// GUI_TownB_GachaResult passes false from Continue, where the reveal was already shown by the
    /// cut-in, so no particle plays.
    /// </summary>
    public void Open(bool play = true)
    {
        if (play)
        {
            this.mPopParticle.Play();
        }
        this.mBackTreopSheet.gameObject.SetActive(true);
        this.mListTreopSheet.gameObject.SetActive(false);
    }
}
