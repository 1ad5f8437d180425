/*
 * Draws two on-screen buttons that call StartLoad and EndLoad on a GUI_Load_Properties, and logs
 * when OnEndLoad is invoked.
 */
using UnityEngine;
using Share;

public class GUI_Load_SampleScript : MonoBehaviour
{
	[SerializeField] GUI_Load_Properties m_load;

	void OnGUI()
	{
		if(GUI.Button(new Rect(10.0f, 10.0f, 100.0f, 100.0f), "StartLoad"))
		{
			m_load.StartLoad();
		}
		
		if(GUI.Button(new Rect(110.0f, 10.0f, 100.0f, 100.0f), "EndLoad"))
		{
			m_load.EndLoad();
		}
	}
	
	void OnEndLoad()
	{
		Debug.Log("OnEndLoad");
	}
}
