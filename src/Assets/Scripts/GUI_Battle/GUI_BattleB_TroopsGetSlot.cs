using UnityEngine;

public partial class GUI_BattleB_TroopsGetSlot : MonoBehaviour
{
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
		this.m_unitImage.spriteName = GUI_SpriteName.getInstance.GetTroopsSlotImage(this.troopsData.troopsInformation.troopsType);
		this.m_elementType.spriteName = GUI_SpriteName.getInstance.GetElementType(this.troopsData.troopsInformation.elementType);
		this.m_attackType.spriteName = GUI_SpriteName.getInstance.GetAttackType(this.troopsData.troopsInformation.attackType);
		this.m_unitRarity.spriteName = GUI_SpriteName.getInstance.GetUnitRarityNumber(this.troopsData.troopsInformation.rarityType);
	}
}
