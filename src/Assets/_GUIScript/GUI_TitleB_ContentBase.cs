/*
 * Base for title-screen panels: show and hide toggle the GameObject's active state.
 */
using UnityEngine;

public class GUI_TitleB_ContentBase : MonoBehaviour {

	public virtual void show(bool isShow = true) 
	{
		gameObject.SetActive(isShow);
	}

	public virtual void hide() 
	{
		show(false);
	}
	
}
