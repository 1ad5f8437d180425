/*
 * Fades a loading panel in and out with iTween. Awake makes the panel transparent, and Start fades
 * it in while blocking user actions. EndLoad fades it out, then restores user actions and sends an
 * optional named message to a target object.
 */
using UnityEngine;

public class GUI_Load_Properties : MonoBehaviour
{
	[SerializeField] private UIPanel m_panel;
	[SerializeField] private UISpriteAnimation m_loadingAnim;
	
	public GameObject CompleteMessageTarget;
	public string CompleteMessageMethodName;
	
	public GUI_Load_Properties(){}

	// Use this for initialization
	void Awake()
	{
		m_panel.alpha = 0.0f;
	}

	// Use this for initialization
	void Start()
	{
		StartLoad();
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	public void StartLoad()
	{
		GUI_UserActionEventSetting.SetUseAction( false );
		
		// iTween finds OnUpdateFade by name, so renaming that method stops the fade without an
		// error.
		iTween.ValueTo
		(
			this.gameObject,
			iTween.Hash
			(
				"from", 0.0f,
				"to", 1.0f,
				"time", 0.5f,
				"onupdate", "OnUpdateFade"
			)
		);
	}
	
	public void EndLoad()
	{
		iTween.ValueTo
		(
			this.gameObject,
			iTween.Hash
			(
				"from", 1.0f,
				"to", 0.0f,
				"time", 0.5f,
				"onupdate", "OnUpdateFade",
				"oncomplete", "OnCompleteFade"
			)
		);
	}
	
	void OnUpdateFade(float alpha)
	{
		m_panel.alpha = alpha;
	}
	
	void OnCompleteFade()
	{
		GUI_UserActionEventSetting.SetUseAction( true );
		
		// With DontRequireReceiver, a target that lacks the method raises no error.
		if(CompleteMessageTarget != null && CompleteMessageMethodName != string.Empty)
		{
			CompleteMessageTarget.SendMessage(CompleteMessageMethodName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
