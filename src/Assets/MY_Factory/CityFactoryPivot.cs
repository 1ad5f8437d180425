/*
 * Gives press feedback: pressing snaps the target to 90% scale, and releasing tweens it back to
 * full size with an overshoot ease over 0.3 seconds. A repeated call with the same pressed state
 * is ignored.
 */
using UnityEngine;

public class CityFactoryPivot : MonoBehaviour {
	public Transform TargetTransform;

	bool Pressed;
	
	void Awake () {	
		if( this.TargetTransform == null )
			this.TargetTransform = this.transform;
		Pressed = false;
	}

	public void OnPress( bool pressed )
	{
		if(pressed != Pressed)
		{
			if( pressed ) {
				TargetTransform.localScale = Vector3.one * 0.9f;
			}
			else
			{
				iTween.ScaleTo(TargetTransform.gameObject, iTween.Hash(
					"scale", Vector3.one,
					"time", 0.3f,
					"easetype", iTween.EaseType.easeOutBack
					));
			}
			Pressed = pressed;
		}
	}
}
