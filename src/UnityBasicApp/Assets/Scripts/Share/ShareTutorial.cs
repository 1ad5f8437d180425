/*
 * Keeps one lazily created instance that holds the tutorial state objects, and builds each state
 * object with its defaults the first time it is asked for. The NewGameTutorialData and
 * PvpTutorialData getters are private, so outside code sets state through the properties but reads
 * it through the Get methods.
 */
using UnityEngine;

public class ShareTutorial
{
	static ShareTutorial m_instance;
	
	// アプリ起動時に登録する
	private ShareDummyData m_dummyData;
	
	// 後半に行われるものは Awake で生成されないかもしれいない
	private Share.NewGameTutorialData	m_newGameTutorialData;
	private Share.PvpTutorialData	m_pvpTutorialData;
	
	ShareTutorial()
	{
		this.Awake();
	}
	
	// instance ================================================================	
	
	public static ShareTutorial NowInstance {
		// The constructor only calls Awake, which does nothing, so every field of a new instance
		// starts as null.
		get{
			if( m_instance == null )
				m_instance = new ShareTutorial();
			
			return m_instance;
		}
	}
	
	public static void RemoveInstance()
	{
		// After this, the next NowInstance read builds a new instance, so state that was set on
		// the old one no longer applies.
		m_instance = null;
	}
	
	
	// life cycle ==============================================================
	
	void Awake()
	{
	}
	
	public ShareDummyData DmyData {
		get {	return m_dummyData;		}
		set {	m_dummyData = value;	}
	}
	
	public Share.NewGameTutorialData NewGameTutorialData {
		private get {	return m_newGameTutorialData;		}
		set {	m_newGameTutorialData = value;	}
		}
	
	public Share.PvpTutorialData PvpTutorialData {
		private get {	return m_pvpTutorialData;		}
		set {	m_pvpTutorialData = value;	}
		}
	
	public Share.NewGameTutorialData GetNewGameTutorialData()
	{
		if ( NewGameTutorialData != null )
		{
			return this.NewGameTutorialData;
		}
		
		this.NewGameTutorialData = new Share.NewGameTutorialData();
		return this.NewGameTutorialData;
	}
	
	public Share.PvpTutorialData GetPvpTutorialData()
	{
		if ( PvpTutorialData != null )
		{
			return this.PvpTutorialData;
		}
		
		// The source of the PVP state is chosen once, on the first call: the dummy data's object
		// if DmyData is set by then, otherwise a new default object.
		if ( DmyData != null )
		{
			this.PvpTutorialData = DmyData.PvpTutorialData;
		}
		else
		{
			this.PvpTutorialData = new Share.PvpTutorialData();
		}
		return this.PvpTutorialData;
	}
	/// <summary>
	/// チュートリアル中か
	/// </summary>
	public bool IsTownTutorialMode()
	{
		// Calling the two getters here creates either state object if it does not exist yet.
		return ( 
			GetNewGameTutorialData().modeTutorial ||
			GetPvpTutorialData().IsStarted );
	}
}
