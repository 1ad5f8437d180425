/*
 * Slides and fades a view that has a UIWidget, caching its GameObject, Transform and UIWidget at
 * construction. fadeout and fadein run an alpha coroutine on the wrapped view while an iTween
 * tween moves it along local x, both over fadeTime, so fading and sliding finish together.
 */
using UnityEngine;
using System.Collections;

public class GUI_TownB_EditView<T> : GUI_TownB_EditView where T : MonoBehaviour
{
	public GUI_TownB_EditView( T view ) : base()
	{
		this.view = view;
		this.viewObject = view.gameObject;
		this.viewTransform = viewObject.transform;
		// The view's GameObject must carry a UIWidget, because show and both fades write its
		// alpha.
		this.widget = viewObject.GetComponent<UIWidget>();
	}

	public T view { get; private set; }
	
	//
	// MonoBehaviour
	//
	public GameObject viewObject { get; private set; }
	
	public Transform viewTransform { get; private set; }
	
	//
	// UIWidget
	//
	public UIWidget widget { get; private set; }
	
	
	//--------------------------------------------------------------------------------------------------
	// const.
		
	const float fadeTime = 0.15f;
	const float moveDistance = 80f;
	
	public void show( bool show_ = true )
	{
		viewObject.SetActive( show_ );
		// Restores full opacity so a view hidden partway through a fade reappears opaque.
		widget.alpha = 1f;
	}
	public void hide()
	{
		show( false );
	}

	public void fadeout( Direction dir, System.Action onComplete = null )
	{
		// An inactive view is left as it is and onComplete is not invoked.
		if( viewObject.activeSelf == false )
		{
			return;
		}

		view.StartCoroutine( this.fadeCoroutine( fadeTime, true, delegate() {
			viewObject.SetActive( false );

			if( onComplete != null )
			{
				onComplete();
			}
		} ) );

		// Exit slides 80 units toward dir: left ends at x = -80, any other direction at x = +80.
		float moveX = (dir == Direction.left) ? -moveDistance : moveDistance;
		this.moveX( moveX, fadeTime );
	}
	
	public void fadein( Direction dir, System.Action onComplete = null )
	{
		// Entry jumps to the opposite side and slides to 0, so with left the view starts at x =
		// +80 and moves left, continuing the motion of a left fadeout.
		float moveX = (dir == Direction.left) ? moveDistance : -moveDistance;
		this.moveX( moveX );
		widget.alpha = 0f;
		viewObject.SetActive( true );

		view.StartCoroutine( this.fadeCoroutine( fadeTime, false, delegate() {
			if( onComplete != null )
			{
				onComplete();
			}
		} ) );

		this.moveX( 0, fadeTime );
	}
	
	void moveX( float x )
	{
		Vector3 pos = viewTransform.localPosition;
		pos.x = x;
		viewTransform.localPosition = pos;
	}
	void moveX( float x, float time, System.Action onComplete = null )
	{
		iTween.MoveTo( viewObject, iTween.Hash(
			"x", x,
			"isLocal", true,
			"time", time,
			"easetype", iTween.EaseType.easeOutQuad
		));
	}
		
	IEnumerator fadeCoroutine( float time, bool isFadeout, System.Action onComplete = null )
	{
		float ti = 0f;
		float v = 0f;
		
		// Alpha is linear in elapsed time: with time 0.15 and ti 0.075, either mode writes 0.5.
		for( ; ti < time; )
		{
			if( isFadeout == true ){ 	// フェードアウトモード
				v = 1f - ti/time;
			}
			else{						// フェードインモード
				v = ti/time;
			}
			
			widget.alpha = v;
			
			ti += Time.deltaTime;
			yield return null;
		}
		// The loop exits once ti passes time without writing the end value, so the exact final
		// alpha is set here.
		widget.alpha = ( isFadeout ) ? 0f : 1f;				// 強制設定.
		
		if( onComplete != null )
		{
			onComplete();
		}
	}
}
