/*
 * Shows an acquired troop's portrait with its element, attack-type and rarity icons. Awake blanks
 * the three small icons to "none". Open fills all four sprites from troopsData, which must be
 * assigned before Open is called.
 */
using UnityEngine;

public partial class GUI_BattleB_TroopsGetSlot : MonoBehaviour
{
	[SerializeField]
	private UISprite m_unitImage;

	[SerializeField]
	private UISprite m_elementType;

	[SerializeField]
	private UISprite m_attackType;

	[SerializeField]
	private UISprite m_unitRarity;

	public GUI_TownB_TroopsStatus troopsStatus;

	public Share.TroopsData troopsData;

	public bool isNew;

	private void Awake()
	{
		this.m_elementType.spriteName = "none";
		this.m_attackType.spriteName = "none";
		this.m_unitRarity.spriteName = "none";
	}

	public void Open()
	{
		this.m_unitImage.spriteName = GUI_SpriteName.instance.GetTroopsSlotImage(this.troopsData.TroopsParam.No);
		this.m_elementType.spriteName = GUI_SpriteName.instance.GetElementType(this.troopsData.TroopsParam.Element);
		this.m_attackType.spriteName = GUI_SpriteName.instance.GetAttackType(this.troopsData.TroopsParam.AttackIcon);
		this.m_unitRarity.spriteName = GUI_SpriteName.instance.GetUnitRarityNumber(this.troopsData.TroopsParam.Rarity);
	}
}
