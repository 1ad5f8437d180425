/*
 * Groups the castle, barracks and plant properties. UpdateAll assigns each value to itself so the
 * setters push serialized values into their event counters.
 */
using UnityEngine;
using Share;

[System.Serializable]
public class GUI_FactoryProperties
{
	public GUI_KingCastleProperties kingCastle;
	public GUI_BarracksProperties barracks;
	public GUI_PlantProperties plant;
	
	public GUI_FactoryProperties()
    {
    }
	
	public void UpdateAll()
	{
		kingCastle.level = kingCastle.level;
		kingCastle.wood = kingCastle.wood;
		kingCastle.stone = kingCastle.stone;
		kingCastle.ore = kingCastle.ore;
		
		barracks.level = barracks.level;
		
		plant.level = plant.level;
	}
}
