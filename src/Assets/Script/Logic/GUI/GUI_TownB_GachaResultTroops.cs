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
    private TurnGachaData data;
    private RARITY mRarity;

    public void Init(TurnGachaData new_data)
    {
        Material mat = new Material(this.mPopParticle.renderer.sharedMaterial);
        mat.renderQueue = 0xfa0;
        this.mPopParticle.renderer.material = mat;
        this.data = new_data;
        this.mTreopSheetPicture.spriteName = GUI_SpriteName.instance.GetTroopsSlotImage(this.data.troopsSlotNumber);
        this.mAttackTypePicture.spriteName = GUI_SpriteName.instance.GetAttackType(this.data.lastGachaTrueTroopsData.TrueTroopsData.NormalAttackInfinity);
        this.mElementTypePicture.spriteName = GUI_SpriteName.instance.GetElementType(this.data.lastGachaTrueTroopsData.TrueTroopsData.ElementalAttributes);
        this.mRarityNumberPicture.spriteName = GUI_SpriteName.instance.GetUnitRarityNumber(this.data.trueRarity);
        this.mGachaCollabo.gameObject.SetActive(false);
        this.mBackTreopSheet.gameObject.SetActive(false);
        this.mListTreopSheet.gameObject.SetActive(true);
        this.mListRarityOrb.spriteName = GUI_SpriteName.instance.GetRarityOrbIcon(this.data.trueRarity);
    }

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
