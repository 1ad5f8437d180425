/*
 * Stores a barracks level and copies each assigned level into an optional event counter.
 */
using UnityEngine;

[System.Serializable]
public class GUI_BarracksProperties
{
	[SerializeField] private int m_level;
	[SerializeField] private GUI_TownB_ContentEventCount m_levelEC;
	
	public int level
	{
		get{ return m_level; }
		set
		{
			m_level = value;
			
			if(m_levelEC != null)
				m_levelEC.eventCount = value;
		}
	}
	
	public GUI_BarracksProperties(){}
}
