/*
 * Holds castle level, wood, stone and ore, plus friend and treasure event values, each in a
 * serialized field. Most setters store the value and then, when a GUI_TownB_ContentEventCount is
 * assigned, copy it into that counter's eventCount. Reading a property therefore never depends on
 * a counter being present.
 */
using UnityEngine;

[System.Serializable]
public class GUI_KingCastleProperties
{
	[SerializeField] private int m_level;
	[SerializeField] private int m_wood;
	[SerializeField] private int m_stone;
	[SerializeField] private int m_ore;
	
	[SerializeField] private GUI_TownB_ContentEventCount m_levelEC;
	[SerializeField] private GUI_TownB_ContentEventCount m_woodEC;
	[SerializeField] private GUI_TownB_ContentEventCount m_stoneEC;
	[SerializeField] private GUI_TownB_ContentEventCount m_oreEC;
	
	[SerializeField] private int m_newFriendEventCount;
	[SerializeField] private int m_treasureEventLv;
	[SerializeField] private int m_treasureEventCount;
	
	[SerializeField] private GUI_TownB_ContentEventCount m_newFriendEC;
	[SerializeField] private GUI_TownB_ContentEventCount m_treasureEC;
	
	public int level
	{
		get{ return m_level; }
		set
		{
			// A null counter is skipped, so the value is still kept when the inspector leaves the
			// slot empty.
			m_level = value;
			
			if(m_levelEC != null)
				m_levelEC.eventCount = value;
		}
	}
	
	public int wood
	{
		get{ return m_wood; }
		set
		{
			m_wood = value;
			
			if(m_woodEC != null)
				m_woodEC.eventCount = value;
		}
	}
	
	public int stone
	{
		get{ return m_stone; }
		set
		{
			m_stone = value;
			
			if(m_stoneEC != null)
				m_stoneEC.eventCount = value;
		}
	}
	
	public int ore
	{
		get{ return m_ore; }
		set
		{
			m_ore = value;
			
			if(m_oreEC != null)
				m_oreEC.eventCount = value;
		}
	}
	
	public int NewFriendEventCount
	{
		get{ return m_newFriendEventCount; }
		set
		{
			m_newFriendEventCount = value;
			
			if(m_newFriendEC != null)
				m_newFriendEC.eventCount = value;
		}
	}
	
	public int TreasureEventLv
	{
		get{ return m_treasureEventLv; }
		// Only stored: no counter is linked to the treasure level.
		set{ m_treasureEventLv = value; }
	}
	
	public int TreasureEventCount
	{
		get{ return m_treasureEventCount; }
		set
		{
			m_treasureEventCount = value;
			
			if(m_treasureEC != null)
				m_treasureEC.eventCount = value;
		}
	}
	
	public GUI_KingCastleProperties(){}
}
